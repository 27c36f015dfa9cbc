/*
 * Keeps a single persistent NGUI root that holds the top menu panel and the popup windows, with
 * one method per popup that loads a prefab from Resources and parents a copy under an anchor.
 * Nearly every opener calls ShowAll first, which reactivates the root and shows or hides the top
 * panel, and some openers also record the new popup in _windowBefore so HideAll and DestoryWindow
 * can destroy it later. Each destroy through those two methods lowers the shared
 * PopupBase.sDepthCount, with a floor of zero. Callers reach this class through the static
 * instance set in Awake, and OpenPausePopup uses the prefab cached in Start, so both must have run
 * first.
 */
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;

public class TopUIManager : MonoBehaviour {
	/// <summary>
	/// Set by the first manager to run Awake. Later copies destroy their own root and leave this
	/// pointing at the first one.
	/// </summary>
	public static TopUIManager instance = null;

	/// <summary>
	/// Root of the whole menu hierarchy. It is kept across scene loads, switched on and off by
	/// ShowAll, HideAll and DestoryWindow, and destroyed instead when a second manager wakes.
	/// </summary>
	public UIRoot _menuUIRoot;
	/// <summary>
	/// Default parent for popups created by the openers below.
	/// </summary>
	public UIAnchor _anchor;
	/// <summary>
	/// Parent only for tutorial popups whose name is neither of the two names handled specially in
	/// OpenPopupTutorial.
	/// </summary>
	public UIAnchor _anchorBottom;

	/// <summary>
	/// Top menu bar. ShowAll shows or hides it depending on its bSkipTopMenu argument.
	/// </summary>
	public UIPanel _panelTop;
	
	public FlyItem _objFlyItem;

	// 상점열기 버튼
	public BoxCollider _btnCherryShopCollider;
	/// <summary>
	/// Toggled together with the cherry collider by ShopColliderOnOff, so the two shop buttons are
	/// always locked or unlocked as a pair.
	/// </summary>
	public BoxCollider _btnJewelShopCollider;
	/// <summary>
	/// Tints the widget on the given object, if it has one, then recurses into every child, so
	/// labels and icons under the button get the same color. Objects without a UIWidget are not
	/// tinted, but their children are still visited.
	/// </summary>
	private void SetButtonColor(GameObject in_button, Color in_color)
	{
		UIWidget _widget = in_button.GetComponent<UIWidget>();
		if (_widget != null)
		{
			_widget.color = in_color;
		}

		for (int i = 0; i < in_button.transform.childCount; i++)
		{
			SetButtonColor(in_button.transform.GetChild(i).gameObject, in_color);
		}
	}
	
	/// <summary>
	/// true re-enables both colliders and tints the buttons white. false disables the colliders so
	/// taps no longer reach the buttons, and tints them 0.7 gray so they look locked.
	/// </summary>
	public void ShopColliderOnOff(bool _onoff) {
		if (_onoff == true)
		{
			_btnCherryShopCollider.enabled = true;
			_btnJewelShopCollider.enabled = true;
			SetButtonColor(_btnCherryShopCollider.gameObject, new Color(1f, 1f, 1f));
			SetButtonColor(_btnJewelShopCollider.gameObject, new Color(1f, 1f, 1f));
		}
		else
		{
			_btnCherryShopCollider.enabled = false;
			_btnJewelShopCollider.enabled = false;
			SetButtonColor(_btnCherryShopCollider.gameObject, new Color(0.7f, 0.7f, 0.7f));
			SetButtonColor(_btnJewelShopCollider.gameObject, new Color(0.7f, 0.7f, 0.7f));
		}
	}

	void Awake()
    {
		// A manager that wakes while another already exists destroys its own root immediately and
		// returns before touching instance. The first manager stays in charge and only one menu
		// root remains.
		if ( null != instance )
		{
			DestroyImmediate(_menuUIRoot.gameObject);
			return;
		}
		
		// The root is moved to the world origin and kept across scene loads, so the same menu
		// survives scene changes.
		_menuUIRoot.transform.position = Vector3.zero;
        instance = this;
		DontDestroyOnLoad( _menuUIRoot );
	}

