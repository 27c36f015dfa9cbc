/*
 * Drives one row of the friend-recommend list. Start sets the localized send label and streams the
 * friend's photo from _url, and Update hides the row once it has stayed off-screen. Pressing send
 * opens a confirmation popup whose Yes calls PopupYes, which posts send_recommend.php.
 * CommandDelegate_Gift handles the reply and always closes the recommend popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

/// <summary>
/// Reply body of send_recommend.php; a result of 1 means the recommendation went through.
/// </summary>
public class Protocol_Recommend
{
	public int result;
}

public class RecommendItem : MonoBehaviour {
	public UITexture _photo;
	public UISysFontLabel _nickName;
	[System.NonSerialized]
	public string _url;
	[System.NonSerialized]
	public UserProfile _user;
	Texture _photoTexture;
	public UISprite _btnBackground;
	public UISprite _text;
	
	float hideTimer;
	
	void Awake () {
		
	}
	
	IEnumerator Start ()
	{
		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			_text.spriteName = "j_send";
		}
		_text.MakePixelPerfect();
		
		// Steps the loader by hand and forwards each of its yields, so this coroutine waits
		// exactly as the loader does. The loader's last Current is taken as the image, and a null
		// leaves _photo unchanged.
		IEnumerator loader = DataManager.WWW_LoadImage(_url);
		while (loader.MoveNext()) {
			yield return loader.Current;
		}
		
		if (loader.Current != null) {
			_photoTexture = loader.Current as Texture;
			_photo.material = null;
			_photo.mainTexture = (Texture2D)_photoTexture;
			_photo.color = Color.white;
		}
	}
	
	void Update () {
		// Counts time spent above y 2 or below y -2 in world space. After more than half a second
		// the row is deactivated, but only when Add returns true, so a row already in _itemHideSet
		// is not deactivated again. Moving back inside the band resets the timer.
		if(transform.position.y > 2.0f)
		{
			hideTimer += Time.deltaTime;
			if(hideTimer > 0.5f && PopupRecommend.instance._itemHideSet.Add(gameObject)) gameObject.SetActiveRecursively(false);
		}
		else if (transform.position.y < -2.0f) 
		{
			hideTimer += Time.deltaTime;
			if(hideTimer > 0.5f && PopupRecommend.instance._itemHideSet.Add(gameObject)) gameObject.SetActiveRecursively(false);
		}
		else
		{
			hideTimer = 0.0f;
		}
	}
	
	void OnDestroy()
	{
		if(_photoTexture != null)
		{
			// The downloaded photo texture is destroyed together with the row.
			Destroy(_photoTexture);
		}
	}
	
	
	IEnumerator CommandDelegate_Gift(int in_result, string in_data)
	{
		if(in_result == 1)
		{
			Protocol_Recommend bResult = JsonFx.Json.JsonReader.Deserialize<Protocol_Recommend>(in_data);
			
			// Success needs both a transport result of 1 and a JSON result of 1. The message
			// counter then rises and the friend gets an app-link message, with [0] in the main and
			// alt text replaced by the player's display name.
			if(bResult.result == 1)
			{
				Global._messagCount++;
				
				List<string> _receiveMidList = new List<string>();
				_receiveMidList.Add (_user._mid);
				string _message = Global.instanse.GetString(EString.eRecommend_LineMessage);
				_message = _message.Replace("[0]", DataManager._instance._myProfile._displayName);
				string _sub = Global.instanse.GetString(EString.eRecommend_SubLineMessage);
				string _alt = Global.instanse.GetString(EString.eRecommend_AltLineMessage);
				_alt = _alt.Replace("[0]", DataManager._instance._myProfile._displayName);
				
				HSPLine.SendAppLinkMessageWithMid(
					_receiveMidList, _message, string.Empty, _sub, _alt, string.Empty, string.Empty, string.Empty, null);
			}
			else
			{
				TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eRecommendError), BoxType.eAllText_OK, string.Empty, true, false);
			}
		}
		
		// Runs on every reply, so the recommend popup closes on success and failure alike.
		PopupRecommend.instance.BtnCloseBy();
			
		yield return null;
	}
	
	void PopupYes()
	{
		string param = string.Empty;
		// The body is ",myGem,memberNo,friendGem"; for example, rewards of 2 and 1 for member 7
		// give ",2,7,1".
		param += "," + Global._recommendGemMy; 
		param += "," + _user._memberNo; 
		param += "," + Global._recommendGemFriend; 
		CommandManager.instanse.AddCommend("send_recommend.php", param, CommandDelegate_Gift, true);
	}
	
	void BtnSendGift()
	{

		string strMessage = Global.instanse.GetString(EString.eRecommendPopup);
		strMessage = strMessage.Replace("[0]", _user._displayName);

		PopupMessage pop = TopUIManager.instance.OpenPopupMessage("INFO", strMessage, BoxType.eImageText_OK, "Gem", true, false);
		pop.receiveObj = gameObject;
		pop.functionYes = "PopupYes";

	}
}
