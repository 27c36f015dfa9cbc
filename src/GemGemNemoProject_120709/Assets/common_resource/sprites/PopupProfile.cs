/*
 * Fills a profile popup from the UserProfile stored in _profile: display name, best score, best
 * animal with its class badge, and the last monster reached. Start does all the layout in one
 * pass. Japanese fonts and titles are applied first, then the score data decides which widgets
 * stay and which are destroyed. The photo loads separately through ActionLoad and CoLoad, and
 * OnDestroy frees the downloaded texture.
 */
using UnityEngine;
using System.Collections;

public class PopupProfile : PopupBase
{
	public UILabel _monsterName;
	public UILabel _animalName;
	public UITexture _monster;
	public UITexture _animal;
	public UITexture _myPhoto;
	public UISysFontLabel _name;
	public UILabel _bestScore;
	public UILabel _title;
	public UILabel _bestScoreTitle;
	public UILabel _ourTitle;
	public UILabel _enemyTitle;
	public UITexture _animalClass;
	Texture _photoTexture;
	public UIButtonPoko _btnPoko;
	
	/// <summary>
	/// Not serialized, so whoever opens the popup must assign it before Start runs. Start
	/// dereferences it without a null check.
	/// </summary>
	[System.NonSerialized]
	public UserProfile _profile;
	
	void Start()
	{
		transform.localPosition = new Vector3(0, 0, -50);
		PopupBaseStart(true);
		// The Poko button is kept, with a pulse scale and speed, only on the player's own profile.
		// Any other member's profile loses it.
		if(_profile._memberNo == DataManager._instance._myProfile._memberNo)
		{
			_btnPoko._scale = 0.08f;
			_btnPoko._scaleSpeed = 10;
		}
		else
			Destroy(_btnPoko.gameObject);
		
		// Japanese swaps in the shadow and title fonts, tightens the spacing and writes the titles
		// directly, instead of using the localized strings.
		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			_animalName.font = Global.instanse._shadowFont_j;
			_animalName.SpacingX = -5;
			_animalName.cachedTransform.localScale = new Vector3(28, 28, 1);
			
			_monsterName.font = Global.instanse._shadowFont_j;
			_monsterName.SpacingX = -5;
			_monsterName.cachedTransform.localScale = new Vector3(28, 28, 1);
			
			_ourTitle.font = Global.instanse._shadowFont_j;
			_enemyTitle.font = Global.instanse._shadowFont_j;
			_bestScoreTitle.font = Global.instanse._shadowFont_j;
			
			_title.font = Global.instanse._titleFont_j;
			_title.SpacingX = -5;
			_title.text = "プロフィール";
			_bestScoreTitle.text = "ベストスコア";
			_ourTitle.text = "ベストアニマル";
			_enemyTitle.text = "最後のモンスター";
			// Reads the label text as it stands at this point, before the animal name is assigned
			// further down. For example, 12 characters shrinks the label to 22, and 14 or more
			// shrinks it to 20.
			if(_animalName.text.Length > 10 && _animalName.text.Length < 14)
			{
				_animalName.cachedTransform.localScale = new Vector3(22, 22, 1);
			}
			else if(_animalName.text.Length >= 14)
			{
				_animalName.cachedTransform.localScale = new Vector3(20, 20, 1);
			}
			
		}
		else
		{
			if(_animalName.text.Length > 11 && _animalName.text.Length < 14)
			{
				_animalName.cachedTransform.localScale = new Vector3(28, 28, 1);
			}
			else if(_animalName.text.Length >= 14)
			{
				_animalName.cachedTransform.localScale = new Vector3(22, 22, 1);
			}
		}
		
		_name.Text = _profile._displayName;
		// The displayed score prefers _totalScore over _score and falls back to "0". N0 adds group
		// separators, so 1234567 shows as "1,234,567".
		if(_profile._totalScore != null)
			_bestScore.text = string.Format("{0:N0}", _profile._totalScore._score);
		else if(_profile._score != null)
			_bestScore.text = string.Format("{0:N0}", _profile._score._score);
		else
			_bestScore.text = "0";
		
		// The animal and monster come from _score first, which is the opposite priority from the
		// displayed score. With neither score present, all animal and monster widgets are
		// destroyed and Start ends early.
		GameScore _gameScore = null;
		if(_profile._score != null)
			_gameScore = _profile._score;
		else if(_profile._totalScore != null)
			_gameScore = _profile._totalScore;
		else
		{
			Destroy(_animalClass.gameObject);
			Destroy(_animal.gameObject);
			Destroy(_animalName.gameObject);
			Destroy(_monster.gameObject);
			Destroy(_monsterName.gameObject);
			return;
		}		
		
