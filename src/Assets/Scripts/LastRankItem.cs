/*
 * Fills in one ranking row in stages across frames: name and message, then the best animal's icon,
 * then the photo downloaded from _url. Animated icons go through AnimalMotion when the level data
 * says the animal has motion. Update deactivates the row after it stays above y 2 or below y -2
 * for over half a second, registering it in PopupLastWeekRanking's hide set. OnDestroy frees the
 * downloaded texture.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LastRankItem : MonoBehaviour
{
	public UITexture _rankMedal;
	public UILabel textGrade;
	public UILabel textScore;
	[System.NonSerialized]
	public BlockType bestAnimal;
	private Transform _transform;

	public UITexture textureAnimal;
	public UISprite	textureMedal;
	
	public UISysFontLabel textMessage;
	public UISysFontLabel _name =null;
	public UITexture _photo =null;

	public bool myRank;
	[System.NonSerialized]
	public string _url;
	
	[System.NonSerialized]
	public string _userName;
	
	[System.NonSerialized]
	public string _userMessage;
	
	bool _loadData;
	
	Texture _photoTexture = null;
	
	public int _upgrade = 0;
	
	IEnumerator Start()
	{
		// Waiting one frame lets fields set right after the row is created, such as _userName,
		// bestAnimal and _url, be in place before they are read.
		yield return null;
		
		if(_userName!=null&&_userName.Length>0)
		{
			_name.Text = _userName;
			yield return null;
			yield return null;
		}
		
		if(_userMessage!=null&&_userMessage.Length>0)
		{
			textMessage.Text = _userMessage;
			yield return null;
			yield return null;
		}
		
		yield return null;
		
		if(bestAnimal == BlockType.blockRabbit1 || bestAnimal == BlockType.blockCat1 
			 || bestAnimal == BlockType.blockMouse1 || bestAnimal == BlockType.blockDog1 
			 || bestAnimal == BlockType.blockPig1 || bestAnimal ==	BlockType.blockSumi1 || bestAnimal == BlockType.resqueAnimal1
			 || bestAnimal == BlockType.resqueAnimal2 || bestAnimal == BlockType.resqueAnimal3 || bestAnimal==BlockType.eItemBlueberry)
		{
			// Finds the animal's entry in the level data by type. Its motion flag chooses between
			// animated frames through AnimalMotion and a static icon, and a leftover AnimalMotion
			// is removed in the static case.
			int animalIndex = -1;
			for(int i=0; i < Global.instanse._animalLevelData.Length; ++i)
			{
				if(bestAnimal == Global.instanse._animalLevelData[i]._type)
				{
					animalIndex = i;
					break;
				}
			}
			
			
			textureAnimal.material = null;
			if(Global.instanse._animalLevelData[animalIndex]._hasMotion)
			{
				AnimalMotion am = textureAnimal.gameObject.GetComponent<AnimalMotion>();
				if(am == null)
				{	
					am = textureAnimal.gameObject.AddComponent<AnimalMotion>();
				}
				am.Init(textureAnimal, Global.instanse.GetAnimalIconTextureName(bestAnimal, _upgrade, true), Global.instanse._animalLevelData[animalIndex]._iconMotionCount,
					Global.instanse._animalLevelData[animalIndex]._iconPingpong, Global.instanse._animalLevelData[animalIndex]._iconMotionInterval);
			}
			else
			{
				AnimalMotion am = textureAnimal.gameObject.GetComponent<AnimalMotion>();
				if(am != null)
				{
					Destroy(am);
				}
				
				textureAnimal.mainTexture = Global.instanse.GetAnimalIconTexture(bestAnimal, _upgrade, true);
			}
			textureAnimal.MakePixelPerfect();
		}
		
		yield return null;
		
	
		// The image coroutine is stepped by hand so its yields pass through, and its last Current
		// is taken as the downloaded texture.
		IEnumerator e = DataManager.WWW_LoadImage (_url);
		while (e.MoveNext())
			yield return e.Current;

		if(e.Current!=null)
		{
			_photoTexture = e.Current as Texture;
			_photo.material = null;
			_photo.mainTexture = (Texture2D)_photoTexture;
			
			_photo.color = Color.white;			
		}

	}
	
	float shotStart = -1.8f;
	
	float hideTimer;
	void Update(){
		if (transform.position.y > 2){
			hideTimer+=Time.deltaTime;
			// Deactivates only after more than 0.5 s out of band, and only when _itemHideSet.Add
			// returns true. Coming back inside the band resets the timer.
			if (hideTimer > 0.5f && PopupLastWeekRanking.instance._itemHideSet.Add(gameObject)){
				gameObject.SetActiveRecursively(false);
			}
		}
		else if (transform.position.y < (-2))
		{
			hideTimer+=Time.deltaTime;
			if (hideTimer > 0.5f && PopupLastWeekRanking.instance._itemHideSet.Add(gameObject))
			{
				gameObject.SetActiveRecursively(false);
			}
		}
		else
			hideTimer = 0;
	}
	
	void OnDestroy()
	{
		// The downloaded texture belongs to this row and is released with it.
		if(_photoTexture!=null)
		{
			Destroy(_photoTexture);
		}
	}
}
