/*
 * Represents one entry of the gift/message list. Start picks the photo from the user profile or a
 * bundled rabbit texture, based on _data.type. BtnAccept either sends a CommandManager request
 * right away or opens a confirm popup whose buttons call back into this object by method name.
 * Each CommandDelegate_ callback runs on the server reply. On success it updates Global counters,
 * decrements Global._messagCount and removes the row through PopupGift.instance.RemoveItem. Update
 * deactivates the row once it stays off screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Reply shape for the clover and request commands. Its fp and clover values replace the global
/// totals; they are not added.
/// </summary>
public class Protocol_Clover
{
	public int fp;
	public int clover;
}

public class MessageItem : MonoBehaviour, HSPLine.HSPSendAppLinkMessageCB
{

	public UITexture _imgPhoto;
	public UISysFontLabel _nickName;
	public UISprite _btnSprite;
	public UISprite _btnName;
	[System.NonSerialized]
	public UserProfile _user;
	[System.NonSerialized]
	public int _time;
	Texture _photoTexture;
	/// <summary>
	/// Set by the list before Start runs. Start, BtnAccept and every callback read it.
	/// </summary>
	[System.NonSerialized]
	public Protocol_CloverList_ _data;
	public UISprite _btnState;
	public bool _is1Year = false;
	/// <summary>
	/// Holds the popup opened by BtnAccept. Most callbacks call _popup.ActionEnd, so they rely on
	/// BtnAccept having set it.
	/// </summary>
	PopupMessage _popup;

	IEnumerator Start ()
	{
		// Gift send, FP message and jewel help count as from a user, and a system message does
		// not. Other types count as not from a user when they are 100 or above; below 100 they
		// keep the default true. For example, type 100 gets the rabbitPhoto texture.
		bool fromUser = true;
		if (_data.type == (int)EDeliveryType.eGiftSend
			|| _data.type == (int)EDeliveryType.eFPMessage
			|| _data.type == (int)EDeliveryType.eJewelHelp) {
			fromUser = true;
		}
		else if ( _data.type == (int)EDeliveryType.eSystemMessage) {
			fromUser = false;
		}
		else {
			if (_data.type >= 100) {
				fromUser = false;
			}
		}
		
		if (fromUser) {
			if (_user != null) {
				// The image coroutine is stepped by hand so its yields pass through and its last
				// Current can be read as the texture. If that is null, the placeholder stays.
				IEnumerator e = DataManager.WWW_LoadImage (_user._photoURL);
				while (e.MoveNext ()) {
					yield return e.Current;
				}
				if (e.Current != null) {
					// Only the downloaded texture is stored here, so OnDestroy frees it and not
					// the textures from Resources.
					_photoTexture = e.Current as Texture;
					// 画像張り付け
					_imgPhoto.material = null;
					_imgPhoto.mainTexture = (Texture2D)_photoTexture;
					_imgPhoto.color = Color.white;
				}
			}
		}
		else if (_data.type == (int)EDeliveryType.ePresent1Year) {
			_imgPhoto.material = null;
			_imgPhoto.mainTexture = (Texture2D)Resources.Load ("Texture/rabbitPhoto1");
			_imgPhoto.color = Color.white;
			DestroyImmediate(_btnState);
		}
		else {
			_imgPhoto.material = null;
			_imgPhoto.mainTexture = (Texture2D)Resources.Load ("Texture/rabbitPhoto");
			_imgPhoto.color = Color.white;
		}
	}
	
	void OnDestroy ()
	{
		if (_photoTexture != null) {
			Destroy (_photoTexture);
		}
	}
	
	/// <summary>
	/// Continuous time the row has spent outside the visible y band; it is reset when the row
	/// returns.
	/// </summary>
	float hideTimer = 0;
	void Update ()
	{
		// The row is hidden after more than 0.5 s beyond world y ±2. HashSet.Add returns false for
		// a row already recorded, so each row is deactivated only the first time.
		if (transform.position.y > 2) {
			hideTimer += Time.deltaTime;
			if (hideTimer > 0.5f) {
				if (PopupGift.instance._itemHideSet.Add (gameObject)) {
					gameObject.SetActiveRecursively (false);
				}
			}
		} else if (transform.position.y < -2) {
			hideTimer += Time.deltaTime;
			if (hideTimer > 0.5f) {
				if (PopupGift.instance._itemHideSet.Add (gameObject)) {
					gameObject.SetActiveRecursively (false);
				}
			}
		} else {
			hideTimer = 0;
		}
	}
	
	IEnumerator CommandDelegate_GiftGem (int in_result, string in_data)
	{
		if (in_result == (int)EFunctionResult.eSuccess) {
			string message = Global.instanse.GetString (EString.eMessageGiftGet_Gem);
			message = message.Replace ("[0]", _data.value.ToString ());
			TopUIManager.instance.OpenPopupMessage ("INFO", message, BoxType.eImageText_OK, "Happy2", false);
			// The gem total is taken from the reply's jewel value, not added locally.
			Protocol_Jewelry data = JsonFx.Json.JsonReader.Deserialize<Protocol_Jewelry> (in_data);
			
			Global._gemCount = data.jewel;
			Global._messagCount--;
			PopupGift.instance.RemoveItem (this);
		}
		yield return null;
	}
	
	IEnumerator CommandDelegate_AnimalGift (int in_result, string in_data)
	{
		if (in_result == (int)EFunctionResult.eSuccess) {
			// get animal, and add animal.
			Protocol_GetAnimal data = JsonFx.Json.JsonReader.Deserialize<Protocol_GetAnimal> (in_data);
			PopupAniSumm._messageReceive = data;
			TopUIManager.instance.OpenAniSummWindow ();
			Global._messagCount--;
			PopupGift.instance.RemoveItem (this);
		}
		yield return null;
	}
	
	IEnumerator CommandDelegate_Gift (int in_result, string in_data)
	{
		if (in_result == (int)EFunctionResult.eSuccess) {
			bool showPopup = true;
			string message = string.Empty;
			// The type falls into ranges bounded by ascending EDeliveryType start markers.
			// Example: a type below eGiftItemStart adds _data.value to gems. The eFPMessage and
			// eJewelHelp tests are reached only when the type is not below eHauriStart.
			if (_data.type < (int)EDeliveryType.eGiftItemStart) {
				message = Global.instanse.GetString (EString.eMessageGiftGet_Gem);
				Global._gemCount += _data.value;
			} else if (_data.type < (int)EDeliveryType.eGiftCherryStart) {
				message = Global.instanse.GetString (EString.eMessageGiftGet_Cherry);
				Global._allCherryCount += _data.value;
			} else if (_data.type < (int)EDeliveryType.eGiftFPStart) {
				message = Global.instanse.GetString (EString.eMessageGiftGet_FP);
				Global._FPoint += _data.value;
			} else if (_data.type < (int)EDeliveryType.eGiftCloverStart) {
				message = Global.instanse.GetString (EString.eMessageGiftGet_Clover);
				Global.instanse.CloverAdd (_data.value);
			} else if (_data.type < (int)EDeliveryType.eHauriStart) {
				message = Global.instanse.GetString (EString.eMessageGiftGet_Item);
				// Nine item types map to _freeItem slots 0 to 8. Another type in the item range
				// shows the message but adds nothing.
				if (_data.type == (int)EDeliveryType.eHauri) {
					Global._freeItem [0] += _data.value;
				} else if (_data.type == (int)EDeliveryType.eHauriHalf) {
					Global._freeItem [1] += _data.value;
				} else if (_data.type == (int)EDeliveryType.eLight) {
					Global._freeItem [2] += _data.value;
				} else if (_data.type == (int)EDeliveryType.eLightHalf) {
					Global._freeItem [3] += _data.value;
				} else if (_data.type == (int)EDeliveryType.eFire) {
					Global._freeItem [4] += _data.value;
				} else if (_data.type == (int)EDeliveryType.eFireHalf) {
					Global._freeItem [5] += _data.value;
				} else if (_data.type == (int)EDeliveryType.eHiryu) {
					Global._freeItem [6] += _data.value;
				} else if (_data.type == (int)EDeliveryType.eHiryuHalf) {
					Global._freeItem [7] += _data.value;
				} else if (_data.type == (int)EDeliveryType.eIce) {
					Global._freeItem [8] += _data.value;
				}
			} else if (_data.type == (int)EDeliveryType.eFPMessage) {
				message = Global.instanse.GetString (EString.eMessageGiftGet_FP);
				Global._FPoint += _data.value;
			} else if (_data.type == (int)EDeliveryType.eJewelHelp) {
				// Jewel help shows no reward message. It closes the confirm popup opened by
				// BtnAccept.
				showPopup = false;
				_popup.ActionEnd ();
			}
			if (showPopup) {
				message = message.Replace ("[0]", _data.value.ToString ());
				TopUIManager.instance.OpenPopupMessage ("INFO", message, BoxType.eImageText_OK, "Happy2", false);
			}
			Global._messagCount--;
			PopupGift.instance.RemoveItem (this);
		}
		yield return null;
	}
	
	void BtnAccept ()
	{
		// The name falls back to "unknown" when there is no user profile. It is used only in the
		// jewel help message.
		string friendName = "unknown";
		if (_user != null)
			friendName = _user._displayName;
		if (_data.type == (int)EDeliveryType.eGiftSend) {
			string send1 = string.Empty;
			// Every payload field is prefixed with a comma. The last field is "J0" on iPhone and
			// "J1" on other platforms.
			send1 += "," + _data.id.ToString ();
			if (Application.platform == RuntimePlatform.IPhonePlayer) {
				send1 += ",J0";
			} else {
				send1 += ",J1";
			}
			CommandManager.instanse.AddCommend ("getsendjewel.php", send1, CommandDelegate_GiftGem, true);
		} else if (_data.type == (int)EDeliveryType.eJewelHelp) {
			string message = Global.instanse.GetString (EString.eGemRequestMessagePopup);
			message = message.Replace ("[0]", friendName);
			_popup = TopUIManager.instance.OpenPopupMessage ("INFO", message, BoxType.eImageText_OK, "RabbitDia", false);
			// Auto-destroy is turned off so the popup stays open until a callback calls ActionEnd.
			// "Yes" goes to PopupGemGiftSendYes, and closing goes to PopupSendNoNew.
			_popup._autoYesDestroy = false;
			_popup._autoNoDestroy = false;
			_popup.receiveObj = this.gameObject;
			_popup.functionYes = "PopupGemGiftSendYes";
			_popup.functionClose = "PopupSendNoNew";
			_popup._okToYes = true;
			Vector3 postion = _popup._btnYes.transform.localPosition;
			postion.x = 130;
			_popup._btnYes.transform.localPosition = postion;

			// The yes button is cloned and moved to x = -130 to act as the "no" button, which
			// calls PopupGemGiftSendNo. The clone copies the yes button's children, so
			// GetChildUISprite finds its label sprite to rename it.
			GameObject noButton = Instantiate (_popup._btnYes.gameObject) as GameObject;
			noButton.transform.parent = _popup._btnYes.transform.parent;
			postion.x = -130;
			noButton.transform.localPosition = postion;
			noButton.transform.localScale = Vector3.one;
			noButton.GetComponent<UIButtonPoko> ().target = this.gameObject;
			noButton.GetComponent<UIButtonPoko> ().functionName = "PopupGemGiftSendNo";
			noButton.GetComponent<UIButtonPoko> ().gameObject.SetActive (true);
			UISprite noSprite = GetChildUISprite(noButton);
			if (Global.systemLanguage == SystemLanguage.Japanese) {
				_popup.buttonSptiteName = "giftTxt_j";
				noSprite.spriteName = "ccTxt_j";
			} else { 
				_popup.buttonSptiteName = "giftTxt_e";
				noSprite.spriteName = "ccTxt_e";
			}
			noSprite.MakePixelPerfect ();
			
		} else if (_data.type == (int)EDeliveryType.ePresent || _data.type == (int)EDeliveryType.ePresent_Random) {
			// present animal.
			string send = string.Empty;
			send += "," + _data.id.ToString ();
			send += "," + ((int)Global.currLang).ToString ();
			CommandManager.instanse.AddCommend ("getanib_coupon.php", send, CommandDelegate_AnimalGift, true);
		} else if (_data.type == (int)EDeliveryType.ePresent1Year) {
			// present animal.
			string send = string.Empty;
			send += "," + _data.id.ToString ();
			send += "," + ((int)Global.currLang).ToString ();
			CommandManager.instanse.AddCommend ("getanib_1year.php", send, CommandDelegate_AnimalGift, true);
		} else if (_data.type >= 100) {
			string send = string.Empty;
			send += "," + _data.id.ToString ();
			if (Application.platform == RuntimePlatform.IPhonePlayer) {
				send += ",J0";
			} else {
				send += ",J1";
			}
			CommandManager.instanse.AddCommend ("getgift_20140923.php", send, CommandDelegate_Gift, true);
		} else {
			// Remaining types open a yes/no popup. A request type gets its own text. Otherwise the
			// FP wording appears when _time is at most 3600 and FP is enabled.
			if (_data.type == (int)EDeliveryType.eHonkombu) {
				_popup = TopUIManager.instance.OpenPopupMessage ("INFO", Global.instanse.GetString (EString.eMessageBox_GiftRequestSend), BoxType.eAllText_OK, string.Empty, false);
			}
			else {
				if (_time <= 3600 && Global.fpEnable) {
					_popup = TopUIManager.instance.OpenPopupMessage ("INFO", Global.instanse.GetString (EString.eMessageBox_GiftCloverFPSend), BoxType.eAllText_OK, string.Empty, false);
				} else {
					_popup = TopUIManager.instance.OpenPopupMessage ("INFO", Global.instanse.GetString (EString.eMessageBox_GiftCloverSend), BoxType.eAllText_OK, string.Empty, false);
				}
			}
			_popup._autoYesDestroy = false;
			_popup._autoNoDestroy = false;
			_popup.receiveObj = this.gameObject;
			_popup.functionYes = "PopupSendYes";
			_popup.functionClose = "PopupSendNoNew";
			_popup._okToYes = true;
			Vector3 postion = _popup._btnYes.transform.localPosition;
			postion.x = 130;
			_popup._btnYes.transform.localPosition = postion;

			GameObject noButton = Instantiate (_popup._btnYes.gameObject) as GameObject;
			noButton.transform.parent = _popup._btnYes.transform.parent;
			postion.x = -130;
			noButton.transform.localPosition = postion;
			noButton.transform.localScale = Vector3.one;
			noButton.GetComponent<UIButtonPoko> ().target = this.gameObject;
			noButton.GetComponent<UIButtonPoko> ().functionName = "PopupSendNo";
			UISprite noSprite = GetChildUISprite(noButton);
			if (Global.systemLanguage == SystemLanguage.Japanese) {
				_popup._buttonYes.spriteName = "yes_j";
				noSprite.spriteName = "no_j";
			} else { 
				_popup._buttonYes.spriteName = "yes_e";
				noSprite.spriteName = "no_e";
			}
			noSprite.MakePixelPerfect ();
		}
	}

	/// <summary>
	/// Checks the direct children for the sprite named "Sprite (yes_e)" first, then searches each
	/// child's subtree in order. It returns the first match, or null.
	/// </summary>
	UISprite GetChildUISprite (GameObject in_obj)
	{
		for (int i = 0; i < in_obj.transform.GetChildCount(); ++i) {
			if (in_obj.transform.GetChild(i).name == "Sprite (yes_e)") {
				return (in_obj.transform.GetChild(i).GetComponent<UISprite>());
			}
		}
		for (int i = 0; i < in_obj.transform.GetChildCount(); ++i) {
			UISprite sprite = GetChildUISprite(in_obj.transform.GetChild(i).gameObject);
			if (sprite != null) {
				return sprite;
			}
		}
		return null;
	}

	void PopupGemGiftSendYes ()
	{
		// Yes and No send the same request-back command. Yes also opens the jewelry window.
		string send = string.Empty;
		send += "," + _data.id.ToString ();
		CommandManager.instanse.AddCommend ("sendrequestjewelback.php", send, CommandDelegate_Gift, true);
		TopUIManager.instance.OpenJewelryWindow ();
	}
	void PopupGemGiftSendNo ()
	{
		string send = string.Empty;
		send += "," + _data.id.ToString ();
		CommandManager.instanse.AddCommend ("sendrequestjewelback.php", send, CommandDelegate_Gift, true);
	}

	void PopupSendYes ()
	{
		// A request type answers the request and sends fsno. Other types send the clover back, and
		// Global.fpEnable selects the endpoint variant.
		if (_data.type == (int)EDeliveryType.eHonkombu) {
			string send = string.Empty;
			send += "," + _data.id.ToString ();
			send += "," + _data.fsno;
			CommandManager.instanse.AddCommend ("sendrequestback.php", send, CommandDelegate_RequestBack, true);
		} else {

			string send = string.Empty;
			send += "," + _data.id.ToString ();
			send += "," + _data.fsno;
			if (Global.fpEnable) {
				CommandManager.instanse.AddCommend ("getsendclover.php", send, CommandDelegate_CloverGetSend, true);
			} else {
				CommandManager.instanse.AddCommend ("getsendclover_.php", send, CommandDelegate_CloverGetSend, true);
			}
		}
	}
	
	/// <summary>
	/// Closes the popup without sending anything.
	/// </summary>
	void PopupSendNoNew ()
	{
		_popup.ActionEnd ();
	}
	
	void PopupSendNo ()
	{
		// Declines the request, or collects the clover without sending one back, again with an
		// endpoint chosen by fpEnable.
		if (_data.type == (int)EDeliveryType.eHonkombu) {
			string send = "," + _data.id.ToString ();
			CommandManager.instanse.AddCommend ("sendrequestnoback.php", send, CommandDelegate_RequestNoBack, true);
		} else {

			string send = string.Empty;
			send += "," + _data.id.ToString ();
			if (Global.fpEnable) {
				CommandManager.instanse.AddCommend ("getclover.php", send, CommandDelegate_JustGet, true);
			} else {
				CommandManager.instanse.AddCommend ("getclover_.php", send, CommandDelegate_JustGet, true);
			}
		}
	}
	
	IEnumerator CommandDelegate_RequestBack (int in_result, string in_data)
	{
		// The popup is closed before the result is checked, so it closes even when the command
		// fails.
		_popup.ActionEnd ();
		if (in_result == (int)EFunctionResult.eSuccess) {
			Protocol_Clover data = JsonFx.Json.JsonReader.Deserialize<Protocol_Clover> (in_data);
			Global._FPoint = data.fp;
			Global.instanse.CloverSet (data.clover);
			Global._messagCount--;
			PopupGift.instance.RemoveItem (this);
		}
		yield return null;
	}
	
	IEnumerator CommandDelegate_RequestNoBack (int in_result, string in_data)
	{
		_popup.ActionEnd ();
		if (in_result == (int)EFunctionResult.eSuccess) {
			Global._messagCount--;
			PopupGift.instance.RemoveItem (this);
		}
		yield return null;
	}

	IEnumerator CommandDelegate_JustGet (int in_result, string in_data)
	{
		_popup.ActionEnd ();
		if (in_result == (int)EFunctionResult.eSuccess) {
			Protocol_Clover data = JsonFx.Json.JsonReader.Deserialize<Protocol_Clover> (in_data);
			Global._FPoint = data.fp;
			Global.instanse.CloverSet (data.clover);
			Global._messagCount--;
			PopupGift.instance.RemoveItem (this);
		}
		yield return null;
	}
	
	public void OnMessageSend(HSPResult result) {
		if (result.IsSuccess()) {
			// The LINE send result is stored as 1 for success and -1 for failure.
			// CommandDelegate_CloverGetSend polls it.
			lineMessage = 1;
		}
		else {
			lineMessage = -1;
		}
	}
	/// <summary>
	/// 0 means no reply has arrived yet.
	/// </summary>
	int lineMessage = 0;
	
	IEnumerator CommandDelegate_CloverGetSend (int in_result, string in_data)
	{
		_popup.ActionEnd ();
		if (in_result == (int)EFunctionResult.eSuccess) {
			Protocol_Clover data = JsonFx.Json.JsonReader.Deserialize<Protocol_Clover> (in_data);
			// The LINE step runs when the returned fp differs from the current FPoint by anything
			// other than exactly 5. Example: FPoint 100 with reply 105 skips it, while reply 110
			// runs it. The step stores the current time plus 3600 under "Clover_" + fsno.
			if (Global._FPoint != data.fp && Mathf.Abs(Global._FPoint - data.fp) != 5) {
				SaveManager.SetInt ("Clover_" + _data.fsno, Global.GetTime () + 3600);
				// A message is sent only for a known user whom DataManager allows. The coroutine
				// then yields until OnMessageSend sets lineMessage.
				if (_user != null && DataManager._instance.CanSendMessage (_user._mid)) {
					List<string> receiverMidList = new List<string> ();
					receiverMidList.Add (_user._mid);
					EString em = EString.eLineMessage_SendClover;
					if (Global.fpEnable) {
						em = EString.eLineMessage_SendClover_vFP;
					}
					string _message = Global.instanse.GetString (em);
					_message = _message.Replace ("[0]", DataManager._instance._myProfile._displayName);
					string _sub = Global.instanse.GetString (EString.eLineMessageSub_SendClover);
					string _alt = Global.instanse.GetString (EString.eLineMessageAlt_SendClover);
					_alt = _alt.Replace ("[0]", DataManager._instance._myProfile._displayName);
					HSPLine.SendAppLinkMessageWithMid (receiverMidList, _message, "", _sub, _alt, "", "", "", this);
					while (true) {
						if (lineMessage != 0)
							break;
						yield return null;
					}
				}
			}
			// The global totals and the rank view's clover button are updated only after any LINE
			// send has answered.
			Global._FPoint = data.fp;
			Global.instanse.CloverSet (data.clover);
			ViewRank._instance.RefleshCloverButtonState ();
			Global._messagCount--;
			PopupGift.instance.RemoveItem (this);
		}
		yield return null;
	}
}
