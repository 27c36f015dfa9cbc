/*
 * Shows the equip-slot popup, where the animal picked in PopupAnimalDetail (_selectIndex) is
 * equipped, swapped, or placed into a newly bought slot. Awake clones the slot and button
 * templates to the left and right. Start records which slots are open and calls RefleshAnimal,
 * which redraws each slot from Global.instanse._animalLevelData and rebuilds the _animalSlotData
 * indices. Slot buttons go through Btn, which posts a server command; the CommandDelegate_*
 * coroutines then apply the reply to the shared Global data and close the popup stack. Buying a
 * slot chains two commands in CoBuySlot, which waits on the bBuySlot and bSetAnimal flags.
 */
using UnityEngine;
using System;
using System.Collections;

public class PopupEquip : PopupBase {
	/// <summary>
	/// Tree texture per slot. Index 1 comes from the template, and 0 and 2 come from the clones
	/// made in Awake.
	/// </summary>
	private UITexture[] _trees = new UITexture[Global._maxSlotCount-1];
	public GameObject _blockAttackItem;
	public GameObject _btnAnimal;
	private GameObject[] _animals = new GameObject[Global._maxSlotCount-1];
	public UITexture _bgAnimal;
	[System.NonSerialized]
	public int selectSlotIndex;
	public AudioClip _audioUpgrade;
	public AudioClip _audioEquip;
	public TweenPosition _objSlotAnimal;
	public UILabel _title;

	public UISprite[] _animalBtnText;

	public UISlicedSprite[] _textBg = new UISlicedSprite[Global._maxSlotCount-1];
	public UILabel[] _powerCount = new UILabel[Global._maxSlotCount-1];
	public GameObject _animal;

	/// <summary>
	/// Holds true for slots already open when Start ran. RefleshAnimal treats a false entry on a
	/// now-open slot as a fresh unlock, plays the fade and fanfare once, then sets it true.
	/// </summary>
	private bool[] slotOpen = new bool[Global._maxSlotCount-1];
	/// <summary>
	/// Animal type last drawn in each slot, so RefleshAnimal replays the drop-in tween only when
	/// the shown type changes. It is reset to BlockType.none when a slot is empty.
	/// </summary>
	private BlockType[] blockType = new BlockType[5];
	
	private float blockRotateTimer = -2.0f;

