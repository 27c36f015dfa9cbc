/*
 * Friend row in a gem-request list. It downloads the friend's photo, deactivates itself after
 * lingering outside the visible band, and lets the player request a gem. The button opens a popup
 * whose yes action calls PopupRequestClover by name, which sends the request command. The reply
 * closes the popup, records a time for this member, may send an app-link message, and dims the
 * button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FreeGiftItem : MonoBehaviour {

	public UITexture _photo;
	public UISysFontLabel _nickName;
	[System.NonSerialized]
	public string _url;
	[System.NonSerialized]
	public UserProfile _user;
	public UIButtonPoko	 _button;
	Texture _photoTexture;

	public UISprite _btnBackground;
	// Use this for initialization
	void Awake ()
	{
		if (Global.systemLanguage == SystemLanguage.Japanese )
		{
			_btnBackground.spriteName = "requests_j";
			_btnBackground.MakePixelPerfect();
		}
	}

	/// <summary>
	/// Steps the image enumerator by hand so each yielded value passes through; its final Current
	/// is taken as the texture, and null keeps the placeholder.
	/// </summary>
	IEnumerator Start () {

		IEnumerator e = DataManager.WWW_LoadImage(_url);
		while (e.MoveNext()) {
			yield return e.Current;
		}
		if (e.Current != null) {
			_photoTexture = e.Current as Texture;
			
			_photo.material = null;
			_photo.mainTexture = _photoTexture as Texture2D;
			_photo.color = Color.white;
		}
	}

	float hideTimer;

	// Update is called once per frame
	void Update ()
	{
		// A row more than 2 units above or below for over 0.5 s is added to the popup's hide set
		// and deactivated; Add returning false means it was already hidden.
		if( transform.position.y > 2.0f)
		{
			hideTimer += Time.deltaTime;
			if (hideTimer > 0.5f)
			{
				if( PopupFreeDia.instance._itemHideSet.Add(gameObject) )
				{
					gameObject.SetActiveRecursively(false);
				}
			}
		}
		else if( transform.position.y < -2.0f)
		{
			hideTimer += Time.deltaTime;
			if (hideTimer > 0.5f)
			{
				if( PopupFreeDia.instance._itemHideSet.Add(gameObject) )
				{
					gameObject.SetActiveRecursively(false);
				}
			}
		}
		else
		{
			// Coming back inside the band restarts the 0.5 s count.
			hideTimer = 0.0f;
		}
	}

	/// <summary>
	/// The downloaded texture belongs to this row and is destroyed with it.
	/// </summary>
	void OnDestroy()
	{
		if (_photoTexture != null) {
			Destroy(_photoTexture);
		}
	}

	PopupMessage _popup;
	void BtnSendGift()
	{
		string name = "unknown";
		if (_user != null)
		{
			name = _user._displayName;
		}
		string message = Global.instanse.GetString(EString.eGemRequest);
		message = message.Replace("[0]", name);


		_popup = TopUIManager.instance.OpenPopupMessage("INFO", message, BoxType.eImageText_OK, "RabbitDia", false,false);
		_popup._autoYesDestroy = false;

		_popup.receiveObj = gameObject;
		// The popup calls this method name on receiveObj; _autoYesDestroy false keeps it open
		// until ActionEnd in the reply handler.
		_popup.functionYes = "PopupRequestClover";
	}

	void PopupRequestClover()
	{
		string query_string = string.Empty;

		query_string += "," + _user._memberNo;
		CommandManager.instanse.AddCommend("sendrequestjewel.php",query_string,CommandDelegate_Request, true);
	}

	IEnumerator CommandDelegate_Request(int in_result, string in_data)
	{
		_popup.ActionEnd();
		
		if(in_result == (int)CommandManager.CommandResult.RESULT_SUCCESS)
		{
			// Saves now + 86400 under a key built from the member number.
			PlayerPrefs.SetInt("RequestGem_"+_user._memberNo,Global.GetTime() + 86400 );
			if (DataManager._instance.CanSendMessage(_user._mid)) {
				List<string> receiverMidList = new List<string>();
				receiverMidList.Add(_user._mid);

				string message = Global.instanse.GetString(EString.eLineMessage_GemRequest);
				message = message.Replace("[0]",DataManager._instance._myProfile._displayName);
				
				string sub = Global.instanse.GetString(EString.eLineMessage_GemRequestSub);
				string alt = Global.instanse.GetString(EString.eLineMessage_GemRequestAlt);
				alt = alt.Replace("[0]",DataManager._instance._myProfile._displayName);
				HSPLine.SendAppLinkMessageWithMid(receiverMidList, message, string.Empty, sub, alt, string.Empty, string.Empty, string.Empty, null);
			}
		}
		else
		{
			TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eMessageBox_SendFail), BoxType.eAllText_OK,string.Empty,false,false);
		}
		
		// Dimmed and made unclickable whether or not the request succeeded.
		_button.color = new Color(0.6f,0.6f,0.6f);
		this._button.collider.enabled = false;
		
		yield return null;
	}
}