		// Only a _bestAnimal value above 100 shows an animal. Otherwise the three animal widgets
		// are removed.
		if((int)_gameScore._bestAnimal > 100)
		{
			// -1 is passed for the player's own profile. Other members pass their stored best
			// animal level into the texture lookup.
			int _massNo = -1;
			if(_profile._memberNo != DataManager._instance._myProfile._memberNo)
			{
				_massNo = _gameScore._bestAnimalLevel;
			}
			
			// If no entry in _animalLevelData matches the type, _index stays 0 and the first
			// entry's motion settings are used.
			int _index = 0;
			for(int i = 0;i < Global.instanse._animalLevelData.Length;i ++)
			{
				if(_gameScore._bestAnimal == Global.instanse._animalLevelData[i]._type)
				{
					_index = i;
					break;
				}
			}
			
			if(Global.instanse._animalLevelData[_index]._hasMotion == true)
			{
				AnimalMotion _mot = _animal.gameObject.GetComponent<AnimalMotion>();
				if(_mot == null)
					_mot = _animal.gameObject.AddComponent<AnimalMotion>();
				
				_mot.Init( 		_animal, 
								Global.instanse.GetAnimalTextureName(_gameScore._bestAnimal ,_massNo), 
								Global.instanse._animalLevelData[_index]._motionCount, 
								Global.instanse._animalLevelData[_index]._pingpong, 
								Global.instanse._animalLevelData[_index]._motionInterval, 
								2f, 0);
			}
			else
			{
				AnimalMotion _mot = _animal.gameObject.GetComponent<AnimalMotion>();
				if(_mot != null)
					Destroy(_mot);
				
				_animal.mainTexture = Global.instanse.GetAnimalTexture(_gameScore._bestAnimal,_massNo);
			}
			// Sets the native texture size first, then shrinks it to 65%.
			_animal.MakePixelPerfect();
			_animal.cachedTransform.localScale *= 0.65f;
			
			for(int i = 0 ; i < Global.instanse._animalLevelData.Length ; i++)
			{
				if(Global.instanse._animalLevelData[i]._type == _gameScore._bestAnimal)
				{
					// The animal name string is found by offsetting from eItem_Animal_MidJump_1 by
					// the table index, so the string order must match _animalLevelData.
					_animalName.text = Global.instanse.GetString(EString.eItem_Animal_MidJump_1 + i);
					// The class numbers map in reverse: class 1 uses the lv4 badge and class 4
					// uses lv1. Only lv1 gets the wider 81x56 scale. Any other class leaves the
					// badge unchanged.
					if(Global.instanse._animalLevelData[i]._class == 1)
					{
						_animalClass.mainTexture = Resources.Load("Texture/Public/lv4") as Texture;
						_animalClass.transform.localScale = new Vector3(52,50,1);
					}
					else if(Global.instanse._animalLevelData[i]._class == 2)
					{
						_animalClass.mainTexture = Resources.Load("Texture/Public/lv3") as Texture;
						_animalClass.transform.localScale = new Vector3(52,50,1);
					}
					else if(Global.instanse._animalLevelData[i]._class == 3)
					{
						_animalClass.mainTexture = Resources.Load("Texture/Public/lv2") as Texture;
						_animalClass.transform.localScale = new Vector3(52,50,1);
					}
					else if(Global.instanse._animalLevelData[i]._class == 4)
					{
						_animalClass.mainTexture = Resources.Load("Texture/Public/lv1") as Texture;
						_animalClass.transform.localScale = new Vector3(81,56,1);
					}
					break;
				}
			}
		}
		else
		{
			Destroy(_animalClass.gameObject);
			Destroy(_animal.gameObject);
			Destroy(_animalName.gameObject);
		}
		if(_gameScore._enemyKillCount > 0)
		{
			// The kill count names both the texture and the string. For example, 7 loads
			// "Texture/Boss/007" and the string eMonster_01 + 6.
			string _strTextureName = string.Format("{0:D3}",_gameScore._enemyKillCount);
			_monster.mainTexture = Resources.Load("Texture/Boss/" + _strTextureName) as Texture;
			_monster.MakePixelPerfect();
			_monster.cachedTransform.localScale *= 0.9f;
			_monsterName.text = Global.instanse.GetString(EString.eMonster_01 + (_gameScore._enemyKillCount - 1));
		}
		else
		{
			Destroy(_monster.gameObject);
			Destroy(_monsterName.gameObject);
		}	
		
	}
	
	IEnumerator CoLoad()
    {
		// Steps the loader enumerator by hand and re-yields each value, so the loader's waits run
		// inside this coroutine. Its last Current is taken as the texture, and a null result
		// leaves the photo untouched.
		IEnumerator _iter = DataManager.WWW_LoadImage(_profile._photoURL);
		while(_iter.MoveNext())
		{
			yield return _iter.Current;
		}
        if(_iter.Current != null)
		{
			_photoTexture = _iter.Current as Texture;			
			_myPhoto.material = null;
			_myPhoto.mainTexture = (Texture2D)_photoTexture;
			_myPhoto.color = Color.white;
		}
    }
    
   	void ActionLoad()
	{
		StartCoroutine(CoLoad());
	}
	
	void OnDestroy()
	{
		// The downloaded texture is owned by this popup. It is destroyed here with asset
		// destruction allowed, so it does not outlive the popup.
		if(_photoTexture != null)
			DestroyImmediate(_photoTexture, true);
	}
	
	void BtnList()
	{
		TopUIManager.instance.OpenPopupMonsterList();
	}	
	
	void BtnOk()
	{
		PopupBaseDestroy(false);
	}	
	
	void Update()
	{
		
	}
}