	private void Awake()
	{
		_instance = this;
		if (Global.systemLanguage == SystemLanguage.Japanese)
		{
			_title.font = Global.instanse._titleFont_j;
			_title.text = "選択";
		}

		// The template becomes the middle slot (index 1), and its clones sit 175 units to the left
		// (index 0) and right (index 2).
		float animalOffset = 175.0f;

		_animals[1] = _animal;
		_trees[1] = _animal.transform.FindChild("tree").GetComponent<UITexture>();
		GameObject goItem = (GameObject)Instantiate(_animal);
		goItem.transform.parent = _animal.transform.parent;
		goItem.transform.localPosition = _animal.transform.localPosition+Vector3.left*animalOffset;
		goItem.transform.localScale = Vector3.one;
		_animals[0] = goItem;
		_trees[0] = goItem.transform.FindChild("tree").GetComponent<UITexture>();
		_trees[0].mainTexture = Resources.Load("Texture/UpgradeShop/Equip/tree1") as Texture;
		_textBg[0] = goItem.transform.FindChild("textBg").GetComponent<UISlicedSprite>();
		_powerCount[0] = goItem.transform.FindChild("Label").GetComponent<UILabel>();

		goItem = (GameObject)Instantiate(_animal);
		goItem.transform.parent = _animal.transform.parent;
		goItem.transform.localPosition = _animal.transform.localPosition+Vector3.right*animalOffset;
		goItem.transform.localScale = Vector3.one;
		_animals[2] = goItem;
		_trees[2] = goItem.transform.FindChild("tree").GetComponent<UITexture>();
		_trees[2].mainTexture = Resources.Load("Texture/UpgradeShop/Equip/tree3") as Texture;
		_textBg[2] = goItem.transform.FindChild("textBg").GetComponent<UISlicedSprite>();
		_powerCount[2] = goItem.transform.FindChild("Label").GetComponent<UILabel>();

		if (Global.systemLanguage == SystemLanguage.Japanese)
		{
			for (int i = 0; i < Global._maxSlotCount-1; i++)
			{
				_powerCount[i].font = Global.instanse._shadowFont_j;
			}
		}

		_animalBtnText = new UISprite[_animals.Length];
		_animalBtnText[1] = _btnAnimal.transform.GetChild(0).FindChild("Sprite").GetComponent<UISprite>();
		// These functionName values match the Btn1..Btn3 handlers below, which call Btn with slot
		// indices 0..2, so the left clone is slot 0 and the right clone is slot 2.
		_btnAnimal.GetComponent<UIButtonPoko>().functionName = "Btn2";
		
		goItem = (GameObject)Instantiate(_btnAnimal);
		goItem.transform.parent = _btnAnimal.transform.parent;
		goItem.transform.localPosition = _btnAnimal.transform.localPosition + Vector3.left * animalOffset;
		goItem.transform.localScale = Vector3.one;
		_animalBtnText[0] = goItem.transform.GetChild(0).FindChild("Sprite").GetComponent<UISprite>();
		goItem.GetComponent<UIButtonPoko>().functionName = "Btn1";
		
		goItem = (GameObject)Instantiate(_btnAnimal);
		goItem.transform.parent = _btnAnimal.transform.parent;
		goItem.transform.localPosition = _btnAnimal.transform.localPosition + Vector3.right * animalOffset;
		goItem.transform.localScale = Vector3.one;
		_animalBtnText[2] = goItem.transform.GetChild(0).FindChild("Sprite").GetComponent<UISprite>();
		goItem.GetComponent<UIButtonPoko>().functionName = "Btn3";
	}


	private void OnDestroy()
	{
		_instance = null;
	}

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is non-null only while this popup exists.
	/// </summary>
	public static PopupEquip _instance = null;
	/// <summary>
	/// Slot targeted by the current request. It is static because the command callbacks read it
	/// after the server replies.
	/// </summary>
	public static int _slotIndex;


	private PopupMessage _popup;
	/// <summary>
	/// Outcome of the addslot command, polled by CoBuySlot: 0 is pending, 1 is success, -1 is
	/// failure.
	/// </summary>
	private int bBuySlot;
	/// <summary>
	/// Set by CommandDelegate_In to release CoBuySlot's second wait.
	/// </summary>
	private bool bSetAnimal;

	private void Start()
	{
	    // Puts the popup in front of whichever popup opened it: 100 units nearer than
	    // PopupAnimalDetail, otherwise a fixed -207 for gift or tutorial, otherwise 560.
	    if( PopupAnimalDetail._instance != null ) {
			transform.localPosition = new Vector3( 0, 0, PopupAnimalDetail._instance.transform.localPosition.z - 100 );
	    }
	    else if( PopupGift.instance != null ) {
			transform.localPosition = new Vector3( 0, 0, -207 );
	    }
	    else if( TutorialMenu._tutorial ) {
			transform.localPosition = new Vector3( 0, 0, -207 );
	    }
	    else {
 			transform.localPosition = new Vector3( 0, 0, 560 );
	    }

	    PopupBaseStart( true );

	    // A slot counts as open when its index is below Global._slotCount. For example, with
	    // _slotCount 2, slots 0 and 1 are open and slot 2 is locked.
	    for( int i = 0; i<Global._maxSlotCount-1; i++ ) {
			if( Global._slotCount <= i ) {
				slotOpen[i] = false;
			}
			else {
				slotOpen[i] = true;
			}
		}

		RefleshAnimal();
		_bgAnimal.transform.localScale = new Vector3( 550, 238, 1 );
	}


	private void ActionLoad()
	{
	}

