/*
 * Builds and shows a grid of choices for one upgrade-shop slot, either the boss monsters when the
 * selected slot index is 3 or the upgraded animals otherwise. Start runs PopupBaseStart, whose
 * clipping tween calls ActionLoad when it finishes, so the item grid is filled only after the
 * opening fade. ActionLoad creates the item objects, fills `_itemList` with them and shades the
 * entry that matches the current slot content. A final "NONE" entry is added only when a boss is
 * already set or another type occupies a slot. BtnClose starts the closing tween in PopupBase.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using JsonFx.Json;

public class PopupAnimalListMini : PopupBase {

	[SerializeField]
	public UIGrid _grid;

	[SerializeField]
	public UILabel _title;

	[NonSerialized]
	public AnimalListMiniItem[] _itemList;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is non-null only while a popup of this type
	/// exists.
	/// </summary>
	public static PopupAnimalListMini _instance = null;

	// Use this for initialization
	void Awake()
	{
		_instance = this;
	}

	// Use this for initialization
	void Start () {

		// Must run before anything else because it starts the clipping tween that later calls
		// ActionLoad.
		PopupBaseStart();

		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			_title.font = Global.instanse._titleFont_j;
			_title.text = "選択";
		}
	}

	void OnDestroy()
	{
		_instance = null;
	}

	void ActionLoad()
	{
		// Slot index 3 lists boss monsters. Every other index lists animals for that animal slot.
		if(PopupUpgradeShopN._slotIndex == 3)
		{
			GameObject prefab = (GameObject)Resources.Load ("Prefab/AnimalListMiniItem");

			MonsterData bossData = null;

			// `_bossSlot` is 1-based, and 0 means no boss is set. For example, `_bossSlot` 2 reads
			// `_monsterData[1]`, and only when the list holds at least 2 entries.
			if( Global._bossSlot > 0  && Global.instanse._monsterData.Count >= Global._bossSlot){ 

				bossData = Global.instanse._monsterData[Global._bossSlot-1];
			}

			// ボスの塔に入ってない場合の処置
			bool useMonster = false;

			if( Global._bossSlot >= 1 ) {
				useMonster = true;
			}

			if( bossData == null ) {
				useMonster = false;
			}

			// With no bosses, ActionLoad returns before `_itemList` is created, so no grid is
			// built.
			if( Global._bossCount <= 0 ) {
				return;
			}

			// When a boss is set, one extra item is reserved at the end for the "NONE" choice.
			if( useMonster ) {
				_itemList = new AnimalListMiniItem[ (Global._bossCount+1) ];
			}
			else {
				_itemList = new AnimalListMiniItem[ Global._bossCount ];
			}

			GameObject group = null;
			// Horizontal spacing between columns. Items sit in rows of 4, and each prefab group
			// holds 8.
			float dis = 138;

			if( _itemList.Length > 0 ) { 

				group = NGUITools.AddChild(_grid.gameObject, prefab);
				_itemList[0] = group.transform.FindChild("Line1").GetComponent<AnimalListMiniItem>();
				_itemList[0].transform.localPosition = new Vector3(dis*-1.5f, 55, 0);

				_itemList[0]._monster = true;


				// `temp` is the position inside the current group of 8: column is `temp%4` and row
				// is `temp/4`. For i=5, temp=5, so x = 138*(-1.5+1) = -69 and y = 55-182*1 = -127.
				// Every ninth item (temp 0) starts a new prefab group, and the other items are
				// cloned from `_itemList[0]` into the current group.
				for( int i = 1; i < _itemList.Length; i++ ) 
				{
					int temp = i % 8;

					if( temp == 0 ) {
						group = NGUITools.AddChild(_grid.gameObject, prefab);
						_itemList[i] = group.transform.FindChild("Line1").GetComponent<AnimalListMiniItem>();
						_itemList[i].transform.localPosition = new Vector3(dis*(-1.5f + (temp%4)), 55-182*(temp/4), 0);


					}
					else {
						_itemList[i] = NGUITools.AddChild(group.gameObject, _itemList[0].gameObject).GetComponent<AnimalListMiniItem>();
						_itemList[i].transform.localPosition = new Vector3(dis*(-1.5f + (temp%4)), 55-182*(temp/4), 0);
					}

					_itemList[i]._monster = true;
				}
			}


			// Boss items map one-to-one onto `_monsterData` by position, so the "NONE" item is
			// left without indices here.
			for(int i = 0; i < Global._bossCount; i++) 
			{
				_itemList[i]._index = i;
				_itemList[i]._indexAnimal = i;
			}

			Color gray_color = new Color(0.7f, 0.7f, 0.7f);
			int maxNum = _itemList.Length;

			if( useMonster ) {
				maxNum = _itemList.Length - 1;
			}

			for(int i = 0; i < maxNum; i++) 
			{

				MonsterData data = Global.instanse._monsterData[ _itemList[i]._indexAnimal ];

				// Only the item at the boss slot's position keeps its "used" marker. All other
				// items destroy it at once and null the reference.
				if( (Global._bossSlot-1) != i ) {
					DestroyImmediate( _itemList[i]._used.gameObject );
					_itemList[i]._used = null;
				}
				else {
					if(Global.systemLanguage == SystemLanguage.Japanese)
					{
						_itemList[i]._used.spriteName = _itemList[i]._used.spriteName + "j";
					}

					if( data == bossData ) {
						_itemList[i]._used.color = gray_color;
					}
				}

				// An `_index` of -1 selects the texture "Texture/Boss/m" plus the three-digit
				// position, for example "m001" for i=0. Otherwise the texture number is
				// `monsterIndex+1`.
				int monsterIndex = Global.instanse._monsterData[i]._index;

				if( monsterIndex == -1 ) {
					_itemList[i]._animalTexture.mainTexture = Resources.Load ("Texture/Boss/m"+String.Format("{0:D3}", i+1)) as Texture;
				}
				else {
					_itemList[i]._animalTexture.mainTexture = Resources.Load ("Texture/Boss/"+String.Format("{0:D3}", monsterIndex+1)) as Texture;

				}
				_itemList[i]._animalTexture.MakePixelPerfect();
				_itemList[i]._animalTexture.cachedTransform.localScale *= 0.8f;
				_itemList[i]._bg.spriteName = "monsterListBg";
				_itemList[i]._bg.MakePixelPerfect();

				if( monsterIndex == -1 ) {
					if(Global.currLang == CurrLang.eJapan)
					{
						_itemList[i]._animalName.text = Global.instanse._monsterData[i]._nameJ;
					}
					else
					{
						_itemList[i]._animalName.text = Global.instanse._monsterData[i]._name;
					}
				}
				else {
					_itemList[i]._animalName.text = Global.instanse.GetString( (EString)(EString.eBoss01 + monsterIndex) );
				}


				// Copies the monster's stats into a temporary AnimalInfo so that
				// PopupUpgradeShopN.GetAnimalInfoString can format it like an animal.
				AnimalInfo tempData = new AnimalInfo();
				tempData._tempMonster = true;
				tempData._upgrade = data._upgrade;
				tempData._power = data._power;
				tempData._property = (AnimalProperty)data._property;
				tempData._propertyPower = (int)data._propertyPower;
				tempData._property2 = (AnimalProperty)data._property2;
				tempData._propertyPower2 = (int)data._propertyPower2;

				_itemList[i]._powerCount.text = PopupUpgradeShopN.GetAnimalInfoString(tempData);	

				// The boss already in the slot is grayed, marked `_select`, and its text is
				// rebuilt with the second argument set to true.
				if( data == bossData ) {
					_itemList[i]._animalTexture.color = gray_color;
					_itemList[i]._animalName.color = gray_color;
					_itemList[i]._bg.color = gray_color;
					_itemList[i]._powerCount.color = gray_color;
					_itemList[i]._select = true;

					_itemList[i]._powerCount.text = PopupUpgradeShopN.GetAnimalInfoString(tempData, true);	
				}

				// The power text moves down when a property exists: -60-(-12) = -48 without one,
				// and -60-(-7) = -53 with one. The text background grows to height 34 for one
				// property and 55 for two.
				float move = -12;

				if( data._property > 0 ) {
					move += 5;
					_itemList[i]._textBg.transform.localScale = new Vector3(120, 34, 0);
				}

				_itemList[i]._powerCount.transform.localPosition = new Vector3(-57, -60-move, -6);

				if( data._property2 > 0 ) {
					_itemList[i]._textBg.transform.localScale = new Vector3(120, 55, 0);
				}
			}

			// The last item becomes the "NONE" choice. `_indexAnimal` -1 marks it, and its power
			// text, text background and "used" marker are removed.
			if( _itemList.Length > 0 && useMonster ) {
				_itemList[_itemList.Length-1]._indexAnimal = -1;

				_itemList[_itemList.Length-1]._animalTexture.mainTexture = Resources.Load ("Texture/UI/x") as Texture;
				_itemList[_itemList.Length-1]._animalTexture.MakePixelPerfect();
				_itemList[_itemList.Length-1]._animalTexture.MakePixelPerfect();

				if(Global.systemLanguage == SystemLanguage.Japanese)
				{
					_itemList[_itemList.Length-1]._animalName.text = "選択しない";
				}
				else
				{
					_itemList[_itemList.Length-1]._animalName.text = "NONE";
				}

				_itemList[_itemList.Length-1]._bg.spriteName = "animalListBg";
				_itemList[_itemList.Length-1]._bg.MakePixelPerfect();

				Destroy(_itemList[_itemList.Length-1]._powerCount.gameObject);
				Destroy(_itemList[_itemList.Length-1]._textBg.gameObject);

				if( _itemList[_itemList.Length-1]._used != null) {
					DestroyImmediate( _itemList[_itemList.Length-1]._used.gameObject );
				}
			}


			_grid.Reposition();
		}
		else
		{
			List<AnimalInfo> tempList = new List<AnimalInfo>();

			GameObject prefab = (GameObject)Resources.Load ("Prefab/AnimalListMiniItem");

			// The type of the animal now in the selected slot. It stays `none` when the slot is
			// empty (index below 0).
			BlockType type = BlockType.none;

			if( Global.instanse._animalSlotData[ PopupUpgradeShopN._slotIndex ]._index >= 0 ) {
				type = Global.instanse._animalLevelData[ Global.instanse._animalSlotData[PopupUpgradeShopN._slotIndex]._index ]._type;
			}

			// 指定スロットでの処置
			bool fillterAnimal = false;
			int cnt = 0;

			// Only animals with `_upgrade` above 0 are listed. `info.temp` stores each animal's
			// position in the full ordered list, because `cnt` also counts the skipped animals.
			foreach( AnimalInfo info in Global.instanse._animalLevelDataOrder ) {

				if( info._upgrade > 0 ) {

					info.temp = cnt;

					tempList.Add(info);

					// A "NONE" entry is added only when some listed animal sits in a slot with a
					// different type than this slot's animal. An empty slot (type `none`) never
					// gets it.
					if( info._slot >= 0 && info._type != type ) {
						fillterAnimal = true;
					}
				}

				cnt++;
			}

			if( type == BlockType.none ) {
				fillterAnimal = false;
			}

			if( tempList.Count <= 0 ) {
				return;
			}

			if( tempList.Count > 0 ) {
				if( fillterAnimal ) {
					_itemList = new AnimalListMiniItem[tempList.Count+1];
				}
				else {
					_itemList = new AnimalListMiniItem[tempList.Count];
				}
			}

			GameObject group = null;
			float dis = 138;

			if( _itemList.Length > 0 ) { 

				group = NGUITools.AddChild(_grid.gameObject, prefab);
				_itemList[0] = group.transform.FindChild("Line1").GetComponent<AnimalListMiniItem>();
				_itemList[0].transform.localPosition = new Vector3(dis*-1.5f, 55, 0);


				for( int i = 1; i < _itemList.Length; i++ ) 
				{
					int temp = i % 8;

					if( temp == 0 ) {
						group = NGUITools.AddChild(_grid.gameObject, prefab);
						_itemList[i] = group.transform.FindChild("Line1").GetComponent<AnimalListMiniItem>();
						_itemList[i].transform.localPosition = new Vector3(dis*(-1.5f + (temp%4)), 55-182*(temp/4), 0);
					}
					else {
						_itemList[i] = NGUITools.AddChild(group.gameObject, _itemList[0].gameObject).GetComponent<AnimalListMiniItem>();
						_itemList[i].transform.localPosition = new Vector3(dis*(-1.5f + (temp%4)), 55-182*(temp/4), 0);
					}
				}
			}


			for(int i = 0; i < tempList.Count; i++) 
			{
				_itemList[i]._index = i;
				// `_orderHelpIndex` indexes `_animalLevelData` and also serves as the offset from
				// `eAlpaca` in the string table for the animal's name.
				_itemList[i]._indexAnimal = tempList[i]._orderHelpIndex;
			}

			Color gray_color = new Color(0.7f, 0.7f, 0.7f);
			int maxNum = _itemList.Length;

			if( fillterAnimal ) {
				maxNum = _itemList.Length - 1;
			}

			for(int i = 0; i < maxNum; i++) 
			{

				AnimalInfo info = Global.instanse._animalLevelData[ _itemList[i]._indexAnimal ];

				// Animals not placed in any slot (`_slot` below 0) lose the "used" marker.
				if( info._slot < 0 ) {
					DestroyImmediate( _itemList[i]._used.gameObject );
					_itemList[i]._used = null;
				}
				else {

					if(Global.systemLanguage == SystemLanguage.Japanese)
					{
						_itemList[i]._used.spriteName = _itemList[i]._used.spriteName + "j";
					}

					if( info._type == type ) {
						_itemList[i]._used.color = gray_color;
					}
				}

				// Animated animals reuse or add an AnimalMotion on the texture object. Static ones
				// remove any leftover AnimalMotion before a fixed texture is set.
				if(info._hasMotion)
				{
					AnimalMotion motionObj = _itemList[i]._animalTexture.gameObject.GetComponent<AnimalMotion>();

					if(motionObj == null)
					{
						motionObj = _itemList[i]._animalTexture.gameObject.AddComponent<AnimalMotion>();
					}

					motionObj.Init(_itemList[i]._animalTexture, Global.instanse.GetAnimalTextureName(info._type, info._upgrade), info._motionCount, info._pingpong, info._motionInterval, 2f, 0);
				}
				else
				{
					AnimalMotion motionObj = _itemList[i]._animalTexture.gameObject.GetComponent<AnimalMotion>();

					if(motionObj != null)
					{
						Destroy(motionObj);
					}

					_itemList[i]._animalTexture.mainTexture = Global.instanse.GetAnimalTexture(info._type, info._upgrade);
				}

				_itemList[i]._animalTexture.MakePixelPerfect();
				_itemList[i]._animalTexture.cachedTransform.localScale *= 0.55f;
				// The background sprite name carries the animal's class as a suffix.
				_itemList[i]._bg.spriteName = "animalListBg" + info._class;
				_itemList[i]._bg.MakePixelPerfect();
				_itemList[i]._animalName.text = Global.instanse.GetString( (EString)(EString.eAlpaca + _itemList[i]._indexAnimal) );

				_itemList[i]._powerCount.text = PopupUpgradeShopN.GetAnimalInfoString( info );	

				// The animal of the same type as the slot's current animal is grayed and marked
				// `_select`.
				if( info._type == type ) {
					_itemList[i]._animalTexture.color = gray_color;
					_itemList[i]._animalName.color = gray_color;
					_itemList[i]._bg.color = gray_color;
					_itemList[i]._powerCount.color = gray_color;
					_itemList[i]._select = true;

					_itemList[i]._powerCount.text = PopupUpgradeShopN.GetAnimalInfoString( info, true );	
				}

				float move = -12;

				if( info._property > 0 ) {
					move += 5;
					_itemList[i]._textBg.transform.localScale = new Vector3(120, 34, 0);
				}

				if( info._property2 > 0 ) {
					_itemList[i]._textBg.transform.localScale = new Vector3(120, 55, 0);
				}

				_itemList[i]._powerCount.transform.localPosition = new Vector3(-57, -60-move, -6);
			}

			if( _itemList.Length > 0 && fillterAnimal ) {
				_itemList[_itemList.Length-1]._indexAnimal = -1;

				_itemList[_itemList.Length-1]._animalTexture.mainTexture = Resources.Load ("Texture/UI/x") as Texture;
				_itemList[_itemList.Length-1]._animalTexture.MakePixelPerfect();
				_itemList[_itemList.Length-1]._animalTexture.MakePixelPerfect();

				if(Global.systemLanguage == SystemLanguage.Japanese)
				{
					_itemList[_itemList.Length-1]._animalName.text = "選択しない";
				}
				else
				{
					_itemList[_itemList.Length-1]._animalName.text = "NONE";
				}

				_itemList[_itemList.Length-1]._bg.spriteName = "animalListBg";
				_itemList[_itemList.Length-1]._bg.MakePixelPerfect();

				Destroy(_itemList[_itemList.Length-1]._powerCount.gameObject);
				Destroy(_itemList[_itemList.Length-1]._textBg.gameObject);

				if( _itemList[_itemList.Length-1]._used != null) {
					DestroyImmediate( _itemList[_itemList.Length-1]._used.gameObject );
				}

			}

			_grid.Reposition();
		}
	}

	// Update is called once per frame
	void Update () {

	}
	
	/// <summary>
	/// Starts the closing fade and scale-down. PopupBase then calls ActionDestroy when the fade
	/// ends.
	/// </summary>
	public void BtnClose()
	{
		PopupBaseDestroy();
	}
	
}
