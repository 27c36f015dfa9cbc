/*
 * Shows the rank-up screen after the player's grade rises. Start finds the player in DataManager's
 * score list, fills the player's panel and the next entry's panel, queues passed users for push
 * notices and starts loading both photos. Push notices go out one at a time, and each successful
 * send in OnPushNotificationSend starts the next. The show-off button opens a popup whose yes
 * action runs CoSendMessage. CoSendMessage first waits for the server to credit friend points
 * through CommandDelegate_ShowOffFp, then sends a LINE message to the friend, retrying up to three
 * times, with OnMessageSend reporting each result through _successSend.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ViewRankUp : MonoBehaviour, HSPLine.HSPSendAppLinkMessageCB, HSPMessage.HSPSendPushNotificationCB
{
	public GameObject _viewMy;
	public GameObject _viewFriend;
	public UITexture _myPhoto;
	public UITexture _friendPhoto;
	public AudioClip _audio;
	/// <summary>
	/// Photo textures loaded by RankUpMyLoad; this view owns them and destroys them in OnDestroy.
	/// </summary>
	Texture _myPhotoTexture = null;
	Texture _friendPhotoTexture = null;
	/// <summary>
	/// Mid and name of the entry right after the player in the score list, used by BtnShowOff and
	/// CoSendMessage.
	/// </summary>
	string friendMid;
	string mfriendName;
	
	string myPhotoURL;
	string friendPhotoURL;
	int newGrade;
	/// <summary>
	/// Grade held before the rank up; in Start, entries after the player whose grade is at or under
	/// this value are queued for push notices.
	/// </summary>
	public static int beforeRanking = 0;
	
	public UISprite _btnCloseText;
	public UISprite _btnShowOffText;
	public UISprite _btnShowOffBg;
	public UIButtonPoko _btnShowOff;
	public UILabel _title;
	public UITexture[] _textureList;
	
	public GameObject _fpPresent;
	public UILabel _textFp;
	/// <summary>
	/// Label colour captured in Start and reapplied every frame in Update.
	/// </summary>
	Color colorFp;
	
	PopupMessage _popup;
	
	/// <summary>
	/// Set by CommandDelegate_ShowOffFp when the server accepts the show-off; CoSendMessage waits
	/// on it.
	/// </summary>
	bool _receiveFp;
	/// <summary>
	/// Result of the latest LINE send: 0 while waiting, 1 on success, -1 on failure, set by
	/// OnMessageSend.
	/// </summary>
	int _successSend = 0;
	
	/// <summary>
	/// Users still to notify, capped at Global._pushRanking entries and consumed from the front.
	/// </summary>
	List<GameScore> _pushUserList = new List<GameScore>();

	void Awake()
	{
	}

	void OnDestroy()
	{
		if (_myPhotoTexture != null) {
			Destroy(_myPhotoTexture);
		}
		if (_friendPhotoTexture != null) {
			Destroy(_friendPhotoTexture);
		}
	}
	
	// The object is initialized.
	void Start ()
	{
		_textFp.text = Global._showOffFp.ToString();
		colorFp = _textFp.color;
		
		// Spawns the particle effect at a fixed spot and moves it and its direct children to layer
		// 0; deeper descendants keep their layer.
		GameObject particle = Resources.Load("Prefab/Particle") as GameObject;
		GameObject particleObj = Instantiate(particle) as GameObject;
		particleObj.transform.position = new Vector3(0,2.5f,0.5f);
		particleObj.layer = 0;
		for(int i = 0;i < particleObj.transform.GetChildCount();i++){
			particleObj.transform.GetChild(i).gameObject.layer = 0;
		}
		// Japanese builds swap in the Japanese title font and button sprites, and MakePixelPerfect
		// resizes the sprites to the new images.
		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			_title.font = Global.instanse._titleFont_j;
			_title.text = "ランキングアップ";
			_title.SpacingX = -5;
			_btnCloseText.spriteName = "close_j";
			_btnShowOffText.spriteName = "showOff_j";
			
			_btnCloseText.MakePixelPerfect();
			_btnShowOffText.MakePixelPerfect();
		}
		Global.AudioPlay(_audio);
		long myMemberNo = DataManager._instance._myProfile._memberNo;
		// Stays -1 until the player's own entry is found, then holds the new grade, so only
		// entries after the player reach the else branch, and only if that grade is above 0.
		int flag = -1;
		for(int i=0;i<DataManager._instance._gameScoreList.Count;i++)
		{
			if(myMemberNo == DataManager._instance._gameScoreList[i]._user._memberNo)
			{
				UISysFontLabel lblName = _viewMy.transform.FindChild("lblName").GetComponent<UISysFontLabel>();
				lblName.Text = DataManager._instance._gameScoreList[i]._user._displayName;
				UILabel lblScore = _viewMy.transform.FindChild("lblScore").GetComponent<UILabel>();
				lblScore.text = string.Format("{0:N0}", DataManager._instance._gameScoreList[i]._score);
				UILabel lblGrade = _viewMy.transform.FindChild("lblGrade").GetComponent<UILabel>();
				newGrade = DataManager._instance._gameScoreList[i]._grade;
				lblGrade.text = newGrade.ToString();
				myPhotoURL = DataManager._instance._gameScoreList[i]._user._photoURL;
				
				
				// The friend panel shows the entry right after the player in the list.
				UISysFontLabel lblFriendName = _viewFriend.transform.FindChild("lblName").GetComponent<UISysFontLabel>();
				mfriendName = DataManager._instance._gameScoreList[i+1]._user._displayName;
				lblFriendName.Text = mfriendName;
				UILabel lblFriendScore = _viewFriend.transform.FindChild("lblScore").GetComponent<UILabel>();
				lblFriendScore.text = string.Format("{0:N0}", DataManager._instance._gameScoreList[i+1]._score);
				UILabel lblFriendGrade = _viewFriend.transform.FindChild("lblGrade").GetComponent<UILabel>();
				lblFriendGrade.text = DataManager._instance._gameScoreList[i+1]._grade.ToString();
				friendPhotoURL = DataManager._instance._gameScoreList[i+1]._user._photoURL;
				friendMid = DataManager._instance._gameScoreList[i+1]._user._mid;
				flag = newGrade;
			}
			else if(flag > 0)
			{
				// For example, with beforeRanking 5 and later entries graded 3, 4, 5 and 6, the
				// first three qualify, taken in list order until Global._pushRanking users are
				// queued; the friend entry is checked here too.
				if(beforeRanking >= DataManager._instance._gameScoreList[i]._grade)
				{
					if(Global._pushRanking > _pushUserList.Count)
					{
						_pushUserList.Add(DataManager._instance._gameScoreList[i]);
					}
				}
			}
		}
		
		StartCoroutine(RankUpMyLoad());
		
		// Only the first notice is sent here; OnPushNotificationSend sends the rest one by one.
		if(Global._pushRanking > 0 && _pushUserList.Count > 0)
		{
			string message = Global.instanse.GetString(EString.eLineMessage_ShowOff);
			message = message.Replace("[0]",DataManager._instance._myProfile._displayName);
			Dictionary<string, string> data = new Dictionary<string, string>();
			HSPMessage.SendPushNotification(_pushUserList[0]._user._memberNo,message,data,this);
			_pushUserList.RemoveAt(0);
		}
	}
	
	public void OnPushNotificationSend(HSPResult result)
	{
		// The next queued notice goes out only after a successful send, so a failure leaves the
		// rest of the queue unsent.
		if(result.IsSuccess() && _pushUserList.Count > 0)
		{
			string message = Global.instanse.GetString(EString.eLineMessage_ShowOff);
			message = message.Replace("[0]",DataManager._instance._myProfile._displayName);
			Dictionary<string, string> data = new Dictionary<string, string>();
			HSPMessage.SendPushNotification(_pushUserList[0]._user._memberNo,message,data,this);
			_pushUserList.RemoveAt(0);
		}
	}

	// Update is called once per frame.
	void Update ()
	{
		// Bobs the friend point icon sideways: x swings between 75 and 85 about once a second, and
		// the count label follows 7 units up and to the right.
		_fpPresent.transform.localPosition = new Vector3(80+Mathf.Sin (Time.time*6)*5,48,-1);
		_textFp.transform.localPosition = _fpPresent.transform.localPosition + new Vector3(7,7,-1);
		_textFp.color = colorFp;
	}

	/// <summary>
	/// Loads the player's photo first, then the friend's, one after the other.
	/// </summary>
	IEnumerator RankUpMyLoad()
	{
		{
			// Drives the loader by hand, yielding each step so Unity waits on it; the last Current
			// is the loaded texture, and if it is null the panel keeps its default picture.
			IEnumerator e = DataManager.WWW_LoadImage(myPhotoURL);
			while (e.MoveNext()) {
				yield return e.Current;
			}
			if (e.Current != null) {
				_myPhotoTexture = e.Current as Texture;
				_myPhoto.material = null;
				_myPhoto.mainTexture = (Texture2D)_myPhotoTexture;
				_myPhoto.color = Color.white;
			}
		}
		
		{
			IEnumerator e = DataManager.WWW_LoadImage(friendPhotoURL);
			while (e.MoveNext()) {
				yield return e.Current;
			}
			if (e.Current != null) {
				_friendPhotoTexture = e.Current as Texture;
				_friendPhoto.material = null;
				_friendPhoto.mainTexture = (Texture2D)_friendPhotoTexture;
				_friendPhoto.color = Color.white;
			}
		}
	}

	void BtnClose()
	{
		// Leaves for the Menu scene.
		Application.LoadLevel("Menu");
	}
	
	void BtnShowOff()
	{
		string message = Global.instanse.GetString(EString.eMessageBox_ShowOff);
		message = message.Replace("[0]", mfriendName);
		message = message.Replace("[1]", Global._showOffFp.ToString());
		// _autoYesDestroy is off so the popup stays open while CoSendMessage runs; it is closed
		// there with ActionEnd. The yes button calls PopupSendShowOff on this object.
		_popup = TopUIManager.instance.OpenPopupMessage("INFO", message, BoxType.eImageText_OK, "ShowOff", true, false);
		_popup._autoYesDestroy = false;
		_popup.receiveObj = gameObject;
		_popup.functionYes = "PopupSendShowOff";
	}
	
	IEnumerator CommandDelegate_ShowOffFp(int in_result, string in_data)
	{
		// Only result 1 credits the friend points locally and sets _receiveFp, which is what lets
		// CoSendMessage move on.
		if(in_result == 1)
		{
			_receiveFp = true;
			Global._FPoint += Global._showOffFp;
		}
		yield return null;
	}
	
	//指定したFrップレゼント送信
	IEnumerator CoSendMessage()
	{
		DataManager._instance.ShowLoading(1);
		
		// Builds a comma-led field list: the friend point amount, then the current time.
		string data = string.Empty;
		//おくりもの戻るプレゼント
		data += "," + Global._showOffFp;
		data += "," + Global.GetTime();
		_receiveFp = false;
		CommandManager.instanse.AddCommend("showoff.php", data, CommandDelegate_ShowOffFp, true);
		
		//ロード完了待ち
		while(true)
		{
			if(_receiveFp)
			{
				break;
			}
			yield return null;
		}
		
		// The points are claimed, so the present icon and its count are hidden.
		_fpPresent.SetActiveRecursively(false);
		_textFp.gameObject.SetActiveRecursively(false);
		
		// When the friend cannot be messaged, the button is still greyed out and the popup closed,
		// with no send.
		if(DataManager._instance.CanSendMessage(friendMid))
		{
			List<string> receiverMidList = new List<string>();
			receiverMidList.Add(friendMid);
			string _message = Global.instanse.GetString(EString.eLineMessage_ShowOff);
			_message = _message.Replace("[0]",DataManager._instance._myProfile._displayName);
			string _sub = Global.instanse.GetString(EString.eLineMessageSub_ShowOff);
			string _alt = Global.instanse.GetString(EString.eLineMessageAlt_ShowOff);
			_alt = _alt.Replace("[0]",DataManager._instance._myProfile._displayName);
			
			int tryCount = 0;
			// Up to three sends; each one resets _successSend to 0 and waits for OnMessageSend to
			// set it to 1 or -1, stopping at the first success.
			while(tryCount < 3)
			{
				_successSend = 0;
				
				HSPLine.SendAppLinkMessageWithMid(receiverMidList, _message, string.Empty, _sub, _alt, string.Empty, string.Empty, string.Empty, this);
				//送信完了待ち
				while(true)
				{
					if(_successSend != 0)
					{
						break;
					}
					yield return null;
				}
				if(_successSend == 1)
				{
					break;
				}
				tryCount++;
			}
			if(_successSend == 1)
			{
				// Greys out the show-off button and disables its collider, which keeps it from
				// being pressed again on this screen.
				_btnShowOffBg.color = new Color(0.8f, 0.8f, 0.8f);
				_btnShowOffText.color = new Color(0.8f, 0.8f, 0.8f);
				_btnShowOff.collider.enabled = false;
				_popup.ActionEnd();
			}
			else
			{
				_popup.ActionEnd();
				// Shown only after all three sends failed.
				TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eMessageBox_ShowOffFail), BoxType.eAllText_OK, string.Empty, false, false);
			}
		}
		else
		{
			_btnShowOffBg.color = new Color(0.8f, 0.8f, 0.8f);
			_btnShowOffText.color = new Color(0.8f, 0.8f, 0.8f);
			_btnShowOff.collider.enabled = false;
			_popup.ActionEnd();
		}
		DataManager._instance.HideLoading();
		
		yield return null;
	}
	
	public void OnMessageSend(HSPResult result)
	{
		if(result.IsSuccess())
		{
			_successSend = 1;
		}
		else
		{
			_successSend = -1;
		}
	}
	
	void PopupSendShowOff()
	{
		StartCoroutine(CoSendMessage());
	}
}