	/// <summary>
	/// Builds an NGUI color-tagged label: a power line, then one line per nonzero property. CHERRY
	/// shows its power times ten (3 becomes 30), and DOUBLEATTACK shows a power-type name.
	/// PASSIVEITEM reads the power as another AnimalProperty and appends "-X", while other
	/// properties show the raw value. in_dark swaps in dimmer colors; the two branches are
	/// otherwise the same.
	/// </summary>
	public static string GetAnimalInfoString( AnimalInfo in_info, bool in_dark = false )
	{
		string ret = null;
		string inProperty1;
		string inProperty2;

		inProperty1 = Global.GetAnimalPorpertyName(in_info._property);
		inProperty2 = Global.GetAnimalPorpertyName(in_info._property2);

		if (in_dark)
		{
			if (Global.systemLanguage == SystemLanguage.Japanese)
			{
				ret = "[CC8800]パワー[CCCCCC] " + (int)Global.GetAnimalPower(in_info, 0);
			}
			else
			{
				ret = "[CC8800]POWER[CCCCCC] " + (int)Global.GetAnimalPower(in_info, 0);
			}
			if ((int)in_info._property > 0)
			{
				string buf;
				if (in_info._property == AnimalProperty.CHERRY)
				{
					buf = ret;
					ret = buf + "\n[CC8800]" + inProperty1 + "  [CCCCCC]" + (in_info._propertyPower * 10);
				}
				else if (in_info._property == AnimalProperty.DOUBLEATTACK)
				{
					buf = ret;
					ret = buf + "\n[CC8800]" + inProperty1 + "  [CCCCCC]" + Global.GetAnimalPowerTypeName(in_info._propertyPower);
				}
				else if (in_info._property == AnimalProperty.PASSIVEITEM)
				{
					ret = ret + "\n[CC8800]" + Global.GetAnimalPorpertyName((AnimalProperty)in_info._propertyPower) + "-X";
				}
				else
				{
					buf = ret;
					ret = buf + "\n[CC8800]" + inProperty1 + "  [CCCCCC]" + in_info._propertyPower;
				}
			}
			if ((int)in_info._property2 > 0)
			{
				string buf;
				if (in_info._property2 == AnimalProperty.CHERRY)
				{
					buf = ret;
					ret = buf + "\n[CC8800]" + inProperty2 + "  [CCCCCC]" + (in_info._propertyPower2 * 10);
				}
				else if (in_info._property2 == AnimalProperty.DOUBLEATTACK)
				{
					buf = ret;
					ret = buf + "\n[CC8800]" + inProperty2 + "  [CCCCCC]" + Global.GetAnimalPowerTypeName(in_info._propertyPower2);
				}
				else if (in_info._property2 == AnimalProperty.PASSIVEITEM)
				{
					ret = ret + "\n[CC8800]" + Global.GetAnimalPorpertyName((AnimalProperty)in_info._propertyPower2) + "-X";
				}
				else
				{
					buf = ret;
					ret = buf + "\n[CC8800]" + inProperty2 + "  [CCCCCC]" + in_info._propertyPower2;
				}
			}
		}
		else
		{
			if (Global.systemLanguage == SystemLanguage.Japanese)
			{
				ret = "[FFBB00]パワー[FFFFFF] " + (int)Global.GetAnimalPower(in_info, 0);
			}
			else
			{
				ret = "[FFBB00]POWER[FFFFFF] " + (int)Global.GetAnimalPower(in_info, 0);
			}

			if ((int)in_info._property > 0)
			{
				string buf;
				if (in_info._property == AnimalProperty.CHERRY)
				{
					buf = ret;
					ret = buf + "\n[FFBB00]" + inProperty1 + "  [FFFFFF]" + (in_info._propertyPower * 10);
				}
				else if (in_info._property == AnimalProperty.DOUBLEATTACK)
				{
					buf = ret;
					ret = buf + "\n[FFBB00]" + inProperty1 + "  [FFFFFF]" + Global.GetAnimalPowerTypeName(in_info._propertyPower);
				}
				else if (in_info._property == AnimalProperty.PASSIVEITEM)
				{
					ret = ret + "\n[FFBB00]" + Global.GetAnimalPorpertyName((AnimalProperty)in_info._propertyPower) + "-X";
				}
				else
				{
					buf = ret;
					ret = buf + "\n[FFBB00]" + inProperty1 + "  [FFFFFF]" + in_info._propertyPower;
				}
			}
			if ((int)in_info._property2 > 0)
			{
				string buf;
				if (in_info._property2 == AnimalProperty.CHERRY)
				{
					buf = ret;
					ret = buf + "\n[FFBB00]" + inProperty2 + "  [FFFFFF]" + (in_info._propertyPower2 * 10);
				}
				else if (in_info._property2 == AnimalProperty.DOUBLEATTACK)
				{
					buf = ret;
					ret = buf + "\n[FFBB00]" + inProperty2 + "  [FFFFFF]" + Global.GetAnimalPowerTypeName(in_info._propertyPower2);
				}
				else if (in_info._property2 == AnimalProperty.PASSIVEITEM)
				{
					ret = ret + "\n[FFBB00]" + Global.GetAnimalPorpertyName((AnimalProperty)in_info._propertyPower2) + "-X";
				}
				else
				{
					buf = ret;
					ret = buf + "\n[FFBB00]" + inProperty2 + "  [FFFFFF]" + in_info._propertyPower2;
				}
			}
		}

		return ret;
	}

