/*
 * Runs a five-tier gem purchase popup. Awake builds platform-prefixed product IDs from
 * Global.instanse._GemPriceNew. Start localizes the layout, hides or fills the event and gift
 * widgets, closes the clover and cherry shops and, after a 0.3 s delay, positions itself relative
 * to whichever other popup is open. A buy button stores buyIndex and starts CoPurchase, which
 * waits for login before calling HSPPayment.Purchase with this object as the callback. OnPurchase
 * then queues the server commands that credit the gems and, when a friend number is set, send a
 * gift; the command delegates write the returned jewel total into Global._gemCount. The static
 * _giftFriendsNo, _giftFriendsMid and _gemCount fields carry the gift target and amount between
 * this popup and the gift window.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

/// <summary>
/// Reply shape for the gift command: JsonReader fills jewel from the server JSON, and
/// CommandDelegate_Gift copies it into Global._gemCount.
/// </summary>
public class Protocol_SendJewel
{
    public int jewel;
}

public class PopupJewelryShop : PopupBase, HSPPayment.HSPPurchaseCB
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so other code can test whether the shop is open.
    /// </summary>
    public static PopupJewelryShop	instance;
    public JewelryItem[] items;
    public UISprite			_webShop;
    public UILabel _title;

    public UISprite[] _btnBackground;
    public UISprite[] _btnGiftBg;
    public UISprite[] _currSwaps;
    public UISprite[] _events;
    public UITexture[] _description;
    public UITexture[] _textureList;
    public UIButtonPoko[] _btnGift;
    public UISprite _btnRequestBg;

    public GameObject[] _itemEvent;

    /// <summary>
    /// Friend number for a gem gift. Any value above zero makes OnPurchase queue the send command,
    /// and a failed purchase resets it to zero. Because it is static, it outlives this popup
    /// instance.
    /// </summary>
    public  static long _giftFriendsNo;
    /// <summary>
    /// Gem count of the tier chosen for a gift. BtnGiftSelect sets it, and GoPay and OnPurchase
    /// send it with the gift command.
    /// </summary>
    public  static int _gemCount;

    public static string _giftFriendsMid = string.Empty;
	
    Texture _texture;
    int buyIndex;

    /// <summary>
    /// Awake overwrites every entry, and the array length of five sets how many _GemPriceNew
    /// entries it reads.
    /// </summary>
    string[] productID = { "_10214_g_0001" ,"_10214_g_0002", "_10214_g_0003","_10214_g_0004","_10214_g_0005"};

    int _select;

    void Awake()
    {
        instance = this;

        // The prefix is "i_" on iPhone and "a_" on other platforms, followed by the product number
        // padded to four digits by D4. For example, product 3 on Android becomes "a_10214_g_0003".
        if( Application.platform == RuntimePlatform.IPhonePlayer ) {
            for(int i = 0 ; i < productID.Length; i++) {
                productID[i] = "i_10214_g_" + string.Format("{0:D4}",Global.instanse._GemPriceNew[i]._productID);
            }
        }else {
            for(int i = 0 ; i < productID.Length; i++) {
                productID[i] = "a_10214_g_" + string.Format("{0:D4}",Global.instanse._GemPriceNew[i]._productID);
            }
        }
    }

    void OnDestroy()
    {
        // Cleared before the check below, so the support popup is called back only when neither
        // this shop nor the cherry shop is still open.
        instance = null;

        if( PopupSupport.instance != null && PopupCherryShop.instance == null && instance == null ) {
            PopupSupport.instance.InvokeSuppot(0);
        }

        // Releases the shared background texture that Start loaded.
        Resources.UnloadAsset(_texture);
    }

    IEnumerator Start () {
		
        // With gift mode off, six gift buttons are hidden, one more than the five tiers filled
        // below.
        if(Global._gemGift) {

        }else {
            for(int i = 0; i < 6; i++) {
                _btnGift[i].gameObject.SetActive(false);
            }
        }

        // One texture is loaded once, shared by all five tier backgrounds, and unloaded in
        // OnDestroy.
        _texture = Resources.Load("Texture/DiamondShop/gemBg1") as Texture;
        for(int i = 0; i < 5; i++) {
            _textureList[i].mainTexture = _texture;
        }

        // The Japanese layout swaps in localized sprites and resizes each with MakePixelPerfect.
        // _btnRequestBg is set inside the loop, so it receives the same value on each pass.
        if(Global.systemLanguage == SystemLanguage.Japanese) {
            _title.font = Global.instanse._titleFont_j;
            _title.text = "ダイヤショップ";

            _title.SpacingX = -5;
            _title.transform.localPosition = new Vector3(-36,_title.transform.localPosition.y,0);

            for( int i = 0 ; i < 5; i++) {
                _btnBackground[i].spriteName = "shopBuy_j";
                _currSwaps[i].spriteName = "currSwaps_ja";
                _btnGiftBg[i].spriteName = "btnGift_j";
                _btnRequestBg.spriteName = "diaFree_j";
                _btnBackground[i].MakePixelPerfect();
                _currSwaps[i].MakePixelPerfect();
                _btnGiftBg[i].MakePixelPerfect();
                _btnRequestBg.MakePixelPerfect();

                // An event badge stays only on tiers flagged _event. When Global._itemEvent is not
                // 1, the item-event widget is destroyed; otherwise it shows the tier's _itemCount.
                if(Global.instanse._GemPriceNew[i]._event) {

                }else {
                    Destroy(_events[i].gameObject);
                }

                if(Global._itemEvent == 1) {
                    EventItem _eventitem = _itemEvent[i].GetComponent<EventItem>();
                    _eventitem._lblCount.text = Global.instanse._GemPriceNew[i]._itemCount.ToString();
                }else{
                    Destroy(_itemEvent[i].gameObject);
                }
            }

            _description[0].gameObject.SetActiveRecursively(true);
            _description[1].gameObject.SetActiveRecursively(true);
        }else {
            _description[0].gameObject.SetActiveRecursively(false);
            _description[1].gameObject.SetActiveRecursively(false);
            for( int i = 0 ; i < 5; i++) {
                
                if(Global.instanse._GemPriceNew[i]._event) {

                }else {
                    Destroy(_events[i].gameObject);
                }

                if(Global._itemEvent == 1) {
                    EventItem _eventitem = _itemEvent[i].GetComponent<EventItem>();
                    _eventitem._lblCount.text = Global.instanse._GemPriceNew[i]._itemCount.ToString();
                }else{
                    Destroy(_itemEvent[i].gameObject);
                }
            }
        }


        // Parked off-screen at y -2000 while the other shops close, then moved into place after
        // the delay.
        transform.localPosition = new Vector3(0f, -2000f, 0f);

        if( PopupCloverShop.instance != null ) PopupCloverShop.instance.BtnClose();
        if( PopupCherryShop.instance != null ) PopupCherryShop.instance.BtnClose();

        yield return new WaitForSeconds(0.3f);

		
        // Checks AniSumm, then CherrySpin, then Equip, and stacks on the first one that exists, 50
        // units lower on z. With none open, the popup sits at z 500.
        if( PopupAniSumm._instance != null ) {

            transform.localPosition = PopupAniSumm._instance.transform.localPosition + new Vector3(0,0,-50);;

        }else if( PopupCherrySpin._instance != null ) {

            transform.localPosition = PopupCherrySpin._instance.transform.localPosition + new Vector3(0,0,-50);

        }else if( PopupEquip._instance != null ) {

            transform.localPosition = PopupEquip._instance.transform.localPosition + new Vector3(0,0,-50);

        }else {

            transform.localPosition = new Vector3(0f, 0f, 500f);

        }

        PopupBaseStart(true);

        for( int i = 0 ; i < 5; i++) {

            // N0 adds group separators with no decimals, so 12000 gems show as "12,000" under a
            // culture that uses commas.
            items[i]._cherryCount.text = string.Format("{0:N0}", Global.instanse._GemPriceNew[i]._gemCount);

			if(Global.systemLanguage == SystemLanguage.Japanese)
			{
                items[i]._bonusCount.font = Global.instanse._shadowFont_j;
				// Event tiers append the extra bonus in NGUI colour markup [FFCB00] after the base
				// bonus. The Japanese layout shows _priceJ, and the other layout shows _priceE.
				if(Global.instanse._GemPriceNew[i]._event) {
					items[i]._bonusCount.text = "ボーナス + " + Global.instanse._GemPriceNew[i]._bonus + " [FFCB00]+ " + Global.instanse._GemPriceNew[i]._bonus_event + "";

				}else {
					items[i]._bonusCount.text = "ボーナス + " + Global.instanse._GemPriceNew[i]._bonus + "";
				}
                items[i]._priceCount.text = Global.instanse._GemPriceNew[i]._priceJ.ToString();
            }
			else
			{
				if(Global.instanse._GemPriceNew[i]._event) {
					items[i]._bonusCount.text = "BONUS + " + Global.instanse._GemPriceNew[i]._bonus + " [FFCB00]+ " + Global.instanse._GemPriceNew[i]._bonus_event + "";

                }
                else
                {
                    items[i]._bonusCount.text = "BONUS + " + Global.instanse._GemPriceNew[i]._bonus + "";
                }
                items[i]._priceCount.text = Global.instanse._GemPriceNew[i]._priceE.ToString();
			}
        }

    }

    public void BtnClose()
    {
        PopupBaseDestroy(false);
    }

    /// <summary>
    /// Each button has its own parameterless handler. Indexes 0 to 4 select the matching productID
    /// and _GemPriceNew entry.
    /// </summary>
    void BtnBuy1()
    {
        BtnBuy(0);
    }

    void BtnBuy2()
    {
        BtnBuy(1);
    }

    void BtnBuy3()
    {
        BtnBuy(2);
    }

    void BtnBuy4()
    {
        BtnBuy(3);
    }

    void BtnBuy5()
    {
        BtnBuy(4);
    }

    /// <summary>
    /// Guest logins are sent to the login screen instead of the gift window. BtnGiftSelect repeats
    /// the same check.
    /// </summary>
    void BtnGift1()
    {
        if (DataManager._instance._isGuestLogin)
        {
            TopUIManager.instance.OpenLoginLine();
        }
        else
        {
            BtnGiftSelect(0, Global.instanse._GemPriceNew[0]._gemCount);
        }
    }
    void BtnGift2()
    {
        if (DataManager._instance._isGuestLogin)
        {
            TopUIManager.instance.OpenLoginLine();
        }
        else
        {
            BtnGiftSelect(1, Global.instanse._GemPriceNew[1]._gemCount);
        }
    }
    void BtnGift3()
    {
        if (DataManager._instance._isGuestLogin)
        {
            TopUIManager.instance.OpenLoginLine();
        }
        else
        {
            BtnGiftSelect(2, Global.instanse._GemPriceNew[2]._gemCount);
        }
    }
    void BtnGift4()
    {
        if (DataManager._instance._isGuestLogin)
        {
            TopUIManager.instance.OpenLoginLine();
        }
        else
        {
            BtnGiftSelect(3, Global.instanse._GemPriceNew[3]._gemCount);
        }
    }
    void BtnGift5()
    {
        if (DataManager._instance._isGuestLogin)
        {
            TopUIManager.instance.OpenLoginLine();
        }
        else
        {
            BtnGiftSelect(4, Global.instanse._GemPriceNew[4]._gemCount);
        }
    }

    void BtnGiftSelect(int in_buyNo, int in_buyGemCount)
    {
        if( DataManager._instance._isGuestLogin )
        {
            TopUIManager.instance.OpenLoginLine();
        }
        else
        {
            TopUIManager.instance.OpenGemGiftWindow();
            // Stores the tier on the gift window and its gem count in the static _gemCount. This
            // assumes PopupGiftGem.instance is set once OpenGemGiftWindow returns.
            PopupGiftGem.instance._buyNo = in_buyNo;
            _gemCount = in_buyGemCount;
        }
    }

    public void BtnBuy(int in_index)
    {
        // buyIndex is kept for OnPurchase and GoPay, which read the item-event count of the tier
        // being bought.
        buyIndex = in_index;
        StartCoroutine(CoPurchase(in_index));
    }

    IEnumerator CoPurchase(int in_index)
    {
        // Starts a login, then polls once per frame until _isMyLogin is true. The loop has no time
        // limit, so Purchase is reached only after login succeeds.
        DataManager._instance.StartLogin();

        while(true) {
            //ログインしていれば抜ける
            if( DataManager._instance._isMyLogin ) break;

            yield return null;
        }

        // Passing this registers the popup as the HSPPurchaseCB, so the result arrives in
        // OnPurchase.
        HSPPayment.Purchase(productID[in_index], this);    

        yield return null;
    }

    /// <summary>
    /// Builds the same gift message as OnPurchase: platform flag, friend number, gem count, then
    /// the item-event count or 0. For example, friend 123 receiving 50 gems outside an event gives
    /// ",J1,123,50,0" on Android.
    /// </summary>
    public void GoPay()
    {
        string message = string.Empty;

        if( Application.platform == RuntimePlatform.IPhonePlayer ) {
            message += ",J0";
        }else {
            message += ",J1";
        }

        message += "," + _giftFriendsNo + "," + _gemCount;
        if(Global._itemEvent == 1) {
            message += "," + Global.instanse._GemPriceNew[buyIndex]._itemCount;
        }else {
            message += "," + 0;
        }

        CommandManager.instanse.AddCommend("sendjewel_20140923.php", message, CommandDelegate_Gift, true);
    }

    /// <summary>
    /// On success, a gift command is queued first when _giftFriendsNo is above zero, and the credit
    /// command second. The credit message carries only the platform flag and the item-event count,
    /// for example ",J0,0" on iPhone outside an event.
    /// </summary>
    public void OnPurchase(HSPResult result)
    {
        if(result.IsSuccess())
        {

            string message = string.Empty;

            if( Application.platform == RuntimePlatform.IPhonePlayer ) {
                message += ",J0";
            }else {
                message += ",J1";
            }

            if (_giftFriendsNo > 0)
            {
                string mes = string.Empty;

                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    mes += ",J0";
                }
                else {
                    mes += ",J1";
                }

                mes += "," + _giftFriendsNo + "," + _gemCount;
                if (Global._itemEvent == 1)
                {
                    mes += "," + Global.instanse._GemPriceNew[buyIndex]._itemCount;
                }
                else {
                    mes += "," + 0;
                }
              
                CommandManager.instanse.AddCommend("sendjewel_20140923.php", mes, CommandDelegate_Gift, true);
            }

            if(Global._itemEvent == 1) {
                message += "," + Global.instanse._GemPriceNew[buyIndex]._itemCount;

            }else {
                message += "," + 0;
            }

            CommandManager.instanse.AddCommend("getjewel_20140923.php", message, CommandDelegate_Buy, true);

        }else{
            // A failed purchase clears the gift target, so a later purchase is not queued with the
            // gift command unless a friend is chosen again.
            _giftFriendsNo = 0;
        }

    }

    /// <summary>
    /// Runs when the gift command returns. On result 1 it stores the server's jewel total. If a
    /// message can be sent to _giftFriendsMid, it sends an app-link message through HSPLine, with
    /// the player's display name substituted for "[0]" in the body and alt text. _giftFriendsNo is
    /// cleared only on that path.
    /// </summary>
    IEnumerator CommandDelegate_Gift(int in_result, string in_data)
    {
        if (in_result == 1)
        {
            Protocol_SendJewel data = JsonReader.Deserialize<Protocol_SendJewel>(in_data);
            Global._gemCount = data.jewel;

            if (DataManager._instance.CanSendMessage(_giftFriendsMid))
            {
                List<string> receiverMidList = new List<string>();

                receiverMidList.Add(_giftFriendsMid);

                string message = Global.instanse.GetString(EString.eLineMessage_GemGift);
                message = message.Replace("[0]", DataManager._instance._myProfile._displayName);

                string sub = Global.instanse.GetString(EString.eLineMessage_GemGiftSub);

                string alt = Global.instanse.GetString(EString.eLineMessage_GemGiftAlt);
                alt = alt.Replace("[0]", DataManager._instance._myProfile._displayName);


                HSPLine.SendAppLinkMessageWithMid(receiverMidList, message,
                                                        string.Empty,
                                                        sub,
                                                        alt,
                                                        string.Empty,
                                                        string.Empty,
                                                        string.Empty,
                                                        null);

                _giftFriendsNo = 0;
            }
        }

        yield return null;
    }

    /// <summary>
    /// On result 1, the credited total replaces Global._gemCount, and during an item event
    /// Global._messagCount is incremented.
    /// </summary>
    IEnumerator CommandDelegate_Buy(int in_result, string in_data)
    {
        if (in_result == 1)
        {
            Protocol_Jewelry data = JsonReader.Deserialize<Protocol_Jewelry>(in_data);
            Global._gemCount = data.jewel;

            if (Global._itemEvent == 1)
            {
                Global._messagCount++;
            } 
        }
        yield return null;
    }

    /// <summary>
    /// The two web buttons open legal notice boards by terms id; the third argument is the board
    /// title.
    /// </summary>
    void BtnWeb1()
    {
        DataManager._instance.mBehavior.showBoardWithTermsId("terms", "LGPP_sikin", "資金決済法に基づく表示");
    }
    void BtnWeb2()
    {
        DataManager._instance.mBehavior.showBoardWithTermsId("terms", "LGAPP_ebiz_rules", "特定商取引法の表記");
    }

    /// <summary>
    /// Opens the web shop page in the HSP web view launched through HSPUiLauncher.
    /// </summary>
    void BtnWebShop()
    {
        HSPUiUri uri = HSPUiFactory.GetUiUri("webview");

        uri.SetParameter("weburl", "https://store.line.me/game/detail?shopId=game_line_pokopang");

        HSPUiLauncher.GetInstance().Launch(uri);
    }

    /// <summary>
    /// Guests get the login screen; logged-in players get the free-gem window.
    /// </summary>
    void BtnFreeDia()
    {
        if (DataManager._instance._isGuestLogin)
        {
            TopUIManager.instance.OpenLoginLine();
        }
        else
        {
            TopUIManager.instance.OpenFreeDiaWindow();
        }
    }
}