	// Use this for initialization
	void Start () {
		// In the Game scene the menu starts hidden unless the tutorial is running. HideAll also
		// destroys any tracked popups left from the previous scene.
		if(Application.loadedLevelName == "Game" && !LevelManager._tutorial)
			HideAll();

		// Loaded once and cached here. OpenPausePopup instantiates this cached prefab, so it
		// depends on Start having run.
		rePopupPause = Resources.Load("Prefab/PopupPause") as GameObject;
	}
	
	// 새로운 씬이 로딩된 후 호출됨.
	void OnLevelWasLoaded(int level)
	{
		// 로딩씬에서는 제거한다.
		if(Application.loadedLevelName == "Load")
			Destroy(gameObject);
	}

	/// <summary>
	/// Named as the yes-callback by OpenGemEmpty. It hides the support popup if one exists, then
	/// opens the jewel shop only when no jewel shop popup exists yet, so repeated taps don't stack
	/// copies.
	/// </summary>
	void BtnJewelryShop() {
		if(PopupSupport.instance != null) {
			PopupSupport.instance.ActiveFalse();
		}

		if(PopupJewelryShop.instance == null)
			instance.OpenJewelryWindow();
	}

	/// <summary>
	/// Same pattern for the cherry shop: hide the support popup, then open the shop only if none is
	/// open.
	/// </summary>
	void BtnCherryShop() {
		if(PopupSupport.instance != null) {
			PopupSupport.instance.ActiveFalse();
		}

		if(PopupCherryShop.instance == null)
			instance.OpenCherryShopWindow();
	}

	/// <summary>
	/// Destroys every popup recorded in _windowBefore, lowering PopupBase.sDepthCount once per
	/// window with a floor of zero. It then clears the list and deactivates the root with all its
	/// children. Popups never added to the list are not destroyed here; they only vanish from view
	/// along with the root.
	/// </summary>
	public void HideAll()
	{
		foreach(GameObject window in _windowBefore)
		{
			PopupBase.sDepthCount--;
			if (PopupBase.sDepthCount < 0)
			{
				PopupBase.sDepthCount = 0;
			}

			Destroy(window);
		}

		_windowBefore.Clear();

		// Root가 이미 비활성화되어 있는 경우는 건너뜀
		if( _menuUIRoot.gameObject.active )
			_menuUIRoot.gameObject.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// If the root is inactive, activating it recursively also turns the top panel back on.
	/// Otherwise the panel is turned on only when it is off and not skipped. A true bSkipTopMenu
	/// then hides the panel in either case. Example: with the root off and bSkipTopMenu true, the
	/// root and panel both come on, then the panel goes off again.
	/// </summary>
	public void ShowAll(bool bSkipTopMenu = false)
	{
		// Root가 비활성화된 경우는 상단메뉴도 표시한다.
		if (!_menuUIRoot.gameObject.active)
			_menuUIRoot.gameObject.SetActiveRecursively(true);
		else
		{
			if (!_panelTop.gameObject.active && !bSkipTopMenu)
				_panelTop.gameObject.SetActiveRecursively(true);
		}

		if(bSkipTopMenu)
			_panelTop.gameObject.SetActiveRecursively(false);
	}

	/// <summary>
	/// Popups that HideAll and DestoryWindow can destroy. Only openers that call Add here are
	/// tracked, and the auto-disable check in DestoryWindow counts only these.
	/// </summary>
	List<GameObject> _windowBefore = new List<GameObject>();
	
	/// <summary>
	/// Lowers the shared depth counter (floor zero) and destroys the window; the counter drops even
	/// when the window was not in the list, since Remove then just returns false. The root is
	/// deactivated only when in_AutoRootDisable is true and no tracked window remains. Example:
	/// with two tracked windows, closing one leaves the root on, and closing the second with the
	/// flag turns it off.
	/// </summary>
	public void DestoryWindow( GameObject in_window, bool in_AutoRootDisable=false )
	{
		PopupBase.sDepthCount--;
		if (PopupBase.sDepthCount < 0)
		{
			PopupBase.sDepthCount = 0;
		}

		_windowBefore.Remove(in_window);
		Destroy(in_window);

		// 남은 창이 없고 in_AutoRootDisable이면 루트를 비활성화 한다.
		if (_windowBefore.Count == 0 && in_AutoRootDisable)
		{
			if(_menuUIRoot.gameObject.active)
				_menuUIRoot.gameObject.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// Not added to _windowBefore, so HideAll and the auto-disable count in DestoryWindow do not
	/// see it. The same holds for every opener here that never calls _windowBefore.Add.
	/// </summary>
	public void OpenJewelryWindow()
	{
		ShowAll(false);

		GameObject objPopup = Resources.Load( "Prefab/PopupJewelryShop" ) as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);	
	}
	
	public void OpenCherryShopWindow()
	{
		ShowAll(false);

		GameObject objPopup = Resources.Load( "Prefab/PopupCherryShop" ) as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);
	}
	
	public void OpenCloverShopWindow()
	{
		ShowAll(false);

		GameObject objPopup = Resources.Load( "Prefab/PopupCloverShop" ) as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);
	}
	