	/// <summary>
	/// Redraws every slot and rebuilds Global.instanse._animalSlotData from _animalLevelData. Btn
	/// and the command callbacks read those indices, so this must run after any slot change.
	/// </summary>
	public void RefleshAnimal()
	{
		bool isOpenButton = true;
		
		// During the tutorial no locked slot can be bought. Otherwise only the first locked slot
		// gets an active "open" button.
		if( TutorialMenu._tutorial )
		{
			isOpenButton = false;
		}

		for( int i = 0; i<_animals.Length; i++ )
		{
			// Cleared first so a slot with no equipped animal stays at -1, which Btn treats as
			// empty.
			Global.instanse._animalSlotData[i]._index = -1;

			if( Global._slotCount <= i ) {
				if (Global.systemLanguage == SystemLanguage.Japanese)
				{
					_animalBtnText[i].spriteName = "open_j";
				}
				else
				{
					_animalBtnText[i].spriteName = "open_e";
				}
				
				
				if( !isOpenButton )
				{
					_animalBtnText[i].color = new Color(0.5f, 0.5f, 0.5f);
					_animalBtnText[i].transform.parent.FindChild( "Background").GetComponent<UISprite>().color = new Color(0.5f, 0.5f, 0.5f);
					_animalBtnText[i].transform.parent.parent.collider.enabled = false;			
				}
				else
				{
					_animalBtnText[i].color = Color.white;
					_animalBtnText[i].transform.parent.FindChild( "Background").GetComponent<UISprite>().color = Color.white;
					_animalBtnText[i].transform.parent.parent.collider.enabled = true;				
				}
				
				_animals[i].SetActiveRecursively( false );
				
				// After the first locked slot, every later locked slot is greyed out and has its
				// collider disabled.
				isOpenButton = false;
			}
			else {
				// Re-enables any children that an earlier pass hid when the slot was empty.
				_animals[i].SetActiveRecursively( true );
				UITexture animalTex = _animals[i].transform.FindChild( "animal" ).GetComponent<UITexture>();
				// index counts the position in _animalLevelData and becomes the slot's _index.
				// Only the first owned animal (_upgrade > 0) whose _slot matches is used.
				int index = 0;
				bool find = false;
				foreach( AnimalInfo info in Global.instanse._animalLevelData ) {
					if( info._upgrade > 0 && info._slot == i ) {
						animalTex.material = null;
						if( info._hasMotion ) {
							AnimalMotion motion = animalTex.gameObject.GetComponent<AnimalMotion>();
							if( motion == null ) {
								motion = animalTex.gameObject.AddComponent<AnimalMotion>();
							}
							motion.Init( animalTex, Global.instanse.GetAnimalTextureName(info._type, info._upgrade), info._motionCount, info._pingpong, info._motionInterval, 2.0f, 0 );
						}
						else {
							AnimalMotion motion = animalTex.gameObject.GetComponent<AnimalMotion>();
							if( motion != null ) {
								Destroy( motion );
							}
							animalTex.mainTexture = Global.instanse.GetAnimalTexture(info._type, info._upgrade);
						}
						animalTex.MakePixelPerfect();
						// Applied after MakePixelPerfect, so the texture ends at 80% of its native
						// size.
						animalTex.cachedTransform.localScale *= 0.8f;
						animalTex.cachedTransform.localPosition = new Vector3( info._offsetX, 20, -10 );
						TweenPosition tween = animalTex.GetComponent<TweenPosition>();
						// The animal drops in from y 100 to 20 only when a different animal
						// appears; redrawing the same animal leaves it still.
						if (blockType[i] != info._type)
						{
							blockType[i] = info._type;
							tween.to = new Vector3(info._offsetX, 20, -10);
							tween.from = new Vector3(info._offsetX, 100, -10);
							tween.Reset();
							tween.Play(true);
						}
						else
						{
							tween.enabled = false;
						}
						Global.instanse._animalSlotData[i]._index = index;
						_powerCount[i].text = PopupUpgradeShopN.GetAnimalInfoString(info, false);
						float txtLocalScale = -12f;

						// The text background grows with the number of property lines: 34 high
						// with one property, 55 with two.
						if (info._property > 0)
						{
							txtLocalScale += 5;
							_textBg[i].transform.localScale = new Vector3(120, 34 , 0);
						}
						if(info._property2 > 0)
						{
							txtLocalScale += 5;
							_textBg[i].transform.localScale = new Vector3(120, 55 , 0);
						}
						_powerCount[i].transform.localPosition = new Vector3(_powerCount[i].transform.localPosition.x - 8, -7,  _powerCount[i].transform.localPosition.z);
						find = true;
						break;
					}
					index++;
				}
				
				// Resetting the type makes the next animal equipped here play the drop-in tween.
				if( !find ) {
					blockType[i] = BlockType.none;
					animalTex.gameObject.active = false;
					_textBg[i].gameObject.active = false;
					_powerCount[i].gameObject.active = false;
				}
				if (Global.systemLanguage == SystemLanguage.Japanese)
				{
					_animalBtnText[i].spriteName = "equip_j";
				}
				else
				{
					_animalBtnText[i].spriteName = "equip_e";
				}
				
				// A slot that was locked at Start but is open now (Global._slotCount rose) fades
				// its tree in from clear and plays the fanfare once.
				if( !slotOpen[i] ) {
					slotOpen[i] = true;
					_trees[i].color = Color.clear;
					_trees[i].GetComponent<TweenColor>().Play( true );
					AudioClip clip = Resources.Load ("Audio/fanfare_S") as AudioClip;
					Global.AudioPlay( clip );
				}
			}
			_animalBtnText[i].MakePixelPerfect();
		}
	}

