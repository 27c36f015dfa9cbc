/*
 * Shows a detail popup for one entry of the animal table, or of the monster table when the static
 * _isMonster flag is set, chosen by the static _selectIndex, which callers must set before the
 * popup is created because Awake reads it at once. Start sets fonts, button state, textures and
 * the popup's depth from those flags and from whichever other popups are open, then calls Reflesh
 * to fill in the stats text. A purchase runs BtnBuy, then a confirm message whose yes calls
 * StartBuy, which queues a server command; its callback writes the returned upgrade into the
 * shared animal table and refreshes the list popup. Choosing a monster sends its slot number and,
 * on success, stores it in Global._bossSlot.
 */
using UnityEngine;
using System.Collections;
using System;


/// <summary>
/// Shape of the JSON reply to the buy command: ano is matched against an animal's type, and upg
/// becomes that animal's upgrade level.
/// </summary>
public class Protocol_BuyAnimal
{
	public int ano;
	public int upg;
}

public class PopupAnimalDetail : PopupBase
{
	public UILabel _title;
	public UILabel _animalName;
	public UILabel _info;
	public UILabel _upgrade;
	public UISysFontLabel _description;
	
	public UITexture _simbol;
	public UITexture _animal;
	public UITexture _block;
	public UITexture _level;
	public UITexture _ground;
	
	/// <summary>
	/// Index into the animal or monster table. Monster code compares _selectIndex+1 with
	/// Global._bossSlot, so slots are counted from one.
	/// </summary>
	[NonSerialized]
	public static int _selectIndex;
	
	private AnimalInfo _data;
	
	//ボスバージョン追加
	private AnimalInfo _mData;
	
	public UISprite _btnText;
	public UISprite _btnBg;
	public GameObject _btnOk;
	public UIButtonPoko _btnOk2;
	public GameObject _btnBuy;
	public UILabel _animalPrice;
	public UITexture _spriteGift;
	public UISlider _bossClearValue;
	public GameObject _bossGroup;
	public UILabel _currKey;
	
	/// <summary>
	/// When true the popup shows an entry from _monsterData, and the level badge and buy button are
	/// destroyed.
	/// </summary>
	[NonSerialized]
	public static bool _isMonster;
	
	
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so other code can tell whether a detail popup is
	/// open.
	/// </summary>
	static public PopupAnimalDetail _instance = null;
	
	
	/// <summary>
	/// Kept from BtnBuy so that CommandDelegate_Buy can end the confirm message once the server
	/// answers.
	/// </summary>
	PopupMessage _popup;
	void Awake()
	{
		_instance = this;

		// This read happens even in monster mode, so the animal table must have an entry at
		// _selectIndex.
		_data = Global.instanse._animalLevelData[_selectIndex];
		
		GameObject.DestroyImmediate(_spriteGift);
	}

	void OnDestroy()
	{
		// If the tutorial is using the animal buy, closing this popup flags the tutorial's summons
		// step as ended.
		if(Global.instanse._tutorialAnimalBuy_Use)
		{
			TutorialMenu._endSummons = true;
		}
		_instance = null;
	}
	
