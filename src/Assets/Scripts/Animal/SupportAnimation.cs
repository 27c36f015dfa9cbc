/*
 * Runs a spinning ring of random support-animal icons. Start first builds the pool of eligible
 * animal indices, then places _iconCount icons on a circle around this object. Update touches the
 * icons only after _loadIcon is set. Each frame the ring turns about world y and every icon faces
 * the point at z 550. While btnState is false, the slot under the current angle is reskinned with
 * a random animal. Once btnState is set, the ring speeds up, the icon three slots behind drifts
 * off and fades, and parents is destroyed after the fades pass the icon count.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SupportAnimation : MonoBehaviour
{
    public static SupportAnimation instance = null;
    public int _iconCount = 12;
    public GameObject parents;
    public GameObject _animationIcon;
    private GameObject[] _iconList;
    private bool _loadIcon = false;

    /// <summary>
    /// Holds indices into Global.instanse._animalLevelData of the animals that may appear on the
    /// ring, filled once by RandomSupporAnimal.
    /// </summary>
    private List<int> RandomAnimalCount = new List<int>();
    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        RandomSupporAnimal();
        positioning();
    }

    private void RandomSupporAnimal()
    {
        int iConut = 0;
        // iConut tracks the position in _animalLevelData, so the list holds indices, not
        // AnimalInfo values. An animal must be open and of class above 1. Outside Japanese it must
        // also have _local equal to 0.
        foreach (AnimalInfo animalInfo in Global.instanse._animalLevelData)
        {
            if (Global.systemLanguage != SystemLanguage.Japanese)
            {
                if (animalInfo._open == true && animalInfo._local == 0 && animalInfo._class > 1)
                {
                    RandomAnimalCount.Add(iConut);
                }
            }
            else
            {
                if (animalInfo._open == true && animalInfo._class > 1)
                {
                    RandomAnimalCount.Add(iConut);
                }
            }
            iConut++;
        }
    }

    /// <summary>
    /// Starts at -100 so the first Update always differs from any slot number and reskins a slot at
    /// once.
    /// </summary>
    int index = -100;
    public bool btnState = false;
    float timer = 1;
    float rotateSpeed = 2;
    int fadeCount = 0;
    // Update is called once per frame
    void Update()
    {
        if (_loadIcon)
        {
            transform.Rotate(Vector3.up * -rotateSpeed, Space.World);
            for (int i = 0; i < _iconList.Length; i++)
            {
                _iconList[i].transform.LookAt(new Vector3(_iconList[i].transform.position.x, _iconList[i].transform.position.y, 550f));
            }

            if(btnState == false){  
	            // Finds the slot under the current angle. With 12 icons each slot spans 30
	            // degrees, so at y = 95, 95 / 30 = 3.17 and temp is 3.
	            int temp = (int)(transform.localEulerAngles.y / (360f/_iconList.Length));
	
	            if (temp != index)
	            {
	                index = temp;
	                int animalCount = Random.Range(0, RandomAnimalCount.Count);
	
	                SupportAnimationIcon icons = _iconList[index].GetComponent<SupportAnimationIcon>();
	                icons._symbol.material = null;
	                icons._symbol.mainTexture = Global.instanse.GetAnimalIconTexture(Global.instanse._animalLevelData[RandomAnimalCount[animalCount]]._type, 1, false);
	                icons._symbol.MakePixelPerfect();
	                
	                icons._medal.material = null;
	                // The medal path is built from the class number, so class 3 loads
	                // Texture/Block/blockL3.
	                icons._medal.mainTexture = Resources.Load("Texture/Block/blockL" + Global.instanse._animalLevelData[RandomAnimalCount[animalCount]]._class) as Texture;
	                icons._medal.MakePixelPerfect();
	            }
            }else{
	 			rotateSpeed = 3;
   	 			int temp = (int)(transform.localEulerAngles.y / (360f/_iconList.Length));
   	 			
   	 			if (temp != index)
	            {   
	                index = temp;
	            	// Wraps to the slot three behind the current one. With 12 icons and index 1,
	            	// index - 3 is -2, so slot 10 is used.
	            	if(index-3 <0){
	            		Vector3 _temp  = _iconList[_iconList.Length + (index-3)].transform.position;
		            	// The icon drifts 1 unit along x and 2 units up over 3 seconds while
		            	// AlphaChange starts its fade.
		            	iTween.MoveTo(_iconList[_iconList.Length  + (index-3)], new Vector3(_iconList[_iconList.Length  + (index-3)].transform.position.x + 1,_temp.y + 2,_iconList[_iconList.Length  + (index-3)].transform.position.z),3);
		            	SupportAnimationIcon icons = _iconList[_iconList.Length + (index-3)].GetComponent<SupportAnimationIcon>();
		            	icons.AlphaChange();
		            	fadeCount ++;
	            	}else{
	            		Vector3 _temp  = _iconList[index-3].transform.position;
	            		iTween.MoveTo(_iconList[index-3], new Vector3(_iconList[(index-3)].transform.position.x + 1,_temp.y + 2,_iconList[(index-3)].transform.position.z),3);
	            		SupportAnimationIcon icons = _iconList[(index-3)].GetComponent<SupportAnimationIcon>();
	            		icons.AlphaChange();
	            		fadeCount ++;
	            	}
	            }
			}

            // Once the fades exceed the icon count, fadeCount also rises every frame, so parents
            // is destroyed about 15 frames later.
            if(fadeCount > _iconList.Length)
            	fadeCount ++;
            
           	if(fadeCount > _iconList.Length + 15)
           		DestroyObject(parents);
        }
    }

    //서포트이미지 포지셔닝
	private IEnumerator positionAnimation(int i)
    {

        // 360 / _iconCount is integer division; with 12 icons each step is 30 degrees.
        float deg = (360 / _iconCount) * i;
        float radian = (deg * Mathf.PI) / 180;

        // A temporary GameObject holds the radius-50 point so its world position can be read. The
        // icon tweens in from there, then eases 1.5 units along x.
        Vector3 tgPotin = getCirclePos(radian, 50, 50, 0, 0);

        GameObject obj = new GameObject();
        obj.transform.localPosition = tgPotin;

        iTween.MoveFrom(_iconList[i], obj.transform.position, 1f);
        yield return new WaitForSeconds(0.5f);
        iTween.MoveTo(_iconList[i], new Vector3(obj.transform.position.x + 1.5f, _iconList[i].transform.position.y, _iconList[i].transform.position.z), 1f);
        yield return new WaitForSeconds(0.4f);

        yield return null;
    }
    
    void positioning()
    {
        // Icons are made children of this object, so the rotation applied in Update carries the
        // whole ring.
        _iconList = new GameObject[_iconCount];
        for (int i = 0; i < _iconCount; i++)
        {
            //반지름, 가로,세로, 원점좌표
            float deg = (360 / _iconCount) * i;
            float radian = (deg * Mathf.PI) / 180;
            int animalCount = Random.Range(0, RandomAnimalCount.Count);
            // Radius 200 on both axes around the local origin. For example, i = 3 gives 90 degrees
            // and the point (0, 40, 200).
            Vector3 tgPotin = getCirclePos(radian, 200f, 200f, 0, 0);

            GameObject AgentOBJECT = (GameObject)(NGUITools.AddChild(this.gameObject, _animationIcon));
            AgentOBJECT.transform.localPosition = tgPotin;

            SupportAnimationIcon icons = AgentOBJECT.GetComponent<SupportAnimationIcon>();
            icons._symbol.mainTexture = Global.instanse.GetAnimalIconTexture(Global.instanse._animalLevelData[RandomAnimalCount[animalCount]]._type, 1, false);
            icons._symbol.MakePixelPerfect();
            icons._medal.mainTexture = Resources.Load("Texture/Block/blockL" + Global.instanse._animalLevelData[RandomAnimalCount[animalCount]]._class) as Texture;
            icons._medal.MakePixelPerfect();
            _iconList[i] = AgentOBJECT;
        }
        // Set only after _iconList is full, so Update never reads a partly built list.
        _loadIcon = true;
    }

    /// <summary>
    /// Maps the angle onto the x-z plane at height 40: the cosine scaled by _wRadius gives x and
    /// the sine scaled by _hRadius gives z.
    /// </summary>
    private Vector3 getCirclePos(float _radian, float _hRadius, float _wRadius  /*반지름*/, float _cx, float _cy/*원점좌표*/)
    {
        float xPos =  _cx + _wRadius * Mathf.Cos(_radian);
        float yPos =  _cy + _hRadius * Mathf.Sin(_radian);

        return new Vector3(xPos, 40, yPos);
    }
}
