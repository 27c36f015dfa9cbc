/*
 * Sells clovers for gems. Start closes any open jewelry or cherry shop, keeps this popup
 * off-screen for 0.3 s, then moves it into view. BtnBuy requires 5 gems and opens a confirmation
 * whose Yes calls StartBuy by name. StartBuy sends the purchase request, and on success the
 * callback updates the gem and clover counts locally. BtnRequest sends guest users to the login
 * window instead of the request window.
 */
using UnityEngine;
using System.Collections;

using JsonFx.Json;

/// <summary>
/// 팝업 CloverShop
/// </summary>
public class PopupCloverShop : PopupBase {
	
	public UISprite[] _btnBackground;
	public UILabel _title;
	public UITexture[] _txtureList;

	private Texture _texture1 = null;
	private Texture _texture2 = null;
	

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so other popups can test whether a clover shop is
	/// open.
	/// </summary>
	public static PopupCloverShop instance = null;

	private void Awake()
	{
		instance = this;
	}

	private void OnDestroy() {
		instance = null;
		Resources.UnloadAsset(_texture1);
		Resources.UnloadAsset(_texture2);
	}

	/// <summary>
	/// Runs as a coroutine so the popup can wait before it appears.
	/// </summary>
	IEnumerator Start () {
		_texture1 = (Resources.Load("Texture/Public/light") as Texture);
		_txtureList[1].mainTexture = _texture1;

		_texture2 = (Resources.Load("Texture/CloverShop/cloverRabbit") as Texture);
		_txtureList[0].mainTexture = _texture2;


		if(Global.systemLanguage == SystemLanguage.Japanese )
		{
			_title.font = Global.instanse._titleFont_j;
			_title.text = "クローバーショップ";
			_title.SpacingX = -5;
			_title.transform.localPosition = new Vector3(-35, 316, -5);

			_btnBackground[0].spriteName = "shopBuy_j";
			_btnBackground[1].spriteName = "request_j";
			_btnBackground[0].MakePixelPerfect();
			_btnBackground[1].MakePixelPerfect();
		}


		// Parked at y -2000 while the other shops close, then placed at z 500 after the wait.
		transform.localPosition = new Vector3( 0, -2000, 0 );
		if( PopupJewelryShop.instance != null ) {
			PopupJewelryShop.instance.BtnClose();
		}
		if( PopupCherryShop.instance != null ) {
			PopupCherryShop.instance.BtnClose();
		}

		yield return new WaitForSeconds( 0.3f );
		transform.localPosition = new Vector3( 0, 0, 500 );

		PopupBaseStart(true);
	}

	void Update () {
	
	}

	public void BtnClose() {
		PopupBaseDestroy(false);
	}

	void BtnRequest() {
		if( DataManager._instance._isGuestLogin == true ) {
			TopUIManager.instance.OpenLoginLine();
		} else {
			TopUIManager.instance.OpenRequestWindow();
		}
	}

	void StartBuy() {
		string data = string.Empty;
		// The payload is ",J0" in the Windows editor and ",J1" elsewhere.
		if( Application.platform == RuntimePlatform.WindowsEditor ) {
			data += ",J0";
		}else {
			data += ",J1";
		}
		CommandManager.instanse.AddCommend( "buyclover.php", data, CommandDelegate_Buy, true );
	}

	void BtnBuy() {
		if( Global._gemCount >= 5 ) {
			PopupMessage pop = TopUIManager.instance.OpenPopupMessage( "INFO", Global.instanse.GetString(EString.eMessageBox_BuyClover), BoxType.eImageText_OK, "Clover", false, false );
			pop.receiveObj = this.gameObject;
			pop.functionYes = "StartBuy";
		} else {
			TopUIManager.instance.OpenGemEmpty();
		}
	}
	/// <summary>
	/// On success the counts change by fixed amounts (gems -5, clovers +5) and the reply text is
	/// not read. Any other result changes nothing and shows no message.
	/// </summary>
	IEnumerator CommandDelegate_Buy( int in_result, string in_data ) {
		if( in_result == 1 ) {

			Global._gemCount -= 5;
			Global._cloverCount += 5;
			Global.instanse.CloverFull();

			PopupMessage pop = TopUIManager.instance.OpenPopupMessage( "INFO", Global.instanse.GetString(EString.eMessageBox_BuyEnd), BoxType.eImageText_OK, "Ok", false, false );
		}
		yield return null;
	}


}