	void Start()
	{
		//ボス
		if(_isMonster)
		{
			// The monster entry is built into a new AnimalInfo, which SetMonsterInfo fills through
			// the ref parameter.
			_mData = new AnimalInfo();
			Global.instanse.SetMonsterInfo(ref _mData,_selectIndex);
			_title.text = "MONSTER";
			_title.cachedTransform.localPosition = new Vector3(-30,_title.cachedTransform.localPosition.y,_title.cachedTransform.localPosition.z);
		}

		//フォント差し替え
		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			_title.font = Global.instanse._titleFont_j;
			_animalName.font = Global.instanse._shadowFont_j;
			_animalName.SpacingX = -5;
			_info.font = Global.instanse._shadowFont_j;
			
			_title.text = "アニマル";
			if(_isMonster)
			{
				_title.text = "モンスター";
			}
			_title.MakePixelPerfect();
			_title.SpacingX = -5;
			
			// The entry at Global._bossCount gets an ok label instead of equip, matching the
			// boss-clear view set up further down.
			if(Global._bossCount == _selectIndex)
			{
				_btnText.spriteName = "ok_j";
				_btnText.MakePixelPerfect();
			}
			else
			{
				_btnText.spriteName = "equip_j";
				_btnText.MakePixelPerfect();
				_btnText.cachedTransform.localScale *= 1.3f;
			}
		}
		else
		{
			//ボス
			if(Global._bossCount == _selectIndex)
			{
				_btnText.spriteName = "ok_e";
				_btnText.MakePixelPerfect();
			}
			else
			{
				_btnText.spriteName = "equip_e";
				_btnText.MakePixelPerfect();
				_btnText.cachedTransform.localScale *= 1.2f;
			}
		}
		
		
		//ボス
		if(_isMonster)
		{
			Destroy(_level);
			Destroy(_btnBuy);
			
			// There are three cases. The entry at _bossCount shows key progress and a close
			// button. The entry already in the slot gets a greyed, unclickable button. Any other
			// entry selects itself through BtnClick, but is greyed too while no slot is set
			// (negative).
			if(Global._bossCount == _selectIndex)
			{
				_block.gameObject.SetActive(false);
				_simbol.gameObject.SetActive(false);
				_info.gameObject.SetActive(false);
				_btnOk2.functionName = "BtnClose";
				_bossClearValue.gameObject.SetActive(true);
				_bossGroup.gameObject.SetActive (true);
				// Shows keys held over keys needed for that monster, for example 3/10.
				_currKey.text = Global._bossKeyCount+"/"+Global.instanse._monsterData[Global._bossCount]._key;
			}
			else if(Global._bossSlot == _selectIndex+1)
			{
				_btnOk.collider.enabled = false;
				_btnBg.color = new Color(0.7f,0.7f,0.7f);
				_btnText.color = new Color(0.7f,0.7f,0.7f);
			}
			else
			{
				if(Global._bossSlot < 0)
				{
					_btnOk.collider.enabled = false;
					_btnBg.color = new Color(0.7f,0.7f,0.7f);
					_btnText.color = new Color(0.7f,0.7f,0.7f);
				}
				_btnOk2.functionName = "BtnClick";
			}
			
			// With the buy button gone, the OK button is moved to the centre.
			Vector3 temp = _btnOk.transform.localPosition;
			temp.x = 0;
			_btnOk.transform.localPosition = temp;
			
			_ground.mainTexture = Resources.Load("Texture/UI/monsterBg") as Texture;
			
			// If _index is -1, the name comes from the entry's own name fields for the current
			// language. Otherwise it is looked up as a string at a fixed EString base plus _index.
			if(Global.instanse._monsterData[_selectIndex]._index == -1)
			{
				if(Global.currLang == CurrLang.eJapan)
				{
					_animalName.text = Global.instanse._monsterData[_selectIndex]._nameJ;
				}
				else
				{
					_animalName.text = Global.instanse._monsterData[_selectIndex]._name;
				}
			}
			else
			{
				_animalName.text = Global.instanse.GetString((EString)419 + Global.instanse._monsterData[_selectIndex]._index);
			}
			_block.mainTexture = Resources.Load("Texture/Block/blockM") as Texture;
			_block.transform.localScale = new Vector3(89,88,1)*1.2f;
		}
		else
		{
			// The OK button stays usable only for an owned animal (upgrade at least 1) while no
			// invite popup is open. Otherwise its collider is disabled and it is tinted grey.
			if(_data._upgrade >= 1 && PopupInvite.instance == null)
			{
			}		
			else
			{
				_btnOk.collider.enabled = false;
				_btnBg.color = new Color(0.7f,0.7f,0.7f);
				_btnText.color = new Color(0.7f,0.7f,0.7f);
			}
			
			// An animal with zero or negative cost has no buy button, so OK is centred.
			if(_data._cost <= 0) 
			{
				Destroy(_btnBuy);
				Vector3 temp = _btnOk.transform.localPosition;
				temp.x = 0;
				_btnOk.transform.localPosition = temp;
			}
			else
			{
				_animalPrice.text = _data._cost.ToString();
			}
			

			_animalName.text = Global.instanse.GetString((EString)218 + _selectIndex);
			
			// The texture name ends with the class number; for example, class 2 loads blockL2.
			_block.mainTexture = Resources.Load("Texture/Block/blockL" + _data._class) as Texture;
			_block.transform.localScale = new Vector3(89,88,1)*1.2f;
			
			// Classes 1 to 4 map to lv4 down to lv1. Any other class keeps whatever texture _level
			// already had.
			if(_data._class == 1)
			{
				_level.mainTexture = Resources.Load("Texture/Public/lv4") as Texture;
			}
			else if(_data._class == 2)
			{
				_level.mainTexture = Resources.Load("Texture/Public/lv3") as Texture;
			}
			else if(_data._class == 3)
			{
				_level.mainTexture = Resources.Load("Texture/Public/lv2") as Texture;
			}
			else if(_data._class == 4)
			{
				_level.mainTexture = Resources.Load("Texture/Public/lv1") as Texture;
				_level.MakePixelPerfect();
			}
		}