	void Update()
	{
	}

	public void BtnClose()
	{
		PopupBaseDestroy( false );
	}

	private void BtnBlockUpgradeQuestion()
	{
		PopupHelp help = TopUIManager.instance.OpenPopupHelp().GetComponent<PopupHelp>();
		help._textData=EString.eHelp_BlockUpgrade;
		help._imageData="Texture/helpBlock";
	}

	private void BtnAnimalUpgradeQuestion()
	{
		PopupHelp help = TopUIManager.instance.OpenPopupHelp().GetComponent<PopupHelp>();
		help._textData=EString.eHelp_Animal;
		help._imageData="Texture/helpAnimal";
	}

	/// <summary>
	/// Summoning opens if the cherry total covers the price or the tutorial purchase flag is set.
	/// Otherwise the out-of-cherries popup is shown.
	/// </summary>
	private void BtnSummons()
	{
		if(Global._allCherryCount >= Global._summonsPrice || Global.instanse._tutorialAnimalBuy) {
			TopUIManager.instance.OpenAniSummWindow();
		}
		else {
			TopUIManager.instance.OpenCherryEmpty();
		}
	}

	private void BtnList()
	{
		TopUIManager.instance.OpenAnimalListWindow();
	}
	
	private void Btn1()
	{
		Btn( 0 );
	}
	
