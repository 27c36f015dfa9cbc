/*
 * Drives the animal shop popup: four equip slots (slots 0 to 2 hold animals, slot 3 holds the
 * boss), a paged list of animals and monsters, and the normal and premium summon buttons. Awake
 * clones the prefab slot and button into four positions. Start reads which slots are open from
 * Global and calls RefleshAnimal, which redraws the slots, the free and sale markers, the list
 * through Reflesh_Item, and the item shop's slots when that popup is open. Slot buttons go through
 * Btn1–Btn4 to Btn, which opens a selection window or a purchase message. A confirmed purchase
 * sends a server command whose callback takes the gems, updates Global and redraws. The static
 * _instance, _closeOn and _slotIndex are shared with other scripts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopupUpgradeShopN : PopupBase
{
	/// <summary>
	/// Set by Btn before any window opens and read back by CommandDelegate_Out, so it must still
	/// name the pressed slot when the server reply arrives.
	/// </summary>
	static public int _slotIndex;
	/// <summary>
	/// Normal summon price label; RefleshEventSummon blanks it while the summon is free and
	/// restores Global._summonsPrice otherwise.
	/// </summary>
	public UILabel		_summonsPrice;
	public UISprite		_summonsCherry;
	/// <summary>
	/// Event badge for the normal summon; Awake destroys it when neither the price event nor
	/// freeSummon is on, and nothing in this class recreates it.
	/// </summary>
	public UISprite		_summonsEvent;
	
	/// <summary>
	/// Premium (gem) summon counterparts of the fields above.
	/// </summary>
	public UILabel		_summonsPrice_p;
	public UISprite		_summonsCherry_p;
	public UISprite		_summonsEvent_p;
	public UISprite		_summonsText_p;
	
	/// <summary>
	/// One tree texture per slot, looked up under each slot's "tree" child; it fades in through its
	/// TweenColor the first time RefleshAnimal sees the slot open.
	/// </summary>
	private UITexture[]	_trees = new UITexture[Global._maxSlotCount];
	public GameObject	_blockAttackItem;
	public GameObject	_btnAnimal;
	public GameObject	_animal;
	/// <summary>
	/// Slot root objects: index 1 is the scene object _animal itself, and indices 0, 2 and 3 are
	/// clones made in Awake.
	/// </summary>
	private GameObject[]	_animals = new GameObject[Global._maxSlotCount];
	/// <summary>
	/// Open state of each slot as recorded at Start; RefleshAnimal compares against it to spot a
	/// slot that has just opened, plays the unlock effect once and then sets the entry true.
	/// </summary>
	private bool[]		slotOpen = new bool[Global._maxSlotCount];
	public UIGrid		_grid;
	public UITexture	_bgAnimal;
	public AudioClip	_audioUpgrade;
	public AudioClip	_audioEquip;
	public TweenPosition	_objSlotAnimal;
	
	[System.NonSerialized]
	 public int			selectSlotIndex = 0;
	
	[System.NonSerialized]
	public List<AnimalListItem>	_itemList_ = new List<AnimalListItem>();
	
	public UILabel		_title;
	public UISprite[]	_btnText;
	
	/// <summary>
	/// When true, RefleshEventSummon shows the wobbling free icon, Awake keeps the normal event
	/// badge, and BtnSummons lets the summon through without enough cherries.
	/// </summary>
	static public bool	freeSummon;
	/// <summary>
	/// Activated by Start while the boss slot is unbought (_bossSlot &lt; 0) and hidden by
	/// RefleshAnimal once _bossSlot is 0.
	/// </summary>
	public UITexture	_bossImg;			// ボス用スロット

	/// <summary>
	/// Label sprite on each slot button, switched between the "open" and "equip" sprites by
	/// RefleshAnimal.
	/// </summary>
	UISprite[] _animalBtnText = null;		// 動物スロットのボタン
	
	/// <summary>
	/// Holds the type last drawn in each slot; the drop tween replays only when the type changes,
	/// so a level-up of the same type keeps it still. An empty slot resets its entry to
	/// BlockType.none.
	/// </summary>
	BlockType[]			blockType = new BlockType[5];		// ブロックのレベルアップ後は、パタパタモーションさせないようにする為

	/// <summary>
	/// Holds the _bossSlot value last drawn; -1 means none, so the next boss placed there plays its
	/// drop tween.
	/// </summary>
	int					selectedMonster = -1;	// ボスの選択番号

	float				blockRotateTimer = -2f;

	void Awake() 
	{
        // Set in Awake so other scripts can find the popup before Start runs; OnDestroy clears it.
        _instance = this;
		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			_title.font = Global.instanse._titleFont_j;
			_title.text = "動物ショップ";
			_title.SpacingX = -5;
			_title.transform.localPosition = new Vector3(-19.0f, 344.0f, 0.0f);
			
			_title.font = Global.instanse._titleFont_j;
			
			_btnText[1].spriteName = "normalSummon_j";
			_btnText[2].spriteName = "premiumSummon_j";
			_btnText[1].MakePixelPerfect();
			_btnText[2].MakePixelPerfect();

		}
		else if(Global.currLang == CurrLang.eTaiwan)
		{
			_btnText[1].spriteName = "normalSummon_tw";
			_btnText[1].MakePixelPerfect();
			_btnText[2].spriteName = "premiumSummon_tw";
			_btnText[2].MakePixelPerfect();
		}

		// The badge survives if either flag is on, because a free summon also uses it.
		if(Global._summonsPriceEvent == false && freeSummon == false)
		{
			Destroy(_summonsEvent.gameObject);
		}

		if(Global._summonsPriceEvent_p == false)
		{
			Destroy(_summonsEvent_p.gameObject);
		}

		// Slots are centred around x = 0 at -1.5, -0.5, +0.5 and +1.5 intervals, giving x = -204,
		// -68, 68 and 204 for slots 0 to 3.
		float interval = 136.0f;

		//----------------------------------------
		// 動物スロットの数だけ初期化する
		//----------------------------------------

		// 1番目
		_animals[1] = _animal;
		// Looked up before cloning; each clone copies the child hierarchy, so the same "tree"
		// lookup works on it.
		_trees[1] = _animal.transform.FindChild("tree").GetComponent<UITexture>();
		Vector3 basePos = _animal.transform.localPosition;
		basePos.x = 0.0f;
		// The original becomes slot 1; its x is zeroed first so that every slot's offset is
		// measured from the centre and not from the prefab's own position.
		_animal.transform.localPosition = basePos + Vector3.left * interval * 0.5f;
		
		// 0番目
		GameObject obj2 = Instantiate(_animal) as GameObject;
		obj2.transform.parent = _animal.transform.parent;
		obj2.transform.localPosition = basePos + Vector3.left * interval * 1.5f;
		_animals[0] = obj2;
		_trees[0] = obj2.transform.FindChild("tree").GetComponent<UITexture>();
		// Slot 1 keeps the prefab's own tree texture, while the clones load their own;
		// MakePixelPerfect then resizes each to its new texture.
		_trees[0].mainTexture = Resources.Load("Texture/UpgradeShop/tree1") as Texture;
		_trees[0].MakePixelPerfect();
		
		// 2番目
		GameObject obj3 = Instantiate(_animal) as GameObject;
		obj3.transform.parent = _animal.transform.parent;
		obj3.transform.localPosition = basePos + Vector3.right * interval * 0.5f;
		_animals[2] = obj3;
		_trees[2] = obj3.transform.FindChild("tree").GetComponent<UITexture>();
		_trees[2].mainTexture = Resources.Load("Texture/UpgradeShop/tree3") as Texture;
		_trees[2].MakePixelPerfect();
		
		// 3番目
		GameObject obj4 = Instantiate(_animal) as GameObject;
		obj4.transform.parent = _animal.transform.parent;
		obj4.transform.localPosition = basePos + Vector3.right * interval * 1.5f;
		_animals[3] = obj4;
		_trees[3] = obj4.transform.FindChild("tree").GetComponent<UITexture>();
		_trees[3].mainTexture = Resources.Load("Texture/UpgradeShop/tree4") as Texture;
		_trees[3].MakePixelPerfect();


		//----------------------------------------
		// ボタンの処理
		//----------------------------------------

		Vector3 basePos2 = _btnAnimal.transform.localPosition;
		basePos2.x = 0;
		// Sized like _animals so that slot index i matches button label index i.
		_animalBtnText = new UISprite[_animals.Length];	// ボタンの数

		// 1番目
		_animalBtnText[1] = _btnAnimal.transform.FindChild("Sprite").GetComponent<UISprite>();
		
		_btnAnimal.transform.localPosition = basePos2 + Vector3.left * interval * 0.5f;
		// UIButtonPoko calls the method by this name, so the buttons map Btn1→slot 0, Btn2→slot 1,
		// Btn3→slot 2 and Btn4→slot 3 (the boss).
		_btnAnimal.GetComponent<UIButtonPoko>().functionName = "Btn2";
		
		// 0番目
		GameObject obj_ = Instantiate(_btnAnimal) as GameObject;
		obj_.transform.parent = _btnAnimal.transform.parent;
		obj_.transform.localPosition = basePos2 + Vector3.left * interval * 1.5f;
		// Clones reach their label through their first child, while the original uses a direct
		// name lookup; a change to the button prefab's hierarchy must keep both paths valid.
		_animalBtnText[0] = obj_.transform.GetChild(0).FindChild("Sprite").GetComponent<UISprite>(); 	// 名前同じだとややこしくなっちゃう orz

		obj_.GetComponent<UIButtonPoko>().functionName = "Btn1";
		
		// 2番目
		obj_ = Instantiate(_btnAnimal) as GameObject;
		obj_.transform.parent = _btnAnimal.transform.parent;
		obj_.transform.localPosition = basePos2 + Vector3.right * interval * 0.5f;
		_animalBtnText[2] = obj_.transform.GetChild(0).FindChild("Sprite").GetComponent<UISprite>(); 	// 名前同じだとややこしくなっちゃう orz

		obj_.GetComponent<UIButtonPoko>().functionName = "Btn3";
		
		// 3番目
		obj_ = Instantiate(_btnAnimal) as GameObject;
		obj_.transform.parent = _btnAnimal.transform.parent;
		obj_.transform.localPosition = basePos2 + Vector3.right * interval * 1.5f;
		_animalBtnText[3] = obj_.transform.GetChild(0).FindChild("Sprite").GetComponent<UISprite>(); 	// 名前同じだとややこしくなっちゃう orz
		obj_.GetComponent<UIButtonPoko>().functionName = "Btn4";
	}

	void OnDestroy()
	{
		// Clearing the static reference lets other popups see that this one is gone; _closeOn is
		// reset so that the next instance starts from false.
		_instance = null;
		_closeOn = false;
	}
	
	// Use this for initialization
	void Start () 
	{
		_closeOn = false;
		// トップ・アイテムショップ・キャラ設定　から開いた場合
		if ( PopupItemShopN._instance == null )
		{
			// The z depth differs by caller: 720 when the item shop popup is open underneath, 800
			// otherwise.
			transform.localPosition = new Vector3(0, 0, 800);
		}
		// パラパラ動物　から開いた場合
		else{
			transform.localPosition = new Vector3(0, 0, 720);
		}
		
		PopupBaseStart (true);
		
		//-------------------------------------
		// 値段、アイコンを表示
		//-------------------------------------
		
		_summonsPrice.text = Global._summonsPrice.ToString();
		_summonsPrice_p.text = Global._summonsPrice_p.ToString();
		
		
		//-------------------------------------
		// 動物スロットの開放情報を取得する
		//-------------------------------------
		for ( int index = 0; index < Global._maxSlotCount; ++index ) {
			// A slot is open when its index is below _slotCount; for example, with _slotCount 2,
			// slots 0 and 1 are open and slots 2 and 3 are closed.
			if ( Global._slotCount <= index ) {
				slotOpen[index] = false;
			} else {
				slotOpen[index] = true;
			}
		}
		// The boss slot is overridden from _bossSlot: 0 means bought but empty, above 0 means a
		// 1-based monster is equipped, and below 0 means not bought.
		if ( Global._bossSlot >= 0 ) {
			slotOpen[3] = true;
		} else {
			_bossImg.gameObject.SetActive( true );
		}
		
		
		//-------------------------------------
		// 画面に描画する
		//-------------------------------------
		RefleshAnimal();
		
		// Background size is fixed here after the first redraw.
		_bgAnimal.transform.localScale = new UnityEngine.Vector3( 550, 238 , 1);
	}
	
	
	//=========================================
	// アクションはこっち
	//=========================================
	void ActionLoad()
	{
		if (ViewRank._instance != null)
		{
			// Moves the rank view off screen while the list is shown; BtnClose moves it back to x
			// = 0.
			ViewRank._instance.transform.localPosition = new Vector3(3000.0f, -38, 0);
		}

		GameObject loadObj = (GameObject)Resources.Load("Prefab/AnimalListItemN");

		// Counts the animals to list. Because && binds tighter than ||, an animal counts when it
		// is open and its _local is 0 or the current language, or when it has been upgraded at
		// all.
		var setAnimal = 0;
		foreach(AnimalInfo animalInfo in Global.instanse._animalLevelDataOrder)	{
			//まだ未取得のアニマルは対象外とする。
			if( animalInfo._open && (animalInfo._local == 0 || animalInfo._local == (int)Global.currLang)
			   || animalInfo._upgrade > 0 )			{
				setAnimal++;
			}
		}
		// モンスターも追加する
		setAnimal += Global.instanse._monsterData.Count;

		float interval = 138.0f;
		// ***************************] アイテムの登録
		int loopS = setAnimal;
		// Builds up to 50 pages of up to 8 entries each, so at most 400 entries; loopS stops
		// creation once every counted entry has a slot.
		for ( int i = 0; i < 50; ++i ) {
			if ( loopS <= 0 ) {
				break;
			}
			
			GameObject tObj = NGUITools.AddChild( _grid.gameObject, loadObj );
			// The prefab's "Line1" item is the first entry of each page and the template for the
			// other seven.
			AnimalListItem pushObj = tObj.transform.FindChild("Line"+1).GetComponent<AnimalListItem>();
			// The page number is only a placeholder; the fill loops below overwrite every entry's
			// _waitFrame with 0.05 × its list position.
			pushObj._waitFrame = i;
			pushObj.transform.localPosition = new Vector3( interval *(-1.5f),-86.0f, 0.0f );
			_itemList_.Add( pushObj );
			--loopS;
			
			for ( int k = 1; k < 8; ++k ) {
				if ( loopS <= 0 ) {
					break;
				}
				AnimalListItem copyObj = NGUITools.AddChild( tObj.gameObject, pushObj.gameObject ).GetComponent<AnimalListItem>();
				_itemList_.Add( copyObj );
				// Lays out 4 columns by 2 rows: column k % 4, row k / 4. For example, k = 5 gives
				// x = 138 × (-1.5 + 1) = -69 and y = -86 - 182 = -268.
				copyObj.transform.localPosition = new Vector3( interval *( -1.5f + k % 4 ), -86.0f - 182.0f * (k/4), 0.0f );
				copyObj._waitFrame = i;
				--loopS;
				
			}
		
		}
		
		// ***************************] アイテムの中身入れ
		var itemCount = 0;
		foreach(AnimalInfo animalInfo in Global.instanse._animalLevelDataOrder)	{
			// This must stay the exact negation of the counting test above; otherwise itemCount
			// would drift away from the number of entries created and run past _itemList_.
			if( (!animalInfo._open || (animalInfo._local != 0 && animalInfo._local != (int)Global.currLang))
			   && animalInfo._upgrade <= 0 )			{
				continue;
			}
			// Reflesh_Item uses this value to index _animalLevelData, and the name lookup below
			// adds it to the name string base.
			_itemList_[itemCount]._index = animalInfo._orderHelpIndex;

			//要望カテゴリーごとのフレーム
			if(animalInfo._class == 4) {
				_itemList_[itemCount]._bg.spriteName = "animalListBg"+animalInfo._class;
			}else {
				_itemList_[itemCount]._bg.spriteName = "animalListBg"+animalInfo._class;
			}

			_itemList_[itemCount]._bg.MakePixelPerfect();
			
			//名称
			_itemList_[itemCount]._animalName.text = Global.instanse.GetString((EString)((int)EString.eAnimalNameString+animalInfo._orderHelpIndex));
			_itemList_[itemCount]._waitFrame = 0.05f * itemCount;
			
			//宝石
			if( animalInfo._cost <= 0 ) {
				// The gem icon is removed for animals that have no gem cost.
				DestroyImmediate(_itemList_[itemCount]._gem);
			}
			
			// An animal that is new and not yet owned gets the "new" texture on its gift widget,
			// which bobs from y 55 to 50 over 0.5 s; any other animal loses the widget, and _gift
			// is nulled so that Reflesh_Item skips it.
			if( animalInfo._new == true && animalInfo._upgrade == 0 ) {
				_itemList_[itemCount]._gift.material = null;
				_itemList_[itemCount]._gift.mainTexture = (Texture2D)Resources.Load("Texture/new");
				_itemList_[itemCount]._gift.MakePixelPerfect();
				TweenPosition tweenGift = _itemList_[itemCount]._gift.GetComponent<TweenPosition>();
				tweenGift.from = new Vector3(35f,55f,-4);
				tweenGift.to = new Vector3(35f,50f,-4);
				tweenGift.duration = 0.5f;
			}
			else {
				DestroyImmediate(_itemList_[itemCount]._gift);
				_itemList_[itemCount]._gift = null;
			}
			itemCount++;
		}
		
		// ***************************] モンスター用のアイテムのデータ入れ
		int monsterCount = 0;
		// Monsters fill the entries after the animals; _index becomes the monster's position in
		// _monsterData.
		foreach (MonsterData listMonsterData in Global.instanse._monsterData)
		{
			_itemList_[itemCount]._monster = true;
			_itemList_[itemCount]._index = monsterCount;
			
			// カスタム
			if (Global.instanse._monsterData[monsterCount]._index == -1)
			{
				// 日本語は！！
				if (Global.currLang == CurrLang.eJapan){
					_itemList_[itemCount]._animalName.text = Global.instanse._monsterData[monsterCount]._nameJ;
				}else{
					_itemList_[itemCount]._animalName.text = Global.instanse._monsterData[monsterCount]._name;
				}
			}
			else{
				_itemList_[itemCount]._animalName.text = Global.instanse.GetString((EString)((int)EString.eBossNameString+Global.instanse._monsterData[monsterCount]._index));
			}
			_itemList_[itemCount]._waitFrame = 0.05f * itemCount;
			
			_itemList_[itemCount]._bg.spriteName = "monsterListBg";
			_itemList_[itemCount]._bg.MakePixelPerfect();
			
			// 対象外の情報の破棄
			DestroyImmediate(_itemList_[itemCount]._gem);
			DestroyImmediate(_itemList_[itemCount]._gift);
			_itemList_[itemCount]._gift = null;
			
			itemCount++;
			monsterCount++;
		}
		
		//--------------
		Reflesh_Item();
		// Reposition runs after all entries exist and are filled, so the grid lays out the final
		// set.
		_grid.Reposition();
	}
	
	public void Reflesh_Item()
	{
		// Redraws lock state, level label and equipped marker for each entry, whether it is a
		// monster or an animal.
		foreach( AnimalListItem item in _itemList_ ) {
			//------------------------------------
			// モンスターボスのリスト
			//------------------------------------
			// ------- モンスターの処理 -------------
			if (item._monster)
			{
				// ------- プレイヤーの獲得ポイントに応じてモンスターの獲得状況を更新する -------
				if (item._index + 1 <= Global._bossCount){
					item._animalTexture.color = Color.white;
				}else{
					item._animalTexture.color = new Color(0, 0, 0, 0.5f);
				}
				
				// ------- モンスターの情報を取得する -------
				AnimalInfo in_info = new AnimalInfo();
				// Fills in_info through the ref parameter with the upgrade level for this monster
				// index.
				Global.instanse.SetMonsterInfo(ref in_info, item._index);
				
				// ------- モンスターのアップグレードレベルを2以上だったら表示する -------
				if(in_info._upgrade  > 1){
					item._upgrade.active = true;
					item._upgrade.text = ("x" + in_info._upgrade.ToString());
				} else {
					item._upgrade.active = false;
				}
				
				// ------- モンスターがセットされているスロットに一致した場合、装着表示する -------
				if (Global._bossSlot == item._index + 1){
					item._used.gameObject.SetActiveRecursively(true);
				}	else {
					item._used.gameObject.SetActiveRecursively(false);
				}
				
			}
			
			
			
			
			//------------------------------------
			// 動物レベルのリスト
			//------------------------------------
			else{
				// リストにしてしまったので、挿入順で画像がずれる対策
				AnimalInfo info = new AnimalInfo();
				// item._index holds _orderHelpIndex from ActionLoad, so this line assumes
				// _animalLevelData is addressed by that value.
				info = Global.instanse._animalLevelData[item._index];
				
				// Owned animals (upgrade above 0) are drawn normally; unowned ones as silhouettes.
				if( info._upgrade > 0 ) {
					// 取得済みアニマル --> 維持情報のインデックスとリストのインデックスは対応しているが...orz
					item._animalTexture.color = Color.white;
				}
				else {
					item._animalTexture.color = new Color(0, 0, 0, 0.5f);
				}
				
				// レベルアップしてたら表示
				if( info._upgrade > 1 ) {
					item._upgrade.active = true;
					item._upgrade.text = info._upgrade.ToString();
					// Only transformable animals change their picture with level: an animated one
					// gets an AnimalMotion component (reused if one is already present), and a
					// still one has any leftover AnimalMotion removed before the texture for its
					// level is set.
					if ( Global.instanse.IsTransformableAnimal(info._type) ) {
						item._animalTexture.material = null;
						item._animalTexture.mainTexture = null;
						if ( info._hasMotion ) {
							AnimalMotion anim; 
							anim = item.gameObject.GetComponent<AnimalMotion>();
							if ( anim == null ) {
								anim = item.gameObject.AddComponent<AnimalMotion>();
							}
							anim.Init( item._animalTexture
									  ,Global.instanse.GetAnimalTextureName( info._type, info._upgrade )
									  ,info._motionCount, info._pingpong, info._motionInterval
									  ,2, 0 // ループ回数とループ後待機時間はここでは意味のない値なので適当な値を入れておく
									 );
						} else {
							AnimalMotion anim; 
							anim = item.gameObject.GetComponent<AnimalMotion>();
							if ( anim != null ) {
								Destroy( anim );
							}
							
							item._animalTexture.mainTexture = Global.instanse.GetAnimalTexture( info._type, info._upgrade );
						}
						item._animalTexture.MakePixelPerfect();
						// The 0.6 factor is applied after MakePixelPerfect, so it scales the
						// pixel-perfect size instead of stacking on an earlier factor.
						item._animalTexture.cachedTransform.localScale *= 0.6f;
					}
				} else {
					item._upgrade.active = false;
				}
				
				// 新しいアニマル
				if( item._gift != null ) {
					if( info._new == true && info._upgrade == 0 ) {
					}
					else {
						DestroyImmediate(item._gift);
						item._gift = null;
					}
				}
				
				// Any _slot value of 0 or more means the animal is equipped in some slot and gets
				// the used marker.
				if(Global.instanse._animalLevelData[item._index]._slot < 0){
					item._used.gameObject.SetActiveRecursively(false);
				} else {
					item._used.gameObject.SetActiveRecursively(true);
				}

			}
		}
	}
	
	/// <summary>
	/// Builds NGUI colour-tagged text: a power line, then one line for each of the two properties
	/// that is set (enum value above 0). in_dark picks the dimmer colour pair CC8800/CCCCCC instead
	/// of FFBB00/FFFFFF. Power is cast to int, which truncates any fraction.
	/// </summary>
	public static string GetAnimalInfoString(AnimalInfo in_info, bool in_dark = false)
	{
		string txt = null;
		string txt1 = Global.GetAnimalPorpertyName(in_info._property);
		string txt2 = Global.GetAnimalPorpertyName(in_info._property2);
		
		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			txt1 = Global.GetAnimalPorpertyName(in_info._property);
			txt2 = Global.GetAnimalPorpertyName(in_info._property2);
		}
		
		if (in_dark)
		{
			if(Global.systemLanguage == SystemLanguage.Japanese)
			{
				txt = "[CC8800]パワー[CCCCCC] " + (int)Global.GetAnimalPower(in_info, 0);
			}
			else{
				txt = "[CC8800]POWER[CCCCCC] " + (int)Global.GetAnimalPower(in_info, 0);
			}
			
			if( (int)in_info._property > 0 ) {
				// For example, a cherry property power of 3 shows as 30. DOUBLEATTACK shows a
				// named power type instead of a number, and PASSIVEITEM reads its power as another
				// property id and shows that property's name followed by "-X".
				if( in_info._property == AnimalProperty.CHERRY ) {
					txt += "\n[CC8800]" + txt1 + "  [CCCCCC]" + (in_info._propertyPower * 10);	//さくらんぼは表示を10倍に調整
				}
				else if( in_info._property == AnimalProperty.DOUBLEATTACK ) {
					txt += "\n[CC8800]" + txt1 + "  [CCCCCC]" + Global.GetAnimalPowerTypeName( in_info._propertyPower );
				}
				else if( in_info._property == AnimalProperty.PASSIVEITEM ) {
					txt += "\n[CC8800]" + Global.GetAnimalPorpertyName((AnimalProperty) in_info._propertyPower ) + "-X" ;
				}
				else {
					txt += "\n[CC8800]" + txt1 + "  [CCCCCC]" + in_info._propertyPower;
				}
			}
			
			if( (int)in_info._property2 > 0 ) {
				if( in_info._property2 == AnimalProperty.CHERRY ) {
					txt += "\n[CC8800]" + txt2 + "  [CCCCCC]" + (in_info._propertyPower2 * 10);	//さくらんぼは表示を10倍に調整
				}
				else if( in_info._property2 == AnimalProperty.DOUBLEATTACK ) {
					txt += "\n[CC8800]" + txt2 + "  [CCCCCC]" + Global.GetAnimalPowerTypeName( in_info._propertyPower2 );
				}
				else if( in_info._property2 == AnimalProperty.PASSIVEITEM ) {
					txt += "\n[CC8800]" + Global.GetAnimalPorpertyName((AnimalProperty) in_info._propertyPower2 ) + "-X" ;
				}
				else {
					txt += "\n[CC8800]" + txt2 + "  [CCCCCC]" + in_info._propertyPower2;
				}
			}
		}
		else
		{
			if(Global.systemLanguage == SystemLanguage.Japanese)
			{
				txt = "[FFBB00]パワー[FFFFFF] " + (int)Global.GetAnimalPower(in_info, 0);
			}
			else{
				txt = "[FFBB00]POWER[FFFFFF] " + (int)Global.GetAnimalPower(in_info, 0);
			}
			
			if( (int)in_info._property > 0 ) {
				if( in_info._property == AnimalProperty.CHERRY ) {
					txt += "\n[FFBB00]" + txt1 + "  [FFFFFF]" + (in_info._propertyPower * 10);	//さくらんぼは表示を10倍に調整
				}
				else if( in_info._property == AnimalProperty.DOUBLEATTACK ) {
					txt += "\n[FFBB00]" + txt1 + "  [FFFFFF]" + Global.GetAnimalPowerTypeName( in_info._propertyPower );
				}
				else if( in_info._property == AnimalProperty.PASSIVEITEM ) {
					txt += "\n[FFBB00]" + Global.GetAnimalPorpertyName((AnimalProperty) in_info._propertyPower ) + "-X" ;
				}
				else {
					txt += "\n[FFBB00]" + txt1 + "  [FFFFFF]" + in_info._propertyPower;
				}
			}
			
			if( (int)in_info._property2 > 0 ) {
				if( in_info._property2 == AnimalProperty.CHERRY ) {
					txt += "\n[FFBB00]" + txt2 + "  [FFFFFF]" + (in_info._propertyPower2 * 10);	//さくらんぼは表示を10倍に調整
				}
				else if( in_info._property2 == AnimalProperty.DOUBLEATTACK ) {
					txt += "\n[FFBB00]" + txt2 + "  [FFFFFF]" + Global.GetAnimalPowerTypeName( in_info._propertyPower2 );
				}
				else if( in_info._property2 == AnimalProperty.PASSIVEITEM ) {
					txt += "\n[FFBB00]" + Global.GetAnimalPorpertyName((AnimalProperty) in_info._propertyPower2 ) + "-X" ;
				}
				else {
					txt += "\n[FFBB00]" + txt2 + "  [FFFFFF]" + in_info._propertyPower2;
				}
			}
		}
		
		return txt;
	}
	
	UISprite	_summonsFreeIcon = null;
	UISprite	eventSprite;
	UISprite	bossEventSprite	;
	
	public void RefleshEventSummon()
	{
		// Only one free icon exists at a time: it is cloned from the cherry icon on first need,
		// centred at x = 0 at the same height, and destroyed again when the free summon ends.
		if (freeSummon)
		{
			if(_summonsFreeIcon == null)
			{
				GameObject go = Instantiate(_summonsCherry.gameObject) as GameObject;
				_summonsFreeIcon = go.GetComponent<UISprite>();
				_summonsFreeIcon.transform.parent = _summonsCherry.transform.parent;
				Vector3 pos = _summonsCherry.transform.localPosition;
				pos.x = 0;
				_summonsFreeIcon.transform.localPosition = pos;
				if(Global.systemLanguage == SystemLanguage.Japanese)
				{
					_summonsFreeIcon.spriteName = "free_j";
				}
				else{
					_summonsFreeIcon.spriteName = "free_e";
				}
				_summonsFreeIcon.MakePixelPerfect();
			}
			
			// The price text is blanked because the free icon takes its place.
			_summonsPrice.text = string.Empty;
		}
		else
		{
			if(_summonsFreeIcon != null)
			{
				Destroy(_summonsFreeIcon.gameObject);
				_summonsFreeIcon = null;
			}
			
			_summonsPrice.text = Global._summonsPrice.ToString();
		}

	}
	
	// 描画する
	public	void RefleshAnimal()
	{
		// ボスユニット開放されたら消す
		if ( Global._bossSlot == 0 ) {
			// _bossSlot 0 means the boss slot was just bought and is empty, so the placeholder
			// image is no longer needed.
			_bossImg.gameObject.SetActive( false );
		}
		
		// ガチャ処理
		RefleshEventSummon();

		// 価格の半額セールコンポーネント
		bool on = true;
		// Sale badges from the previous redraw are destroyed first so that the redraw does not
		// pile them up.
		if (bossEventSprite != null)
		{
			DestroyImmediate(bossEventSprite.gameObject);
			bossEventSprite = null;
		}
		if (eventSprite != null){
			DestroyImmediate( eventSprite.gameObject );
			eventSprite = null;
		}
		
		for ( int i = 0; i < _animals.Length; ++i ) {

			// Cleared for every slot and set again below only when an equipped animal is found;
			// CommandDelegate_Out reads this index.
			Global.instanse._animalSlotData[i]._index = -1;

			//---------------》 閉じていたら開ける処理
			if ( ( i < 3 && Global._slotCount <= i	)	// アニマルより1つ多いので注意
				||(	i == 3 && Global._bossSlot < 0	) ){
					if(Global.systemLanguage == SystemLanguage.Japanese)	{
						_animalBtnText[i].spriteName = "open_j";
					}
					else{
						_animalBtnText[i].spriteName = "open_e";
					}

					if ( on == false )	{
						_animalBtnText[i].color = new Color(0.5f,0.5f,0.5f);
						_animalBtnText[i].transform.parent.FindChild("Background").GetComponent<UISprite>().color = new Color(0.5f,0.5f,0.5f);
						_animalBtnText[i].transform.parent.parent.collider.enabled = false;
					}
					else{
						_animalBtnText[i].color = Color.white;
						_animalBtnText[i].transform.parent.FindChild("Background").GetComponent<UISprite>().color = Color.white;
						_animalBtnText[i].transform.parent.parent.collider.enabled = true;
						
						if (i > 0){
							// スロットが安くなったら
							if (Global._slotPriceOld[i-1] > Global._slotPrice[i-1]){
								if(i != 3){
									eventSprite = (Instantiate(_animalBtnText[i].gameObject) as GameObject).GetComponent<UISprite>();
									eventSprite.transform.parent = _animalBtnText[i].transform.parent;
									Vector3 pos = _animalBtnText[i].transform.localPosition;
									pos.x = 0;
									pos.y = 40.0f;
									eventSprite.transform.localPosition = pos;
									eventSprite.spriteName = "event2";
									eventSprite.MakePixelPerfect();
								}else{
									bossEventSprite = (Instantiate(_animalBtnText[i].gameObject) as GameObject).GetComponent<UISprite>();
									bossEventSprite.transform.parent = _animalBtnText[i].transform.parent;
									Vector3 pos = _animalBtnText[i].transform.localPosition;
									pos.x = 0;
									pos.y = 40.0f;
									bossEventSprite.transform.localPosition = pos;
									bossEventSprite.spriteName = "event2";
									bossEventSprite.MakePixelPerfect();
								}
							}
						}
					}
					//-----------> 
					_animals[i].SetActiveRecursively(false);
					on = false;
					if (i == 2){
						on = true;
					}
			}
			
			//-----------> 閉じてなかったら、動物をセットする
			else{
				_animals[i].SetActiveRecursively(true);
				//------->
				UITexture TexAnimal = _animals[i].transform.FindChild("animal").GetComponent<UITexture>();
				GameObject goAnimalShadow = _animals[i].transform.FindChild("shadow").gameObject;
				int count = 0;
				bool animation = false;

				//------->
				if ( i == 3 ) {
					// ボスをセットする
					if ( Global._bossSlot > 0 ) {
						// _bossSlot is 1-based, so the equipped monster is at _bossSlot - 1 in
						// _monsterData.
						MonsterData monster = Global.instanse._monsterData[Global._bossSlot-1];
						goAnimalShadow.active = true;
						TexAnimal.material = null;
						int imageId = Global.instanse._monsterData[ Global._bossSlot-1 ]._index;
						if ( imageId == -1 ) {
							// A custom monster loads its picture by the 3-digit slot number, for
							// example "Texture/Boss/m002"; other monsters load by _index + 1, so
							// _index 4 gives "Texture/Boss/005".
							TexAnimal.mainTexture = Resources.Load("Texture/Boss/m"+string.Format("{0:D3}", Global._bossSlot )) as Texture;
						} else {
							TexAnimal.mainTexture = Resources.Load("Texture/Boss/"+string.Format("{0:D3}", (imageId+1))) as Texture;
						}
						TexAnimal.MakePixelPerfect();
						TexAnimal.cachedTransform.localScale *= 1f;
						TexAnimal.cachedTransform.localPosition = new Vector3( monster._local,20,-10 );
						TweenPosition tp = TexAnimal.GetComponent<TweenPosition>();
						
						// モンスターに変更があった場合、パタパタモーションを再生させる
						if (selectedMonster != Global._bossSlot){
							// The drop from y 100 to y 20 plays only when the boss changes;
							// otherwise the tween is disabled so that the monster stays in place.
							selectedMonster = Global._bossSlot;
							tp.to	= new Vector3( monster._local,20,-10 );
							tp.from	= new Vector3( monster._local,100,-10 );
							tp.Reset();
							tp.Play(true);
						}else{
							tp.enabled = false;
						}

						animation = true;
					}
					
					// いない
					if ( !animation ) {
						// 選択中のモンスター無し
						selectedMonster = -1;
						goAnimalShadow.active	= false;
						TexAnimal.gameObject.active		= false;
					}
				}
				else {
					// リストから、表示する動物を探す。
					foreach(AnimalInfo in_info in Global.instanse._animalLevelData)	{
						int slotI = in_info._slot;
						if(in_info._upgrade > 0 && slotI == i)
						{
							goAnimalShadow.active = true;
							TexAnimal.material = null;
							if ( in_info._hasMotion ) {
								AnimalMotion anim;
								anim = _animals[i].GetComponent<AnimalMotion>();
								if ( anim == null ) {
									anim = _animals[i].AddComponent<AnimalMotion>();
								}
								anim.Init( TexAnimal
										  ,Global.instanse.GetAnimalTextureName(in_info._type,in_info._upgrade)
										  ,in_info._motionCount, in_info._pingpong, in_info._motionInterval
										  ,2, 0
										 );
							} else {
								AnimalMotion anim;
								anim = _animals[i].GetComponent<AnimalMotion>();
								if ( anim != null ) {
									Destroy( anim );
								}
								
								TexAnimal.mainTexture = Global.instanse.GetAnimalTexture(in_info._type,in_info._upgrade);
							}
							TexAnimal.MakePixelPerfect();
							// Slot animals are drawn at 0.8 scale, the list entries at 0.6.
							TexAnimal.cachedTransform.localScale *= 0.8f;
							TexAnimal.cachedTransform.localPosition = new Vector3(in_info._offsetX,20,-10);
							
							TweenPosition tp = TexAnimal.GetComponent<TweenPosition>();

							// ブロックのレベルアップ後は、パタパタしないようにする為
							if (blockType[i] != in_info._type){
								blockType[i] = in_info._type;
								tp.to	= new Vector3(in_info._offsetX,20,-10);
								tp.from	= new Vector3(in_info._offsetX,100,-10);
								tp.Reset();
								tp.Play(true);
							}else{
								tp.enabled = false;
							}
							
							Global.instanse._animalSlotData[i]._index = count;

							animation = true;
							break;
						}
						count ++;
					}
					
					if( !animation )
					{
						// Resetting the type lets the next animal placed here play its drop tween;
						// the hidden texture is reactivated by SetActiveRecursively at the start
						// of this branch on a later redraw.
						blockType[i] = BlockType.none;
						goAnimalShadow.active = false;
						TexAnimal.gameObject.active = false;
					}
				}
				
				if(Global.systemLanguage == SystemLanguage.Japanese)
				{
					_animalBtnText[i].spriteName = "equip_j";
				}
				else
				{
					_animalBtnText[i].spriteName = "equip_e";
				}

				// A slot seen open for the first time fades its tree in from clear and plays the
				// fanfare; the flag is then set so that the effect plays only once.
				if( slotOpen[i] == false ) {
					slotOpen[i] = true;
					_trees[i].color = Color.clear;
					_trees[i].GetComponent<TweenColor>().Play(true);
					
					// Audio
					AudioClip a = Resources.Load("Audio/fanfare_S") as AudioClip;
					Global.AudioPlay(a);
				}
			}
			// Re-fit after the sprite name may have changed in either branch.
			_animalBtnText[i].MakePixelPerfect();
		}
		
		//-------------------->アイテムショップの動物スロットの更新処理
		Reflesh_Item();
		if(PopupItemShopN._instance != null)
		{
			PopupItemShopN._instance.RefleshAnimal();
		}
	}
	
	void Update()
	{
		// Freeのミニアイコンだけ動かす。
		if(_summonsFreeIcon != null)
		{
			Vector3 pos = _summonsFreeIcon.cachedTransform.localPosition;
			// The icon sways ±3 pixels on x, with a period of 2π/10 ≈ 0.63 s.
			pos.x = Mathf.Sin(Time.time * 10) * 3;
			_summonsFreeIcon.cachedTransform.localPosition = pos;
		}
	}

	public	void BtnClose()
	{
		// Closing is ignored while the detail or the mini list popup is open.
		if ( PopupAnimalDetail._instance != null ) {
			return;
		}
		
		if ( PopupAnimalListMini._instance != null ) {
			return;
		}
		_closeOn = true;
		
		if ( ViewRank._instance != null)
		{
			ViewRank._instance.transform.localPosition = new Vector3(0, -38, 0);
		}
		
		PopupBaseDestroy(false);
	}
	
	// ブロック強化方法
	void BtnBlockUpgradeQuestion()
	{
		// Opens the shared help popup with the block upgrade text and image.
		PopupHelp helpPopup = TopUIManager.instance.OpenPopupHelp().GetComponent<PopupHelp>();
		helpPopup._textData = EString.eHelp_BlockUpgrade;
		helpPopup._imageData = "Texture/helpBlock";
	}
	
	// 動物強化方法
	void BtnAnimalUpgradeQuestion()
	{
		PopupHelp helpPopup = TopUIManager.instance.OpenPopupHelp().GetComponent<PopupHelp>();
		helpPopup._textData = EString.eHelp_Animal;
		helpPopup._imageData = "Texture/helpAnimal";
	}
	
	/// <summary>
	/// A false flag means the explanation message has not yet been shown for that summon. The
	/// message's OK calls the same method again, which then proceeds. BtnSummons never clears its
	/// flag, so the normal explanation appears once per run; the premium flag is cleared after each
	/// attempt and on cancel.
	/// </summary>
	static bool	helpSummons = false;
	static bool	helpSummonsP = false;
	
	void BtnSummonsPCancle()
	{
		helpSummonsP = false;
	}
	// プレミアムモンスター召喚
	void BtnSummonsP()
	{
		if(helpSummonsP == false)
		{
			helpSummonsP = true;
			
			PopupMessage popup = TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eSummonHelpGem), BoxType.eImageText_OK, "Gem", false, false);
			popup.receiveObj = gameObject;
			popup.functionYes = "BtnSummonsP";
			popup.functionClose = "BtnSummonsPCancle";
			return;
		}
		
		// The gem balance is checked locally before the summon window opens; otherwise the gem
		// shortage window opens.
		if(Global._gemCount >= Global._summonsPrice_p)
		{
			TopUIManager.instance.OpenAniSummWindow();
			PopupAniSumm._summonPremium = true;
		}
		else
		{
			TopUIManager.instance.OpenGemEmpty();
		}
		
		helpSummonsP = false;
	}
	
	// モンスター召喚
	void BtnSummons()
	{
		if(helpSummons == false)
		{
			helpSummons = true;
			
			PopupMessage popup = TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eSummonHelpCherry), BoxType.eImageText_OK, "Cherry", false, false);
			popup.receiveObj = gameObject;
			popup.functionYes = "BtnSummons";
			
			// The close button is removed, so OK is the only way out of the explanation.
			Destroy(popup._btnClose.gameObject);
			
			return;
		}
		
		// The summon goes ahead with enough cherries, during the tutorial purchase, or when the
		// summon is free.
		if(Global._allCherryCount >= Global._summonsPrice || Global.instanse._tutorialAnimalBuy || freeSummon)
		{
			TopUIManager.instance.OpenAniSummWindow();
		}
		else
		{
			TopUIManager.instance.OpenCherryEmpty();
		}
	}
	
	// モンスター図鑑
	void BtnList()
	{
		TopUIManager.instance.OpenAnimalListWindow();
	}
	
	void Btn1()
	{
		// Slot presses are ignored while the mini list popup is open.
		if ( PopupAnimalListMini._instance != null ) {
			return;
		}
		
		Btn(0);
	}
	void Btn2()
	{
		if ( PopupAnimalListMini._instance != null ) {
			return;
		}
		
		Btn(1);
	}
	void Btn3()
	{
		if ( PopupAnimalListMini._instance != null ) {
			return;
		}
		
		Btn(2);
	}
	void Btn4()
	{
		if ( PopupAnimalListMini._instance != null ) {
			return;
		}
		Btn(3);
	}
	void Btn5()
	{
		if ( PopupAnimalListMini._instance != null ) {
			return;
		}
		Btn(4);
	}
	
	void Btn(int in_index)
	{
		// Stored before any window opens so that later callbacks know which slot was pressed.
		_slotIndex = in_index;
		
		//------->  ボスをセットする場合
		if ( _slotIndex == 3)	// ボスのスロットまで来たら
		{
			// 購入済み
			if ( Global._bossSlot >= 0 ) {
				// The boss slot is bought: the selection window opens only if at least one monster
				// is unlocked; otherwise an info message is shown.
				if ( Global._bossCount > 0 ) {
					TopUIManager.instance.OpenAnimalListSelectWindow();
				} else {
					TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eMessageBoxMonsterSlotOpen), BoxType.eAllText_OK, string.Empty, false, false);
				}
				return;
			}
			
			// 未購入
			if ( PopupMessage.instance == null ) {
				_popup = TopUIManager.instance.OpenPopupMessage("OPEN SLOT", Global.instanse.GetString(EString.eMessageBoxMonsterSlotOpen), BoxType.eImageText_Buy, "MonsterSlotOpen", false, false);
			} else {
				return;
			}
			// The popup must stay open until the server replies; the purchase callbacks or the gem
			// shortage path close it with ActionEnd. Closing it without buying shows the boss
			// help.
			_popup._autoYesDestroy = false;
			_popup.receiveObj = gameObject;
			_popup.functionYes = "PopupBossSlotOpen";
			_popup.functionClose = "HelpBossKey";
			_popup._textPrice.text = Global.GetSlotPrice().ToString();
			return;
		}
		
		//-------> 動物をセットする場合
		if(Global._slotCount > _slotIndex)
		{
			var hasAnimal = false;//持ってる動物がいるか
			foreach(AnimalInfo animalInfo in Global.instanse._animalLevelDataOrder) {
				if(animalInfo._upgrade > 0) {
					hasAnimal = true;
					break;
				}
			}
			if(hasAnimal) {
				TopUIManager.instance.OpenAnimalListSelectWindow();
			}
			else {
				TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eDontHaveAnimal), BoxType.eAllText_OK, string.Empty, false, false);
			}
		}
		//----------------> 動物のスロットを開ける場合
		else
		{
			// Any closed slot opens the same purchase; a successful purchase raises _slotCount by
			// one, so it opens the next slot in order and not necessarily the one pressed.
			if ( PopupMessage.instance == null ) {
				_popup = TopUIManager.instance.OpenPopupMessage("OPEN SLOT", Global.instanse.GetString(EString.eMessageBox_SlotOpen), BoxType.eImageText_Buy, "SlotOpen", false, false);
			} else {
				return;
			}
			_popup._autoYesDestroy = false;
			_popup.receiveObj = gameObject;
			_popup.functionYes = "PopupSlotOpen";
			_popup._textPrice.text = Global.GetSlotPrice().ToString();
		}
	}

	IEnumerator CommandDelegate_Out( int in_result, string in_data )
	{
		if(in_result == 1)
		{	// セットしていた動物を外す処理サーバーに送る
			// Relies on _animalSlotData[_slotIndex]._index having been set by the last
			// RefleshAnimal; the animal is unequipped locally and the slots are redrawn.
			Global.instanse._animalLevelData[Global.instanse._animalSlotData[_slotIndex]._index]._slot = -1;
			Global.instanse._animalSlotData[_slotIndex]._index = -1;
			RefleshAnimal();
		}
		yield return null;
	}
	
	//-------------------------------> ボスのスロット解放処理
	void PopupBossSlotOpen()
	{
		// The gem balance is checked on the client before the command is sent; with too few gems,
		// the gem shortage window opens and the purchase popup is closed.
		if(Global._gemCount >= Global.GetSlotPrice())
		{
			string parameter = string.Empty;
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				// The parameter depends on the platform: ",J0" on iPhone and ",J1" elsewhere,
				// followed by the price. For example, a price of 50 on Android gives ",J1,50".
				parameter += ",J0";
			}
			else
			{
				parameter += ",J1";
			}
			parameter += "," + Global.GetSlotPrice();
			CommandManager.instanse.AddCommend("addslotboss.php", parameter ,CommandDelegate_OpenMonsterSlot, true);

		}
		else
		{
			TopUIManager.instance.OpenGemEmpty();
			_popup.ActionEnd();
		}
	}

	//-------------------------------> 動物のスロット解放処理
	void PopupSlotOpen()
	{
		if(Global._gemCount >= Global.GetSlotPrice())
		{
			string parameter = string.Empty;
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				parameter += ",J0";
			}
			else
			{
				parameter += ",J1";
			}
			parameter += "," + Global.GetSlotPrice();
			CommandManager.instanse.AddCommend("addslot.php", parameter ,CommandDelegate_OpenSlot, true);
		}
		else
		{
			TopUIManager.instance.OpenGemEmpty();
			_popup.ActionEnd();
		}
	}
	
	//------------------------- コマンドデリゲート
	IEnumerator CommandDelegate_OpenMonsterSlot( int in_result, string in_data ) {
		// The purchase popup is closed before the result is checked, so it closes on success and
		// on failure.
		_popup.ActionEnd();
		
		if ( in_result == 1 ) {
			// The price is deducted locally only after the server accepts. _bossSlot 0 marks the
			// slot as bought but empty, and the redraw then hides the boss placeholder.
			Global._gemCount -= Global.GetSlotPrice();
			Global._bossSlot = 0;
			RefleshAnimal();
			HelpBossKey();
		} else {
			TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eMessageBox_SlotOpenFail), BoxType.eAllText_OK, string.Empty, false, false);
		}
		
		yield return null;
	}
	
	IEnumerator CommandDelegate_OpenSlot( int in_result, string in_data ) {
		_popup.ActionEnd();
		
		if ( in_result == 1 ) {
			// The price is read before _slotCount is increased, so it is taken in the same state
			// as when the popup showed it; the redraw then plays the new slot's unlock effect.
			Global._gemCount -= Global.GetSlotPrice();
			Global._slotCount ++;
			RefleshAnimal();
		} else {
			TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eMessageBox_SlotOpenFail), BoxType.eAllText_OK, string.Empty, false, false);
		}
		
		yield return null;
	}
	
	void HelpBossKey()
	{
		// Also the close handler of the unbought boss purchase popup, so the help appears whether
		// the player buys or declines.
		PopupHelp helpPopup = TopUIManager.instance.OpenPopupHelp().GetComponent<PopupHelp>();
		helpPopup._textData = EString.eHelpBossKey;
		helpPopup._imageData = "Texture/helpBoss";
	}

	// ポップアップメッセージ
	PopupMessage	_popup;
	
	/// <summary>
	/// Set by BtnClose and cleared in Start and OnDestroy.
	/// </summary>
	static public bool _closeOn = false;
    public static PopupUpgradeShopN _instance = null;
}
