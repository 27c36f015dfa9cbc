/*
 * Runs the options popup. It shows and toggles sound effects, BGM, LINE message receipt and push
 * notifications, with sprite names chosen by a "_ja" or "_en" suffix from the system language. The
 * sound flags are saved through SaveManager as 1 or 0. The network settings update asynchronously:
 * push through OnPushNotificationSet, and the LINE message flag through the ranking report's
 * OnRankingReport. Other buttons start the tutorial or credits by loading the Game scene, open the
 * coupon, help and notice boards, or fetch the purchase balance from the server.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The JSON reply from getproperty.php, filled by JsonFx through its public field names.
/// BtnProperty's result shows the plain and free counts separately.
/// </summary>
public class Protocol_GetProperty
{
	public int jewel;
	public int coin;
	public int fjewel;
	public int fcoin;
}

public class PopupOption : PopupBase ,HSPRanking.HSPReportRankingCB, HSPMessage.HSPSetPushNotificationCB{

	public UITexture _rabbit;
	public UISprite 			_btnPush;
	public UISprite				_btnEffect;
	public UISprite				_btnBgm;
	public UISprite				btnLineMessage;
	public UISysFontLabel 	_textInfo;
	[System.NonSerialized] public bool _isVisible=false;
	private TweenRotation		_tr;
	public UISprite[]			_btnBackground;
	public UILabel				_title;
	
	Texture	_ttRabbit;
	
	public GameObject	_coupon;
	public UIButtonPoko	btnProperty;
	public UISprite		textProperty;
	
	public UIButtonPoko	_btnCoupon;
	public UISprite		_spriteCoupon;
	
	/// <summary>
	/// Static, so it survives the Game scene load. Start resets it to false and BtnTutorial sets it
	/// to true.
	/// </summary>
	public static bool tutorial_play;
	
	public static PopupOption _instance = null;

	void Awake(){
		_instance = this;
		_isVisible = false;
	}

	void OnDestroy () {
		// Frees the texture that Start loads from Resources.
		Resources.UnloadAsset(_ttRabbit);
	}
	
	void Start(){
		_ttRabbit = (Texture)Resources.Load("Texture/Option/optionRabbit");
		_rabbit.mainTexture = _ttRabbit;

		PopupBaseStart(false);
		//開発用テキスト
		if(HSPCore.GetInstance() != null)
		{
			_textInfo.Text = "Version : " + HSPCore.GetInstance().GetGameVersion();
		}
		
		tutorial_play = false;
		//各種ボタンの状況
		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			//前景テキスト
			_btnBackground[0].spriteName = "notice_j";
			_btnBackground[1].spriteName = "credit_j";
			_btnBackground[2].spriteName = "tutorial_j";
			_btnBackground[3].spriteName = "help_j";
			
			_btnBackground[5].spriteName = "push_j";
			_btnBackground[6].spriteName = "lineMessage_j";
			_btnBackground[0].MakePixelPerfect();
			_btnBackground[1].MakePixelPerfect();
			_btnBackground[2].MakePixelPerfect();
			_btnBackground[3].MakePixelPerfect();
			_btnBackground[5].MakePixelPerfect();
			_btnBackground[6].MakePixelPerfect();
			
			//shopCoupon
			_spriteCoupon.spriteName = "coupon_j";
			_spriteCoupon.MakePixelPerfect();
			
			_title.font = Global.instanse._titleFont_j;
			_title.text = "せってい";
			_title.SpacingX = -5;
			_title.transform.localPosition = new Vector3(-24f,320f,-1f);
			
			if(Global.instanse._soundEffect)
			{
				_btnEffect.spriteName = "imgOn_ja";
			}
			else
			{
				_btnEffect.spriteName = "imgOff_ja";
			}
			if(Global.instanse._soundBgm)
			{
				_btnBgm.spriteName = "imgOn_ja";
			}
			else
			{
				_btnBgm.spriteName = "imgOff_ja";
			}
			
			if(DataManager._instance._myGameScore._reveiveClover)
			{
				btnLineMessage.spriteName = "imgOn_ja";
			}
			else
			{
				btnLineMessage.spriteName = "imgOff_ja";
			}
			
			// The push sprite comes from the platform's current setting, not from a saved local
			// flag.
			if(HSPMessage.IsEnablePushNotification() == true)
			{
				_btnPush.spriteName = "imgOn_ja";
			}
			else
			{
				_btnPush.spriteName = "imgOff_ja";
			}
		}
		else
		{
			if(Global.instanse._soundEffect)
			{
				_btnEffect.spriteName = "imgOn_en";
			}
			else
			{
				_btnEffect.spriteName = "imgOff_en";
			}
			if(Global.instanse._soundBgm)
			{
				_btnBgm.spriteName = "imgOn_en";
			}
			else
			{
				_btnBgm.spriteName = "imgOff_en";
			}
			
			if(DataManager._instance._myGameScore._reveiveClover)
			{
				btnLineMessage.spriteName = "imgOn_en";
			}
			else
			{
				btnLineMessage.spriteName = "imgOff_en";
			}
			
			
			if(HSPMessage.IsEnablePushNotification() == true)
			{
				_btnPush.spriteName = "imgOn_en";
			}
			else
			{
				_btnPush.spriteName = "imgOff_en";
			}
			
			//ジェムストアはなし
			Destroy(btnProperty.gameObject);
		}
		
		if(!Global._eventCoupon)
		{
			_coupon.SetActiveRecursively(false);
		}
	}
	
	public void OnPushNotificationSet(HSPResult result)	
	{
		// On success the sprite is redrawn by reading the setting again. On failure it keeps the
		// old state.
		if (result.IsSuccess()){
			if(Global.systemLanguage == SystemLanguage.Japanese)
			{
				if(HSPMessage.IsEnablePushNotification() == true)
				{
					_btnPush.spriteName = "imgOn_ja";
				}
				else
				{
					_btnPush.spriteName = "imgOff_ja";
				}
			}
			else
			{
				if(HSPMessage.IsEnablePushNotification() == true)
				{
					_btnPush.spriteName = "imgOn_en";
				}
				else
				{
					_btnPush.spriteName = "imgOff_en";
				}	
			}
		}
	}
	
	void BtnPush()
	{
		//プッシュ通知設定
		HSPMessage.SetPushNotification( HSPMessage.IsEnablePushNotification()==false , this );
	}
	
	public void Show()
	{
		_isVisible = true;
	}
	
	public void Hide()
	{
		_isVisible = false;
	}
	
	void BtnClose()
	{
		PopupBaseDestroy(false);
	}
	
	public void AnimationFinish()
	{
		gameObject.SetActiveRecursively(false);
		// Hides the whole popup and clears the rank-view rotation flag on M_UIManager.
		M_UIManager._instance._isRankViewRotation = false;
	}
	
	void BtnEffect()
	{
		// Flips the flag, redraws the sprite, then saves it as "optionEff" with 1 for on and 0 for
		// off.
		Global.instanse._soundEffect = !Global.instanse._soundEffect;
		
		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			if(Global.instanse._soundEffect)
			{
				_btnEffect.spriteName = "imgOn_ja";
			}
			else
			{
				_btnEffect.spriteName = "imgOff_ja";
			}
		}
		else
		{
			if(Global.instanse._soundEffect)
			{
				_btnEffect.spriteName = "imgOn_en";
			}
			else
			{
				_btnEffect.spriteName = "imgOff_en";
			}
		}
		
		if(Global.instanse._soundEffect)
		{
			SaveManager.SetInt("optionEff", 1);
		}
		else
		{
			SaveManager.SetInt("optionEff", 0);
		}
		Global.AudioPlayButton();
		
	}
	
	void BtnBgm()
	{
		Global.instanse._soundBgm = !Global.instanse._soundBgm;
		
		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			if(Global.instanse._soundBgm)
			{
				_btnBgm.spriteName = "imgOn_ja";
				// Starts or stops the M_UIManager audio source at once, then saves the state as
				// "optionBgm".
				M_UIManager._instance.audio.Play();
			}
			else
			{
				_btnBgm.spriteName = "imgOff_ja";
				M_UIManager._instance.audio.Stop();
			}
		}
		else
		{
			if(Global.instanse._soundBgm)
			{
				_btnBgm.spriteName = "imgOn_en";
				M_UIManager._instance.audio.Play();
			}
			else
			{
				_btnBgm.spriteName = "imgOff_en";
				M_UIManager._instance.audio.Stop();
			}
		}
		
		if(Global.instanse._soundBgm)
		{
			SaveManager.SetInt("optionBgm", 1);
		}
		else
		{
			SaveManager.SetInt("optionBgm", 0);
		}		
		Global.AudioPlayButton();
	}
	
	void BtnLineMessage()
	{
		// The flag is flipped locally before the report is sent. OnRankingReport then redraws the
		// button from it.
		DataManager._instance._myGameScore._reveiveClover = !DataManager._instance._myGameScore._reveiveClover;
		
		//ランキングにラインメッセージ受信可否を保存。
		HSPRanking.ReportRankingScore(0, 1, DataManager._instance._myGameScore.GetExdataInfo(),this);
		//ランキング報告呼ぶ！
		DataManager._instance.ShowLoading(1.0f);	//とりあえず1秒でエフェクト消しとく。
	}
	
	/// <summary>
	/// Redraws the button from the already-flipped flag and hides the loading overlay, whatever the
	/// result.
	/// </summary>
	public void OnRankingReport(HSPResult result)
	{
		if(result.IsSuccess())
		{
		}
	
		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			if(DataManager._instance._myGameScore._reveiveClover)
			{
				btnLineMessage.spriteName = "imgOn_ja";
			}
			else
			{
				btnLineMessage.spriteName = "imgOff_ja";
			}
		}
		else
		{
			if(DataManager._instance._myGameScore._reveiveClover)
			{
				btnLineMessage.spriteName = "imgOn_en";
			}
			else
			{
				btnLineMessage.spriteName = "imgOff_en";
			}
		}
		
		DataManager._instance.HideLoading();	//圧着消したげて
	}
	
	void BtnTutorial()
	{
		// The tutorial and credits share the same steps: clear the boss stage flag, reset the item
		// selection, set the mode flag, load "Game" and hide the top UI.
		if(Global.IsBossStage())
		{
			Global._isBossStage = false;
		}
		ResetItem();

		tutorial_play = true;		
		Global.LoadingScene("Game");
		TopUIManager.instance.HideAll();
	}
	
	void BtnCoupon()
	{
		TopUIManager.instance.OpenPopupCoupon();
	}
	
	void BtnHelp(){
		DataManager._instance.mBehavior.showBoard("help");
	}
	
	void BtnNotice()
	{
		DataManager._instance.mBehavior.showBoard("notice");
	}
	
	void BtnCredit()
	{
		if(Global.IsBossStage())
		{
			Global._isBossStage = false;
		}
		
		ResetItem();
		
		Global.craditGame = true;
		
		Global.LoadingScene("Game");
		
		TopUIManager.instance.HideAll();
	}
	
	private void ResetItem()
	{
		//アイテム選択解除
		PopupItemShopN._selectFriend = null;
		// Clears the chosen friend and the power-up items, so no selection carries into the Game
		// scene.
		Global.PowerUpItemReset();
	}
	
	void BtnProperty()
	{
		// Builds the request body: a comma, then the client code. On iPhone it is ",J0"; every
		// other platform sends ",J1".
		string in_sendData = string.Empty;
		
		//Cliをつける。
		in_sendData += ",";
		
		//クライアント確認
		if(Application.platform == RuntimePlatform.IPhonePlayer){ 
			in_sendData += "J0";
		}else{ 
			in_sendData += "J1";
		} 
		
		CommandManager.instanse.AddCommend("getproperty.php",in_sendData,CommandDelegate_Getproperty,true);
	}
	IEnumerator CommandDelegate_Getproperty(int in_result,string in_data)
	{
		// Only a result of 1 is treated as success; any other result shows nothing. Each label
		// holds two lines, so jewel 5 and coin 100 appear as "5\n100".
		if(in_result == 1)
		{
			//成功した
			//JSONデシリアライズ。
			Protocol_GetProperty __data =(Protocol_GetProperty) JsonFx.Json.JsonReader.Deserialize(in_data,typeof(Protocol_GetProperty));
			//通信結果に成功している場合はメッセージ表示。
			
			PopupBuyInfo __pop =TopUIManager.instance.OpenPopupBuyInfo("購入情報",BoxType.eAllText_OK);
			__pop._textCount.Text = __data.jewel.ToString() + "\n" + __data.coin.ToString();
			__pop._textCountFree.Text = __data.fjewel.ToString() + "\n" + __data.fcoin.ToString();
		}
		yield return null;
	}
} // class PopupOption