	private void Btn2()
	{
		Btn( 1 );
	}
	
	private void Btn3()
	{
		Btn( 2 );
	}
	private void Btn4()
	{
		Btn( 3 );
	}
	private void Btn5()
	{
		Btn( 4 );
	}

	/// <summary>
	/// Reply to slotanib.php. On success (1), the selected animal is linked to _slotIndex on both
	/// the animal and the slot side. In every case it closes the popup stack and sets bSetAnimal so
	/// CoBuySlot can finish.
	/// </summary>
	IEnumerator CommandDelegate_In( int in_result, string in_data )
	{	
		if( in_result == 1 ) {
			Global.instanse._animalLevelData[PopupAnimalDetail._selectIndex]._slot = _slotIndex;
			Global.instanse._animalSlotData[_slotIndex]._index = PopupAnimalDetail._selectIndex;
			if(PopupUpgradeShopN._instance != null)
			{
				PopupUpgradeShopN._instance.RefleshAnimal();
			}
		}
		
		Global.AudioPlay(Global.instanse._audioGetCherry);
		
		AllClose();

		bSetAnimal = true;
		
		yield return null;
	}

	/// <summary>
	/// Reply to slotswapanib.php. On success, the animal previously in the slot is set to _slot -1
	/// before the selected one takes its place. This step reads the old _index, so it has to come
	/// before the slot data is overwritten.
	/// </summary>
	IEnumerator CommandDelegate_Change( int in_result, string in_data )
	{	
		if( in_result == 1 ) {
			Global.instanse._animalLevelData[Global.instanse._animalSlotData[_slotIndex]._index]._slot = -1;
			Global.instanse._animalLevelData[PopupAnimalDetail._selectIndex]._slot = _slotIndex;
			Global.instanse._animalSlotData[_slotIndex]._index = PopupAnimalDetail._selectIndex;
			if(PopupUpgradeShopN._instance != null)
			{
				PopupUpgradeShopN._instance.RefleshAnimal();
			}
		}
		
		Global.AudioPlay(Global.instanse._audioGetCherry);
		
		AllClose();
		
		yield return null;
	}

	/// <summary>
	/// Closes this popup and any open detail and list popups behind it.
	/// </summary>
	private void AllClose()
	{
		PopupBaseDestroy( false );

		if( PopupAnimalDetail._instance != null ) {
			PopupAnimalDetail._instance.BtnClose();
		}
		if( PopupAnimalList._instance != null ) {
			PopupAnimalList._instance.BtnClose();
		}
	}
	/// <summary>
	/// For an open slot there are three outcomes: an empty slot equips via slotanib.php, the same
	/// animal already there just closes, and a different animal swaps via slotswapanib.php. A
	/// locked slot opens a purchase box instead. Each post-data field gets a leading comma, so type
	/// 4 into slot 1 gives ",4,1".
	/// </summary>
	private void Btn( int in_index )
	{
		_slotIndex = in_index;
		if( Global._slotCount > in_index ) {
			if( Global.instanse._animalSlotData[in_index]._index < 0 ) {
				string postData = string.Empty;
				postData += "," + (int)Global.instanse._animalLevelData[PopupAnimalDetail._selectIndex]._type;
				postData += "," + (int)in_index;
				CommandManager.instanse.AddCommend( "slotanib.php", postData, CommandDelegate_In, true );
			}
			else if ( Global.instanse._animalSlotData[in_index]._index == PopupAnimalDetail._selectIndex ) {
				AllClose();
			}
			else {
				string postData = string.Empty;
				postData += "," + (int)Global.instanse._animalLevelData[PopupAnimalDetail._selectIndex]._type;
				postData += "," + (int)in_index;
				postData += "," + (int)Global.instanse._animalLevelData[Global.instanse._animalSlotData[in_index]._index]._type;
				CommandManager.instanse.AddCommend( "slotswapanib.php", postData, CommandDelegate_Change, true );
			}
		}
		else {
			PopupUpgradeShopN._slotIndex = _slotIndex;
	    	_popup = TopUIManager.instance.OpenPopupMessage("OPEN SLOT",Global.instanse.GetString(EString.eMessageBox_SlotOpen),BoxType.eImageText_Buy,"SlotOpen",false,false);
			// The box stays open after Yes, so PopupSlotOpen or CommandDelegate_OpenSlot can close
			// it with ActionEnd once the outcome is known. Pressing Yes calls PopupSlotOpen on
			// this object.
			_popup._autoYesDestroy = false;
    		_popup.receiveObj = base.gameObject;
    		_popup.functionYes = "PopupSlotOpen";
    		_popup._textPrice.text = Global.GetSlotPrice().ToString();
		}
	}

