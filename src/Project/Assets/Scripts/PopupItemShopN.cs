/*
 * Drives the item-selection popup shown before a stage. It lays out a 2×5 grid of selectable items
 * and tracks the clover count, friend points and the spin-item progress gauge. It also shows the
 * throwable block's upgrade level and the three equipped animal icons. Item choices live in the
 * static _select array: Awake loads it from PlayerPrefs and OnDestroy saves it back, and boss
 * stages force slots 0 and 5–9 off. Block upgrades and boss starts send a server command whose
 * callback updates Global state. enableBtnUpgrade and UICamera input locking block repeat presses
 * while a request or its follow-up message is pending.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

/// <summary>
/// Target type for the block-upgrade response; it has no fields, so the callback reads nothing from
/// the response body.
/// </summary>
public class Protocol_BlockUpgrade
{
}

public class Protocol_BossBattleStart
{
	/// <summary>
	/// Copied into Global._bossKeyCount when a boss battle start succeeds.
	/// </summary>
	public int bosskey;
}

public class Protocol_FreeBossError
{
	/// <summary>
	/// Read only when the boss start returns -22; it becomes the new Global._freeBossKeyTimer.
	/// </summary>
	public int ts;
}

public class PopupItemShopN : PopupBase
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is non-null only while a popup exists.
	/// </summary>
	public static PopupItemShopN _instance = null;
	/// <summary>
	/// Reset to null in Awake, Start and BtnClose.
	/// </summary>
	public static GameScore _selectFriend = null;

	/// <summary>
	/// Five clover sprites, indexed 0–4 by CloverInfoApply and BtnStart; the array needs at least
	/// five entries.
	/// </summary>
	public UISprite[] _clover = null;
	public UILabel _cloverLife = null;
	public UILabel _fpPoint = null;
	public UILabel _blockLevel = null;
	public UIButtonPoko _btnStart = null;
	public UIButtonPoko _btnClose = null;
	public UIButtonPoko _btnBlockUpgrade = null;
	public UISprite _blockSale = null;

	public GameObject _item = null;
	public GameObject _throw = null;
	public UISlider _sliderPlay;
	public UIFilledSprite _gaugePlay;
	
	/// <summary>
	/// Subtracted from Global._allCherryCount in BtnStart, floored at 0.
	/// </summary>
	int _BuyCherryCount = 5;							//チェリー購入数
	
	public GameObject _fpPointRoot = null;
	
	/// <summary>
	/// When true, BtnClose also hides the top panel if it is active.
	/// </summary>
	[System.NonSerialized]
	public bool topMenuHide = false;
	public UISprite _btnBackground;
	public UILabel _title;
	public UIFont _fontAtlas_jpn_Font;
	public UISprite _fpAnimalEvent;
	public BoxCollider _collFpAnimalEvent;

	public UISprite _selectIcon = null;
	public UISprite _selectCherry = null;
	public UILabel _selectPrice = null;
	public UISysFontLabel _selectInfo = null;
			
	public AudioClip _audioUpgrade = null;
	public UISprite _animalText = null;
	public UITexture[] _animalIcon;
	public UISprite _upgradeText = null;
	public UILabel _upgradeInfo = null;

	/// <summary>
	/// Spawned from _throw in ActionLoad and null until then; Update checks for null before
	/// spinning it, and a successful upgrade swaps its texture.
	/// </summary>
	GameObject nextBlock = null;
	public UISprite _SpinFree;
	public GameObject _eventAnimal;
	public UILabel _freeSpinText = null;
	public UITexture _bossImg = null;
	public UISprite _pbrBg = null;
	public UIButtonPoko _btnSpin = null;
	public AudioClip _bossStarEff = null;
	
	[System.NonSerialized]
	public ItemType[] _itemSort = { ItemType.eFriendPoint, ItemType.eRainbow, ItemType.eTime, ItemType.eSkipBlock, ItemType.eSuperBomb };
	[System.NonSerialized]
	public List<ItemSelect> itemList = new List<ItemSelect>();
	float blockAttackSizeCur = 70f;
	/// <summary>
	/// blockAttackSizeNext is the TweenScale target for nextBlock, applied as Vector3.one times 90
	/// in ActionLoad and after each upgrade.
	/// </summary>
	float blockAttackSizeNext = 90f;
	
	Vector3 blockAttackePosCur = new Vector3(97f, -224f, -35f);
	/// <summary>
	/// Local position given to nextBlock when ActionLoad spawns it.
	/// </summary>
	Vector3 blockAttackePosNext = new Vector3(70f, -210f, -25f);
	
	Vector3 blockAttackePosLock = new Vector3(70f, -210f, -25f);

	/// <summary>
	/// Cleared when an upgrade request is sent and kept false until the result message is
	/// dismissed, so BtnUpgrade ignores presses in between; a failed request sets it back to true.
	/// </summary>
	bool enableBtnUpgrade = true;
	
	/// <summary>
	/// Entry i is persisted under the key "itemSelect"+i as 1 for selected and 0 for not.
	/// </summary>
	public static bool[] _select = new bool[11];


	/// <summary>
	/// Registers the instance and restores item selections. It localises the fixed art for
	/// Japanese, then clones the _item template into the item grid.
	/// </summary>
	void Awake()
	{
		_instance = this;
		
		_selectFriend = null;
		
		// Boss stages hide the spin button, start slots 0 and 5–9 unselected whatever was saved,
		// and clear the three spin-item flags; the other slots load as usual.
		if(Global.IsBossStage()){
			_btnSpin.gameObject.SetActive(false);
			
			//init
			for(int i = 0 ; i < _select.Length ; i++){
				if(i == 0 || i == 5 || i == 6 || i == 7 || i == 8|| i == 9){
					_select[i] = false;	//entityId_0,bom,fp,star,blueberry
				}else{
					// PlayerPrefs.GetInt returns 0 for a missing key, so a never-saved slot loads
					// as unselected.
					_select[i] = PlayerPrefs.GetInt("itemSelect"+i) == 1 ? true:false;
				}
			}
			
			Global._itemSpin_blueberry = false;
			Global._itemSpin_paint = false;
			Global._itemSpin_star = false;
		}else{
			for(int i = 0 ; i < _select.Length ; i++){
				_select[i] = PlayerPrefs.GetInt("itemSelect"+i) == 1 ? true:false;
			}
		}
		
		
		
		// Only the Japanese language swaps sprites and fonts and moves the level label; other
		// languages keep the prefab's art.
		if(Global.systemLanguage == SystemLanguage.Japanese){
			
			_btnBackground.spriteName = "iStart_j";
			_btnBackground.MakePixelPerfect();
			
			_title.font = _fontAtlas_jpn_Font;
			_title.text = "アイテム選択";
			_title.MakePixelPerfect();
			_title.SpacingX = -5;
			
			_SpinFree.spriteName = "freej";
			
			_animalText.spriteName = "animalShop_j";
			_animalText.MakePixelPerfect();
			
			_upgradeText.spriteName = "shopU_j";
			_upgradeText.MakePixelPerfect();
			
			_upgradeInfo.font = Global.instanse._shadowFont_j;
			
			_blockLevel.transform.localPosition = new Vector3(26.86917f, -62.63123f, -2.996216f);
			

		}
		
		// fp禁止
		if(!Global.fpEnable){
			// fp表示ルート消す
			_fpPointRoot.SetActiveRecursively(false);
		}
		
		// With both summer event counts at zero the event badge is removed and its collider
		// disabled; BtnFpEvent checks the same counts and does nothing then.
		if(Global._summerEventRabbit == 0 && Global._summerEventBear == 0){
			_collFpAnimalEvent.enabled=false;
			Destroy(this._fpAnimalEvent.gameObject);
		}
		

		// Maps grid slot number to the item index given to each ItemSelect: slots 0–4 (top row)
		// get 1,2,3,4,10 and slots 5–9 (bottom row) get 0,5,6,7,8.
		int[] itemId = { 1,2,3,4,10, 0,5,6,7,8 };
		
		int num = -1;
		// num runs 0..9 in row-major order. Example: colum 1, row 0 gives num 5, item index 0 and
		// position x = 110·(0−2)−5 = −225, y = −125·1+65 = −60.
		for(int colum = 0; colum < 2; colum++){
			for(int row = 0; row < 5; row++){
				num++;
				GameObject obj = Instantiate(_item) as GameObject;
				
				if(colum == 0 && row == 2){
					obj.transform.parent = _item.transform.parent;
					obj.transform.localScale = Vector3.one;
					obj.transform.localPosition = new Vector3(110f * (row - 2) - 5f, -125f * colum + 65f, 0f);
					ItemSelect item = obj.GetComponent<ItemSelect>();
					item._type = (ItemTypeN)num;
					item._itemIdx = itemId[num];
					itemList.Add(item);
				}else{
					obj.transform.parent = _item.transform.parent;
					obj.transform.localScale = Vector3.one;
					obj.transform.localPosition = new Vector3(110f * (row - 2) - 5f, -125f * colum + 65f, 0f);
					ItemSelect item = obj.GetComponent<ItemSelect>();
					item._type = (ItemTypeN)num;
					item._itemIdx = itemId[num];
					itemList.Add(item);
				}
			}
		}
		
		// The template is destroyed after cloning so it does not stay in the grid;
		// SelectItem(false, null) then puts the description panel into its empty state.
		DestroyImmediate(this._item);
		this.SelectItem(false, null);
	}
	/// <summary>
	/// Writes every _select entry back to PlayerPrefs. In a boss stage, slots 0 and 5–9 are forced
	/// to false first, so they are saved as unselected too. It then clears the instance and tells
	/// any open pause popup to exit.
	/// </summary>
	void OnDestroy()
	{
		if(Global.IsBossStage()){
			for(int i = 0 ; i < _select.Length ; i++){
				if(i == 0 || i == 5 || i == 6 || i == 7 || i == 8|| i == 9){
					_select[i] = false;		//entityId_0,bom,fp,star,blueberry
					PlayerPrefs.SetInt("itemSelect"+i, _select[i] ? 1:0);
				}else{
					PlayerPrefs.SetInt("itemSelect"+i, _select[i] ? 1:0);
				}
			}
		}else{
			for(int i = 0 ; i < _select.Length ; i++){
				PlayerPrefs.SetInt("itemSelect"+i, _select[i] ? 1:0);
			}
		}
		
		_instance = null;
        
        if(PopupPause._instance != null){
            PopupPause._instance.RunExit();
        }
	}
	void ActionLoad()
	{
		// ViewRank and PopupResult are moved out to x 3000 while the popup is open; BtnClose moves
		// them back to x 0.
		if(ViewRank._instance != null){
			ViewRank._instance.transform.localPosition = new Vector3(3000f, -38f, 0f);			
		}
		if(PopupResult.instanse != null){
			PopupResult.instanse.transform.localPosition = new Vector3(3000f, 0f, 900f);
		}
		
		//ブロック表示
		nextBlock = NGUITools.AddChild(this._window, this._throw);
		nextBlock.transform.localPosition = blockAttackePosNext;
		{
			TweenScale cTween = nextBlock.GetComponent<TweenScale>();
			cTween.to = Vector3.one * blockAttackSizeNext;
		}
		{
			UITexture tex = nextBlock.GetComponent<UITexture>();
			tex.material = null;
			
			if(Global.IsBossStage()){
				// In a boss stage the upgrade button is rebound to BBkUpgrade, so BtnUpgrade is
				// reached only in normal stages.
				_btnBlockUpgrade.functionName = "BBkUpgrade";
				// At the level cap the upgrade button's collider is turned off, its label is
				// shifted to x −5 and the cost icon is hidden.
				if(Global._bossBlockLevel >= Global.maxBossBlockLevel){
					_btnBlockUpgrade.collider.enabled = false;
					_upgradeText.cachedTransform.localPosition = new Vector3(-5f, _upgradeText.cachedTransform.localPosition.y, _upgradeText.cachedTransform.localPosition.z);
					_cherry.gameObject.SetActive(false);
				}
				tex.mainTexture = UnityEngine.Resources.Load("Texture/ThrowShop/" + string.Format("m{0:D3}", Global._bossBlockLevel)) as Texture;
			}else{
				if(Global._userUpgrade >= Global.maxBlockLevel){
					_btnBlockUpgrade.collider.enabled = false;
					_upgradeText.cachedTransform.localPosition = new Vector3(-5f, _upgradeText.cachedTransform.localPosition.y, _upgradeText.cachedTransform.localPosition.z);
					_cherry.gameObject.SetActive(false);
				}
				tex.mainTexture = UnityEngine.Resources.Load("Texture/ThrowShop/" + string.Format("{0:D3}", Global._userUpgrade)) as Texture;
			}
		}
		
		// Shows the spin-item tutorial once: only in a normal stage, only when the gauge is full,
		// and only until the "HelpItemSpinnn" key has been written.
		if(!Global.IsBossStage() && Global._spinItem_playCount >= Global._spinItem_playCountFree && !PlayerPrefs.HasKey("HelpItemSpinnn")){
			PlayerPrefs.SetInt("HelpItemSpinnn", 1);
			
			Global.instanse._tutorialSpinItem = true;
			
			TopUIManager.instance.OpenPopupTutorialMenu();
		}
	}
	// Use this for initialization
	void Start ()
	{
		// Sets up the popup's per-visit state: it clears the selection carry-over and item
		// accumulators, fills the gauge, and refreshes the upgrade and animal panels.
		_selectFriend = null;
		
		this.transform.localPosition = new Vector3(0f, 0f, 800f);
		
		this.PopupBaseStart(true);
		
		// _eventAnimal is kept only if some animal is open, new and at upgrade 0; otherwise it is
		// destroyed.
		bool flag = false;
		foreach(AnimalInfo animal in Global.instanse._animalLevelData){
			if(animal._open && animal._new && animal._upgrade == 0){
				flag=true;
				break;
			}
		}
		
		if(!flag)
		    DestroyImmediate(_eventAnimal);
		
		// BtnClose adds whatever these accumulate back into _FPoint and _allCherryCount, so they
		// start at zero on each visit.
		Global._itemCoin = 0;
		Global._itemFPoint = 0;
		
		Global.PowerUpItemReset();
		
		// Cleared here; BossStageStart reads these flags to build the list of item IDs it sends.
		for(int i = 0 ; i < Global._freeItemUseTemp.Length ; i++){
			Global._freeItemUseTemp[i] = false;
		}
		for(int i = 0 ; i < Global._ItemUseTemp.Length ; i++){
			Global._ItemUseTemp[i] = false;
		}
		
		_fpPoint.text = Global._FPoint.ToString();
		
		
		// A full gauge is set at once. Otherwise the slider starts at 0 and Update eases it toward
		// the ratio: 3 plays of 10 targets 0.3.
		if(Global._spinItem_playCount >= Global._spinItem_playCountFree){
			nowSlider = 1f;
			targetSlider = 1f;
			_sliderPlay.sliderValue = 1f;
		}else{
			UpdateSPoint((float)Global._spinItem_playCount / (float)Global._spinItem_playCountFree);
			_sliderPlay.sliderValue = 0f;
			// The free-spin badge stays only when the old spin cost is higher than the current
			// one; in that case it shows the "event_up" sprite with a small sideways tween.
			if(Global._spinItemCost_old <= Global._spinItemCost){;
				Destroy(this._SpinFree.gameObject);
				this._SpinFree = null;
			}else{
				_SpinFree.spriteName = "event_up";
				_SpinFree.MakePixelPerfect();
				
				TweenPosition cTween = _SpinFree.GetComponent<TweenPosition>();
				cTween.from = new Vector3(-15f, -55f, 0f);
				cTween.to = new Vector3(-10f, -55f, 0f);
				
			}
		}
		
		{
			// Replaces the text UpdateSPoint set (which uses the count plus one) with the clamped
			// count itself: 3 plays of 10 shows "3/10", and 12 of 10 shows "10/10".
			int zyatsu = Mathf.Clamp(Global._spinItem_playCount, 0, Global._spinItem_playCountFree);
			_freeSpinText.text = zyatsu.ToString() + "/" + Global._spinItem_playCountFree.ToString();
			// Removes the first entry in the start button's widget list that is the spin counter
			// label's widget, then stops.
			for(int zyatsu2 = 0 ; zyatsu2 < this._btnStart._listWidget.Count ; zyatsu2++){
				UIWidget uiw = this._freeSpinText.GetComponent<UIWidget>();
				
				if(this._btnStart._listWidget[zyatsu2] == uiw){
					this._btnStart._listWidget.RemoveAt(zyatsu2);
					break;
				}
			}
		}
		
		RefleshUpgrade();
		RefleshAnimal();
		
		// -----
		if(Global.IsBossStage()){
			_btnBackground.gameObject.SetActive(false);
			_bossImg.gameObject.SetActive(true);
			_sliderPlay.gameObject.SetActive(false);
			_freeSpinText.gameObject.SetActive(false);
			_gaugePlay.gameObject.SetActive(false);
			_pbrBg.gameObject.SetActive(false);
			
			if(Global.systemLanguage == SystemLanguage.Japanese){
				_bossImg.mainTexture = UnityEngine.Resources.Load("Texture/btnBossBattle_j") as Texture;
			}else{
				_bossImg.mainTexture = UnityEngine.Resources.Load("Texture/btnBossBattle_e") as Texture;
			}
			_bossImg.MakePixelPerfect();
		}
	}
	/// <summary>
	/// Opens the spin window unless one is already open.
	/// </summary>
	void BtnSpinItem()
	{
		if(PopupItemSpin.instance != null){
			return;
		}

		TopUIManager.instance.OpenItemSpinWindow();
	}
	/// <summary>
	/// Normal-stage upgrade entry. At the cap it does nothing. If cherries cover GetBlockCost it
	/// asks for confirmation, showing the next level's image (level 4 shows "005"), and OkUpgrade
	/// runs on yes. Otherwise it opens the out-of-cherries popup.
	/// </summary>
	void BtnUpgrade()
	{
		if(!enableBtnUpgrade){
			return ;
		}
		
		int cost = Global.instanse.GetBlockCost();
		if(Global._userUpgrade >= Global.maxBlockLevel){
			return ;
		}else if(cost <= Global._allCherryCount){
			string message = Global.instanse.GetString(EString.eMessageBox_BlockUpgradeInfo);
			PopupMessage _message = TopUIManager.instance.OpenPopupMessage("SHOP", message, BoxType.eImageText_OK, string.Format("{0:D3}", Global._userUpgrade + 1), false, false);
			_message._imageDir = "Texture/ThrowShop/";
			_message._imageScale = 1.7f;
			_message.receiveObj = this.gameObject;
			_message.functionYes = "OkUpgrade";
		}else{
			TopUIManager.instance.OpenCherryEmpty();
		}
	}

	/// <summary>
	/// Sends the normal upgrade command with argument ",cost,J0" on iPhone or ",cost,J1" elsewhere;
	/// a cost of 30 on iPhone gives ",30,J0". Further presses stay blocked until the callback.
	/// </summary>
	void OkUpgrade(){
		int cost = Global.instanse.GetBlockCost();
		
		string _arg = string.Empty;
		_arg = _arg + "," + cost;
		if(Application.platform == RuntimePlatform.IPhonePlayer){
			_arg += ",J0";
		}else{
			_arg += ",J1";
		}
		enableBtnUpgrade = false;
		CommandManager.instanse.AddCommend("upatkb.php", _arg, this.CommandDelegate_UpgradeBlock, true);
	}
	/// <summary>
	/// Shared result handler for both upgrade commands. On result 1 it charges the price and raises
	/// the level. It then refreshes the panel, plays the sound, reloads the block texture and shows
	/// the result message half a second later. Any other result only re-enables the button.
	/// </summary>
	IEnumerator CommandDelegate_UpgradeBlock(int in_result, string in_data)
	{
		if(in_result == 1){
			Protocol_BlockUpgrade data = JsonReader.Deserialize<Protocol_BlockUpgrade>(in_data);
			
			if(Global.IsBossStage()){
				// The charge must come before the level is raised because the price is looked up
				// from the current level; swapping the two would charge the next level's price.
				Global._gemCount -= Global.instanse._bossBlockAttack[Global._bossBlockLevel - 1]._cost;
			}else{
				Global._allCherryCount -= Global.instanse.GetBlockCost();
			}
			
			
			if(Global.IsBossStage()){
				Global._bossBlockLevel++;
			}else{
				Global._userUpgrade++;
			}
			
			// ブロック再表示
			RefleshUpgrade();
			
			Global.AudioPlay(this._audioUpgrade);
			
			UITexture tex = nextBlock.GetComponent<UITexture>();
			tex.material = null;
			
			if(Global.IsBossStage()){
				if(Global._bossBlockLevel >= Global.maxBossBlockLevel){
					_btnBlockUpgrade.collider.enabled = false;
					_upgradeText.cachedTransform.localPosition = new Vector3(-5f, _upgradeText.cachedTransform.localPosition.y, _upgradeText.cachedTransform.localPosition.z);
					_cherry.gameObject.SetActive(false);
				}
				tex.mainTexture = UnityEngine.Resources.Load("Texture/ThrowShop/" + string.Format("m{0:D3}", Global._bossBlockLevel)) as Texture;
			}else{
				if(Global._userUpgrade >= Global.maxBlockLevel){
					_btnBlockUpgrade.collider.enabled = false;
					_upgradeText.cachedTransform.localPosition = new Vector3(-5f, _upgradeText.cachedTransform.localPosition.y, _upgradeText.cachedTransform.localPosition.z);
					_cherry.gameObject.SetActive(false);
				}
				tex.mainTexture = UnityEngine.Resources.Load("Texture/ThrowShop/" + string.Format("{0:D3}", Global._userUpgrade)) as Texture;
			}
			TweenScale tScale = nextBlock.GetComponent<TweenScale>();
			tScale.to = Vector3.one * blockAttackSizeNext;
						
			// Stays disabled until MessageBosBlockUpgradeOk runs, so no second upgrade can start
			// before the result message is closed.
			enableBtnUpgrade = false;
			Invoke("MessageBosBlockUpgrade", 0.5f);
			
		}else{
			enableBtnUpgrade = true;
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Fills the upgrade message's placeholders from the power table: [0] is the old power, [1] the
	/// new one and [2] the gain, each floored. Example: 12.7 and 15.2 give 12, 15 and 3. Reads
	/// entries level−1 and level−2, so it needs a level of at least 2, which holds right after an
	/// upgrade from level 1.
	/// </summary>
	void MessageBosBlockUpgrade()
	{
		string mes = Global.instanse.GetString(EString.eMessageBox_BlockUpgrade);
		
		int num = 0;
		int oldNum = 0;
		
		if(Global.IsBossStage()){
			num = Mathf.FloorToInt(Global.instanse._bossBlockAttack[Global._bossBlockLevel-1]._power);
			oldNum = Mathf.FloorToInt(Global.instanse._bossBlockAttack[Global._bossBlockLevel-2]._power);			
		}else{
			num = Mathf.FloorToInt(Global.instanse._blockAttackData[Global._userUpgrade-1]._power);
			oldNum = Mathf.FloorToInt(Global.instanse._blockAttackData[Global._userUpgrade-2]._power);
		}
		
		mes = mes.Replace("[0]", oldNum.ToString());
		mes = mes.Replace("[1]", num.ToString());
		mes = mes.Replace("[2]", (num - oldNum).ToString());

		PopupMessage _message = null;
		
		if(Global.IsBossStage()){
			_message = TopUIManager.instance.OpenPopupMessage("SHOP", mes, BoxType.eImageText_OK, string.Format("m{0:D3}", Global._bossBlockLevel), false, false);
		}else{
			_message = TopUIManager.instance.OpenPopupMessage("SHOP", mes, BoxType.eImageText_OK, string.Format("{0:D3}", Global._userUpgrade), false, false);
		}
		_message._imageDir = "Texture/ThrowShop/";
		_message._imageScale = 1.7f;
		_message.receiveObj = this.gameObject;
		// Both the OK and close callbacks point at the same method, so every way of dismissing the
		// message re-enables the upgrade button.
		_message.functionYes = "MessageBosBlockUpgradeOk";
		_message.functionClose = "MessageBosBlockUpgradeOk";
	}
	void MessageBosBlockUpgradeOk()
	{
		enableBtnUpgrade = true;
	}
	
	void BtnAnimal()
	{
		TopUIManager.instance.OpenUpgradeShopWindowN();
	}
	/// <summary>
	/// Gauge animation state: Update lerps the slider from nowSlider to targetSlider while
	/// targetSliderTimer climbs from 0.
	/// </summary>
	float nowSlider;
	float targetSlider;
	float targetSliderTimer;
	/// <summary>
	/// At speed 1 the timer reaches 1, and the lerp its end, after one second of Global._deltaTime.
	/// </summary>
	float targetSliderSpeed = 1f;
	/// <summary>
	/// Starts a new ease from the previous target to in_value. The label shows the play count plus
	/// one, clamped: 9 plays of 10 shows "10/10".
	/// </summary>
	public void UpdateSPoint(float in_value)
	{
		nowSlider = targetSlider;
		targetSlider = in_value;
		targetSliderTimer = 0.0f;
		
		int num = Mathf.Clamp(Global._spinItem_playCount + 1, 0, Global._spinItem_playCountFree);
		_freeSpinText.text = num.ToString() + "/" + Global._spinItem_playCountFree.ToString();
	}
	/// <summary>
	/// Resets the spin gauge and play count to zero. The slider value is set directly because
	/// nowSlider may still be 1 from the old target, and Update skips the lerp whenever nowSlider
	/// is 1 or more.
	/// </summary>
	public void SpinItemReflesh()
	{
		UpdateSPoint(0f);
		Global._spinItem_playCount = 0;
		// The pulsing alpha is applied only while the target is 1, so the colour has to be
		// restored to white here.
		_gaugePlay.color = Color.white;
		_sliderPlay.sliderValue = 0f;
		_freeSpinText.text = "0/" + Global._spinItem_playCountFree.ToString();
		
		if(Global._spinItemCost_old <= Global._spinItemCost){
			if(this._SpinFree != null){
				Destroy(this._SpinFree.gameObject);
				this._SpinFree = null;
			}
		}else{
			_SpinFree.spriteName = "event_up";
			_SpinFree.MakePixelPerfect();
			
			TweenPosition cTween = _SpinFree.GetComponent<TweenPosition>();
			cTween.from = new Vector3(-5f, -55f, 0f);
			cTween.to = new Vector3(0f, -55f, 0f);
		}
	}
	
	/// <summary>
	/// Refreshes the displayed values only when they change, using cached copies that start at −1
	/// so the first frame always applies.
	/// </summary>
	void Update () {
		// クローバー情報
		// FriendPoint表示
		if(this._fpPoint_ != Global._FPoint){
			this._fpPoint_ = Global._FPoint;
			this._fpPoint.text = Global._FPoint.ToString();
		}
		// Clover
		if(Global._cloverCount < 5){
			// The recharge countdown matters only below 5 clovers; each time the remaining seconds
			// change, the display is redrawn and Global.RefleshClover is called.
			int leftTime = Global.LeftTime(Global._cloverTimer);
			if(this._cloverChargeLeftTime_ != leftTime){
				this._cloverChargeLeftTime_ = leftTime;
				this.CloverInfoApply();
				
				Global.instanse.RefleshClover();
			}
		}
		// Clover数が違ったら更新
		if(this._cloverCount_ != Global._cloverCount){
			_cloverCount_ = Global._cloverCount;
			
			this.CloverInfoApply();
		}
		
		// A slider that started at 1 or more is left alone; otherwise it eases toward the target.
		if(nowSlider >= 1.0f){
			
		}else if(targetSlider != nowSlider){
			targetSliderTimer += Global._deltaTime * targetSliderSpeed;
			_sliderPlay.sliderValue = Mathf.Lerp(nowSlider, targetSlider, targetSliderTimer);
		}
		if(targetSlider == 1.0f){
			// A full gauge pulses its alpha between 0.5 and 1.0 (0.75 ± 0.25) at 8 radians per
			// second.
			_gaugePlay.color = new Color(1f, 1f, 1f, 0.75f + Mathf.Sin(Time.time * 8f) * 0.25f);
		}
		
		
		
		//投擲用ブロック回転
		if(nextBlock != null){
						// Tilts the block 20° on x and spins it 220° per second around z.
						nextBlock.transform.localRotation = Quaternion.Euler(new Vector3(20f, 0f, Time.time * 220f));
		}
	}
	int _cloverCount_ = -1;
	int _fpPoint_ = -1;
	/// <summary>
	/// Below 5 clovers it shows the recharge time and only the first count sprites: with 3 clovers,
	/// sprites 0–2 are visible. At 5 or more, all five are shown and the label gives the extra
	/// beyond 5, so 7 clovers shows "+2".
	/// </summary>
	void CloverInfoApply()
	{
		if(Global._cloverCount < 5){
			_cloverLife.text = Global.instanse.GetCloverTimeText();
			
			for(int i = 0 ; i < 5 ; i++){
				if(i < Global._cloverCount){
					this._clover[i].gameObject.active = true;
				}else{
					this._clover[i].gameObject.active = false;
				}
			}
		}else{
			if(Global._cloverCount == 5){
				_cloverLife.text = "+0";
			}else{
				_cloverLife.text = "+" + (Global._cloverCount - 5).ToString();
			}
			for(int i = 0 ; i < 5 ; i++){
				this._clover[i].gameObject.active = true;
			}
			
		}
	}
	/// <summary>
	/// Set by BBkUpgrade and sent by BossBlockUpgrade, so the confirmed price is the one that was
	/// checked.
	/// </summary>
	int _price = 0;
	/// <summary>
	/// Boss-stage upgrade entry. The price is the gem cost at the current level. If gems cover it,
	/// a confirmation with the next level's "m" image is shown and BossBlockUpgrade runs on yes;
	/// otherwise the out-of-gems popup opens.
	/// </summary>
	void BBkUpgrade()
	{
		this._price = 0;
		this._price = Global.instanse._bossBlockAttack[Global._bossBlockLevel - 1]._cost;
		
		if(this._price <= Global._gemCount){
			string message = string.Empty;
			message = Global.instanse.GetString(EString.eMessageBox_BlockUpgradeInfo);
			
			PopupMessage _message = TopUIManager.instance.OpenPopupMessage("SHOP", message, BoxType.eImageText_OK, string.Format("m{0:D3}", Global._bossBlockLevel + 1), false, false);
			_message._imageDir = "Texture/ThrowShop/";
			_message._imageScale = 1.7f;
			_message.receiveObj = this.gameObject;
			_message.functionYes = "BossBlockUpgrade";
		}else{
			TopUIManager.instance.OpenGemEmpty();
		}
	}
	
	/// <summary>
	/// Sends the boss upgrade command as ",price,J0" on iPhone or ",price,J1" elsewhere; its result
	/// goes to the same handler as the normal upgrade.
	/// </summary>
	void BossBlockUpgrade()
	{
		string _arg = ",";
		_arg += this._price;
		
		if(Application.platform == RuntimePlatform.IPhonePlayer){
			_arg += ",J0";
		}else{
			_arg += ",J1";
		}
		
		CommandManager.instanse.AddCommend("upbossatk.php", _arg, this.CommandDelegate_UpgradeBlock, true);
	}
	
	void BtnCloverShop()
	{	
		TopUIManager.instance.OpenCloverShopWindow();		
	}
	/// <summary>
	/// Backs out of the popup without starting. Friend points and cherries held by selected items
	/// are refunded, the item and spin flags are cleared, and the rank and result views are moved
	/// back. The popup is then destroyed.
	/// </summary>
	void BtnClose()
	{
		_btnStart.collider.enabled = false;
		Global._FPoint += Global._itemFPoint;
		Global._itemFPoint = 0;
		Global._allCherryCount += Global._itemCoin;
		Global._itemCoin = 0;
		_selectFriend = null;
		
		Global._itemGameTime = false;
		Global._itemAddRainbow = false;
		Global._itemRemoveColor = false;
		Global._itemSuperBomb = false;
		
		Global._itemSpin_paint = false;
		Global._itemSpin_star = false;
		Global._itemSpin_blueberry = false;

		if(ViewRank._instance != null){
			ViewRank._instance.transform.localPosition = new Vector3(0f, -38f, 0f);			
		}
		
		if(PopupResult.instanse != null){
			PopupResult.instanse.transform.localPosition = new Vector3(0f, 0f, 900f);
		}
		
		this.PopupBaseDestroy(false);
		
		if(topMenuHide && TopUIManager.instance._panelTop.gameObject.active){
			TopUIManager.instance._panelTop.gameObject.SetActiveRecursively(false);
		}
	}
	
	
	/// <summary>
	/// In a boss stage, starting needs enough keys or a free-key timer still running. On a resumed
	/// boss, the HP comes from the saved previous HP, or the current boss HP when the previous one
	/// is −1. Boss stages always return before the clover path.
	/// </summary>
	void BtnStart()
	{
		if(Global.IsBossStage()){
			if(Global._bossKeyCount >= Global._currBossKey || Global.LeftTime(Global._freeBossKeyTimer) > 0){
				if(Global._isCurrBoss){
					if(Global._bossPrevHp == -1){
						Global._bossHP = Global._currBossHp;
					}else{
						Global._bossHP = Global._bossPrevHp;
					}
					Global._isCurrBoss = false;
				}
				
				
				Global.AudioPlay(this._bossStarEff);
				StartCoroutine(BossStageStart());
				
			}else{
				TopUIManager.instance.OpenKeyEmpty();
			}
			
			return;
		}
		
		// A normal start needs at least one clover. A clover icon flies from the last visible
		// clover sprite to the start button: 3 clovers starts at index 2, and 5 or more at index
		// 4. The cherry charge is saved and all buttons are frozen.
		if(Global._cloverCount > 0){

			_btnStart.collider.enabled = false;
			if(ViewRank._instance != null){
				ViewRank._instance._isStart = true;
			}
			
			if(!TopUIManager.instance._panelTop.active){
				TopUIManager.instance._panelTop.active = true;
			}
			
			GameObject cObj = NGUITools.AddChild(TopUIManager.instance._panelTop.gameObject, TopUIManager.instance._objFlyItem.gameObject);
			FlyItem flyItem = cObj.GetComponent<FlyItem>();
			flyItem._type = FlyItem.FlyItemType.eClover;
			if(Global._cloverCount < 5){
				flyItem._startPos = this._clover[Global._cloverCount - 1].transform;
			}else{
				flyItem._startPos = this._clover[4].transform;
			}
			flyItem._targetPos = this._btnStart.transform;
			
			
			
			Global._allCherryCount = Mathf.Max(0, Global._allCherryCount - this._BuyCherryCount);
			SaveManager.SetInt("allCherryCount", Global._allCherryCount);
			
			
			this.AllButtonFreeze();
		}else{
			TopUIManager.instance.OpenCloverEmpty();
		}
	}
	
	/// <summary>
	/// Locks input and sends the boss start request. The payload is
	/// ",coin,bossKey,freeItems,items,J0|J1,freeKeyFlag"; each item list joins index+1 with "|" and
	/// is empty when nothing is chosen. Example: free flags true,false,true give ",1|3".
	/// </summary>
	IEnumerator BossStageStart()
	{
		UICamera.LockInput();
		
		string data = string.Empty;
		data += "," + Global._itemCoin;
		data += "," + Global._currBossKey;
		{
			bool first = true;
			for(int i = 0 ; i < Global._freeItemUseTemp.Length ; i++){
				if(Global._freeItemUseTemp[i]){
					// Each free item in use is deducted from Global._freeItem here, before the
					// request is sent.
					Global._freeItem[i]--;
					if(first){
						first = false;
						data += ","+(i+1).ToString();
					}else{
						data += "|"+(i+1).ToString();
					}
				}
			}
			if(first){
				data += ",";
			}
		}
		
		{
			bool first = true;
			for(int i = 0 ; i < Global._ItemUseTemp.Length ; i++){
				if(Global._ItemUseTemp[i]){
					if(first){
						first = false;
						data += ","+(i+1).ToString();
					}else{
						data += "|"+(i+1).ToString();
					}
				}
			}
			if(first){
				data += ",";
			}
		}
		if(Application.platform == RuntimePlatform.IPhonePlayer){
			data += ",J0";
		}else{
			data += ",J1";
		}
		// 1 when the free boss key timer still has time left, otherwise 0; it is stored globally
		// and also sent as the last field.
		Global._usefreebosskey = Global.LeftTime(Global._freeBossKeyTimer) > 0 ? 1 : 0;
		if(Global._usefreebosskey == 1){
			data += ",1";
		}else{
			data += ",0";
		}
		
		CommandManager.instanse.AddCommend("startgame_boss.php", data, this.CommandDelegate_GameStart, true);
		
		yield return null;
	}
	
	/// <summary>
	/// Last recharge countdown in seconds that Update saw; −1 forces the first refresh.
	/// </summary>
	long _cloverChargeLeftTime_ = -1;
	/// <summary>
	/// On success it stores the server's key count and marks the boss as current. It then unlocks
	/// input, loads the "Game" scene, hides the top UI and destroys the popup. On −22 it unlocks
	/// input, takes the new free-key timer from ts and shows a message whose OK closes the popup
	/// through BtnClose.
	/// </summary>
	IEnumerator CommandDelegate_GameStart(int in_result, string in_data)
	{
		if(in_result == 1)
		{
			Protocol_BossBattleStart data = JsonReader.Deserialize<Protocol_BossBattleStart>(in_data);
			
			Global._bossKeyCount = data.bosskey;
			
			Global._isCurrBoss = true;
			
			UICamera.UnlockInput();
			
			Global.LoadingScene("Game");
			TopUIManager.instance.HideAll();
			DestroyObject(this.gameObject);
			
		}else if(in_result == -22){
			// フリーボスキー終了エラー
			UICamera.UnlockInput();
			Protocol_FreeBossError data = JsonReader.Deserialize<Protocol_FreeBossError>(in_data);
			
			Global._freeBossKeyTimer = data.ts;
			
			PopupMessage popup = TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eMessageBox_endedFreeBossKey), BoxType.eImageText_OK, "Key", false, false);
			popup.receiveObj = this.gameObject;
			popup.functionYes = "BtnClose";
		}
		
		yield return null;
	}
	
	void BtnFpEvent()
	{
		if(Global._summerEventRabbit > 0 || Global._summerEventBear > 0){
			TopUIManager.instance.OpenPopupSummorEvent();
		}
	}
	
	/// <summary>
	/// Cost icon next to the upgrade button; boss stages switch it to the gem sprite.
	/// </summary>
	public UISprite _cherry;

	/// <summary>
	/// Redraws the upgrade panel. The info label uses colour tags, yellow labels and white values,
	/// with lines for level, floored power and cost. Example: level 3 with power 25.8 shows "LV.
	/// 3", "POWER. 25", then the cost. At the cap the cost line is dropped, the button is disabled,
	/// the label changes to the "complete" sprite and the cost icon is hidden.
	/// </summary>
	public void RefleshUpgrade()
	{
		if(Global.IsBossStage()){
			_cherry.spriteName = "gift_gem";
			_cherry.MakePixelPerfect();
			_cherry.cachedTransform.localScale *= 0.75f;
			_cherry.cachedTransform.localPosition = new Vector3(_cherry.cachedTransform.localPosition.x, -2f, _cherry.cachedTransform.localPosition.z);
			
			_upgradeText.cachedTransform.localPosition = new Vector3(0, _upgradeText.cachedTransform.localPosition.y, _upgradeText.cachedTransform.localPosition.z);
			_blockLevel.gameObject.SetActive(false);
			
			if(Global._bossBlockLevel >= Global.maxBossBlockLevel){
				_cherry.gameObject.SetActive(false);
				
				if(Global.systemLanguage == SystemLanguage.Japanese){
					_upgradeInfo.text = string.Format("[FFE719]LV.[FFFFFF] {0}\n[FFE719]パワー. [FFFFFF]{1}\n",
						Global._bossBlockLevel,
						Mathf.FloorToInt(Global.instanse._bossBlockAttack[Global._bossBlockLevel - 1]._power));
				}else{
					_upgradeInfo.text = string.Format("[FFE719]LV.[FFFFFF] {0}\n[FFE719]POWER. [FFFFFF]{1}\n",
						Global._bossBlockLevel,
						Mathf.FloorToInt(Global.instanse._bossBlockAttack[Global._bossBlockLevel - 1]._power));
					
					
					
				}
				this._btnBlockUpgrade.collider.enabled = false;
				if(Global.systemLanguage == SystemLanguage.Japanese){
					_upgradeText.spriteName = "upComplete_j";
				}else{
					_upgradeText.spriteName = "upComplete_e";
				}
				_upgradeText.MakePixelPerfect();
				_upgradeText.cachedTransform.localPosition = new Vector3(-5f, _upgradeText.cachedTransform.localPosition.y, _upgradeText.cachedTransform.localPosition.z);
			}else{
				
				if(Global.systemLanguage == SystemLanguage.Japanese){
					_upgradeInfo.text = string.Format("[FFE719]LV.[FFFFFF] {0}\n[FFE719]パワー. [FFFFFF]{1}\n        {2}",
						Global._bossBlockLevel,
						Mathf.FloorToInt(Global.instanse._bossBlockAttack[Global._bossBlockLevel-1]._power),
						Global.instanse._bossBlockAttack[Global._bossBlockLevel-1]._cost
					);
				}else{
					_upgradeInfo.text = string.Format("[FFE719]LV.[FFFFFF] {0}\n[FFE719]POWER. [FFFFFF]{1}\n        {2}",
						Global._bossBlockLevel,
						Mathf.FloorToInt(Global.instanse._bossBlockAttack[Global._bossBlockLevel-1]._power),
						Global.instanse._bossBlockAttack[Global._bossBlockLevel-1]._cost
					);
				}
				
			}
			
			this._blockSale.gameObject.SetActive(false);
			
		}else{
			if(Global.systemLanguage == SystemLanguage.Japanese){
				_upgradeInfo.text = string.Format("[FFE719]LV.[FFFFFF] {0}\n[FFE719]パワー. [FFFFFF]{1}\n        {2}",
				    Global._userUpgrade,
				    Mathf.FloorToInt(Global.instanse._blockAttackData[Global._userUpgrade-1]._power),
				    Global.instanse.GetBlockCost()
				);
			}else{
				_upgradeInfo.text = string.Format("[FFE719]LV.[FFFFFF] {0}\n[FFE719]POWER. [FFFFFF]{1}\n        {2}",
				    Global._userUpgrade,
				    Mathf.FloorToInt(Global.instanse._blockAttackData[Global._userUpgrade-1]._power),
				    Global.instanse.GetBlockCost()
				);
			}
			
			// Shows progress toward the cap, such as "(3/10)"; boss stages hide this label.
			_blockLevel.text = string.Format("({0}/{1})", Global._userUpgrade, Global.maxBlockLevel);
			
			if(Global._userUpgrade >= Global.maxBlockLevel){
				this._btnBlockUpgrade.collider.enabled = false;
				if(Global.systemLanguage == SystemLanguage.Japanese){
					_upgradeText.spriteName = "upComplete_j";
				}else{
					_upgradeText.spriteName = "upComplete_e";
				}
				_upgradeText.MakePixelPerfect();
				_upgradeText.cachedTransform.localPosition = new Vector3(-5f, _upgradeText.cachedTransform.localPosition.y, _upgradeText.cachedTransform.localPosition.z);
				
				if(Global.systemLanguage == SystemLanguage.Japanese){
					_upgradeInfo.text = string.Format("[FFE719]LV.[FFFFFF] {0}\n[FFE719]パワー. [FFFFFF]{1}\n",
					    Global._userUpgrade,
					    Mathf.FloorToInt(Global.instanse._blockAttackData[Global._userUpgrade-1]._power)
					);
				}else{
					_upgradeInfo.text = string.Format("[FFE719]LV.[FFFFFF] {0}\n[FFE719]POWER. [FFFFFF]{1}\n",
					    Global._userUpgrade,
					    Mathf.FloorToInt(Global.instanse._blockAttackData[Global._userUpgrade-1]._power)
					);
				}
				_cherry.gameObject.SetActive(false);
				
			}
			
			
			// The sale badge shows only when the level lies within [_blockSaleS, _blockSaleE] and
			// _blockSale is below 1. With a range of 1–5 and a sale of 0.8, level 3 shows it and
			// level 6 does not.
			if( Global._blockSaleS > Global._userUpgrade || Global._blockSaleE < Global._userUpgrade || !(Global._blockSale < 1f) ){
				this._blockSale.gameObject.SetActiveRecursively(false);
			}else{
				this._blockSale.gameObject.SetActiveRecursively(true);
			}
		}
		
	}
	
	/// <summary>
	/// Redraws the three equipped-animal icons. A negative slot index means the slot is empty: its
	/// rotation tween is off and it gets the texture for BlockType.none.
	/// </summary>
	public void RefleshAnimal()
	{
		for(int i = 0 ; i < 3 ; i++){
			BlockType cType = BlockType.none;
			if(Global.instanse._animalSlotData[i]._index >= 0){
				cType = Global.instanse._animalLevelData[Global.instanse._animalSlotData[i]._index]._type;
				
				((TweenRotation)_animalIcon[i].GetComponent<TweenRotation>()).enabled = true;
			}else{
				((TweenRotation)_animalIcon[i].GetComponent<TweenRotation>()).enabled = false;
			}
			
			_animalIcon[i].material = null;
			if(cType != BlockType.none)
			{
				// Transformable animals pick their texture by upgrade level; others pass −1.
				// Animals with motion reuse or add an AnimalMotion with their frame settings;
				// others have any AnimalMotion removed and get a static texture.
				if(Global.instanse.IsTransformableAnimal(cType)){
					if(Global.instanse._animalLevelData[Global.instanse._animalSlotData[i]._index]._hasMotion){
						AnimalMotion motion = _animalIcon[i].gameObject.GetComponent<AnimalMotion>();
						if(motion == null){
							motion = _animalIcon[i].gameObject.AddComponent<AnimalMotion>();
						}
						motion.Init(_animalIcon[i], 
							Global.instanse.GetAnimalIconTextureName(cType, Global.instanse._animalLevelData[Global.instanse._animalSlotData[i]._index]._upgrade, true), 
							Global.instanse._animalLevelData[Global.instanse._animalSlotData[i]._index]._iconMotionCount, 
							Global.instanse._animalLevelData[Global.instanse._animalSlotData[i]._index]._iconPingpong, 
							Global.instanse._animalLevelData[Global.instanse._animalSlotData[i]._index]._iconMotionInterval, 
							2.0f,
							0
						);
					}else{
						
						AnimalMotion motion = _animalIcon[i].gameObject.GetComponent<AnimalMotion>();
						if(motion != null){
							GameObject.Destroy(motion);
						}
						_animalIcon[i].mainTexture = Global.instanse.GetAnimalIconTexture(cType, Global.instanse._animalLevelData[Global.instanse._animalSlotData[i]._index]._upgrade, true);
					}
				}else{
					
					if(Global.instanse._animalLevelData[Global.instanse._animalSlotData[i]._index]._hasMotion){
						AnimalMotion motion = _animalIcon[i].gameObject.GetComponent<AnimalMotion>();
						if(motion == null){
							motion = _animalIcon[i].gameObject.AddComponent<AnimalMotion>();
						}
						motion.Init(_animalIcon[i], 
							Global.instanse.GetAnimalIconTextureName(cType, -1, true), 
							Global.instanse._animalLevelData[Global.instanse._animalSlotData[i]._index]._iconMotionCount, 
							Global.instanse._animalLevelData[Global.instanse._animalSlotData[i]._index]._iconPingpong, 
							Global.instanse._animalLevelData[Global.instanse._animalSlotData[i]._index]._iconMotionInterval, 
							2.0f,
							0
						);
					}else{
						AnimalMotion motion = _animalIcon[i].gameObject.GetComponent<AnimalMotion>();
						if(motion != null){
							GameObject.Destroy(motion);
						}
						_animalIcon[i].mainTexture = Global.instanse.GetAnimalIconTexture(cType, -1, true);
					}
				}
				
			}else{
				_animalIcon[i].mainTexture = Global.instanse.GetAnimalIconTexture(cType, -1, true);
			}
			_animalIcon[i].MakePixelPerfect();
		}
	}
	
	/// <summary>
	/// With in_select true, in_obj must be non-null; Awake calls the false path with null. A
	/// selected item shows its icon and description. The price line appears only for a sale item
	/// paid in cherries, as "old -&gt; new" with the old price grey. A sale item with index 0 shows
	/// the fp icon instead of the cherry.
	/// </summary>
	public void SelectItem(bool in_select, ItemSelect in_obj)
	{
		if(in_select){
			_selectIcon.cachedTransform.localPosition = new Vector3(-227f, 182f, 0f);
			this._selectIcon.spriteName = in_obj._spriteItem.spriteName;
			
			if(in_obj.saleEvent && in_obj.useCherry){
				_selectCherry.gameObject.active = true;
				_selectPrice.gameObject.active = true;
				_selectPrice.text = "[CCCCCC]"+in_obj.priceOld.ToString()+"[FFFFFF] -> "+ in_obj.price.ToString();
				
				_selectInfo.cachedTransform.localPosition = new Vector3(-172f, 196.5f, -21f);
			}else{
				_selectCherry.gameObject.active = false;
				_selectPrice.gameObject.active = false;
				_selectInfo.cachedTransform.localPosition = new Vector3(-172f, 182f, -21f);
			}
			
			if(in_obj.saleEvent && in_obj._itemIdx==0 && in_obj.useCherry){
				_selectCherry.spriteName = "fp";
			}else{
				this._selectCherry.spriteName = "cherrySmall";
			}
			_selectCherry.MakePixelPerfect();
			_selectCherry.cachedTransform.localScale *= 0.9f;
			
			
			if(in_obj._itemIdx == 10){	//bom
				_selectInfo.Text = Global.instanse.GetString(EString.ePowerUpItem5);
				
			}else if(in_obj._itemIdx == 5){	//fp
				_selectInfo.Text = Global.instanse.GetString(EString.ePowerUpItem6);
			}else if(in_obj._itemIdx == 6){	//star
				_selectInfo.Text = Global.instanse.GetString(EString.ePowerUpItem7);
			}else if(in_obj._itemIdx == 7){	//blueberry
				_selectInfo.Text = Global.instanse.GetString(EString.eItemBlueberryInfo);
			}else{
				// Indexes with no dedicated string use ePowerUpItem1 plus the index, so index 2
				// reads the string two entries after ePowerUpItem1.
				_selectInfo.Text = Global.instanse.GetString((EString)(EString.ePowerUpItem1 + in_obj._itemIdx));
			}
			
		}else{
			_selectCherry.gameObject.active = false;
			_selectPrice.gameObject.active = false;
			_selectIcon.cachedTransform.localPosition = new Vector3(-223f, 186.5f, 0f);
			this._selectIcon.spriteName = "descriptionFrame";
			
			_selectInfo.cachedTransform.localPosition = new Vector3(-172f, 182f, -21f);
			// With nothing selected, players below the shop's opening level see the
			// level-requirement text instead of the general item help.
			if(Global._level < Global._itemShopOpenlevel){
				_selectInfo.Text = Global.instanse.GetString(EString.ePowerUpInfoLevel);
			}else{
				_selectInfo.Text = Global.instanse.GetString(EString.ePowerUpInfo);
			}
		}
		this._selectIcon.MakePixelPerfect();
	}
} //EOF
