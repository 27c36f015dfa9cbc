/*
 * A row in the ranking list that fills itself in from a UserProfile in one of three modes: the
 * best-score event row (myRankBS), the player's own row with an editable comment (myRank), or
 * another player's row. Other players' rows get a clover-send button with a cooldown unless rankEF
 * is set. Start picks the mode, removes unused widgets, then loads name, comment, animal icon and
 * photo with random waits between steps. Sending a clover runs BtnClover, then the popup's Yes
 * (PopupSendClover), then a server command, then CommandDelegate_Sendclover, which saves the
 * cooldown expiry under a "Clover_" key for that member. Reflesh and Update read that expiry to
 * switch the button between send and timer states, and Update also hides rows far off screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class ItemRank : MonoBehaviour
{
	public UILabel textGrade;
	public UILabel textScore;
	public UITexture textureAnimal;
	public UISprite textureMedal;
	public UISysFontLabel textMessage;
	public bool myRank;
	
	[System.NonSerialized]
	public bool myRankBS;
	
	[System.NonSerialized]
	public bool rankEF;
	
	[System.NonSerialized]
	public BlockType bestAnimal;
	
	[System.NonSerialized]
	public int bestAnimalLevel;
	
	
	//-------
	public UITexture _photo;
	public UISysFontLabel _name;
	[System.NonSerialized]
	public string _userMessage;
	
	private Texture _photoTexture;
	
	[System.NonSerialized]
	public string _mid;
	
	//クローバー
	public GameObject btnClover;
	public UILabel textTime;
	public GameObject _commentIcon;
	public UIInputSysFont inputText;
	
	/// <summary>
	/// Cooldown expiry on the same clock as Global.LeftTime; 0 means no cooldown is running.
	/// </summary>
	[System.NonSerialized]
	public int _timer = 0;
	[System.NonSerialized]
	public UserProfile _profile = null;
	
	[System.NonSerialized]
	public int _eventFriendsIdx;
	
	
	//---
	bool _showText = false;
	
	/// <summary>
	/// Set while the button is in its timer state, so that Update calls Reflesh again once the
	/// expiry passes.
	/// </summary>
	bool needReflesh = false;
	
	PopupMessage _popup;
	/// <summary>
	/// Whole second of Time.time at the last label update, so the countdown text is rebuilt once
	/// per second instead of every frame.
	/// </summary>
	int sTime;
	/// <summary>
	/// Seconds left before the countdown label hides; Update fades it out during the last 0.5
	/// seconds.
	/// </summary>
	float textTimeTimer = -1.0f;
	/// <summary>
	/// Time spent outside the visible band; it resets to 0 when the row comes back inside.
	/// </summary>
	float hideTimer = 0.0f;
	
	
	IEnumerator Start() {
		
		// Best-score event mode fills its own texts and photo, then ends the coroutine early, so
		// none of the comment or clover steps below run for it.
		if(myRankBS) {
			//ベスト記録のスコアの場合
			
			//イベント名
			string title = Global.instanse.GetString( EString.eMyBestScoreEvent_Name );
			_name.Text = title;
			

			//イベントメッセージ
			string comment = Global.instanse.GetString( EString.eMyBestScoreEvent_Comment );
			comment = comment.Replace( "[0]", Global._myBestScore.ToString() );
			textMessage.Text = comment;
			
			if(_profile._totalScore != null )
			{
				// The shown score is the larger of the profile total and the default best. It is
				// also stored in Global._beforeBestScore. Example: total 1200 against default 1000
				// shows "1,200" and stores 1200.
				if(_profile._totalScore._score > Global._myBestScoreDefault)
				{
					textScore.text = _profile._totalScore._score.ToString("#,#");
					Global._beforeBestScore = System.Convert.ToInt32(_profile._totalScore._score);
				}
				else
				{
					textScore.text = Global._myBestScoreDefault.ToString("#,#");
					Global._beforeBestScore = Global._myBestScoreDefault;
				}
			}
			else
			{
				textScore.text = Global._myBestScoreDefault.ToString("#,#");
				Global._beforeBestScore = Global._myBestScoreDefault;
			}
				
			//画像URL
			IEnumerator e = DataManager.WWW_LoadImage( _profile._photoURL );
			// Drives the image loader by hand and forwards each of its yields, so that e.Current
			// holds the loader's final result afterwards. A null result leaves the photo
			// unchanged.
			while(e.MoveNext()) {
				yield return e.Current;
			}
			if(e.Current != null) {
				_photoTexture = e.Current as Texture;
				// The material is cleared so the widget draws the downloaded mainTexture.
				_photo.material = null;
				_photo.mainTexture = _photoTexture;
				_photo.color = Color.white;
			}
			
			yield break;
		}
		
		
		
		
		if(myRank == false) {
			// Event-friends rows lose the clover button, grade, timer label and medal.
			if(rankEF) {		//イベントフレンズのデータは名前や画像データを削除する
				Destroy(btnClover);
				
				Destroy(textGrade);
				Destroy(textTime);
				Destroy(textureMedal);
			}
			else {
				textTime.gameObject.SetActiveRecursively(false);
				
				//自分でないならクローバー
				if(_profile._memberNo == DataManager._instance._myProfile._memberNo) {
					Destroy(btnClover);
				}
				else {
					Reflesh();
				}
			}
		}
		else {
			inputText.maxChars = 32;
			inputText.mDefaultText = Global.instanse.GetString( EString.eRanking_Comment );
		}
		// With rank comments off, the comment widgets are removed. The own row's name and score
		// are moved to fill the space.
		if(!Global._rankComment && ! myRankBS) {
			Destroy(_commentIcon);
			if(myRank && inputText != null) {
				Destroy(inputText.gameObject);
			}
			
			//自分のイベントデータのときは、Y位置を調整
			if(myRank) {
				_name.cachedTransform.localPosition = new Vector3(-80, 33.5f, -5);
				textScore.cachedTransform.localPosition = new Vector3(-80, 0, 0);
			}
			Destroy(textMessage.gameObject);
		}
		
		// Each row waits a different random delay, which spreads the label, icon and photo work of
		// many rows over different frames.
		yield return new WaitForSeconds(Random.Range(0.2f, 0.3f));
		
		//ユーザー名
		if(_profile._displayName != null && _profile._displayName.Length > 0) {
			_name.Text = _profile._displayName;
			//「テクスチャ作成中」の状態にならないと13種類にならない・・ので、1フレ待つ
			yield return null;
			yield return null;
		}
		
		if(Global._rankComment && ! myRankBS) {
			//コメント
			if(myRank && _userMessage != null && _userMessage.Length > 0) {
				inputText.text = _userMessage;
			}

			if(_userMessage != null && _userMessage.Length > 0) {
				textMessage.Text = _userMessage;
				
				//「テクスチャ作成中」の状態にならないと13種類にならない・・ので、1フレ待つ
				yield return null;
				yield return null;
			}
			// An own row with no saved comment shows the prompt string instead.
			if(textMessage.Text.Length == 0 && myRank) {
				textMessage.Text = Global.instanse.GetString( EString.eRanking_Comment );
			}
		}
		
		yield return new WaitForSeconds(Random.Range(0.4f, 0.5f));
		
		//アニマルアイコンのリロード
		AnimalIconReflesh();
		
		yield return new WaitForSeconds(Random.Range(0.2f, 0.3f));
		
		//画像URL
		IEnumerator photoLoader = DataManager.WWW_LoadImage( _profile._photoURL );
		while(photoLoader.MoveNext()) {
			yield return photoLoader.Current;
		}
		if(photoLoader.Current != null) {
			_photoTexture = photoLoader.Current as Texture;
			_photo.material = null;
			_photo.mainTexture = _photoTexture;
			_photo.color = Color.white;
		}
	}
	
	public void AnimalIconReflesh() {
		// Stays -1 when no level-data entry matches bestAnimal; the lookup below indexes with it.
		int animalLevelDataIdx = -1;
		for(int i = 0; i < Global.instanse._animalLevelData.Length; ++i) {
			if(bestAnimal == Global.instanse._animalLevelData[i]._type) {
				animalLevelDataIdx = i;
				break;
			}
		}
		
			
		// Only animal types above 100 and below 302 get an icon; for any other value the texture
		// is left as it is.
		if((int)bestAnimal > 100 && (int)bestAnimal < 302) {
		
			textureAnimal.material = null;			
			// The own row asks for the icon at level -1; other rows pass bestAnimalLevel.
			if(myRank) {
				// Animated icons reuse or add an AnimalMotion component. Static icons remove any
				// leftover AnimalMotion so it cannot overwrite the texture set next.
				if(Global.instanse._animalLevelData[animalLevelDataIdx]._hasMotion) {
					AnimalMotion am = textureAnimal.gameObject.GetComponent<AnimalMotion>();
					if(am == null) {
						am = textureAnimal.gameObject.AddComponent<AnimalMotion>();
					}
					am.Init(textureAnimal, Global.instanse.GetAnimalIconTextureName(bestAnimal, -1, true)
							, Global.instanse._animalLevelData[animalLevelDataIdx]._iconMotionCount
							, Global.instanse._animalLevelData[animalLevelDataIdx]._iconPingpong
							, Global.instanse._animalLevelData[animalLevelDataIdx]._iconMotionInterval, 2.0f, 0 );
				}
				else {
					AnimalMotion am = textureAnimal.gameObject.GetComponent<AnimalMotion>();
					if(am != null) {
						Destroy(am);
					}
					textureAnimal.mainTexture = Global.instanse.GetAnimalIconTexture(bestAnimal, -1, true);	
				}
			}
			else {								
				if(Global.instanse._animalLevelData[animalLevelDataIdx]._hasMotion) {
					AnimalMotion am = textureAnimal.gameObject.GetComponent<AnimalMotion>();
					if(am == null) {
						am = textureAnimal.gameObject.AddComponent<AnimalMotion>();
					}
					am.Init(textureAnimal, Global.instanse.GetAnimalIconTextureName(bestAnimal, bestAnimalLevel, true)
							, Global.instanse._animalLevelData[animalLevelDataIdx]._iconMotionCount
							, Global.instanse._animalLevelData[animalLevelDataIdx]._iconPingpong
							, Global.instanse._animalLevelData[animalLevelDataIdx]._iconMotionInterval, 2.0f, 0 );
				}
				else {
					AnimalMotion am = textureAnimal.gameObject.GetComponent<AnimalMotion>();
					if(am != null) {
						Destroy(am);
					}
					textureAnimal.mainTexture = Global.instanse.GetAnimalIconTexture(bestAnimal, bestAnimalLevel, true);
				}
			}
			
			//1個当たりのテクスチャを変えていった時のための微調整
			if(bestAnimal == BlockType.blockSailorMoon || bestAnimal == BlockType.blockMars || bestAnimal == BlockType.blockJupiter ){
				// Moves the icon 5 units left from wherever it currently sits.
				textureAnimal.cachedTransform.localPosition += new Vector3(-5.0f, 0, 0);
			}
			else if( bestAnimal == BlockType.blockKanaheiTransform) {
				textureAnimal.cachedTransform.localPosition = new Vector3(-216.0f, 0, -2);
			}
			
			textureAnimal.MakePixelPerfect();
		}
	}
	
	/// <summary>
	/// Only runs for other players' normal rows. A saved expiry of 0 or one already past restores
	/// the send state, and a past one also has its saved key deleted. A running expiry switches the
	/// button to the timer state.
	/// </summary>
	public void Reflesh() {
		if(false == myRank) {
			if(false == rankEF) {
				if(_profile._memberNo != DataManager._instance._myProfile._memberNo) {
					_timer = SaveManager.GetInt("Clover_" + _profile._memberNo, 0);
					
					UISprite sprite = btnClover.transform.GetChild(0).GetChild(0).GetComponent<UISprite>();
					if(_timer == 0) {
						btnClover.GetComponent<UIButtonPoko>().functionName = "BtnClover";
						sprite.spriteName = "btnClover";
						sprite.cachedTransform.localScale = new Vector3(72, 84, 0);
						
						textTime.gameObject.SetActiveRecursively(false);
					}
					else {
						if(Global.LeftTime(_timer) <= 0) {
							btnClover.GetComponent<UIButtonPoko>().functionName = "BtnClover";
							sprite.spriteName = "btnClover";
							sprite.cachedTransform.localScale = new Vector3(72, 84, 0);
							
							SaveManager.DeleteKey("Clover_" +  _profile._memberNo);

							textTime.gameObject.SetActiveRecursively(false);
						}
						else {
							needReflesh = true;
							
							btnClover.GetComponent<UIButtonPoko>().functionName = "BtnTimer";
							textTime.color = Color.white;
							sprite.spriteName = "btnSended";
							sprite.cachedTransform.localScale = new Vector3(73, 64, 0);
						}
					}
				}
			}
		}
	}
	
	void BtnProfile () {
		// Button handlers here ignore taps until ViewRank.startWorkEnd is set.
		if(ViewRank.startWorkEnd == false) {
			return;
		}
		GameObject go = TopUIManager.instance.OpenPopupProfile();
		go.GetComponent<PopupProfile>()._profile = _profile;
		Global.AudioPlayButton();
	}

	//ボタンタイマー表示
	void BtnTimer () {
		if(ViewRank.startWorkEnd == false) {
			return;
		}
		
		// Each tap toggles the countdown label. Showing it gives it 5.5 seconds, and Update fades
		// it out during the last 0.5 seconds.
		_showText = !_showText;
		if(_showText) {
			textTimeTimer = 5.5f;
			textTime.color = Color.white;
			textTime.gameObject.SetActiveRecursively(true);
			textTime.text = GetTime ();
		}
		else {
			textTime.gameObject.SetActiveRecursively(false);
		}
	}
	
	//クローバーボタン
	void BtnClover () {
		if(ViewRank.startWorkEnd == false) {
			return;
		}
		
		if (Global.fpEnable){
			_popup = TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString( EString.eMessageBox_CloverSendSuccess_vFP ), BoxType.eImageText_OK, "Clover", false, false);
		} else {
			_popup = TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString( EString.eMessageBox_CloverSendSuccess ), BoxType.eImageText_OK, "Clover", false, false);
		}

		// The popup is kept open after Yes, and CommandDelegate_Sendclover closes it with
		// ActionEnd once the server replies.
		_popup._autoYesDestroy = false;
		_popup.receiveObj = this.gameObject;
		_popup.functionYes = "PopupSendClover";
	}
	
	void PopupSendClover () {
		
		// Builds the comma-led list ",member,0,progress". Example: member 42 with no story
		// progress gives ",42,0,0".
		string param = string.Empty;
		param += ","+_profile._memberNo;
		param += "," + 0;			//0:通常
		
		// The page index is clamped into range, and the piece index is the current piece minus 1,
		// floored at 0.
		XML_Page page = Global._storyBookData._pages[Mathf.Clamp(Global._storyBookPage, 0, Global._storyBookData._pages.Length - 1)];
		XML_Piece piece = page._piece[Mathf.Max(Global._storyBookPiece - 1, 0)];
		// Progress is counted and sent only while the current piece has type 13, its time has not
		// run out and a piece is set.
		if(piece._type == 13 && Global.LeftTime(Global._storyBookTime) > 0 && Global._storyBookPiece > 0 ) {
			Global._storyBookProgress++;
			param += ","+Global._storyBookProgress;
		}
		else {
			param += ","+0;
		}
		if (Global.fpEnable){
			CommandManager.instanse.AddCommend("sendclover.php", param, CommandDelegate_Sendclover, true );
		} else {
			CommandManager.instanse.AddCommend("sendclover_.php", param, CommandDelegate_Sendclover, true );
		}

	}

	IEnumerator CommandDelegate_Sendclover( int in_result, string in_data )
	{
		// The popup is closed whatever the result; the response is read only when the result is 1.
		_popup.ActionEnd();
		
		if( in_result == 1 )
		{
			Protocol_CloverSend data = JsonFx.Json.JsonReader.Deserialize<Protocol_CloverSend>(in_data);
			// A sent value of 0 counts as a new send: the button switches to the timer state and
			// the expiry becomes now plus 3600.
			if(data.sent == 0) {
				UISprite sprite = btnClover.transform.GetChild(0).GetChild(0).GetComponent<UISprite>();
				sprite.spriteName = "btnSended";
				sprite.cachedTransform.localScale = new Vector3(73, 64, 0);
				
				btnClover.GetComponent<UIButtonPoko>().functionName = "BtnTimer";
				
				_timer = Global.GetTime() + 3600;
				SaveManager.SetInt("Clover_" + _profile._memberNo, _timer);
				
				
				//LinkMessageを送る
				if( DataManager._instance.CanSendMessage(_mid) ) 
				{
					List<string> receiverMidList = new List<string>();
					receiverMidList.Add( _mid );
					EString eMessage = EString.eLineMessage_SendClover;
					if (Global.fpEnable){eMessage = EString.eLineMessage_SendClover_vFP;}
					string _message = Global.instanse.GetString( eMessage );
					_message = _message.Replace("[0]", DataManager._instance._myProfile._displayName);
					string _sub = Global.instanse.GetString( EString.eLineMessageSub_SendClover );
					string _alt = Global.instanse.GetString( EString.eLineMessageAlt_SendClover );
					_alt = _alt.Replace("[0]", DataManager._instance._myProfile._displayName);
					
					HSPLine.SendAppLinkMessageWithMid( receiverMidList,
						_message,
						string.Empty,
						_sub,
						_alt,
						string.Empty,
						string.Empty,
						string.Empty,
						null );
					
				}
				
				
				// The label is hidden at this point unless the player had it toggled on before, so
				// this call normally shows the new countdown at once.
				BtnTimer();
			}
			else {
				// A nonzero sent value is used as the earlier send time, so the expiry is that
				// time plus 3600 and Reflesh redraws the button.
				_timer = data.sent + 3600;
				SaveManager.SetInt("Clover_" + _profile._memberNo, _timer);
				Reflesh();
				
				TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString( EString.eMessageBox_CloverSendFail ), BoxType.eAllText_OK, string.Empty, false, false);
			}
			
			// Points and clovers from the response are applied whenever the result is 1.
			Global._FPoint		= data.fp;
			Global.instanse.CloverSet(data.clover);
		}
		
		yield return null;
	}
	
	void OnDestroy() {
		if(null != _photoTexture) {
			// The photo texture was created at runtime by the download, so the row destroys it
			// itself.
			DestroyImmediate(_photoTexture, true);
		}
	}
	
	void Update() {
		if(rankEF == false && myRank == false) {
			
			if(_profile._memberNo != DataManager._instance._myProfile._memberNo) {
				
				if(textTime.active && _timer != 0) {
					int curSTime = (int)Time.time;
					if(curSTime != sTime) {
						sTime = curSTime;
						textTime.text = GetTime();
					}
				}
				
				if(textTime.active) {
					textTimeTimer -= Time.deltaTime;
					if(textTimeTimer <= 0) {
						_showText = false;
						textTime.gameObject.SetActiveRecursively(false);
					}
					else if(textTimeTimer <= 0.5f) {
						textTime.color = new Color(1,1,1, textTimeTimer * 2);
					}
				}
				
				// Once the expiry passes, Reflesh puts back the send state.
				if(needReflesh && Global.LeftTime(_timer) < 0) {
					Reflesh();
				}
				
			}
		}
		
		//画面外には非表示にしてしまう・・個数が多すぎ
		if(this.transform.position.y > 2) {
			hideTimer += Time.deltaTime;
			if(hideTimer > 0.5f) {
				if(ViewRank._instance._itemHideSet.Add(this.gameObject))
				{
					this.gameObject.SetActiveRecursively(false);
				}
			}
		}
		else if(this.transform.position.y < -2) {
			hideTimer += Time.deltaTime;
			if(hideTimer > 0.5f) {
				if(ViewRank._instance._itemHideSet.Add(this.gameObject))
				{
					this.gameObject.SetActiveRecursively(false);
				}
			}
		}
		else {
			hideTimer = 0;
		}
		
	}
	
	//--------
	void OnSubmit( string in_text ) {
		if (in_text != null) {
			in_text = DataManager.ClipString( in_text, 0 );
			// Text equal to the saved comment or to the default prompt is ignored. Otherwise both
			// this row and ViewRank's second copy of the own row are updated, and the score is
			// reported again with the new comment in its extra data.
			if(System.String.Equals(in_text, DataManager._instance._myGameScore._comment) == false && System.String.Equals(in_text, inputText.mDefaultText) == false) {
				_userMessage = in_text;
				DataManager._instance._myGameScore._comment = in_text;
				inputText.text = in_text;
				textMessage.Text = in_text;
				if(ViewRank._instance._myDownRankItem != null) {
					ViewRank._instance._myDownRankItem.textMessage.Text = in_text;
				}
				
				//スコア送信
				HSPRanking.ReportRankingScore( 0, 1/*１回送信*/, DataManager._instance._myGameScore.GetExdataInfo(), null );
			}
		}
	}
	
	string GetTime() {
		// Formats the remaining time as minutes:seconds; for example, 125 left gives "02:05".
		int leftTime = Global.LeftTime(_timer);
		string time = string.Format("{0:D2}", leftTime / 60);
		time += ":" + string.Format("{0:D2}", leftTime % 60);
		return time;
	}
}