	public void OpenResultWindow()
	{
		ShowAll(false);
		// Forces the top panel on after ShowAll(false), so the result screen shows the top menu
		// whatever state the panel was left in.
		_panelTop.gameObject.SetActiveRecursively(true);

		GameObject objPopup = Resources.Load( "Prefab/PopupResult" ) as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);

		// Tracked, so HideAll destroys the result popup and DestoryWindow counts it.
		_windowBefore.Add(obj);
	}

	public void OpenOptionWindow()
	{
		ShowAll(false);

		GameObject objPopup = Resources.Load( "Prefab/PopupOption" ) as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);

		_windowBefore.Add(obj);
	}

	public void OpenSpecialGemWindow() {
		ShowAll(false);
		
		GameObject objPopup = Resources.Load( "Prefab/PopupSpecialGem" ) as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);
	}
	
	public void OpenUpgradeShopWindowN()
	{
		ShowAll(false);

		GameObject objPopup = Resources.Load( "Prefab/PopupUpgradeShopN" ) as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);
	}

	public void OpenUpgradeShopWindow()
	{
		ShowAll(false);

		GameObject objPopup = Resources.Load( "Prefab/PopupUpgradeShop" ) as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);
	}

	public void OpenItemSpinWindow()
	{
		ShowAll(false);

		GameObject objPopup = Resources.Load( "Prefab/PopupItemSpin" ) as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);
	}

	public void OpenSpinWindow()
	{
		ShowAll(false);
		
		GameObject objPopup = Resources.Load( "Prefab/PopupLuckySpin" ) as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);
	}
	
	public void OpenCherrySpinWindow()
	{
		ShowAll(false);
		
		GameObject objPopup = Resources.Load( "Prefab/PopupCherrySpin" ) as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);
	}

	public void OpenItemShopWindow()
	{
		ShowAll(false);

		GameObject objPopup = Resources.Load("Prefab/PopupItemShopN") as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);

		// Tracked; the check below turns the top panel on if it is still off.
		_windowBefore.Add(obj);

		if(!_panelTop.gameObject.active)
			_panelTop.gameObject.SetActiveRecursively(true);
	}

	public void OpenGiftWindow()
	{
		ShowAll(false);

		GameObject objPopup = Resources.Load( "Prefab/PopupGift" ) as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);
	}

	public void OpenInviteWindow()
	{
		ShowAll(false);
		
		GameObject objPopup = Resources.Load( "Prefab/PopupInvite" ) as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);
	}
	
	public void OpenStoryBookWindow() {
		ShowAll(false);
		
		GameObject objPopup = Resources.Load( "Prefab/PopupMuseum" ) as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);
	}
	
	public void OpenMonsterDetailWindow(int in_index, UITexture in_animalImage)
	{
		ShowAll(false);

		GameObject objPopup = (GameObject)Resources.Load("Prefab/PopupMonsterDetail");
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);

		// Sets the index on the new popup and clears its material before copying mainTexture from
		// the caller's UITexture. The image is then scaled to 200 by 200. Not tracked.
		PopupMonsterDetail _popup = obj.GetComponent<PopupMonsterDetail>();
		_popup._index = in_index;
		_popup._texture.material = null;
		_popup._texture.mainTexture = in_animalImage.mainTexture;
		_popup._texture.transform.localScale = new Vector3(200, 200, 1);
	}

	public PopupMonsterNew OpenMonsterNewWindow()
	{
		ShowAll(false);
		
		GameObject objPopup = Resources.Load( "Prefab/PopupMonsterNew" ) as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);
		// Returns the component so the caller can configure the popup after creation. Not tracked.
		PopupMonsterNew script = obj.GetComponent<PopupMonsterNew>();
		return script;
	}
	
	public GameObject OpenBestWindow()
	{
		ShowAll(false);
		
		GameObject objPopup = (GameObject)Resources.Load("Prefab/PopupNewBestRecord");
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);

		return obj;
	}

	public void OpenLastRankingWindow()
	{
		ShowAll(false);
		
		GameObject objPopup = (GameObject)Resources.Load("Prefab/PopupLastRan");
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);
	}

	public void OpenNoticeWindow()
	{
		ShowAll(false);
		
		GameObject objPopup = (GameObject)Resources.Load("Prefab/PopupNotice");
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);
	}

	public void OpenGemGiftWindow() {
		ShowAll(false);
		
		GameObject objPopup = Resources.Load( "Prefab/PopupGiftGem" ) as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);
	}

	public void OpenFreeDiaWindow() {
		ShowAll(false);
		
		GameObject objPopup = Resources.Load( "Prefab/PopupFreeDia" ) as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);
	}
	
	public void OpenRequestWindow() {
		ShowAll(false);
		
		GameObject objPopup = Resources.Load( "Prefab/PopupRequest" ) as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);
	}
	
	public void OpenAnimalListWindow() {
		ShowAll(false);
		
		GameObject objPopup = Resources.Load( "Prefab/PopupAnimalList" ) as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);
	}
	
	/// <summary>
	/// Prefab assigned in the inspector rather than loaded from Resources, so it must be set before
	/// OpenAniSummWindow runs.
	/// </summary>
	public GameObject objPopupAniSumm;
	public void OpenAniSummWindow() {
		ShowAll(false);

		// The shared static flag is reset on every open, so a value left by an earlier summon
		// popup does not carry over.
		PopupAniSumm._summonPremium = false;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopupAniSumm);
		_windowBefore.Add(obj);
	}
	
	public void OpenAnimalListSelectWindow() {
		ShowAll(false);
		
		GameObject objPopup = Resources.Load( "Prefab/PopupAnimalListMini" ) as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);
	}	

	public void OpenMonsterDetailWindow2()
	{
		ShowAll(false);
		
		GameObject objPopup = Resources.Load( "Prefab/PopupMonsterDetail2" ) as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);

		_windowBefore.Add(obj);
	}

	public void OpenAnimalDetailWindow()
	{
		ShowAll(false);
		
		GameObject objPopup = Resources.Load( "Prefab/PopupAnimalDetail" ) as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);

		_windowBefore.Add(obj);
	}

	public void OpenLoginLine() {
		// Info message whose yes-callback is the name RequestMappingToAccount, with DataManager's
		// object as receiver instead of this manager. On a Japanese system the INFO title is
		// swapped by OpenPopupMessage.
		PopupMessage _popup = TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eLineLogin),BoxType.eImageText_OK, "Happy", false, false);
		_popup.receiveObj = DataManager._instance.gameObject;
		_popup.functionYes = "RequestMappingToAccount";
	}
	
	public void OpenKeyEmpty() {
		// No functionYes is set, so this message names no callback for its yes button. Its text is
		// left-aligned.
		PopupMessage _popup = TopUIManager.instance.OpenPopupMessage("SHOP", Global.instanse.GetString(EString.eMessageBox_BossBattleKeyEmpty),BoxType.eImageText_OK, "Key", false);
		_popup._leftAlignment = true;
		_popup.receiveObj = this.gameObject;
	}

	public void OpenCloverEmpty() {
		// Yes on this message calls OpenCloverShopWindow on this manager's object.
		PopupMessage _popup = TopUIManager.instance.OpenPopupMessage("SHOP", Global.instanse.GetString(EString.eMessageBox_EmptyClover),BoxType.eImageText_OK, "Clover", false);
		_popup._leftAlignment = true;
		_popup.receiveObj = this.gameObject;
		_popup.functionYes = "OpenCloverShopWindow";
	}
	
	public void OpenCherryEmpty() {
		PopupMessage _popup = TopUIManager.instance.OpenPopupMessage("SHOP", Global.instanse.GetString(EString.eMessageBox_EmptyCherry),BoxType.eImageText_OK, "Cherry", false);
		// Yes opens the cherry shop directly through OpenCherryShopWindow, without the checks in
		// BtnCherryShop.
		_popup.receiveObj = this.gameObject;
		_popup.functionYes = "OpenCherryShopWindow";
	}

	public void OpenSpinItemEmpty()
	{
		// Skipped while the item spin popup is already open, since the yes-callback would open
		// that same window. Otherwise the image is drawn at 1.4 times scale.
		if (PopupItemSpin.instance != null)
		{
			return;
		}

		PopupMessage _popup = TopUIManager.instance.OpenPopupMessage("SHOP", Global.instanse.GetString(EString.eMessageBox_SpinItemEmpty),BoxType.eImageText_OK, "SpinItem", false);
		_popup.receiveObj = this.gameObject;
		_popup.functionYes = "OpenItemSpinWindow";
		_popup._imageScale = 1.4f;
	}
	
	public void OpenGemEmpty() {
		PopupMessage _popup = TopUIManager.instance.OpenPopupMessage("SHOP", Global.instanse.GetString(EString.eMessageBox_EmptyGem),BoxType.eImageText_OK, "Gem", false);
		_popup.receiveObj = this.gameObject;
		// Yes goes through BtnJewelryShop, which also hides the support popup and avoids opening a
		// second jewel shop.
		_popup.functionYes = "BtnJewelryShop";
	}
	
	/// <summary>
	/// Title, box type and image name are written into the popup right after creation. The instance
	/// is tracked and returned. in_texture defaults to an empty string.
	/// </summary>
	public PopupBuyInfo OpenPopupBuyInfo( string in_title, BoxType in_type, string in_texture = "", bool bSkipTopMenu = false )
	{
		ShowAll( bSkipTopMenu );
		
		GameObject objPopup = Resources.Load( "Prefab/PopupBuyInfo" ) as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);

		PopupBuyInfo script = obj.GetComponent<PopupBuyInfo>();
		script._imgName = in_texture;
		script._type = in_type;
		script._title = in_title;
		
		_windowBefore.Add(obj);
		return script;
	}
	

	/// <summary>
	/// Shows the root first, then on a Japanese system swaps the known English title keys such as
	/// INFO, SHOP or EVENT for Japanese text; any other title passes through unchanged. The popup
	/// is tracked and returned so callers can set the receiver and callback name, as the
	/// Open...Empty methods do.
	/// </summary>
	public PopupMessage OpenPopupMessage(string in_title, string in_message, BoxType in_type, string in_texture="", bool bSkipTopMenu = false, bool in_isLocalImage = false)
	{
		ShowAll( bSkipTopMenu );

		if (Global.systemLanguage == SystemLanguage.Japanese)
		{
			if (in_title == "INFO")
			{
				in_title = "メッセージ";
			}
			else if (in_title == "EXIT")
			{
				in_title = "終了";
			}
			else if (in_title == "RESULT")
			{
				in_title = "結果";
			}
			else if (in_title == "OPEN SLOT")
			{
				in_title = "拡張";
			}
			else if (in_title == "SHOP")
			{
				in_title = "ショップ";
			}
			else if (in_title == "DAILY MISSION")
			{
				in_title = "デイリーミッション";
			}
			else if (in_title == "REVIEW EVENT")
			{
				in_title = "レビューイベント";
			}
			else if (in_title == "MISSION")
			{
				in_title = "ミッション";
			}
			else if (in_title == "EVENT")
			{
				in_title = "イベント";
			}
		}

		GameObject objPopup = Resources.Load( "Prefab/PopupMessage" ) as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);
		
		// Fields are filled right after AddChild, before the caller gets the popup back.
		PopupMessage script = obj.GetComponent<PopupMessage>();
		script._imgName = in_texture;
		script._type = in_type;
		script._title = in_title;
		script._isLocalImage = in_isLocalImage;
		script._message = in_message;
		
		_windowBefore.Add(obj);
		return script;
	}
	
	/// <summary>
	/// Uses the same title swap as OpenPopupMessage, but the image is a ready Texture assigned
	/// straight to _imgInfo. _imgName and _isLocalImage are left unset here.
	/// </summary>
	public PopupMessage OpenPopupMessageWithTexture(string in_title, string in_message, BoxType in_type, Texture in_texture = null, bool bSkipTopMenu = false)
	{
		ShowAll( bSkipTopMenu );

		if (Global.systemLanguage == SystemLanguage.Japanese)
		{
			if (in_title == "INFO")
			{
				in_title = "メッセージ";
			}
			else if (in_title == "EXIT")
			{
				in_title = "終了";
			}
			else if (in_title == "RESULT")
			{
				in_title = "結果";
			}
			else if (in_title == "OPEN SLOT")
			{
				in_title = "拡張";
			}
			else if (in_title == "SHOP")
			{
				in_title = "ショップ";
			}
			else if (in_title == "DAILY MISSION")
			{
				in_title = "デイリーミッション";
			}
			else if (in_title == "REVIEW EVENT")
			{
				in_title = "レビューイベント";
			}
			else if (in_title == "MISSION")
			{
				in_title = "ミッション";
			}
			else if (in_title == "EVENT")
			{
				in_title = "イベント";
			}
		}

		GameObject objPopup = Resources.Load( "Prefab/PopupMessage" ) as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);
		
		PopupMessage script = obj.GetComponent<PopupMessage>();
		script._imgInfo.mainTexture = in_texture;
		script._type = in_type;
		script._title = in_title;
		script._message = in_message;
		
		_windowBefore.Add(obj);
		return script;
	}
	
	public GameObject OpenPopupTimePlus() {
		ShowAll(false);
		
		GameObject objPopup = Resources.Load( "Prefab/PopupTimeBonus" ) as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);

		return obj;
	}

	public GameObject OpenPopupRainbowParty() {
		ShowAll(false);
		
		GameObject objPopup = Resources.Load( "Prefab/PopupRainbowParty" ) as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);
		
		return obj;
	}

	public GameObject OpenPopupDoubleRainbow() {
		ShowAll(false);
		
		GameObject objPopup = Resources.Load( "Prefab/PopupDoubleRainbow" ) as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);
		
		return obj;
	}
	
	public GameObject OpenPopupProfile() {
		ShowAll(false);
		
		GameObject objPopup = Resources.Load( "Prefab/PopupProfile" ) as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);
		
		return obj;
	}

	public GameObject OpenPopupImaPainter() {
		ShowAll(false);
		
		GameObject objPopup = Resources.Load( "Prefab/PopupImaPainter" ) as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);
		
		return obj;
	}

	public GameObject OpenPopupSummorEvent() {
		ShowAll(false);
		
		GameObject objPopup = Resources.Load( "Prefab/PopupFPAnimalEvent" ) as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);
		
		return obj;
	}
	
	public GameObject OpenPopupMagicSeconds() {
		ShowAll(false);
		
		GameObject objPopup;
		// A value of exactly 1 picks the current prefab; any other value picks the _Old prefab.
		if(Global._magicSecondsOnOff == 1)
			objPopup = Resources.Load( "Prefab/PopupMagicSeconds" ) as GameObject;
		else
			objPopup = Resources.Load( "Prefab/PopupMagicSeconds_Old" ) as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);
		
		return obj;
	}
	
	public GameObject OpenPopupTimesUp() {
		// true hides the top panel while the time-up popup is shown.
		ShowAll( true );
		
		GameObject objPopup = Resources.Load( "Prefab/TimesUP" ) as GameObject;
		GameObject obj = NGUITools.AddChild( _anchor.gameObject, objPopup );

		return obj;
	}
	
	/// <summary>
	/// In_name is used directly as the Resources path, and the top panel is hidden. TutorialFpFree
	/// and TutorialSupportFree go under the main anchor at (0, 2, 390). Every other name goes under
	/// the bottom anchor at (0, 473, 1200). Both branches track the popup.
	/// </summary>
	public GameObject OpenPopupTutorial(string In_name)
	{
		ShowAll( true );
		
		GameObject objPopup = Resources.Load( In_name ) as GameObject;
		if("TutorialFpFree" == In_name || "TutorialSupportFree" == In_name) {
			GameObject obj = NGUITools.AddChild( _anchor.gameObject, objPopup );
			obj.transform.localPosition = new Vector3(0, 2.0f, 390);
			_windowBefore.Add( obj );
			return obj;
		} else {
			GameObject obj = NGUITools.AddChild( _anchorBottom.gameObject, objPopup );
			obj.transform.localPosition = new Vector3(0, 473.0f, 1200);
			_windowBefore.Add( obj );
			return obj;
		}
	}
	
	public void OpenBossMonsterWindow()
	{
		ShowAll(false);

		GameObject objPopup = Resources.Load( "Prefab/PopupBossMonster" ) as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);

		_windowBefore.Add(obj);
	}

	public void OpenBossBattleWindow()
	{
		ShowAll(false);
		
		GameObject objPopup = Resources.Load( "Prefab/PopupBossBattle" ) as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);
		
		_windowBefore.Add(obj);
	}
	
	/// <summary>
	/// Loads the same prefab as OpenNoticeWindow but returns its PopupNotice component.
	/// </summary>
	public PopupNotice OpenPopupNotice()
	{
		ShowAll(false);

		GameObject objPopup = Resources.Load("Prefab/PopupNotice") as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);

		return obj.GetComponent<PopupNotice>();
	}

	public GameObject OpenPopupTutorialMenu()
	{
		ShowAll( false );

		GameObject objPopup = Resources.Load( "Prefab/TutorialMenu" ) as GameObject;
		GameObject obj = NGUITools.AddChild( _anchor.gameObject, objPopup );
		// Placed at z 680 under the main anchor; not tracked.
		obj.transform.localPosition = new Vector3(0, 0, 680);
		
		return obj;
	}
	
	public GameObject OpenPopupRecommend()
	{
		ShowAll( true );
		
		GameObject objPopup = Resources.Load( "Prefab/PopupRecommend" ) as GameObject;
		GameObject obj = NGUITools.AddChild( _anchor.gameObject, objPopup );
		// Vector3.back * 50 places the popup at (0, 0, -50). The top panel is hidden by
		// ShowAll(true).
		obj.transform.localPosition = Vector3.back * 50;

		return obj;
	}

	public GameObject OpenPopupCredit()
	{
		// The top panel is hidden, and the popup is tracked so HideAll removes it.
		ShowAll(true);

		GameObject objPopup = Resources.Load("Prefab/PopupCredit") as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);
		_windowBefore.Add(obj);

		return obj;
	}

	/// <summary>
	/// Does not call ShowAll, so the root and top panel stay in whatever state they already have.
	/// The text is stored on the popup, which is tracked.
	/// </summary>
	public void OpenPopupStory( string in_text )	
	{
		GameObject objPopup = Resources.Load( "Prefab/PopupStory" ) as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);

		PopupStory _popup = obj.GetComponent<PopupStory>();
		_popup._textData = in_text;

		_windowBefore.Add(obj);
	}

	public void OpenHelpKeyDes()
	{
		// Opens the help popup through OpenPopupHelp, then fills it with the boss-key help text id
		// and image path.
		PopupHelp result = instance.OpenPopupHelp().GetComponent<PopupHelp>();
		result._textData = EString.eHelpBossKey;
		result._imageData = "Texture/helpBoss";
	}

	public GameObject OpenPopupHelp() 
	{
		// The top panel stays visible only when there is no GameManager or its state is eEnd. In
		// any other game state the panel is hidden. The popup is tracked and returned.
		if(GameManager.instanse != null )
		{
			if(GameManager.instanse._state == GameState.eEnd)
				ShowAll( false );
			else
				ShowAll( true );	
		}
		else
			ShowAll( false );

		GameObject objPopup = Resources.Load( "Prefab/PopupHelp" ) as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);
		
		_windowBefore.Add(obj);
		return obj;
	}

	public GameObject OpenPopupMagicMove()
	{
		ShowAll(false);

		GameObject objPopup = Resources.Load("Prefab/PopupMagicMove") as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);

		return obj;
	}

	public GameObject OpenPopupMonsterList()
	{
		ShowAll(false);
		
		GameObject objPopup = Resources.Load("Prefab/PopupMonsterList") as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);
		
		return obj;
	}
	
	public GameObject OpenPopupRoadPresent()
	{
		ShowAll(false);
		
		GameObject objPopup = Resources.Load("Prefab/PopupRoadPresent") as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);
		
		return obj;
	}

	public GameObject OpenPopupLastRanking()
	{
		ShowAll(false);
		
		GameObject objPopup = Resources.Load("Prefab/PopupLastRank") as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);
		
		return obj;
	}
	
	public void OpenPopupCoupon()
	{
		ShowAll( false );
		
		GameObject objPopup = Resources.Load( "Prefab/PopupCoupon" ) as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);
		_windowBefore.Add(obj);
	}
					
	public GameObject OpenPopupMissionComplete()
	{
		ShowAll( false );

		GameObject objPopup = Resources.Load( "Prefab/PopupDailyComplete" ) as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);
		_windowBefore.Add(obj);

		return obj;
	}
	
	/// <summary>
	/// Same prefab as OpenPopupEquip, but only this version is tracked in _windowBefore.
	/// </summary>
	public GameObject OpenPopupMiniEquip()
	{
		ShowAll( false );
		
		GameObject objPopup = Resources.Load( "Prefab/PopupEquip" ) as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);
		_windowBefore.Add(obj);

		return obj;
	}
	
	public GameObject OpenPopupEquip()
	{
		ShowAll( false );

		GameObject objPopup = Resources.Load( "Prefab/PopupEquip" ) as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);

		return obj;
	}

	public GameObject OpenPopupSupport()
	{
		ShowAll( false );
		
		GameObject objPopup = Resources.Load( "Prefab/PopupSupport" ) as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);

		return obj;
	}

	public GameObject OpenPopupFriendPower()
	{
		ShowAll( false );
		
		GameObject objPopup = Resources.Load( "Prefab/PopupFriendPoint" ) as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);
		return obj;
	}

	/// <summary>
	/// Returns the PopupTip component rather than the GameObject; not tracked.
	/// </summary>
	public PopupTip OpenPopupTip()
	{
		ShowAll( false );
		
		GameObject objPopup = Resources.Load( "Prefab/PopupTip" ) as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);
		
		PopupTip _popup = obj.GetComponent<PopupTip>();
		return _popup;
	}

	public void OpenPopupBossMessageWindow()
	{
		ShowAll(false);

		GameObject objPopup = (GameObject)Resources.Load("Prefab/PopupBossMessage");
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);
	}

	public void OpenWorldCupWindow()
	{
		ShowAll(false);

		GameObject objPopup = Resources.Load("Prefab/PopupWorldCup") as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);

		_windowBefore.Add(obj);
	}

	public void OpenFreeBossKeyWindow()
	{
		ShowAll(false);

		GameObject objPopup = Resources.Load("Prefab/PopupFreeBossKey") as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);

		_windowBefore.Add(obj);
	}

	public void OpenPopupAttendanceWindow() {

		ShowAll(false);

		GameObject objPopup = Resources.Load("Prefab/PopupAttendance") as GameObject;
		GameObject obj = NGUITools.AddChild(_anchor.gameObject, objPopup);
		// Offset to (0, 45, -50) under the main anchor, and tracked.
		obj.transform.localPosition = new Vector3(0, 45.0f, -50.0f);

		_windowBefore.Add(obj);
	}
	/// <summary>
	/// Filled in Start from Prefab/PopupPause.
	/// </summary>
	private GameObject rePopupPause;
	public void OpenPausePopup()
	{
		// Hides the top panel, then instantiates the cached pause prefab. The popup is tracked so
		// HideAll can clear it.
		ShowAll(true);

		GameObject obj = NGUITools.AddChild(_anchor.gameObject, rePopupPause);

		_windowBefore.Add(obj);
	}

}