	/// <summary>
	/// Reply to an unequip command: clears both sides of the link for _slotIndex, then redraws.
	/// </summary>
	IEnumerator CommandDelegate_Out( int in_result, string in_data )
	{	
		if( in_result == 1 ) {
			Global.instanse._animalLevelData[Global.instanse._animalSlotData[_slotIndex]._index]._slot = -1;
			Global.instanse._animalSlotData[_slotIndex]._index = -1;
			RefleshAnimal();
		}
		
		yield return null;
	}

	/// <summary>
	/// The gem check here is local. The gems are only deducted in CommandDelegate_OpenSlot after
	/// the server confirms.
	/// </summary>
	private void PopupSlotOpen()
	{
		if( Global._gemCount >= Global.GetSlotPrice() )
		{
			StartCoroutine( CoBuySlot() );
		}
		else
		{
			TopUIManager.instance.OpenGemEmpty();
			_popup.ActionEnd();
		}
	}

	/// <summary>
	/// Buys a slot, then equips the selected animal into it. The equip command is sent only after
	/// the purchase succeeds; a failure (-1) ends the coroutine without equipping.
	/// </summary>
	private IEnumerator CoBuySlot()
	{
		bBuySlot = 0;
		bSetAnimal = false;

		{
			string data = string.Empty;
			// Platform flag sent with the purchase: J0 on iPhone, J1 on every other platform.
			if( Application.platform == RuntimePlatform.IPhonePlayer ) {
				data += ( ",J0" );
			}
			else {
				data += ( ",J1" );
			}
			CommandManager.instanse.AddCommend( "addslot.php", data, CommandDelegate_OpenSlot, true );
		}
		while(true)
		{
			if( bBuySlot == -1 )
			{
				yield break;
			}
			if( bBuySlot == 1 )
			{
				break;
			}
			
			yield return null;
		}

		{
			string postData = string.Empty;
			postData += "," + (int)Global.instanse._animalLevelData[PopupAnimalDetail._selectIndex]._type;
			postData += "," + (int)_slotIndex;
			CommandManager.instanse.AddCommend( "slotanib.php", postData, CommandDelegate_In, true );
		}
		while(true)
		{
			if( bSetAnimal )
			{
				break;
			}
			
			yield return null;
		}
	
		yield return null;
	}
	
	/// <summary>
	/// Ends the purchase box in both cases. On success it deducts Global.GetSlotPrice() gems,
	/// increments Global._slotCount and refreshes the upgrade shop, then releases CoBuySlot with 1.
	/// </summary>
	IEnumerator CommandDelegate_OpenSlot( int in_result, string in_data )
	{
		_popup.ActionEnd();
		if( in_result == 1 ) {
			Global._gemCount -= Global.GetSlotPrice();
			Global._slotCount++;
			if(PopupUpgradeShopN._instance != null)
			{
				PopupUpgradeShopN._instance.RefleshAnimal();
			}
			bBuySlot = 1;
		}else{
			bBuySlot = -1;
			TopUIManager.instance.OpenPopupMessage("INFO",Global.instanse.GetString(EString.eMessageBox_SlotOpenFail),BoxType.eAllText_OK,string.Empty,false,false);
		}
	
		yield return null;
	}
}
