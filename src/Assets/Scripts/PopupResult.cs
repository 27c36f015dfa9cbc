/*
 * Runs the result screen shown after a game, filling its labels from the shared Global state and
 * animating the final score, clovers, rabbit and boss row. Start is a coroutine that first parks
 * the window off-screen. It then sends server commands through CommandManager and waits on flags
 * that the reply callbacks and popup-close handlers clear. Only after that does it reveal the
 * window and play the staged effects and popups. Update stays idle until Start clears waitUpdate,
 * and every button handler except BtnClose, ClosePopup and BtnFpEvent ignores input until Start
 * sets startEnd at its very end.
 */
using UnityEngine;
using System.Collections;
using JsonFx.Json;

/// <summary>
/// Shape of the JSON reply that CommandDelegate_Ed deserializes: giftcnt is copied into
/// Global._cEventCount, and a chk above zero marks the event message as a first showing.
/// </summary>
public class Protocol_ResultEvent
{
	public int giftcnt;
	public int chk;
}

public class PopupResult : PopupBase
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null whenever no result popup exists.
	/// </summary>
	public static PopupResult instanse;

	public UIButtonPoko _btnStart;
	public UISlicedSprite _btnCloseBg;

	/// <summary>
	/// CloverInfoApply and BtnPlay index entries 0 to 4 directly, so this array needs at least five
	/// sprites.
	/// </summary>
	public UISprite[] _lifeClover;
	public UILabel _bestScore;
	public UILabel _gameScore;
	public UILabel _totalScore;
	public UILabel _levelBunus;
	public UILabel _newExp;
	public UILabel _newCherry;
	public UILabel _fPoint;

	/// <summary>
	/// When only closing is offered, Start destroys entry 1 and centres entry 0 at x = 0.
	/// </summary>
	public GameObject[] _btn;

	public UITexture _rabbit;
	public UILabel _lblCloverInfo;

	public AudioClip _audioNormal;
	public AudioClip _audioBest;

	public UISprite _btnCloseShopSprite;

	public UIGrid _gridBoss;

	public UIDraggablePanel _dragPanel;
	public UISysFontLabel _dailyMission;
	public UISlider _pbrDailyMission;

	/// <summary>
	/// Two animation frames that Update alternates between; Start fills both, from saved PNGs or
	/// from the built-in Resources textures.
	/// </summary>
	private Texture[] rabbitTexture = new Texture[2];

	private bool showRabbit = false;

	/// <summary>
	/// Keeps Update from touching labels, clovers or the score count-up until Start has revealed
	/// the window.
	/// </summary>
	private bool waitUpdate = true;

	public GameObject _fpPointRoot;

	/// <summary>
	/// Start's flying-item loop ends only once both flags are true, and this class never sets them
	/// itself.
	/// </summary>
	[System.NonSerialized] public bool arriveCherry = false;
	[System.NonSerialized] public bool arriveExp = false;

	public UITexture _textureList;

	public UILabel _gameScoreText;
	public UILabel _levelBonusText;
	public UILabel _bestScoreText;
	public UILabel _keyPoint;

	//Museum
	public UILabel _MuseumText;
	public UILabel _MuseumBunus;

	public UISprite _CloseText;
	public UISprite _readynstartText;

	public UISprite _CloseBackground;
	public UISprite _readynstartBackground;

	public GameObject _eventCherry;
	public GameObject _eventEx;
	public UILabel _eventCherryText;
	public UILabel _eventExText;

	public UISprite _fpAnimalEvent;
	public BoxCollider _collFpAnimalEvent;

	/// <summary>
	/// The value Update's one-second count-up lerps toward; it excludes the boss bonus until
	/// AddScore raises it.
	/// </summary>
	int targetTotalScore = 0;

	[System.NonSerialized]
	public bool _isEdEvent = false;

	public UILabel _maxCombo;
	public UILabel _maxComboText;
	/// <summary>
	/// Static, so these counters carry across result screens: each Awake lowers them by one, and
	/// showing a tip resets them to 8, so each tip can reappear at most once every eight results.
	/// </summary>
	private static int gamePlayCountTipB = 0;
	private static int gamePlayCountTipA = 0;

	private static int bossScore = 100;

	public GameObject btnMissionQuestion;

	/// <summary>
	/// Scales the raw score by a factor that grows linearly with level, bunusScore1 plus level
	/// times bunusScore2, and truncates the product to an int.
	/// </summary>
	public static int GetLevelBunusScore()
	{
		return (int)(Global._score * (Global._bunusScore1 + Global._level * Global._bunusScore2));
	}

	static public int GetMuseumBunusScore()
	{
		// With no storybook pages the museum bonus is zero, even when _museumScore1 alone would
		// give a non-zero factor.
		if (Global._storyBookPage == 0) { return 0; }
		return (int)(Global._score * (Global._museumScore1 + Global._storyBookPage * Global._museumScore2));
	}

	/// <summary>
	/// Raw score plus level and museum bonuses, without the boss bonus that TotalGetScore adds.
	/// </summary>
	int GetScore()
	{
		int score = 0;

		score = Global._score + GetLevelBunusScore() + GetMuseumBunusScore();
		return score;
	}

	/// <summary>
	/// Static and reads EnemyManager.instanse, so it needs that manager to still exist; Start and
	/// the friend event use it to compare against thresholds that include the boss bonus.
	/// </summary>
	static public int TotalGetScore()
	{
		int score = 0;

		score = Global._score + GetLevelBunusScore() + EnemyManager.instanse.GetBossBonusScore() + GetMuseumBunusScore();
		return score;
	}

	/// <summary>
	/// Raises both the running total and the count-up target; once the first second has passed,
	/// scoreTimer is pinned at 1, so Update shows the new target at once.
	/// </summary>
	public void AddScore(int in_score)
	{
		temp_score += in_score;

		targetTotalScore = temp_score;
	}

	/// <summary>
	/// Sets instanse before base.Awake, lowers the static tip counters, and greys out and disables
	/// the close and ready buttons until the end of Start.
	/// </summary>
	void Awake()
	{
		instanse = this;
		base.Awake();

		gamePlayCountTipB--;
		gamePlayCountTipA--;


		if (Global.fpEnable == false)
		{
			_fpPointRoot.SetActiveRecursively(false);
		}

		_CloseText.transform.parent.collider.enabled = false;
		_readynstartText.transform.parent.collider.enabled = false;

		_CloseText.color = new Color(0.8f, 0.8f, 0.8f);
		_readynstartText.color = new Color(0.8f, 0.8f, 0.8f);

		_CloseBackground.color = new Color(0.8f, 0.8f, 0.8f);
		_readynstartBackground.color = new Color(0.8f, 0.8f, 0.8f);

		// Removes the animal event sprite when neither summer counter is set, which matches the
		// condition BtnFpEvent checks before opening its popup.
		if (Global._summerEventRabbit == 0 && Global._summerEventBear == 0)
		{
			_collFpAnimalEvent.enabled = false;
			Destroy(_fpAnimalEvent.gameObject);
		}
	}

	/// <summary>
	/// Cached values start at -1 so the first Update differs from Global and refreshes the labels.
	/// </summary>
	long _cloverChargeLeftTime_ = -1;
	int _cloverCount_ = -1;
	int _fpPoint_ = -1;

	IEnumerator Start()
	{
		// Keeps the window off-screen at y = -3000 while the popups and texture loads below run;
		// it is moved to the origin just before PopupBaseStart.
		_window.transform.localPosition = new Vector3(0f, -3000f, 10f);

		if (Global.systemLanguage == SystemLanguage.Japanese)
		{
			_readynstartText.spriteName = "resultReady_j";
			_readynstartText.MakePixelPerfect();
		}

		_keyPoint.text = Global._bossKeyCount + "/50";
		_maxCombo.text = string.Format("{0:N0}", Global._maxComboCount);

		_bestScore.text = string.Format("{0:N0}", Global._bestScore);
		_gameScore.text = string.Format("{0:N0}", Global._score);
		int levelBunus = GetLevelBunusScore();
		int totalScore = GetScore();

		_levelBunus.text = string.Format("{0:N0}", levelBunus);

		//Museum
		_MuseumBunus.text = string.Format("{0:N0}", GetMuseumBunusScore());

		// The animated target leaves out the boss bonus, but the best-score check uses it: a
		// 10,000 score with a 1,500 level bonus and a 2,000 boss bonus targets 11,500 and compares
		// 13,500 against the best.
		targetTotalScore = totalScore;

		_fPoint.text = Global._FPoint.ToString();

		temp_score = totalScore;
		temp_bestScore = Global._bestScore;
		totalScore += EnemyManager.instanse.GetBossBonusScore();

		_newExp.text = Global._exp.ToString();
		_newCherry.text = Global._cherryCount.ToString();

		//チェリーイベント

		if (Global._gameEventCherry > 1.0f)
		{
			int posCount = Global._cherryCount;
			if (posCount <= 0)
			{
				posCount = 1;
			}
			_eventCherryText.text = "X" + Global._gameEventCherry.ToString();
			_eventCherry.SetActiveRecursively(true);
			TweenPosition tPos = _eventCherry.GetComponent<TweenPosition>();
			Vector3 pp = new Vector3(_eventCherry.transform.localPosition.x, _eventCherry.transform.localPosition.y, _eventCherry.transform.localPosition.z);
			tPos.from = pp;
			tPos.to = pp + Vector3.right + Vector3.right + Vector3.right + Vector3.right + Vector3.right + Vector3.right + Vector3.right + Vector3.right + Vector3.right + Vector3.right;
		}
		else
		{
			_eventCherry.SetActiveRecursively(false);
		}

		//チェリーイベント
		//経験値イベント
		if (Global._gameEventEx > 1.0f)
		{
			int posCount = Global._exp;
			if (posCount <= 0)
			{
				posCount = 1;
			}
			_eventExText.text = "X" + Global._gameEventEx.ToString();
			_eventEx.SetActiveRecursively(true);
			TweenPosition tPos = _eventEx.GetComponent<TweenPosition>();
			Vector3 pp = new Vector3(_eventEx.transform.localPosition.x, _eventEx.transform.localPosition.y, _eventEx.transform.localPosition.z);
			tPos.from = pp;
			tPos.to = pp + Vector3.right + Vector3.right + Vector3.right + Vector3.right + Vector3.right + Vector3.right + Vector3.right + Vector3.right + Vector3.right + Vector3.right;
		}
		else
		{
			_eventEx.SetActiveRecursively(false);
		}
		//経験値イベント


		CloverInfoApply();

		bool bestScore = false;
		// Global._bestScore is overwritten here, before any popup, so later code sees the new
		// record.
		if (totalScore > Global._bestScore)
		{
			bestScore = true;
			Global._bestScore = totalScore;
		}

		// "none" means no saved image set; any other value is used as a filename prefix under
		// Global.localPath.
		string nameLoad = PlayerPrefs.GetString("_ViewLoad_", "none");

		rabbitTexture[0] = null;
		rabbitTexture[1] = null;

		// The command data is a comma, the current event count and a platform tag, with J0 for
		// iPhone and J1 otherwise. The loop waits for CommandDelegate_Ed, which sets _isEdEvent
		// only when the result is 1.
		if (Global._cEventCurrCount > 0)
		{
			string data = "," + Global._cEventCurrCount;

			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				data += ",J0";
			}
			else
			{
				data += ",J1";
			}

			CommandManager.instanse.AddCommend("getGiftEvent.php", data, CommandDelegate_Ed, true);

			while (!_isEdEvent)
			{
				yield return null;
			}
		}

		if (bestScore)
		{
			PopupNewBestRecord pop = TopUIManager.instance.OpenBestWindow().GetComponent<PopupNewBestRecord>();
			// _waitNewBestScorePopup starts true and this class never clears it, so this wait ends
			// only when the best-record window resets it.
			while (_waitNewBestScorePopup)
			{
				yield return null;
			}

			yield return new WaitForSeconds(0.2f);

			// Asks for the best-score reward only when _maxRecordCnt is still 0; a successful
			// reply sets it to 1, which blocks later requests.
			if (Global._myBestScore > 0 && Global._maxRecordCnt == 0 && PopupResult.TotalGetScore() > Global._beforeBestScore)
			{
				// One flag serves two waits: the server reply clears it on success, then it is set
				// again and cleared by PopupBestScoreReword, which the message box calls by name
				// on OK or close.
				_waitNewBestScoreRewordPopup = true;
				string data = string.Empty;
				data += "," + Global._myBestScore;
				CommandManager.instanse.AddCommend("maxrecordcnt.php", data, CommandDelegate_BestScoreReword, true);

				while (_waitNewBestScoreRewordPopup)
				{
					yield return null;
				}

				string text = Global.instanse.GetString(EString.eMessageBox_MyBestScore);
				text = text.Replace("[0]", Global._myBestScore.ToString());
				PopupMessage pp = TopUIManager.instance.OpenPopupMessage("INFO", text, BoxType.eImageText_OK, "Gem", false, false);
				pp.receiveObj = this.gameObject;
				pp.functionYes = "PopupBestScoreReword";
				pp.functionClose = "PopupBestScoreReword";
				_waitNewBestScoreRewordPopup = true;

				while (_waitNewBestScoreRewordPopup)
				{
					yield return null;
				}

				yield return new WaitForSeconds(0.3f);
			}

			Global.AudioPlay(_audioBest);

			// Best results use images 5 and 6 and normal results use 3 and 4; each file must load
			// with a non-empty body to be kept.
			if (nameLoad != "none")
			{
				string localPath = Global.localPath + nameLoad + "5.png";
				WWW www = new WWW(localPath);
				yield return www;
				if (www.error == null)
				{
					if (www.texture != null && www.text.Length > 0)
					{
						rabbitTexture[0] = www.texture;
					}
				}
				localPath = Global.localPath + nameLoad + "6.png";
				www = new WWW(localPath);
				yield return www;
				if (www.error == null)
				{
					if (www.texture != null && www.text.Length > 0)
					{
						rabbitTexture[1] = www.texture;
					}
				}
				// If either frame fails, both are dropped and the preference is reset, so later
				// results skip the custom load and use the Resources defaults.
				if (rabbitTexture[0] == null || rabbitTexture[1] == null)
				{
					PlayerPrefs.SetString("_ViewLoad_", "none");
					rabbitTexture[0] = null;
					rabbitTexture[1] = null;
				}
			}

			if (rabbitTexture[0] == null)
			{
				rabbitTexture[0] = Resources.Load("Texture/Result/rabbitBest1") as Texture;
			}
			if (rabbitTexture[1] == null)
			{
				rabbitTexture[1] = Resources.Load("Texture/Result/rabbitBest2") as Texture;
			}
		}
		else
		{
			Global.AudioPlay(_audioNormal);

			if (nameLoad != "none")
			{
				string localPath = Global.localPath + nameLoad + "3.png";
				WWW www = new WWW(localPath);
				yield return www;
				if (www.error == null)
				{
					if (www.texture != null && www.text.Length > 0)
					{
						rabbitTexture[0] = www.texture;
					}
				}
				localPath = Global.localPath + nameLoad + "4.png";
				www = new WWW(localPath);
				yield return www;
				if (www.error == null)
				{
					if (www.texture != null && www.text.Length > 0)
					{
						rabbitTexture[1] = www.texture;
					}
				}
				if (rabbitTexture[0] == null || rabbitTexture[1] == null)
				{
					PlayerPrefs.SetString("_ViewLoad_", "none");
					rabbitTexture[0] = null;
					rabbitTexture[1] = null;
				}
			}

			if (rabbitTexture[0] == null)
			{
				rabbitTexture[0] = Resources.Load("Texture/Result/rabbitNor1") as Texture;
			}
			if (rabbitTexture[1] == null)
			{
				rabbitTexture[1] = Resources.Load("Texture/Result/rabbitNor2") as Texture;
			}
		}

		//友達イベント

		if (Global._efriends)
		{
			// For each friend whose score is not -1 and is beaten by the total, the score is set
			// to -1 so the reward is claimed once. The index, reward type and count are then sent,
			// the reply and the photo popup are awaited in turn, and the global event is turned
			// off once no friend with a score of -1 or above is left.
			bool existEFriend = false;
			for (int i = 0; i < Global.instanse._EventFriendsData.Count; i++)
			{
				if (Global.instanse._EventFriendsData[i]._efScore != -1 && PopupResult.TotalGetScore() > Global.instanse._EventFriendsData[i]._efScore)
				{
					Global.instanse._EventFriendsData[i]._efScore = -1;
					_waitNewBestScoreRewordPopup = true;
					string data = string.Empty;
					data += "," + i + "," + Global.instanse._EventFriendsData[i]._rewardType + "," + Global.instanse._EventFriendsData[i]._rewardCount;
					CommandManager.instanse.AddCommend("getvfwin.php", data, CommandDelegate_BestScoreReword, true);

					while (_waitNewBestScoreRewordPopup)
					{
						yield return null;
					}

					string text = Global.instanse.GetString(EString.eMessageBox_EventFriends);
					text = text.Replace("[0]", Global.instanse._EventFriendsData[i]._name);
					PopupMessage pp = TopUIManager.instance.OpenPopupMessageWithTexture("INFO", text, BoxType.eImageText_OkWithTexture, Global.instanse._EventFriendsData[i]._photoTexture, false);
					pp.receiveObj = this.gameObject;
					pp._imgGiftBox.gameObject.SetActive(true);
					pp.functionYes = "PopupBestScoreReword";
					pp.functionClose = "PopupBestScoreReword";
					_waitNewBestScoreRewordPopup = true;

					while (_waitNewBestScoreRewordPopup)
					{
						yield return null;
					}

					yield return new WaitForSeconds(0.3f);
				}
				if (Global.instanse._EventFriendsData[i]._efScore > -1)
				{
					existEFriend = true;
				}
			}
			if (existEFriend == false)
			{
				Global._efriends = false;
			}
		}

		//友達イベント

		_window.transform.localPosition = Vector3.zero;
		// The window is revealed at the origin, and the popup is pushed to z = 900 before
		// PopupBaseStart runs.
		this.transform.localPosition = new Vector3(0f, 0f, 900f);

		PopupBaseStart(true);

		// From here on Update runs the count-up, the rabbit animation and the clover refresh.
		waitUpdate = false;

		if (Global.systemLanguage == SystemLanguage.Japanese)
		{
			_maxComboText.font = Global.instanse._shadowFont_j;
			_bestScoreText.font = Global.instanse._shadowFont_j;
			_gameScoreText.font = Global.instanse._shadowFont_j;
			_levelBonusText.font = Global.instanse._shadowFont_j;
			_dailyMissionText.font = Global.instanse._shadowFont_j;

			//Museum
			_MuseumText.font = Global.instanse._shadowFont_j;

			_maxComboText.text = "コンボ";
			_bestScoreText.text = "ベストスコア";
			_gameScoreText.text = "マイスコア";
			_levelBonusText.text = "レベルボーナス";
			_dailyMissionText.text = "デイリー\nミッション";
			_MuseumText.text = "ミュージアムボーナス";

            _CloseText.spriteName = "close_j";
            _readynstartText.spriteName = "resultReady_j";

            _CloseText.MakePixelPerfect();
            _readynstartText.MakePixelPerfect();
		}

		bool missionComplete = false;

		bossNew = new bool[Global.instanse._bossData.Count];

		int deadBossCount = Global._bossKillCount;

		_dailyMission.Text = ViewRank.GetMissionString();

		if (Global._dailyMissionType < 0)
		{
			_pbrDailyMission.sliderValue = 0;
		}
		else
		{
			// The float cast avoids integer division: old 3, count 5 and target 10 give a slider
			// that starts at 0.3 and moves to 0.5 once ActionLoad sets missionSlider to 0.
			missionSliderValue = (float)Global._dailyMissionCountOld / Global._dailyMissionTarget;
			missionSliderValueTarget = (float)Global._dailyMissionCount / Global._dailyMissionTarget;
			_pbrDailyMission.sliderValue = missionSliderValue;

			if (Global._dailyMissionCount >= Global._dailyMissionTarget)
			{
				missionComplete = true;
			}
		}

		// Shows the bosses killed plus two, but no fewer than the previous record plus two, capped
		// at the boss count: 3 kills with a record of 5 give 7.
		int showCount = deadBossCount + 2;

		for (int i = 0; i < bossNew.Length; i++)
		{
			bossNew[i] = false;
		}

		// Marks the bosses killed this run beyond the previous record as new: a record of 2 and 4
		// kills flag indices 2 and 3.
		if (deadBossCount > Global._bossKillLevel)
		{
			for (int i = 0; i < deadBossCount; i++)
			{
				if (Global._bossKillLevel <= i)
				{
					bossNew[i] = true;
				}
			}
		}

		if (showCount <= Global._bossKillLevel + 2)
		{
			showCount = Global._bossKillLevel + 2;
		}

		showCount = Mathf.Min(showCount, Global.instanse._bossData.Count);

		GameObject resourceItem = Resources.Load("Prefab/ItemBoss") as GameObject;

		yield return null;

		float delta = 0.1f;
		float deltaPos = 0;

		// Unkilled bosses wobble and slide in late, the last killed boss tips 90 degrees and
		// drops, and earlier kills tip 50 degrees. Spacing adds 130, 100 or 90 per item, but the
		// first item is pinned at 0: with 2 kills, x is 0, 130, 230 and 330.
		for (int i = 0; i < showCount; i++)
		{
			GameObject item = NGUITools.AddChild(_gridBoss.gameObject, resourceItem);
			ItemBoss boss = item.GetComponent<ItemBoss>();
			boss._window = this;
			if (i >= deadBossCount)
			{
				boss._tweenRot.enabled = true;
				boss._tweenRot.method = UITweener.Method.EaseInOut;
				boss._tweenRot.duration = 0.25f;
				boss._tweenRot.style = UITweener.Style.PingPong;
				boss._tweenRot.from = Vector3.forward * 3;
				boss._tweenRot.to = Vector3.back * 3;

				// The delay grows with kills and index: with 2 kills, item 3 waits 0.1 + 0.1 + 0.4
				// + 0.3 = 0.9 seconds.
				boss._tweenPos.delay = delta + 0.1f + (deadBossCount * 0.2f) + (i * 0.1f);
				boss._tweenPos.enabled = true;

				if (bossNew[i] == false)
				{
					Destroy(boss._spriteNew);
				}
				deltaPos += 100;
			}
			else if (deadBossCount - 1 == i)
			{
				boss._tweenRot.delay = delta + i * 0.2f;
				boss._tweenRot.to = Vector3.back * 90;
				// The kill reward is this boss's data score times Global._bossBonusScore,
				// truncated.
				boss._score = (int)(Global.instanse._bossData[i]._score * Global._bossBonusScore);

				boss._tweenPos.method = UITweener.Method.EaseOut;
				boss._tweenPos.delay = boss._tweenRot.delay;
				boss._tweenPos.duration = 0.5f;
				boss._tweenPos.style = UITweener.Style.Once;
				boss._tweenPos.from = new Vector3(0, -70, 0);
				boss._tweenPos.to = new Vector3(-50, -30, 0);
				boss._tweenPos.Play(true);
				deltaPos += 130;
			}
			else
			{
				boss._tweenRot.delay = delta + i * 0.2f;
				boss._tweenRot.to = Vector3.back * 50;
				boss._score = (int)(Global.instanse._bossData[i]._score * Global._bossBonusScore);
				deltaPos += 90;
			}

			if (i == 0)
			{
				deltaPos = 0;
			}

			item.transform.localPosition = Vector3.right * deltaPos;

			if (bossNew[i] == false)
			{
				Destroy(boss._spriteNew);
			}

			if (i < deadBossCount && i > 2)
			{
				boss._move = 100;
			}

			// Items above both the current kills and the old record are drawn as half-transparent
			// black; the comparison is strict, so with 2 kills the item at index 2 stays visible.
			if (i > deadBossCount && i > Global._bossKillLevel)
			{
				boss._spriteBoss.color = new Color(0, 0, 0, 0.5f);
			}

			// Boss textures are named by their one-based index padded to three digits, so index 0
			// loads "001".
			string indexString = string.Format("{0:D3}", i + 1);

			boss._spriteBoss.mainTexture = null;
			boss._spriteBoss.mainTexture = Resources.Load("Texture/Boss/" + indexString) as Texture;
		}

		// The record is raised only after bossNew was computed, so the next result compares
		// against this run's kills.
		if (Global._bossKillCount > Global._bossKillLevel)
		{
			Global._bossKillLevel = Global._bossKillCount;
		}
		bool menuTutorialStart_block = false;
		bool menuTutorialStart_animal = false;
		bool menuTutorialStart_FP = false;
		bool haveAnimal = false;

		if (Global.instanse._animalLevelData[0]._upgrade > 0)
		{
			haveAnimal = true;
		}


		// Tutorials are checked in priority order, block first, then animal, then item shop, and
		// each applies only at low levels; the item shop tutorial needs level 2 reached through a
		// level-up.
		if (Global._userUpgrade == 1 && Global._level <= 2)
		{
			menuTutorialStart_block = true;

		}
		else if (haveAnimal == false && Global._level <= 2)
		{
			menuTutorialStart_animal = true;

		}
		else if (Global._level == 2 && Global.scene_levelUp)
		{
			menuTutorialStart_FP = true;
		}

		// The block tutorial removes the daily mission UI and nulls the slider so Update skips it,
		// then raises the close button by 20.
		if (menuTutorialStart_block == true)
		{

			Destroy(btnMissionQuestion);
			Destroy(_pbrDailyMission.gameObject);
			_pbrDailyMission = null;
			Destroy(_dailyMissionText.gameObject);
			Destroy(_dailyMission.gameObject);

			_btn[0].transform.localPosition += Vector3.up * 20;
		}

		_rabbit.active = true;

		_rabbit.mainTexture = rabbitTexture[0];
		showRabbit = true;
		bool onlyClose = false;
		// Level-ups, a completed mission, a rank-up, any tutorial or a boss stage leave only the
		// close button, so the player cannot start another game from here.
		if (Global.scene_levelUp || missionComplete == true || Global._rankingUp == true || menuTutorialStart_block == true || menuTutorialStart_animal == true || menuTutorialStart_FP == true)
		{
			//シーンがレベルアップだった場合、終了ボタンだけ表示する
			if (menuTutorialStart_block == true)
			{
				Global.instanse._tutorialBlockUpgrade = true;
			}
			else if (menuTutorialStart_animal)
			{
				Global.instanse._tutorialAnimalBuy = true;
			}
			else if (menuTutorialStart_FP == true)
			{
				Global.instanse._tutorialItemShop = true;
			}
			onlyClose = true;
		}
		if (Global.IsBossStage() == true)
		{
			onlyClose = true;
		}

		// Drops the second button, centres the remaining one and swaps in the short close sprite
		// for the current language.
		if (onlyClose == true)
		{
			Destroy(_btn[1].gameObject);
			Vector3 pos = _btn[0].transform.localPosition;
			pos.x = 0;
			_btn[0].transform.localPosition = pos;

			if (Global.systemLanguage == SystemLanguage.Japanese)
			{
				_CloseText.spriteName = "close_s_j";
			}
			else
			{
				_CloseText.spriteName = "close_s_e";
			}

			_CloseText.MakePixelPerfect();

			_btnCloseBg.spriteName = "nemo2";
		}

		float timer = 0;
		bool startCherry = false;
		bool startExp = false;

		bool showPopup = false;

		// On unscaled time, cherries fly at 0.5 seconds and experience at 1.0 second; the loop
		// then keeps yielding until both arrival flags are true.
		while (true)
		{
			timer += Global._deltaTimeNoScale;

			if (timer >= 0.5)
			{
				if (startCherry == false)
				{
					startCherry = true;
					GameObject obj = NGUITools.AddChild(TopUIManager.instance._panelTop.gameObject, TopUIManager.instance._objFlyItem.gameObject);
					FlyItem fly = obj.GetComponent<FlyItem>();
					fly._type = FlyItem.FlyItemType.eCherry;

					fly._count = Global._cherryCount;
				}
			}

			if (timer >= 1.0f)
			{
				if (startExp == false)
				{
					startExp = true;
					GameObject obj = NGUITools.AddChild(TopUIManager.instance._panelTop.gameObject, TopUIManager.instance._objFlyItem.gameObject);
					FlyItem fly = obj.GetComponent<FlyItem>();
					fly._type = FlyItem.FlyItemType.eExp;

					fly._count = Global._exp;
				}
			}

			if (startExp == true && startCherry == true && arriveCherry == true && arriveExp == true)
			{
				break;
			}
			yield return null;
		}

		//***ボス追加ポップアップ

		for (int i = 0; i < bossNew.Length; i++)
		{
			if (bossNew[i] == true)
			{
				yield return new WaitForSeconds(0.5f);

				PopupMonsterNew pop = TopUIManager.instance.OpenMonsterNewWindow();
				pop._index = i;

				_waitNewBossPopup = true;
				while (_waitNewBossPopup)
				{
					yield return null;
				}
			}
		}
		//***ボス追加ポップアップ


		//***チュートリアル

		if (menuTutorialStart_block == true)
		{
			PopupTip tip = TopUIManager.instance.OpenPopupTip();
			tip._type = TipType.BlockUpgrade;
		}
		else if (menuTutorialStart_animal == true)
		{
			PopupTip tip = TopUIManager.instance.OpenPopupTip();
			tip._type = TipType.AnimalBlock;
		}
		else if (menuTutorialStart_FP == true)
		{
			PopupTip tip = TopUIManager.instance.OpenPopupTip();
			tip._type = TipType.ItemShopOpen;
		}
		else
		{
			// Above level 3, the block tip needs an affordable, non-maxed upgrade and takes
			// priority over the animal tip, which needs enough cherries for a summon; either one
			// resets its counter to 8.
			if (Global._level > 3 && gamePlayCountTipB <= 0 && Global._userUpgrade < Global.maxBlockLevel && Global.instanse.GetBlockCost() <= Global._allCherryCount)
			{
				gamePlayCountTipB = 8;
				PopupTip tip = TopUIManager.instance.OpenPopupTip();
				tip._type = TipType.BlockUpgrade;
			}
			else if (Global._level > 3 && gamePlayCountTipA <= 0 && Global._allCherryCount >= Global._summonsPrice)
			{
				gamePlayCountTipA = 8;
				PopupTip tip = TopUIManager.instance.OpenPopupTip();
				tip._type = TipType.AnimalBlock;
			}
		}

		//***チュートリアル

		_CloseText.transform.parent.parent.collider.enabled = true;
		// The close button is always re-enabled and whitened once the sequence ends.
		_CloseBackground.color = Color.white;
		_CloseText.color = Color.white;

		// The ready button comes back only when it was not destroyed by the only-close case.
		if (onlyClose == false)
		{
			_readynstartBackground.color = Color.white;
			_readynstartText.color = Color.white;
			_readynstartText.transform.parent.parent.collider.enabled = true;
		}

		if (Global.scene_levelUp == true)
		{
			// These level-ups also open the special gem window.
			if (Global._level == 6 || Global._level == 9 || Global._level == 12 || Global._level == 15 || Global._level == 18)
			{
				TopUIManager.instance.OpenSpecialGemWindow();
			}

		}
		// From here on the gated button handlers respond.
		startEnd = true;
	}

	/// <summary>
	/// Called by name from the message boxes through functionYes and functionClose; it ends the
	/// wait in Start.
	/// </summary>
	void PopupBestScoreReword()
	{
		_waitNewBestScoreRewordPopup = false;
	}

	bool _waitNewBestScoreRewordPopup = true;

	/// <summary>
	/// On success it sets _maxRecordCnt, which blocks repeat reward requests, bumps the message
	/// count and ends Start's wait; any other result leaves the flag set.
	/// </summary>
	IEnumerator CommandDelegate_BestScoreReword(int in_result, string in_data)
	{
		if (in_result == 1)
		{
			Global._maxRecordCnt = 1;
			_waitNewBestScoreRewordPopup = false;
			Global._messagCount++;
		}
		yield return null;
	}

	[System.NonSerialized] public bool[] bossNew;

	public UILabel _dailyMissionText;

	[System.NonSerialized] public bool _waitNewBossPopup = false;

	/// <summary>
	/// Starts the mission slider animation by moving missionSlider off its idle value of -1.
	/// </summary>
	void ActionLoad()
	{
		if (Global._dailyMissionType >= 0)
		{
			missionSlider = 0;
		}
	}

	[System.NonSerialized] public bool _waitNewBestScorePopup = true;

	int rabbitFrame = 0;
	float rabbitTimer = 0;
	float scoreTimer = 0;
	bool startEnd = false;

	float missionSliderValue = 0;
	float missionSliderValueTarget = 0;
	/// <summary>
	/// Stays at -1 while idle; once it is 0 or more, Update advances it each frame as the lerp
	/// parameter.
	/// </summary>
	float missionSlider = -1;

	void Update()
	{
		if (waitUpdate)
		{
			return;
		}

		if (_fpPoint_ != Global._FPoint)
		{
			_fpPoint_ = Global._FPoint;
			_fPoint.text = Global._FPoint.ToString();
		}

		// Below five clovers the recharge timer is tracked, and the text and clovers are refreshed
		// only when the remaining time changes.
		if (Global._cloverCount < 5)
		{
			int milTime = Global.LeftTime(Global._cloverTimer);
			if (_cloverChargeLeftTime_ != milTime)
			{
				_cloverChargeLeftTime_ = milTime;
				CloverInfoApply();
				Global.instanse.RefleshClover();
			}
		}

		if (_cloverCount_ != Global._cloverCount)
		{
			_cloverCount_ = Global._cloverCount;
			CloverInfoApply();
		}

		if (showRabbit)
		{
			rabbitTimer += Global._deltaTimeNoScale;

			// Flips between the two rabbit frames every 0.5 seconds of unscaled time.
			if (rabbitTimer >= 0.5f)
			{
				rabbitTimer = 0;
				rabbitFrame++;
				if (rabbitFrame > 1)
				{
					rabbitFrame = 0;
				}
				_rabbit.mainTexture = rabbitTexture[rabbitFrame];
				_rabbit.MakePixelPerfect();
			}
		}

		scoreTimer += Global._deltaTimeNoScale;

		if (scoreTimer > 1.0f)
		{
			scoreTimer = 1.0f;
		}

		// Counts up over one second: with a target of 11,500, the label shows 2,875 at 0.25
		// seconds. The best label follows only once the shown value passes the old best.
		int score = (int)Mathf.Lerp(0, targetTotalScore, scoreTimer);
		if (score > temp_bestScore)
		{
			_bestScore.text = string.Format("{0:N0}", score);
		}
		_totalScore.text = string.Format("{0:N0}", score);

		if (_pbrDailyMission != null && missionSlider >= 0)
		{
			// This uses scaled delta time, unlike the other timers here; Mathf.Lerp clamps its
			// parameter at 1, so the slider holds at the target.
			missionSlider += Global._deltaTime;

			_pbrDailyMission.sliderValue = Mathf.Lerp(missionSliderValue, missionSliderValueTarget, missionSlider);
		}

	}

	void CloverInfoApply()
	{
		// Below five clovers it shows the recharge text and one sprite per clover. At five or more
		// all sprites show with the surplus as text, so 7 clovers shows "+2".
		if (Global._cloverCount < 5)
		{
			_lblCloverInfo.text = Global.instanse.GetCloverTimeText();

			for (int i = 0; i < 5; i++)
			{
				if (i < Global._cloverCount)
				{
					_lifeClover[i].gameObject.active = true;
				}
				else
				{
					_lifeClover[i].gameObject.active = false;
				}
			}
		}
		else
		{
			if (Global._cloverCount == 5)
			{
				_lblCloverInfo.text = "+0";
			}
			else
			{
				_lblCloverInfo.text = "+" + (Global._cloverCount - 5).ToString();
			}
			for (int i = 0; i < 5; i++)
			{
				_lifeClover[i].gameObject.active = true;
			}
		}
	}

	void BtnDmq()
	{
		if (startEnd == false)
		{
			return;
		}
		ViewRank.OpenPopupMission();
	}

	/// <summary>
	/// The flying clover starts from the last lit sprite, so 3 clovers use index 2 and five or more
	/// use index 4; all buttons are then frozen.
	/// </summary>
	void BtnPlay()
	{
		if (startEnd == false)
		{
			return;
		}
		if (Global._cloverCount > 0)
		{
			GameObject obj = NGUITools.AddChild(this.transform.parent.gameObject, TopUIManager.instance._objFlyItem.gameObject);
			FlyItem fly = obj.GetComponent<FlyItem>();
			fly._type = FlyItem.FlyItemType.eClover;
			if (Global._cloverCount < 5)
			{
				fly._startPos = _lifeClover[Global._cloverCount - 1].transform;
			}
			else
			{
				fly._startPos = _lifeClover[4].transform;
			}
			fly._targetPos = _btnStart.transform;
			AllButtonFreeze();
		}
		else
		{
			TopUIManager.instance.OpenCloverEmpty();
		}
	}

	void BtnReady()
	{
		if (startEnd == false)
		{
			return;
		}
		if (Global._cloverCount > 0)
		{
			TopUIManager.instance.OpenItemShopWindow();
		}
		else
		{
			TopUIManager.instance.OpenCloverEmpty();
		}
	}

	/// <summary>
	/// Ignored while the item shop is open; otherwise it loads LevelUp, RankUp or Menu in that
	/// priority and removes this window.
	/// </summary>
	void BtnClose()
	{
		if (PopupItemShopN._instance != null)
		{
			return;
		}
		if (startEnd == false)
		{
			return;
		}
		if (Global.scene_levelUp == true)
		{
			Global.LoadingScene("LevelUp");
		}
		else if (Global._rankingUp == true)
		{
			Global.LoadingScene("RankUp");
		}
		else
		{
			Global.LoadingScene("Menu");
		}

		TopUIManager.instance.DestoryWindow(gameObject, false);
		TopUIManager.instance.HideAll();
	}

	//チュートリアルでゲーム演出省略の為追加
	public void ClosePopup() {
		Global.LoadingScene("Menu");
		TopUIManager.instance.DestoryWindow(gameObject, false);
	}

	void BtnCloverShop()
	{
		if (startEnd == false)
		{
			return;
		}
		TopUIManager.instance.OpenCloverShopWindow();
	}

	void BtnBook()
	{
		if (startEnd == false)
		{
			return;
		}
		TopUIManager.instance.OpenPopupMonsterList();
	}

	void OnDestroy()
	{
		instanse = null;
	}

	void BtnFpEvent()
	{
		if (Global._summerEventRabbit > 0 || Global._summerEventBear > 0)
		{
			TopUIManager.instance.OpenPopupSummorEvent();
		}
	}

	IEnumerator CommandDelegate_Ed(int in_result, string in_data)
	{
		// The reply is deserialized before the result is checked. A result of -111 turns the event
		// off without setting _isEdEvent, so Start's wait keeps running.
		Protocol_ResultEvent data = JsonReader.Deserialize<Protocol_ResultEvent>(in_data);

		if (in_result == 1)
		{
			Global._cEventCount = data.giftcnt;
			if (data.chk > 0)
			{
				Global._iscEventFirst = true;
			}

			// The description popup shows only on a first showing, and the flag is cleared
			// afterwards so it does not repeat.
			if (Global._iscEventFirst == true)
			{
				string message = Global.instanse.GetString(EString.eMessageBox_EventDescription);
				message = message.Replace("[0]", Global._cEventCount.ToString());
				PopupMessage popup = TopUIManager.instance.OpenPopupMessage("INFO", message, BoxType.eImageText_OK, Global._blockBallFileName + ".png", false, true);
				popup.receiveObj = this.gameObject;
				Global._iscEventFirst = false;
			}
			_isEdEvent = true;
		}
		else if (in_result == -111)
		{
			Global._isCevent = 0;
		}
		yield return null;
	}


	/// <summary>
	/// temp_score holds the running total that AddScore raises; temp_bestScore keeps the best score
	/// from before this game, so Update can tell when the count-up passes it.
	/// </summary>
	int temp_score;
	int temp_bestScore;

}