		Reflesh();
		
		// The first open popup found in this order decides the depth. The popup sits 50 units in
		// front of the invite or upgrade shop popup, or else at a fixed z for the tutorial, the
		// result popup, the item shop or the default case.
		if(PopupInvite.instance != null)
		{
			transform.localPosition = PopupInvite.instance.transform.localPosition + new Vector3(0,0,-50);
		}
		else if(PopupUpgradeShopN._instance != null)
		{
			transform.localPosition = PopupUpgradeShopN._instance.transform.localPosition + new Vector3(0,0,-50);
		}
		else if(TutorialMenu._tutorial)
		{
			transform.localPosition = new Vector3(0,0,-131);
		}
		else if(PopupResult.instanse != null)
		{
			transform.localPosition = new Vector3(0,0,680);
		}
		else if(PopupItemShopN._instance != null)
		{
			transform.localPosition = new Vector3(0,0,-260);
		}
		else
		{
			transform.localPosition = new Vector3(0,0,-170);
		}
		
		PopupBaseStart(true);
	}
	
	/// <summary>
	/// Fills the info label, upgrade badge and description from the monster or animal entry. It is
	/// called again after a purchase so the new upgrade shows.
	/// </summary>
	void Reflesh()
	{
		//ボス
		if(_isMonster)
		{
			_info.text = PopupUpgradeShopN.GetAnimalInfoString(_mData,false);
			
			if(_mData._upgrade > 1)
			{
				_upgrade.gameObject.SetActiveRecursively(true);
				_upgrade.text = _mData._upgrade.ToString();
			}
			else
			{
				_upgrade.gameObject.SetActiveRecursively(false);
			}
			
			// The gain at the next level is found by raising _upgrade by one, reading
			// GetAnimalPower, restoring _upgrade and subtracting the current power. For example,
			// powers of 120 and 100 put 20 into the [0] slot. The decrement must come before the
			// second call, or the entry would be left one level higher.
			if(_mData._upgrade > 1)
			{
				string temp = Global.instanse.GetString(EString.eAnimalPowerInfo);
				_mData._upgrade++;
				int a = (int)Global.GetAnimalPower(_mData,0);
				_mData._upgrade--;
				a -= (int)Global.GetAnimalPower(_mData,0);
				temp = temp.Replace("[0]",a.ToString());
				_description.Text = Global.GetAnimalInfo(_mData)+"\n"+temp;
			}
			else
			{
				_description.Text = Global.GetAnimalInfo(_mData);
			}
			
			_simbol.color = Color.white;
			_animal.color = Color.white;
		}
		else
		{
			_info.text = PopupUpgradeShopN.GetAnimalInfoString(_data,false);
			
			if(_data._upgrade > 1)
			{
				_upgrade.gameObject.SetActiveRecursively(true);
				_upgrade.text = _data._upgrade.ToString();
			}
			else
			{
				_upgrade.gameObject.SetActiveRecursively(false);
			}
			
			// Same one-level-up power difference as the monster branch, but applied to the shared
			// table entry, which is restored before the subtraction.
			if(_data._upgrade > 1)
			{
				string temp = Global.instanse.GetString(EString.eAnimalPowerInfo);
				_data._upgrade++;
				int a = (int)Global.GetAnimalPower(_data,0);
				_data._upgrade--;
				a -= (int)Global.GetAnimalPower(_data,0);
				temp = temp.Replace("[0]",a.ToString());
				_description.Text = Global.GetAnimalInfo(_data)+"\n"+temp;
			}
			else
			{
				_description.Text = Global.GetAnimalInfo(_data);
			}
			
			// Unowned animals are drawn as half-transparent black silhouettes, unless the invite
			// popup is open.
			if(_data._upgrade > 0 || PopupInvite.instance != null)
			{
				_simbol.color = Color.white;
				_animal.color = Color.white;
			}
			else 
			{
				_simbol.color = new Color(0,0,0,0.5f);
				_animal.color = new Color(0,0,0,0.5f);
			}
		}
	}
	
	void ActionLoad()
	{
		_simbol.material = null;
		_animal.material = null;
		//ボス
		if(_isMonster)
		{
			if(Global.instanse._monsterData[_selectIndex]._index == -1)
			{
				// Monster art uses three-digit numbers counted from one; for example, _selectIndex
				// 4 loads Texture/Boss/m005. When _index is set, the file is named from _index+1
				// with no m prefix.
				_animal.mainTexture = Resources.Load("Texture/Boss/m"+string.Format("{0:D3}",_selectIndex+1)) as Texture;
			}
			else
			{
				_animal.mainTexture = Resources.Load("Texture/Boss/"+string.Format("{0:D3}",Global.instanse._monsterData[_selectIndex]._index+1)) as Texture;
			}
			_animal.cachedTransform.localScale = new Vector3(160,160,160);
			_simbol.mainTexture = Resources.Load("AnimalIcon/"+string.Format("{0:D3}",_selectIndex+1)) as Texture;
		}
		else
		{
			// Animals with motion get an AnimalMotion component, reused if one is already present,
			// that runs their frames. Without motion, any leftover component is removed and a
			// still texture is set. The icon below follows the same pattern.
			if(_data._hasMotion)
			{
				//モーションあり
				AnimalMotion temp = _animal.gameObject.GetComponent<AnimalMotion>();
				if(temp == null)
				{
					temp = _animal.gameObject.AddComponent<AnimalMotion>();
				}
				temp.Init(_animal,Global.instanse.GetAnimalTextureName(_data._type,_data._upgrade),_data._motionCount,_data._pingpong,_data._motionInterval,2f,0);
			}
			else
			{
				//モーションなし
				AnimalMotion temp = _animal.gameObject.GetComponent<AnimalMotion>();
				if(temp != null)
				{
					Destroy(temp);
				}
				_animal.mainTexture = Global.instanse.GetAnimalTexture(_data._type,_data._upgrade);				
			}

			if(_data._hasMotion)
			{
				//モーションあり
				AnimalMotion temp = _simbol.gameObject.GetComponent<AnimalMotion>();
				if(temp == null)
				{
					temp = _simbol.gameObject.AddComponent<AnimalMotion>();
				}
				temp.Init(_simbol,Global.instanse.GetAnimalIconTextureName(_data._type,_data._upgrade,false),_data._iconMotionCount,_data._iconPingpong,_data._iconMotionInterval,2f,0);
			}
			else
			{
				//モーションなし
				AnimalMotion temp = _simbol.gameObject.GetComponent<AnimalMotion>();
				if(temp != null)
				{
					Destroy(temp);
				}
				_simbol.mainTexture = Global.instanse.GetAnimalIconTexture(_data._type,_data._upgrade,false);
			}
			
			_animal.MakePixelPerfect();
		}
		_simbol.MakePixelPerfect();
		
		// The icon is shrunk to 80% after its pixel-perfect sizing.
		_simbol.transform.localScale*= 0.8f;
	}
	void Update()
	{
	}
	
	void BtnBuy()
	{
		// Too few gems opens the gem-shortage popup and closes this one. Otherwise a confirm
		// message calls StartBuy on this object. It is not auto-destroyed on yes;
		// CommandDelegate_Buy ends it instead.
		if(Global._gemCount < _data._cost)
		{
			//足りないならジェムを売るの開くよ
			TopUIManager.instance.OpenGemEmpty();
			PopupBaseDestroy(false);
		}
		else
		{
			//メッセージ開く
			_popup = TopUIManager.instance.OpenPopupMessage("INFO",Global.instanse.GetString(EString.eMessageBox_AnimalBuy),BoxType.eAllText_OK,string.Empty,false,false);
			_popup._autoYesDestroy = false;
			_popup.receiveObj = this.gameObject;
			_popup.functionYes = "StartBuy";
		}
	}
	
	void StartBuy ()
	{
		// The payload is comma-led fields: -1, the animal type as an int, then J0 on iPhone or J1
		// elsewhere. For example, type 7 on Android gives ",-1,7,J1".
		string sendValue = string.Empty;
		sendValue += ",-1";
		sendValue += ","+(int)_data._type;
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			sendValue += ",J0";
		}
		else
		{
			sendValue += ",J1";
		}

		//買う
		CommandManager.instanse.AddCommend("buyanib.php",sendValue,CommandDelegate_Buy,true);
	}
	
	/// <summary>
	/// Only a result of 1 changes state. The reply's ano finds the animal with that type, which
	/// gets upg; the cost is subtracted from gems locally; then this popup and the list popup are
	/// refreshed. On any other result, only the message is closed.
	/// </summary>
	IEnumerator CommandDelegate_Buy(int in_result,string in_data)
	{
		_popup.ActionEnd();
		
		if (in_result == 1)
		{
			Protocol_BuyAnimal result = JsonFx.Json.JsonReader.Deserialize<Protocol_BuyAnimal>(in_data);

			for(int i = 0; i < Global.instanse._animalLevelData.Length; i++)
			{
				if((int)Global.instanse._animalLevelData[i]._type == result.ano)
				{
					Global.instanse._animalLevelData[i]._upgrade = result.upg;
					break;
				}
			}
			
			Global._gemCount -= _data._cost;
			
			Reflesh();
			
			if(PopupAnimalList._instance != null)
			{
				PopupAnimalList._instance.Reflesh();
			}
			
			PopupAniSumm.CommitBestAnimal();
		}
		yield return null;
	}
	
	//ボスを選択
	void BtnClick()
	{
		// Pressing the monster that is already slotted does nothing. Otherwise the slot number is
		// sent counted from one; for example, index 2 sends ",3".
		if(Global._bossSlot == _selectIndex+1)
		{
			//選んでるとこ押したら無反応。
			return;
		}
		
		//ボス
		if(_isMonster)
		{
			//通信
			string sendValue = string.Empty;
			sendValue += ","+(_selectIndex+1);
			CommandManager.instanse.AddCommend("slotboss.php",sendValue,CommandDelegate_Monster,true);
			return;
		}
	}
	
	/// <summary>
	/// On success the slot is stored and the upgrade shop's animals are refreshed, which needs that
	/// popup to be open. The popup closes and a sound plays whatever the result.
	/// </summary>
	IEnumerator CommandDelegate_Monster(int in_result,string in_data)
	{
		//ボスの番号
		if(in_result == 1)
		{
			Global._bossSlot = _selectIndex+1;			
			PopupUpgradeShopN._instance.RefleshAnimal();
		}
		
		BtnClose();
		
		Global.AudioPlay(Global.instanse._audioGetCherry);

		yield return null;
	}
	
	/// <summary>
	/// Opens the small equip popup; this popup stays open.
	/// </summary>
	void BtnOk()
	{
		TopUIManager.instance.OpenPopupMiniEquip();
	}
	
	public void BtnClose()
	{
		PopupBaseDestroy(false);
	}
}
