/*
 * Keeps the queue of animals a stage summons and the stacked row of UI icons that mirrors it.
 * Reflesh fills three lists from the equipped slots, an optional boss slot and boss-stage support
 * picks: animal info, attack counts and icon objects. CallFirstAnimal and CallNextAnimal take the
 * front entry and spawn an Animal for it. RemoveIcon drops or rotates the front icon and sets
 * BlockManager's animal-block request. An animal with DOUBLEATTACK goes back into the queue once
 * with count 1, and an animal whose type matches an equipped slot is stored for ComeBackAnimal to
 * add back at random.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AnimalManager : MonoBehaviour 
{
	/// <summary>
	/// Icon objects in the UI row; RefleshAnimalIcon draws index 0 as the active animal.
	/// </summary>
	List<GameObject> _animalIcon =new List<GameObject>();
	/// <summary>
	/// Animals still to be called, front first; each entry is paired by index with
	/// _animalAttackedCount.
	/// </summary>
	List<AnimalInfo> _callAnimalList = new List<AnimalInfo>();
	/// <summary>
	/// Attack count per queued animal, added and removed together with _callAnimalList: 0 for a
	/// fresh entry, 1 for a DOUBLEATTACK animal added back after its first turn.
	/// </summary>
	List<int> _animalAttackedCount = new List<int>();
	/// <summary>
	/// Filled by SetComeBackAnimal when an icon is dropped, and drained by ComeBackAnimal.
	/// </summary>
	public List<AnimalInfo> _comebackAnimalList = new List<AnimalInfo>();
	/// <summary>
	/// Base local Y of the icon row; Start sets 345 during the blueberry event.
	/// </summary>
	float animal_iconY = 360;
	
	public AnimalBlock objAnimalBlock;
	public GameObject objAnimaIcon;
	public EffectCall effectCall;
	public Animal _objAnimal;
	
	/// <summary>
	/// Set to false each time CallAnimalBlock spawns an AnimalBlock.
	/// </summary>
	[System.NonSerialized]
	public bool _endAction=false;
	
	private Animal _callAnimal;

	public GameObject _effectSmokeRun;				// 연기이펙트
	public GameObject _effectAttack;				//공격이펙트
	public GameObject _effectPoison;					// 맹독 이펙트
	public EffectPassiveSkill _effectPassiveSkill;
	/// <summary>
	/// Animal last taken from the queue; null before the first call and after the queue empties,
	/// which makes ComeBackAnimal call CallFirstAnimal.
	/// </summary>
	AnimalInfo _curCallAnimal;
	/// <summary>
	/// Attack count of the current animal; -1 once the queue is empty.
	/// </summary>
	int _curAnimalAttackedCount;
	/// <summary>
	/// Counts only icons made for equipped slots, not boss or support icons.
	/// </summary>
	int slotCount;
	float _iconTimer;
	List<GameObject> _comebackAnimalIcon = new List<GameObject>();

	/// <summary>
	/// Static handle set in Awake so other components can reach this manager.
	/// </summary>
	public static AnimalManager instanse=null;
	void Awake()
	{
		instanse=this;
	}
	// Use this for initialization
	IEnumerator Start () 
	{
		_curCallAnimal=null;

		if (Global._gameEventBlueberry)
		{
			animal_iconY=345;
		}

		// On boss stages, wait three frames and then until the support popup is gone, so
		// PopupSupport.selectId holds the picks before Reflesh reads them.
		if(Global.IsBossStage())
		{
			yield return null;
			yield return null;
			yield return null;

			while(PopupSupport.instance != null)
			{
				yield return null;
			}				
		} 

		Reflesh ();

		yield return null;
	}

	/// <summary>
	/// Plays each icon's color tween and then forgets the icons; the objects themselves are not
	/// destroyed here.
	/// </summary>
	public void RemoveAllICon()
	{
		foreach (GameObject go in _animalIcon)
		{
			TweenColor tween=go.GetComponent<TweenColor>();
			tween.Reset();
			tween.Play(true);
		}
		_animalIcon.Clear();
	}
	
	/// <summary>
	/// Spawns a friend-powered animal outside the queue, using the first level-data entry whose
	/// type matches; if none matches, index 0 is used.
	/// </summary>
	public void CallFriendAnimal(BlockType in_fpType)
	{
		effectCall.ReCallEffect ();
		
		Animal anim = Instantiate(_objAnimal) as Animal;
		int _type=0;
		for (int i=0; i<Global.instanse._animalLevelData.Length; i++)
		{
			if (in_fpType==Global.instanse._animalLevelData[i]._type)
			{
				_type=i;
				break;
			}
		}
		anim._info = Global.instanse._animalLevelData[_type];
		anim._friendBy = true;
		
		Transform objTransform = anim.transform;
		// Parenting under the game panel and then resetting the local transform puts the animal at
		// the panel origin at unit scale.
		objTransform.parent = BlockManager.instanse._panelGame.gameObject.transform;
		objTransform.localPosition = Vector3.zero;
		objTransform.localRotation = Quaternion.identity;
		objTransform.localScale = Vector3.one;
		anim.StartFriendPowerAttack();
	}

	/// <summary>
	/// Adds to the queue and icon lists without clearing them first; on a bonus stage it instead
	/// destroys every icon and leaves the queue lists untouched.
	/// </summary>
	public void Reflesh()
	{
		if(!Global.instanse._bonusStage)
		{
			int cnt = 0;
			foreach(AnimalSlotData slotInfo in Global.instanse._animalSlotData)
			{
				// A negative index marks an empty slot.
				if(slotInfo._index >= 0)
				{
					AnimalInfo info = Global.instanse._animalLevelData[slotInfo._index];
					_callAnimalList.Add(info);
					_animalAttackedCount.Add(0);
					
					GameObject icon=NGUITools.AddChild(UIManager.instanse._uiPanel.gameObject,objAnimaIcon);
					_animalIcon.Add(icon);
					
					icon.transform.localScale = Vector3.one*0.6f;
					// The first icon sits at (-270, Y, 0) and each later one steps right, up and
					// back, e.g. cnt=2 with Y=360 gives (-220, 440, 200).
					if (cnt==0)
					{
						icon.transform.localPosition = new Vector3(-270, animal_iconY, 0);
					}
					else
					{
						icon.transform.localPosition = new Vector3(-290+ cnt*35, animal_iconY+40+ cnt*20, 100+cnt*50);
					}
					
					UITexture uiTexture = icon.transform.FindChild("icon").GetComponent<UITexture>();
					uiTexture.mainTexture = Global.instanse.GetAnimalIconTexture(info._type, info._upgrade, false);
					uiTexture.MakePixelPerfect();
					uiTexture.material.renderQueue = uiTexture.material.renderQueue + 1; 
					
					// Scales the texture so its larger side becomes 80, e.g. a pixel-perfect
					// 160x120 becomes 80x60.
					float scale = uiTexture.transform.localScale.x;
					if (uiTexture.transform.localScale.y > scale)
					{
						scale = uiTexture.transform.localScale.y;
					}
					uiTexture.transform.localScale = uiTexture.transform.localScale / scale * 80;
					
					UISprite sprite = icon.transform.FindChild("imgBg").GetComponent<UISprite>();
					// When the list starts empty it holds cnt+1 icons here, so this is 1 for each
					// new icon; RefleshAnimalIcon assigns the final depths.
					sprite.depth=_animalIcon.Count-cnt;
					// The background sprite is picked by animal class, e.g. class 2 uses
					// "blockL2".
					sprite.spriteName = "blockL" + info._class;
					cnt++;
					slotCount++;
				}
			}
			//보스슬롯
			if(Global._bossSlot > 0 && Global._bossSlot <= Global._bossCount)
			{
				// Added only when _bossSlot lies between 1 and _bossCount; SetMonsterInfo fills in
				// the info.
				AnimalInfo info =new AnimalInfo();
	
				Global.instanse.SetMonsterInfo(ref info);
				_callAnimalList.Add(info);
				_animalAttackedCount.Add(0);
				
				GameObject icon=NGUITools.AddChild(UIManager.instanse._uiPanel.gameObject,objAnimaIcon);
				_animalIcon.Add(icon);
				
				icon.transform.localScale = Vector3.one*0.6f;
				if (cnt==0)
				{
					icon.transform.localPosition = new Vector3(-270, animal_iconY, 0);
				}
				else
				{
					icon.transform.localPosition = new Vector3(-290+ cnt*35, animal_iconY+40+ cnt*20, 100+cnt*50);
				}
				
				UITexture uiTexture = icon.transform.FindChild("icon").GetComponent<UITexture>();
				// The icon is loaded by slot number padded to three digits, e.g. slot 7 loads
				// "AnimalIcon/007".
				uiTexture.mainTexture = Resources.Load("AnimalIcon/" + string.Format("{0:D3}", Global._bossSlot)) as Texture;
				uiTexture.MakePixelPerfect();
				uiTexture.material.renderQueue = uiTexture.material.renderQueue + 1; 
				
				float scale = uiTexture.transform.localScale.x;
				if (uiTexture.transform.localScale.y > scale)
				{
					scale = uiTexture.transform.localScale.y;
				}
				uiTexture.transform.localScale = uiTexture.transform.localScale / scale * 80;
				
				UISprite sprite = icon.transform.FindChild("imgBg").GetComponent<UISprite>();
				sprite.depth=_animalIcon.Count-cnt;
				sprite.spriteName = "blockM";
				sprite.cachedTransform.localScale = new Vector3(127, 114, 1);
				cnt++;
			}
			//보스슬롯
			if(Global.IsBossStage())
			{
				// Up to three support picks; a negative id means that pick is empty.
				for(int iCount = 0; iCount < 3; iCount++)
				{
					if(PopupSupport.selectId[iCount] >= 0)
					{
						AnimalInfo info = Global.instanse._animalLevelData[PopupSupport.selectId[iCount]];
						_callAnimalList.Add(info);
						_animalAttackedCount.Add(0);
						
						GameObject icon=NGUITools.AddChild(UIManager.instanse._uiPanel.gameObject,objAnimaIcon);
						_animalIcon.Add(icon);
						
						icon.transform.localScale = Vector3.one*0.6f;
						if (cnt==0)
						{
							icon.transform.localPosition = new Vector3(-270, animal_iconY, 0);
						}
						else
						{
							icon.transform.localPosition = new Vector3(-290+ cnt*35, animal_iconY+40+ cnt*20, 100+cnt*50);
						}
						
						UITexture uiTexture = icon.transform.FindChild("icon").GetComponent<UITexture>();
						uiTexture.mainTexture = Global.instanse.GetAnimalIconTexture(info._type, info._upgrade, false);
						uiTexture.MakePixelPerfect();
						uiTexture.material.renderQueue = uiTexture.material.renderQueue + 1; 
						
						float scale = uiTexture.transform.localScale.x;
						if (uiTexture.transform.localScale.y > scale)
						{
							scale = uiTexture.transform.localScale.y;
						}
						uiTexture.transform.localScale = uiTexture.transform.localScale / scale * 80;
						
						UISprite sprite = icon.transform.FindChild("imgBg").GetComponent<UISprite>();
						sprite.depth=_animalIcon.Count-cnt;
						sprite.spriteName = "blockL" + info._class;
						cnt++;
					}
				}
			}
			
			RefleshAnimalIcon();
		}
		else
		{
			foreach (GameObject animalItem in _animalIcon)
			{
				Destroy(animalItem);
			}
			_animalIcon.Clear();
		}
	}
	
	 /// <summary>
	 /// Tweens every icon from where it is now to its place in the row. Only the front icon plays
	 /// its rotation tween and stays white; the others are tinted 0.7 grey. Spacing here is 45
	 /// rather than 35, so icon 1 slides from -255 to -245.
	 /// </summary>
	 void RefleshAnimalIcon()
	{
		int cnt=0;
		foreach (GameObject icon in _animalIcon)
		{
			TweenRotation tr=icon.GetComponent<TweenRotation>();
			if (cnt==0)
			{
				tr.Reset();
				tr.Play(true);
			}
			
			TweenPosition tp=icon.GetComponent<TweenPosition>();
			// Starting the tween from the current position makes removals and additions slide the
			// row instead of jumping.
			tp.from=icon.transform.localPosition;
			UITexture uiTexture = icon.transform.FindChild("icon").GetComponent<UITexture>();
			UISprite sprite = icon.transform.FindChild("imgBg").GetComponent<UISprite>();
			if (cnt==0)
			{
				uiTexture.color= Color.white;
				sprite.color= Color.white;
				tp.to = new Vector3(-270, animal_iconY, 0);
			}
			else
			{
				uiTexture.color= new Color(.7f,.7f,.7f,1);
				sprite.color=uiTexture.color;
				tp.to = new Vector3(-290+ cnt*45, animal_iconY+40+ cnt*20, 100+cnt*50);
			}
			sprite.depth=_animalIcon.Count-cnt;
			tp.Reset();
			tp.Play(true);
			cnt++;
		}
	}
	
	/// <summary>
	/// If the current animal has DOUBLEATTACK and has not attacked yet, its icon moves to the back
	/// to match the queue entry CallNextAnimal adds back. Otherwise the animal may be stored for
	/// comeback, and its icon fades out and leaves the list. Both paths request an animal block.
	/// </summary>
	void RemoveIcon()
	{
		if (_animalIcon.Count>0)
		{
			if (_curCallAnimal != null
				&& (_curCallAnimal._property == AnimalProperty.DOUBLEATTACK || _curCallAnimal._property2 == AnimalProperty.DOUBLEATTACK)
				&& _curAnimalAttackedCount==0)
			{
				GameObject obj=_animalIcon[0];
				BlockManager.instanse._requestAnimalBlock=true;
				_animalIcon.RemoveAt(0);
				_animalIcon.Add(obj);
			}
			else
			{
				GameObject tmpObj=_animalIcon[0];

				// Reads _curCallAnimal, so it must run before CallNextAnimal replaces it;
				// CallNextAnimal calls RemoveIcon first for this reason.
				SetComeBackAnimal();
	
				TweenColor tween=tmpObj.GetComponent<TweenColor>();
				tween.Reset();
				tween.Play(true);
				BlockManager.instanse._requestAnimalBlock=true;
				_animalIcon.RemoveAt(0);
			}
			RefleshAnimalIcon();
		}
	}
	
	/// <summary>
	/// Spawns the front animal without touching the icons; on an empty queue _curCallAnimal is left
	/// as it was.
	/// </summary>
	public void CallFirstAnimal()
	{
		if (_callAnimalList.Count > 0)
		{
			effectCall.ReCallEffect ();
			
			Animal anim = Instantiate(_objAnimal) as Animal;
			
			anim._info=_callAnimalList[0];
			Transform objTransform = anim.transform;
			objTransform.parent = BlockManager.instanse._panelGame.gameObject.transform;
			objTransform.localPosition = Vector3.zero;
			objTransform.localRotation = Quaternion.identity;
			objTransform.localScale = Vector3.one;
			
			_curCallAnimal = _callAnimalList[0];
			_callAnimalList.RemoveAt(0);
			
			
			anim.attackedCount = _animalAttackedCount[0];
			_curAnimalAttackedCount = _animalAttackedCount[0];
			
			_animalAttackedCount.RemoveAt(0);
		}
	}
	
	public void CallNextAnimal()
	{
		RemoveIcon();
		
		if (_curCallAnimal != null)
		{
			if (_curCallAnimal._property == AnimalProperty.DOUBLEATTACK || _curCallAnimal._property2 == AnimalProperty.DOUBLEATTACK)
			{
				if (_curAnimalAttackedCount==0)
				{
					// Adding it back with count 1 means its second turn ends without another add;
					// LevelManager is asked to make its block again.
					_callAnimalList.Add(_curCallAnimal);
					LevelManager.instanse.InsertAnimalToMake(_curCallAnimal._type);
					_animalAttackedCount.Add(_curAnimalAttackedCount+1);
				}
			}
		}
		
		if (_callAnimalList.Count > 0)
		{
			effectCall.ReCallEffect ();
			Animal anim = Instantiate(_objAnimal) as Animal;
			
			anim._info=_callAnimalList[0];
			Transform objTransform = anim.transform;
			objTransform.parent = BlockManager.instanse._panelGame.gameObject.transform;
			objTransform.localPosition = Vector3.zero;
			objTransform.localRotation = Quaternion.identity;
			objTransform.localScale = Vector3.one;
			
			_curCallAnimal = _callAnimalList[0];
			_callAnimalList.RemoveAt(0);
			
			
			anim.attackedCount = _animalAttackedCount[0];
			_curAnimalAttackedCount = _animalAttackedCount[0];
			
			_animalAttackedCount.RemoveAt(0);
		}
		else
		{
			// Marks that no animal is active, so a later ComeBackAnimal restarts the queue.
			_curCallAnimal = null;
			_curAnimalAttackedCount = -1;
		}
	}
	
	/// <summary>
	/// The sound plays before the type check, so a block type with no matching animal still plays
	/// audio but spawns nothing.
	/// </summary>
	public void CallAnimalBlock(Block in_block)
	{
		if (in_block._type==BlockType.blockHoonnasi)
		{
			Global.AudioPlay(Global.instanse._audioHunashi);
		}
		else
		{
			Global.AudioPlay(Global.instanse._audioAnimalBlock);
		}
		if (in_block._type==BlockType.eMonsterFriend)
		{
			_endAction = false;
			AnimalBlock animalBlock = Instantiate(objAnimalBlock) as AnimalBlock;
			
			Transform objTransform = animalBlock.transform;
			objTransform.parent = BlockManager.instanse._panelGame.gameObject.transform;
			objTransform.localPosition = Vector3.zero;
			objTransform.localRotation = Quaternion.identity;
			objTransform.localScale = Vector3.one;
			// Copies the block's world position and then records the resulting local position as
			// the start point.
			animalBlock._transform.position = in_block._transform.position;
			animalBlock._startPos = animalBlock._transform.localPosition;
			// Monster-friend blocks use the boss monster info instead of level data.
			AnimalInfo info =new AnimalInfo();
			Global.instanse.SetMonsterInfo(ref info);
			animalBlock._info=info;
			return;
		}
		foreach (AnimalInfo info in Global.instanse._animalLevelData)
		{
			if (info._type == in_block._type)
			{
				_endAction = false;
				AnimalBlock animalBlock = Instantiate(objAnimalBlock) as AnimalBlock;
				
				Transform objTransform = animalBlock.transform;
				objTransform.parent = BlockManager.instanse._panelGame.gameObject.transform;
				objTransform.localPosition = Vector3.zero;
				objTransform.localRotation = Quaternion.identity;
				objTransform.localScale = Vector3.one;
				animalBlock._transform.position = in_block._transform.position;
				animalBlock._startPos = animalBlock._transform.localPosition;
				animalBlock._info=info;
				return;
			}
		}
	}

	public void ComeBackAnimal()
	{
		if(_comebackAnimalList.Count > 0)
		{
			// Random.Range with int arguments excludes the upper bound, so any index in the list
			// can be picked.
			int _randA=UnityEngine.Random.Range(0,_comebackAnimalList.Count);
			Debug.Log(_randA);
			Debug.Log(_comebackAnimalList.Count+"asjkldfjaklsjdkfl");
			AnimalInfo info = _comebackAnimalList[_randA];
			_comebackAnimalList.RemoveAt(_randA);

			// A null entry is still removed from the comeback list, but nothing is queued for it.
			if(info != null)
			{
				_callAnimalList.Add(info);
				_animalAttackedCount.Add(0);
				LevelManager.instanse.InsertAnimalToMake(info._type);

				GameObject icon=NGUITools.AddChild(UIManager.instanse._uiPanel.gameObject,objAnimaIcon);
				_animalIcon.Add(icon);

				icon.transform.localScale = Vector3.one*0.6f;
				// Places the icon from the slot count minus the picked index, e.g. 4 slots and
				// pick 1 give _idx 3 and (-185, Y+100, 250); RefleshAnimalIcon then tweens it into
				// its row place.
				int _idx = Global.instanse._animalSlotData.Length - _randA;

				if (_randA == 0)
				{
					icon.transform.localPosition = new Vector3(-270, animal_iconY, 0);
				}
				else
				{
					icon.transform.localPosition = new Vector3(-290+ _idx*35, animal_iconY+40+ _idx*20, 100+_idx*50);
	
				}

				UITexture uiTexture = icon.transform.FindChild("icon").GetComponent<UITexture>();
				uiTexture.mainTexture = Global.instanse.GetAnimalIconTexture(info._type, info._upgrade, false);
				uiTexture.MakePixelPerfect();
				uiTexture.material.renderQueue = uiTexture.material.renderQueue + 1; 

				float scale = uiTexture.transform.localScale.x;
				if (uiTexture.transform.localScale.y > scale)
				{
					scale = uiTexture.transform.localScale.y;
				}
				
				uiTexture.transform.localScale = uiTexture.transform.localScale / scale * 80;

				UISprite sprite = icon.transform.FindChild("imgBg").GetComponent<UISprite>();
				sprite.depth=_animalIcon.Count-_idx;
				sprite.spriteName = "blockL" + info._class;
	
			}
			RefleshAnimalIcon();
		}
		
		// Starts calling again if the queue had run out.
		if (_curCallAnimal == null)
		{
			CallFirstAnimal();
		}
	}

	/// <summary>
	/// Adds _curCallAnimal once for each equipped slot whose level-data entry has the same type, so
	/// animals from the boss slot or support picks are only stored if an equipped slot shares their
	/// type. _curCallAnimal must be non-null when any slot is equipped.
	/// </summary>
	void SetComeBackAnimal()
	{
		foreach(AnimalSlotData slotInfo in Global.instanse._animalSlotData)
		{
			if(slotInfo._index >= 0)
			{
				AnimalInfo info = Global.instanse._animalLevelData[slotInfo._index];
				if (_curCallAnimal._type == info._type)
				{
					Debug.Log("Info_type =="+info._type);
					Debug.Log("_curCallAnimal_type ==" + _curCallAnimal._type);
					_comebackAnimalList.Add(_curCallAnimal);
				}
	
			}
		}
	}
}
