/*
 * Friend row in the invite list. Start dims the button if an invite went out within the delay,
 * then waits a random 1–1.2 s and loads the photo. Pressing invite opens a popup whose yes action
 * calls PopupSendClover by name, which sends the invite command with optional story progress. On
 * success the reply adds 1000 cherries, sends an app-link message, saves the send time and server
 * count, and refreshes this row and PopupInvite. On failure it deletes the saved count.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static HSPRanking;
using JsonFx.Json;

/// <summary>
/// JSON reply of the invite command; cnt is saved and handed to PopupInvite.
/// </summary>
public class Protocol_Invite
{
	public int cnt;
}

public class InviteItem : MonoBehaviour {

	public UITexture _photo;
	public UISysFontLabel _nickName;
	public UILabel	_contents;
	[System.NonSerialized]
	public string _url;
	[System.NonSerialized]
	public long _fsno;
	[System.NonSerialized]
	public string _mid;
	Texture _photoTexture;

	/// <summary>
	/// Time of the last invite in Global.GetTime units; 0 means none and leaves the button active.
	/// </summary>
	[System.NonSerialized]
	public int _sendTimer;
	public UIButtonPoko _button;

	public UISprite	_btnText;

	
	// Use this for initialization
	void Awake ()
	{
		if (Global.systemLanguage == SystemLanguage.Japanese )
		{
			_btnText.spriteName = "inviteB_j";
			_btnText.MakePixelPerfect();
		}
	}
	
	IEnumerator Start () {

		RefleshButton();
		
		// The random wait spreads the photo downloads of rows created together over several
		// frames.
		yield return new WaitForSeconds(Random.Range(1f,1.2f));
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
		if( transform.position.y > 2.0f)
		{
			hideTimer += Time.deltaTime;
			if (hideTimer > 0.5f)
			{
				if( PopupInvite.instance._itemHideSet.Add(gameObject) )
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
				if( PopupInvite.instance._itemHideSet.Add(gameObject) )
				{
					gameObject.SetActiveRecursively(false);
				}
			}
		}
		else
		{
			hideTimer = 0.0f;
		}
	}

	public static int GetInviteDelay()
	{
		// 30 times 86400, i.e. 2,592,000 in GetTime units.
		return 30 * 86400;
	}
	
	void OnDestroy()
	{
		if (_photoTexture != null) {
			Destroy(_photoTexture);
		}
	}

	PopupMessage _popup;
	void BtnInvite()
	{
		_popup = TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eMessageBox_InviteSendSuccess), BoxType.eImageText_OK, "Cherry", false,false);
		_popup._autoYesDestroy = false;
		
		_popup.receiveObj = gameObject;
		_popup.functionYes = "PopupSendClover";
	}

	void PopupSendClover()
	{
		string query_string = string.Empty;

		query_string += "," + _mid;


		// Same clamped page and piece lookup as in FlyItem; only a type 14 piece with time left
		// and an active piece adds one progress and sends it; otherwise 0 is sent.
		XML_Page page = Global._storyBookData._pages[Mathf.Clamp(Global._storyBookPage,0,Global._storyBookData._pages.Length -1)];
		XML_Piece piece = page._piece[Mathf.Max(Global._storyBookPiece -1,0)];
		if(piece._type==14 &&
		   Global.LeftTime(Global._storyBookTime) > 0 && Global._storyBookPiece >0)
		{
			Global._storyBookProgress+=1;
			query_string += "," + Global._storyBookProgress;
		}
		else
		{
			query_string += "," + 0;
		}

		CommandManager.instanse.AddCommend("addinvite_v204.php",query_string,CommandDelegate_Invite, true);
	}

	IEnumerator CommandDelegate_Invite(int in_result, string in_data)
	{
		
		_popup.ActionEnd();
		
		if(in_result == (int)CommandManager.CommandResult.RESULT_SUCCESS)
		{
			Protocol_Invite invite = JsonReader.Deserialize<Protocol_Invite> (in_data );
			Global._allCherryCount += 1000;
			
			
			List<string> receiverMidList = new List<string>();
			
			receiverMidList.Add(_mid);
			string message = Global.instanse.GetString(EString.eLineMessage_Invite);
			message = message.Replace("[0]",DataManager._instance._myProfile._displayName);
			
			string sub = Global.instanse.GetString(EString.eLineMessageSub_Invite);
			string alt = Global.instanse.GetString(EString.eLineMessageAlt_Invite);
			alt = alt.Replace("[0]",DataManager._instance._myProfile._displayName);
			HSPLine.SendAppLinkMessageWithMid(receiverMidList, message, string.Empty, sub, alt, string.Empty, string.Empty, string.Empty, null);
			// The send time is keyed per mid, while the count key holds the server's latest cnt.
			SaveManager.SetInt("Invite2_"+_mid, Global.GetTime() );
			SaveManager.SetInt("Invite_List2", invite.cnt);
			SaveManager.Save();

			_sendTimer = Global.GetTime();
			RefleshButton();
			PopupInvite.instance.inviteCount = invite.cnt;
			PopupInvite.instance.Reflesh();
		}
		else
		{
			SaveManager.DeleteKey("Invite_List2");
			TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eMessageBox_InviteSendFail), BoxType.eAllText_OK,string.Empty,false,false); 
		}
		
		yield return null;
	}

	void RefleshButton()
	{
		// No recorded send means the button keeps its prefab state.
		if (_sendTimer == 0)
		{
			return;
		}
		// Disabled while last send + delay is still ahead of now; e.g. sent at T, it stays grey
		// until T + 2,592,000. Nothing here enables it again.
		if ( _sendTimer + GetInviteDelay() > Global.GetTime())
		{
			this._button.collider.enabled = false;
			_button.color = new Color(0.5f,0.5f,0.5f);
		}
	}
}
