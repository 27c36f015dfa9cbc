using UnityEngine;

public class MonsterItem : MonoBehaviour
{

	public UITexture _textureUp;
	public UILabel _animalName;
	[System.NonSerialized]
	public int _index;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	void OnBtn ()
	{
		// A negative _index means there is no monster, so the button does nothing.
		if (_index >= 0) {
			TopUIManager.instance.OpenMonsterDetailWindow (_index, _textureUp);
		}
	}
	
	void OnDestroy ()
	{
	}
}
