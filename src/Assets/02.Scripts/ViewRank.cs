/*
 * Runs the ranking lobby screen. Start is a coroutine that first waits for DataManager to finish
 * loading and then sets up buttons, labels and event markers from Global state. It then works
 * through a fixed chain of popups: notices, last week's ranking, the level-up bonus, daily mission
 * creation or completion, presents, the nickname notice, tutorials, the review request, museum
 * alerts, the boss message and attendance. Each step waits on a flag that a popup or server
 * callback sets by name. LoadItem splits the score lists into an upper and a lower queue around
 * the player's own row, and Update builds rank rows from those queues as the grid scrolls. Most
 * button handlers do nothing until startWorkEnd is set or while any popup is open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Shape of the JSON reply to the mission-start "setdm.php" command. CommandDelegate_MissionStart
/// deserializes it and copies each field into the matching Global daily value.
/// </summary>
public class Protocol_SetMission
{
	public int dmts;
	public int djspin;
	public int bossdkeycnt;
	public int dplaycnt;
}

public class ViewRank : MonoBehaviour
{

    /// <summary>
    /// Offset in seconds added to Global.GetTime() before dividing by 86400, so day numbers for
    /// mission rollover and the countdown text are shifted by this amount. For example, GetTime() =
    /// 86000 gives (86000 + 14400) / 86400 = 1, which already counts as day 1.
    /// </summary>
    static int tt = 14400;
    /// <summary>
    /// Stays true until the first ViewRank is destroyed. It gates the steps in Start that should
    /// run only on the first visit: guest account mapping, notice popups and the last-week ranking
    /// popup.
    /// </summary>
    public static bool firstRank = true;
    /// <summary>
    /// Set in Awake and cleared in OnDestroy. The static OpenPopupMission uses it to route the
    /// popup's OK callback back to the live screen, if there is one.
    /// </summary>
    public static ViewRank _instance;
	public UIButtonPoko _btnStart;
	public UISprite[] _lifeClover;
	public UILabel _lblCloverInfo;
	public Transform _gridTransform;
	[System.NonSerialized]
	public int _grade;
	[System.NonSerialized]
	public double _score;
	[System.NonSerialized]
	public long _memberNo;
    /// <summary>
    /// These static flags keep their values across scene reloads. Once the matching popup has been
    /// shown, the flag is cleared so the popup is not shown again in the same run.
    /// </summary>
    static bool showFpAnimalEvent = true;
    static bool popupSeeMuseum_fail = true;
    static bool popupSeeMuseum_Seccess = true;
    public GameObject _fpPointRoot;


//--- Daily Mission Start ---
    bool freeSummonShowPopup = false;
//--- Daily Mission End ---

	[System.NonSerialized]
	public bool _isVisible;
	/// <summary>
	/// Runs before Start. It clears startWorkEnd so the buttons stay inert until Start has finished
	/// its popup chain. It also hides the FP point display until Start checks Global.fpEnable.
	/// </summary>
	void Awake()
	{
		_instance = this;
		_isVisible = true;
		startWorkEnd = false;
		_fpPointRoot.SetActiveRecursively(false);
        PopupOption.tutorial_play = false;
        Global.craditGame = false;
	}

	public GameObject _rankItemPrefabEF;
	public GameObject _rankItemMyPrefabBS;
	public GameObject _rankItemPrefab;
	public GameObject _rankItemMyPrefab;
	public GameObject _inviteItemPrefab;
	/// <summary>
	/// Rows above the player's slot. Update builds them from the end of this list, so the row
	/// nearest the player appears first.
	/// </summary>
	List<GameScore> _scoreListUp = new List<GameScore>();
	/// <summary>
	/// The player's row and the rows below it. Update builds them from the front of this list.
	/// </summary>
	List<GameScore> _scoreListDown = new List<GameScore>();
	public UIGrid _grid;
	public UIPanel _clippedViewPanel;
	public UILabel _fpPoint;
	public UILabel _titleDay;
	public UILabel _dayCount;
	public UISysFontLabel _dailyMission;
	public UISlider _dailyMissionBar;
	public UILabel _dailyMissionText;
	[System.NonSerialized]
	public ItemRank _myUpRankItem;
	[System.NonSerialized]
	public ItemRank _myDownRankItem;
	/// <summary>
	/// Largest row index built so far. Update places the invite row one slot below it.
	/// </summary>
	int minIndex = 0;

	/// <summary>
	/// Builds the mission label text. If both type and count are -1 it returns an empty string. Any
	/// other negative type gives a countdown to the next shifted day boundary. Type 0 gives score
	/// text, type 1 gives all-boss text, and 10 or above gives a specific boss. Types 2 to 9 match
	/// no branch and also return empty.
	/// </summary>
	public static string GetMissionString()
	{
		string str = string.Empty;
		if (Global._dailyMissionType == -1 && Global._dailyMissionCount == -1) {

		} else if (Global._dailyMissionType < 0) {
			// Seconds left until the next day boundary shifted by tt. For example, if (GetTime() +
			// tt) % 86400 = 82800, then sec = 3600, which shows as 1 hour and 0 minutes.
			int sec = (86400 - ((Global.GetTime() + tt) % 86400));
			int hour = sec / 3600;
			int min = (sec % 3600) / 60;
			str = Global.instanse.GetString(EString.eMission_LeftTime);
			str = str.Replace("[0]", hour.ToString());
			str = str.Replace("[1]", min.ToString());
		} else {
			// The shown count is clamped to the target, so a count of 12 with a target of 10
			// displays "(10/10)".
			long showMissionCount = Global._dailyMissionCount;
			if( showMissionCount > Global._dailyMissionTarget ) {
				showMissionCount = Global._dailyMissionTarget;
			}
			// N0 inserts digit group separators for the current culture and drops decimals.
			string strCount = "(" + string.Format("{0:N0}", showMissionCount) + "/" + string.Format("{0:N0}", Global._dailyMissionTarget) + ")";
			string mission_Text = null;
			if (Global._dailyMissionType == 0) {
				mission_Text = Global.instanse.GetString(EString.eMission_Score);
				mission_Text = mission_Text.Replace("[0]", strCount);
			} else if (Global._dailyMissionType == 1) {
				mission_Text = Global.instanse.GetString(EString.eMission_BossAll);
				mission_Text = mission_Text.Replace("[0]", strCount);
			} else if( Global._dailyMissionType >= 10) {
				mission_Text = Global.instanse.GetString(EString.eMission_BossTarget);
				// The type holds the animal code times ten, so type / 10 - 1 is a zero-based
				// animal index; type 30 gives 2. The name lookup adds that index to eAnimal_Bear,
				// so it relies on the animal strings being consecutive in the enum.
				int animal = Global._dailyMissionType / 10 - 1;
				mission_Text = mission_Text.Replace("[1]", Global.instanse.GetString((EString)(EString.eAnimal_Bear + animal)));
				mission_Text = mission_Text.Replace("[0]", strCount);
			}
			if (mission_Text != null) {
				str = mission_Text;
			}
		}
		return str;
	}

//-- Level Up Start --
	void PopupLevelUpBonus()
	{
        // Called by name from the level-up popup's OK button (functionYes). It releases the wait
        // in Start, which then destroys the cherry particle and clears levelUpBonus.
        levelUpBonusPopup = true;
	}

    void InfoNickName()
    {
        // Called by name from both OK and close on the nickname popup. It releases that wait loop
        // in Start.
        bInfoNickName = true;
    }

//-- Level Up End --

	public static int levelUpBonus;

	bool levelUpBonusPopup = false;

	bool bInfoNickName = false;

	/// <summary>
	/// Clearing firstRank here means any later ViewRank skips the first-visit steps in Start.
	/// </summary>
	void OnDestroy()
	{
        firstRank = false;
		_instance = null;
	}

    /// <summary>
    /// Static gate for the button handlers. Awake sets it false, and Start sets it true only after
    /// the museum alerts. The boss message, attendance and shop steps still run after that point.
    /// </summary>
    public static bool startWorkEnd = false;

    /// <summary>
    /// Released by PopupBonusStageCancle after a completed mission has been reported to the server.
    /// </summary>
    bool missionSuccessBonusStageCancle = false;
    /// <summary>
    /// Released by PopupMissionReceive when the new-mission popup is confirmed.
    /// </summary>
    bool missionStart = false;
    /// <summary>
    /// Released by ReceivePresent. Start resets it to false before each present popup so that every
    /// popup waits on its own.
    /// </summary>
    bool receivePresent = false;

    /// <summary>
    /// Static. It is set by ReviewNo, and Start waits on it after showing the review popup.
    /// </summary>
    public static bool bPopupReview;

    public void RefleshEventState()
    {

    }

    /// <summary>
    /// Count of rows already built below and above the player's slot. Update compares these against
    /// the row index derived from the scroll position.
    /// </summary>
    int _showItemCountDown = 0;
    int _showItemCountUp = 0;

    /// <summary>
    /// Set by CallPopupMuseum from any museum alert's OK button. It is reset just before the museum
    /// section in Start.
    /// </summary>
    bool popup_museum = false;

	public UISprite _textMuseum;

	public UILabel _textMessageCount;

	public GameObject _spriteMessageCount;

	/// <summary>
	/// Starts at -1 so the first Update always applies the message badge state.
	/// </summary>
	int _sMessagCount = -1;

	/// <summary>
	/// Chosen in Start before the setdm command is sent. CommandDelegate_MissionStart copies these
	/// values into Global only when the result is 1.
	/// </summary>
	long mission_target = 0;
	int mission_type = 0;

	/// <summary>
	/// Each step below runs only after the previous popup has closed, because every popup is
	/// followed by a yield loop on its release flag. Reordering the steps changes the order players
	/// see and which flags are set in time.
	/// </summary>
	IEnumerator Start()
	{
        // [id:0934]_リワードでしかプレイ出来ないbossの入手方法について
        if(Global._sellFreeBossKey && Global._level >= 20) {
            _imgFreebossKey.SetActive(true);
        } else {
            _imgFreebossKey.SetActive(false);
        }
        // 운영 심사시 초대 버튼 비활성 임시 방법
        if( DataManager._instance._isInspection ) {
            // The invite button is hidden only while an inspection flag is set and the inspected
            // version equals the running app version.
            if( DataManager._instance._inspectingAppVersion == DataManager._appVersion ) {
                _btnInvite.SetActive(false);
            }
        }

        // Japanese layout swaps fonts, texts and sprite names. Each sprite or texture change is
        // followed by MakePixelPerfect so the widget is resized to the new art.
        if( Global.systemLanguage == SystemLanguage.Japanese ) {
            _title.font = Global.instanse._titleFont_j;
            _dailyMissionText.font = Global.instanse._shadowFont_j;
            _titleDay.font = Global.instanse._shadowFont_j;
            _dayCount.font = Global.instanse._shadowFont_j;
            _title.text = "ランキング";
            _title.MakePixelPerfect();
			_title.cachedTransform.localPosition = new Vector3(-178, 311, -1);
			_title.cachedTransform.localScale = new Vector3(61, 59, 1);
            _title.SpacingX = -5;
            _dailyMissionText.text = "デイリー\nミッション";
			_dailyMissionText.transform.localScale = new Vector3(28, 28, 1);
            _dailyMissionText.SpacingX = -5;
            _dailyMissionText.SpacingY = -12;
            _titleDay.text = "あと";
            _btnBackground[0].spriteName = "mUpgrade_j";
            _btnBackground[0].MakePixelPerfect();
            _btnBackground[1].spriteName = "mStart_j";
            _btnBackground[1].MakePixelPerfect();
            _btnBossImg.mainTexture = Resources.Load("Texture/BossBattle_j") as Texture;
            _btnBossImg.MakePixelPerfect();

            // 2D Main skin - Museum bt(_j) 20150421
            _textMuseum.spriteName = "museum_j";
            _textMuseum.MakePixelPerfect();
        }

		//-- Wait for Data
		while (true) {
			// Yields one frame per pass until the data manager reports it has loaded, because
			// everything below reads DataManager and Global data.
			if (DataManager._instance._isDataManagerInfoLoaded) {
				break;
			}
			yield return 0;
		}

        bool new_animal = false;
        // The new-animal event marker stays only if some animal is open, flagged as new and never
        // upgraded. Otherwise it is destroyed at once.
        foreach( AnimalInfo info in Global.instanse._animalLevelData ) {
            if (info._open && info._new && info._upgrade == 0) {
                new_animal = true;
                break;
            }
        }

        if (!new_animal) {
            DestroyImmediate(_eventAnimal);
        }

        // The page index is clamped into the page array. The piece index is _storyBookPiece - 1,
        // floored at 0, so piece 3 reads _piece[2] and piece 0 reads _piece[0].
        XML_Page page = Global._storyBookData._pages[Mathf.Clamp(Global._storyBookPage, 0, Global._storyBookData._pages.Length - 1)];

        XML_Piece piece = page._piece[Mathf.Max(Global._storyBookPiece - 1, 0)];

        // The museum event marker stays only when no piece has been started, the level reaches the
        // page's level and the page index is inside the page array.
        if (Global._storyBookPiece == 0 && Global._level >= page._level && Global._storyBookPage < Global._storyBookData._pages.Length) {
            // nothing
        } else {
            DestroyImmediate(_eventMuseum);
        }

        if (Global.fpEnable) {
            _fpPointRoot.SetActiveRecursively(true);
        } else {
            _fpPointRoot.SetActiveRecursively(false);
        }

        // The FP animal event button is removed when neither summer event count is positive. Its
        // collider is disabled first.
        if (Global._summerEventRabbit == 0 && Global._summerEventBear == 0) {
            _collFpAnimalEvent.enabled = false;
            Destroy(_fpAnimalEvent.gameObject);
        }

		Global.instanse.RefleshClover();
		_fpPoint.text = Global._FPoint.ToString();

		// Level 20 is the same threshold used by the free boss key image and by BtnBossBattle.
		if (Global._level >= 20) {
			_showBossBattle.SetActive(true);
		} else {
			_noShowBossBattle.SetActive(true);
		}

        if (Global.systemLanguage == SystemLanguage.Japanese) {
            _btnBackground[1].spriteName = "mStart_j";
            _btnBackground[1].MakePixelPerfect();
        }

        RefleshEventState();

		// Builds the current time as dtDateTime plus serverTime seconds, at 10,000,000 ticks per
		// second, then adds 9 hours before measuring the gap to the rank reset time.
		System.DateTime localTime = new System.DateTime(Global.dtDateTime.Ticks + (Global.serverTime * 10000000L));
		localTime = localTime.AddHours(9f);
		System.TimeSpan deltaTime = Global.GetRankResetTime() - localTime;
		// Days, Hours and Minutes are the parts of the TimeSpan, not totals. Only the largest
		// nonzero part is shown, so 1 day and 5 hours shows "1D" and 0 days and 3 hours shows
		// "3H".
		int day = deltaTime.Days;
		int hour = deltaTime.Hours;
		int minite = deltaTime.Minutes;

        if (Global.systemLanguage == SystemLanguage.Japanese) {
            _titleDay.text = "あと";
            _titleDay.color = _dayCount.color;
            _titleDay.transform.localScale = Vector3.one * 29.0f;
            _titleDay.SpacingX = -5;
            _dayCount.color = Color.white;
            _dayCount.transform.localScale = Vector3.one * 35.0f;
            if (day > 0) {
                _dayCount.text = day.ToString() + "日";
            } else if (hour > 0) {
                _dayCount.text = hour.ToString() + "時間";
                _dayCount.transform.localScale = Vector3.one * 30.0f;
            } else {
                _dayCount.text = minite.ToString() + "分";
            }
        } else {
            _dayCount.text = "LEFT";
            if (day > 0) {
                _titleDay.text = day.ToString() + "D";
            }
            else if (hour > 0)
            {
                _titleDay.text = hour.ToString() + "H";
            }
            else
            {
                _titleDay.text = minite.ToString() + "M";
            }
        }

		// For a returning guest, and only on the first visit, this asks for account mapping and
		// waits until DataManager reports the request has finished.
		if (DataManager._instance.firstJoin == false) {
			if (DataManager._instance._isGuestLogin) {
                if (firstRank) {
                    DataManager._instance.RequestMappingToAccount();

                    while (true) {
                        if (DataManager._instance.isRequestMappingToAccount) {
                            break;
                        }
                        yield return 0;
                    }
                }
			}
		}

        // The world cup button is visible only while Global._isCevent is positive.
        _btnWorldCup.gameObject.SetActive(Global._isCevent > 0);

        // Freeze suggestion solution 2014.12.15
        if (!DataManager._instance._isGuestLogin) {
            // The attendance button shows only for non-guest players while the attendance close
            // time is still ahead. Update hides it again once the remaining time goes negative.
            _btnAttendance.SetActive(Global.LeftTime(Global._attendClosetime) > 0);
        } else {
            _btnAttendance.SetActive(false);
        }
        
		if (Global._cEventItemType == 1) {
            _btnCollectionEventTexture.material = null;
			_btnCollectionEventTexture.mainTexture = Global._collectionEventButtonImage;
			_btnCollectionEventTexture.MakePixelPerfect();
		}
		else
		{
            _btnCollectionEventTexture.material = null;
			_btnCollectionEventTexture.mainTexture = Global._collectionEventButtonImage;
			_btnCollectionEventTexture.MakePixelPerfect();
		}
        
        //-- Attendance Event
        if( Global.LeftTime(Global._attendClosetime) > 0 ) {
            // The material is cleared before assigning mainTexture so the widget draws the newly
            // loaded attendance icon.
            _btnAttendanceEventTexture.material = null;
            _btnAttendanceEventTexture.mainTexture = Resources.Load("Texture/AttendAnimation/AttendButtonIcon") as Texture;
            _btnAttendanceEventTexture.MakePixelPerfect();
        }


        // The queues are filled here, before the popup chain, and Update only checks that data is
        // loaded. Rank rows therefore start appearing while the popups are still on screen.
        LoadItem();

		// Holds items from active notices whose item time falls within the last 86400 seconds.
		// They are sent with a new mission and then handed out as present popups.
		List<XML_NoticeItem> present_List = new List<XML_NoticeItem>();

		//--------  NOTICE CHECK! START  ------
        if (firstRank) {
            // Each notice is filtered by its per-language column for the current language. Any
            // language not listed uses the English column.
            foreach (XML_Notice notice in DataManager._instance.notice) {
                if (Global.currLang == CurrLang.eJapan) {
                    if (notice.co_ja < 1) {
                        continue;
                    }
                } else if (Global.currLang == CurrLang.eTaiwan) {
                    if (notice.co_ta < 1) {
                        continue;
                    }
                } else if( Global.currLang == CurrLang.eThailand ) {
                    if( notice.co_th < 1 ) {
                        continue;
                    }
                } else if (Global.currLang == CurrLang.eIndonesian) {
                    if (notice.co_in < 1) {
                        continue;
                    }
                } else {
                    if (notice.co_en < 1) {
                        continue;
                    }
                }
				// From level 3 up, one specific notice id is skipped. Below level 3, any notice
				// that carries items is skipped.
				if (Global._level >= 3) {
					if (notice.id == "notice0527_e") {
						continue;
					}
				}
                else {
                    if( notice.item != null  && notice.item.Count > 0 ) {
                        continue;
                    }
                }

                // Only notices strictly inside their start and end window count. An item is
                // collected when its time is at or before now and less than 86400 seconds ago.
                if (Global.GetTime() > notice.startTime && Global.GetTime() < notice.endTime) {
                    if (notice.item != null && notice.item.Count > 0) {
                        foreach (XML_NoticeItem temp in notice.item) {
                            if (temp.time <= Global.GetTime() && (temp.time + 86400) > Global.GetTime()) {
                                present_List.Add(temp);
                            }
                        }
                    }

                    // A notice opens when the value stored under "notice_" plus its id is below
                    // Global.GetTime9(). Notices are shown one at a time, each waiting until
                    // PopupNotice.instance becomes null.
                    int viewDay = SaveManager.GetInt("notice_" + notice.id, 0);
                    if (viewDay < Global.GetTime9()) {
                        PopupNotice popup = TopUIManager.instance.OpenPopupNotice();
                        popup._notice = notice;

                        while (true) {
                            if (PopupNotice.instance == null) {
                                break;
                            }
                            yield return 0;
                        }
                    }
                }
            }
        }
		//--------  NOTICE CHECK! END  ------

        if (firstRank && DataManager._instance._gameLastScore.Count > 0) {
            // On the first visit, if last-game scores exist, the last-week ranking popup opens and
            // Start waits until it reports that it has ended.
            TopUIManager.instance.OpenPopupLastRanking();
            while (true) {
                if (PopupLastWeekRanking._end) {
                    break;
                }
                yield return 0;
            }
        }

		//-- Many Gimmicks; display
		yield return 0;
		// Two frame yields give the screen time to settle before the reward popups begin.
		yield return 0;

		// The bonus cherries are added as soon as the popup opens, before the player confirms. The
		// close button is destroyed so that only OK, which calls PopupLevelUpBonus, can release
		// the wait.
		if (levelUpBonus > 0) {
			string messge = Global.instanse.GetString(EString.eMessageBox_LevelupCherry);
			messge = messge.Replace("[0]", Global._level.ToString());
			messge = messge.Replace("[1]", levelUpBonus.ToString());
			PopupMessage popup = (PopupMessage)TopUIManager.instance.OpenPopupMessage("INFO", messge, BoxType.eImageText_OK, "Cherry");
			popup.receiveObj = this.gameObject;
			popup.functionYes = "PopupLevelUpBonus";
			Destroy(popup._btnClose.gameObject);


			Global._allCherryCount += levelUpBonus;

			// 2D Main skin - 20150421
			AudioClip fanfare_S = Resources.Load("Audio/fanfare_S") as AudioClip;
			Global.AudioPlay(fanfare_S);

			GameObject particle = null;
			GameObject particleObj = Resources.Load("Prefab/Particle CherryOne") as GameObject;
			particle = null;
			particle = Instantiate(particleObj) as GameObject;
			particle.transform.position = new Vector3(0f, 2.5f, 2.3f);

			while (true) {
				if (levelUpBonusPopup) {
					break;
				}
				yield return 0;
			}
			if (particle != null) {
				Destroy(particle);
			}
			// Cleared so the bonus is not granted or shown again when the screen is next created.
			levelUpBonus = 0;
		}

		bool missionSuccess = false;
		bool newMission = false;
		// Nine present counters indexed by type - 1. Index 0 is gems, 1 cherries and 2 clovers;
		// indexes 3 to 8 feed Global._freeItem[0..5]. Type 100 is handled separately as a free
		// summon.
		int[] pCount = new int[9];

		_dailyMission.Text = GetMissionString();

		if (Global._dailyMissionType < 0) {
			_dailyMissionBar.sliderValue = 0f;
		} else {
			// The bar shows count / target. With a negative type the bar is forced to 0.
			_dailyMissionBar.sliderValue = (float)Global._dailyMissionCount / (float)Global._dailyMissionTarget;
		}

		//-- Daily Mission Check
		int dayS = (Global.GetTime() + tt) / 86400;
		int dayD = Global._dailyMissionTime / 86400;
		if (dayS != dayD) {
			// New Mission
			newMission = true;
			string data = string.Empty;
			// The integer form of Random.Range excludes the maximum, so this yields 0, 1 or 2. The
			// tutorial condition below forces type 10.
			mission_type = Random.Range(0, 3);
			// 튜토리얼 특정 스텝동안 무조건 부스트업 배수충전 미션+10회 스핀!
			if( Global.instanse._tutorialBlockUpgrade || (Global._level == 1 && Global._userExp == 0))
				mission_type = 10;


			long typeTarget = 0;
			int addLevel = 0;
			// From level 25, addLevel raises both ends of each random scale range by 2.
			if( Global._level >= 25 ) {
				addLevel = 2;
			}
			if (mission_type == 0) {
				mission_type = 0;
				typeTarget = 0;
				// Score target: best score times a random scale, at least 200000, rounded down to
				// a multiple of 100000. A best of 150000 with scale 2 gives 300000; a best of 0
				// gives 200000.
				mission_target = (Mathf.Max((int)Global._bestBestScore * Random.Range(Global.mission_BestScoreScaleMin + addLevel, Global.mission_BestScoreScaleMax + addLevel), 200000) / 100000) * 100000;
				// typeTarget packs the type into the units and the target into the thousands: type
				// 1 with target 12 gives 12001.
				typeTarget += mission_target * 1000;
			} else if (mission_type == 1) {
				mission_type = 1;
				typeTarget = 1;
				// The all-boss target is the boss kill level times a random scale, never below
				// mission_BossAllMin.
				mission_target = Mathf.Max(Global._bossKillLevel * Random.Range(Global.mission_BossAllMin + addLevel, Global.mission_BossAllMax + addLevel), Global.mission_BossAllMin);
				typeTarget += mission_target * 1000;
			} else {
				// 10 : Bear
				// 20 : Rabbit
				// 30 : Tiger
				// 40 : Dog
				// 50 : Lion
				// 60 : Cat
				// 70 : Mouse
				// 80 : Cow
				// 90 : Dragon
				mission_type = Random.Range((int)Mathf.Max(1, Global._bossKillLevel - 6), (int)Mathf.Max(Global._bossKillLevel - 4, 1)) * 10;
				// The boss type comes from Random.Range(max(1, kill - 6), max(kill - 4, 1)) times
				// 10. Kill level 10 picks 4 or 5, giving 40 or 50. When both bounds are 1, Unity
				// returns the minimum, so the type is 10.
				typeTarget = mission_type;
				mission_target = Random.Range(Global.mission_BossTargetMin + addLevel, Global.mission_BossTargetMax + addLevel);
				mission_target = 2;
				typeTarget += mission_target * 1000;
			}

			// The payload is comma-prefixed fields: typeTarget and the cherry spin count. When
			// presents exist, it then adds the nine counters, the spin count again and a platform
			// marker.
			data += "," + (typeTarget);
			data += "," + Global._cherrySpinCount;

            if( present_List.Count > 0 ) {
                foreach (XML_NoticeItem temp in present_List) {
                    // Type 100 sets the free summon flags instead of incrementing a counter.
                    if( temp.type == 100 ) { //-- 무료 소환 100
                        PopupUpgradeShopN.freeSummon = true;
                        freeSummonShowPopup = true;
                    } else {
                        pCount[temp.type - 1] += temp.count;
                    }
                }
                
                foreach (int temp in pCount) {
                    data += "," + (temp);
                }

                data += "," + Global._cherrySpinCount;

                // 리뷰 포인트
                if (Application.platform == RuntimePlatform.IPhonePlayer) {
                    data += ",J0";
                } else {
                    data += ",J1";
                }
            }

			// The command goes through CommandManager with the start delegate. missionStart is set
			// only from the mission popup, and the delegate opens that popup only when the result
			// is 1.
			CommandManager.instanse.AddCommend("setdm.php", data, CommandDelegate_MissionStart, true);

			while (true) {
				if (missionStart) {
					break;
				}
				yield return 0;
			}

		}

		// The completion report runs only when no mission was created this run and the current
		// type is non-negative. A count at or above the target sends ",-2".
		if (!newMission && Global._dailyMissionType >= 0) {
			if (Global._dailyMissionCount >= Global._dailyMissionTarget) {
				missionSuccess = true;
				// Reset before sending so a flag left true from earlier cannot skip the wait
				// below.
				missionSuccessBonusStageCancle = false;
			}
			if (missionSuccess) {

				string data = string.Empty;
				data += ",-2";
				CommandManager.instanse.AddCommend("setdm.php", data, CommandDelegate_MissionEnd, true);

				while (true) {
					if (missionSuccessBonusStageCancle) {
						break;
					}
					yield return 0;
				}
			}
		}

		// One popup per positive counter, in index order. Each reward is applied when its popup
		// opens, and the next popup waits for ReceivePresent. The close buttons are destroyed so
		// only OK continues.
		if (present_List.Count > 0) {
			for (int i = 0; i < pCount.Length; i++) {
				if (pCount[i] > 0) {
					PopupMessage popup = null;

					receivePresent = false;
					if (i == 0) {
						string text = Global.instanse.GetString(EString.eEventPresent_Diamond);
						text = text.Replace("[0]", pCount[i].ToString());
						popup = (PopupMessage)TopUIManager.instance.OpenPopupMessage("EVENT", text, BoxType.eImageText_OK, "Gem");

						Global._gemCount += pCount[i];

					} else if (i == 1) {
						string text = Global.instanse.GetString(EString.eEventPresent_Cherry);
						text = text.Replace("[0]", pCount[i].ToString());
						popup = (PopupMessage)TopUIManager.instance.OpenPopupMessage("EVENT", text, BoxType.eImageText_OK, "Cherry");

						Global._allCherryCount += pCount[i];
					} else if (i == 2) {
						string text = Global.instanse.GetString(EString.eEventPresent_Clover);
						text = text.Replace("[0]", pCount[i].ToString());
						popup = (PopupMessage)TopUIManager.instance.OpenPopupMessage("EVENT", text, BoxType.eImageText_OK, "Clover");

						Global.instanse.CloverAdd(pCount[i]);

					} else {
						popup = (PopupMessage)TopUIManager.instance.OpenPopupMessage("EVENT", Global.instanse.GetString(EString.eEventPresent_Item), BoxType.eImageText_OK, "TipItemShop");

						// Present indexes 3 to 8 map to free item slots 0 to 5.
						Global._freeItem[i - 3] += pCount[i];
					}

					popup._audioEvent = true;
					popup.receiveObj = this.gameObject;
					popup.functionYes = "ReceivePresent";
					Destroy(popup._btnClose.gameObject);


					while (true) {
						if (receivePresent) {
							break;
						}
						yield return 0;
					}
				}
			}
		}

        // Both OK and close call ReceivePresent, so either one releases the wait.
        if( PopupUpgradeShopN.freeSummon && freeSummonShowPopup) {
            receivePresent = false;
            PopupMessage popup = (PopupMessage)TopUIManager.instance.OpenPopupMessage("EVENT", Global.instanse.GetString(EString.eEventPresent_Summon), BoxType.eImageText_OK, "Happy");
            popup._audioEvent = true;
            popup.receiveObj = this.gameObject;
            popup.functionYes = "ReceivePresent";
            popup.functionClose = "ReceivePresent";
            Destroy(popup._btnClose.gameObject);

            while (true) {
                if (receivePresent) {
                    break;
                }
                yield return 0;
            }
        }

        // Shown once per install to a new non-guest player at level 1 with no experience. The
        // PlayerPrefs key is written before the popup, so it is not repeated even if the popup is
        // left without confirming.
        if (!DataManager._instance._isGuestLogin && Global._level == 1 && Global._userExp == 0) {
            if (!PlayerPrefs.HasKey("_showInfoNickName")) {
                PlayerPrefs.SetInt("_showInfoNickName", 1);
                PopupMessage popup = (PopupMessage)TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eLineNickname), BoxType.eAllText_OK, string.Empty);
                popup.receiveObj = this.gameObject;
                popup.functionYes = "InfoNickName";
                popup.functionClose = "InfoNickName";
                while (true) {
                    if (bInfoNickName) {
                        break;
                    }
                    yield return 0;
                }
            }
        }

        // Both branches open the same tutorial menu.
        if (Global.instanse._tutorialItemShop) {
            TopUIManager.instance.OpenPopupTutorialMenu();
        } else if (Global.instanse._tutorialBlockUpgrade || Global.instanse._tutorialAnimalBuy) {
            TopUIManager.instance.OpenPopupTutorialMenu();
        }


        //-- 마켓 별점
        if (Global.scene_levelUp && Global.bReviewEvent && Global._level >= 4 && Global._freview <= 0 && !SaveManager.HasKey("_showRev__")) {

            // Both review flags on DataManager are set, and bPopupReview is cleared before the
            // popup. OK calls ReviewYes, which sends the review command; close calls ReviewNo,
            // which releases this wait.
            DataManager._instance.bPopupReview1 = true;
            DataManager._instance.bPopupReview2 = true;
            bPopupReview = false;
            PopupMessage popup = null;
            popup = (PopupMessage)TopUIManager.instance.OpenPopupMessage("REVIEW EVENT", Global.instanse.GetString(EString.eMessageBox_MarketPoint), BoxType.eImageText_OK, "Cherry");
            popup.receiveObj = this.gameObject;
            popup.functionYes = "ReviewYes";
            popup.functionClose = "ReviewNo";

            while (true) {
                if (bPopupReview) {
                    break;
                }
                yield return 0;
            }
        }

        // At most one museum branch runs. Each alert's OK calls CallPopupMuseum, and a PlayerPrefs
        // key tied to the story book time stops the same state from being announced twice.
        popup_museum = false;
        // First-time museum introduction at level 4 with no story book started. It opens the story
        // book window with help shown and waits until the museum is closed.
        if (Global._level >= 4 && Global._storyBookPiece == 0 && Global._storyBookPage == 0 && Global._storyBookTime == 0) {
            int key = PlayerPrefs.GetInt("museum_first", 0);
            if (key == 0) {
                PlayerPrefs.SetInt("museum_first", 1);
                PopupMessage _popup = TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString( EString.eSBMessageBox_AlarmCheck ), BoxType.eImageText_OK, "Success").GetComponent<PopupMessage>();
                _popup.receiveObj = this.gameObject;
                _popup.functionYes = "CallPopupMuseum";
                Destroy(_popup._btnClose.gameObject);

                while (true) {
                    if (popup_museum) {
                        break;
                    }
                    yield return 0;
                }

                TopUIManager.instance.OpenStoryBookWindow();

				PopupMuseum._instance.show_Help = true;

                while (true) {
                    if (PopupMuseum._instance == null) {
                        break;
                    }
                    yield return 0;
                }
            }
        } else if (Global._storyBookPiece > 0 && Global._storyBookPiece >= page._piece.Length && popupSeeMuseum_Seccess) {
            // Every piece of the current page is complete. The alert runs when the stored key
            // differs from the current story book time, and the static flag then blocks it for the
            // rest of the session.
            int key = PlayerPrefs.GetInt("museum_secc", 0);
            if (key == 0 || key != Global._storyBookTime)
            {
                PopupMessage _popup = TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eSBMessageBox_AlarmMissionSuccess), BoxType.eImageText_OK, "Success").GetComponent<PopupMessage>();
                _popup.receiveObj = this.gameObject;
                _popup.functionYes = "CallPopupMuseum";
                Destroy(_popup._btnClose.gameObject);

                while (true) {
                    if (popup_museum) {
                        break;
                    }
                    yield return 0;
                }
                
				PlayerPrefs.SetInt("museum_secc", Global._storyBookTime);

                TopUIManager.instance.OpenStoryBookWindow();

				while (true) {
					if (PopupMuseum._instance == null) {
						break;
					}
					yield return 0;
				}

                // relogin 띄우기 루틴을 통과하면 아뮤와 함께 성공팝업이 뜨니 그냥 체크만 해준다.
                popupSeeMuseum_Seccess = false;
            }
        }
        else if (Global.LeftTime(Global._storyBookTime) <= 0 && Global._storyBookPiece > 0 && popupSeeMuseum_fail) {
            // The story book time ran out with a piece in progress. The saved key and the static
            // flag keep this failure alert to a single showing.
            int key = PlayerPrefs.GetInt("museum_fail", 0);
            if (key == 0 || key != Global._storyBookTime) {
                PopupMessage _popup = TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eSBMessageBox_AlarmMissionFail), BoxType.eImageText_OK, "fail").GetComponent<PopupMessage>();
                _popup.receiveObj = this.gameObject;
                _popup.functionYes = "CallPopupMuseum";
                Destroy(_popup._btnClose.gameObject);

                while (true) {
                    if (popup_museum) {
                        break;
                    }
                    yield return 0;
                }

                PlayerPrefs.SetInt("museum_fail", Global._storyBookTime);

                TopUIManager.instance.OpenStoryBookWindow();

                while (true) {
                    if (PopupMuseum._instance == null) {
                        break;
                    }
                    yield return 0;
                }
                // relogin 띄우기 루틴을 통과하면 아뮤와 함께 실패팝업이 뜨니 그냥 체크만 해준다.
                popupSeeMuseum_fail = false;
            }
        }
        else if (Global._storyBookProgress >= piece._count && Global._storyBookPiece > 0) {
            // The current piece's progress has reached its count. The key combines time and piece
            // number, so each piece is announced once; time 5000 with piece 2 stores 5002.
            int key = PlayerPrefs.GetInt("museum_pS", 0);
            if (key == 0 || key != Global._storyBookTime + Global._storyBookPiece) {
                PopupMessage _popup = TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eSBMessageBox_AlarmMissionSuccess), BoxType.eImageText_OK, "Success").GetComponent<PopupMessage>();
                _popup.receiveObj = this.gameObject;
                _popup.functionYes = "CallPopupMuseum";
                Destroy(_popup._btnClose.gameObject);

                while (true) {
                    if (popup_museum) {
                        break;
                    }
                    yield return 0;
                }

                PlayerPrefs.SetInt("museum_pS", Global._storyBookTime + Global._storyBookPiece);

                TopUIManager.instance.OpenStoryBookWindow();

                while (true) {
                    if (PopupMuseum._instance == null) {
                        break;
                    }
                    yield return 0;
                }
            }
        } else if (Global.LeftTime(Global._storyBookTime) > 0 && Global.LeftTime(Global._storyBookTime) <= (60 * 60 * 24 * 3) && Global._storyBookPiece > 0) {
            // Reminder within three days (259200 s) of the story book deadline. The key is time
            // plus whole days left, so 200000 s left gives leftDay 2 and one reminder per
            // remaining day. This branch does not open the story book window.
            int leftTime = Global.LeftTime(Global._storyBookTime);
            int leftDay = leftTime / 86400;

            int key = PlayerPrefs.GetInt("museum_tt", 0);
            if (key == 0 || key != Global._storyBookTime + leftDay) {
                string text = Global.instanse.GetString(EString.eSBMessageBox_AlarmTime);
                text = text.Replace("[0]", PopupMuseum.GetLeftTime(leftTime, true));
                PopupMessage _popup = TopUIManager.instance.OpenPopupMessage("INFO", text, BoxType.eImageText_OK, "fail").GetComponent<PopupMessage>();
                _popup.receiveObj = this.gameObject;
                _popup.functionYes = "CallPopupMuseum";
                Destroy(_popup._btnClose.gameObject);

                while (true) {
                    if (popup_museum) {
                        break;
                    }
                    yield return 0;
                }

                PlayerPrefs.SetInt("museum_tt", Global._storyBookTime + leftDay);
            }
        }

        // From here the button handlers respond. The remaining popups below can still open over
        // the screen.
        startWorkEnd = true;

        // The boss message opens once per install at level 20 or higher, and Start waits until it
        // closes.
        if (Global._level >= 20 && !PlayerPrefs.HasKey("popup_bossmessage")) {
            TopUIManager.instance.OpenPopupBossMessageWindow();
            PlayerPrefs.SetInt("popup_bossmessage", 1);
            while (true) {
                if (PopupBossMessage.instance == null) {
                    break;
                }
                yield return 0;
            }
        }

        // The attendance window opens when the check state is set and the player is not a guest.
        // Start waits for it to close.
        if (Global._attendCheckState && !DataManager._instance._isGuestLogin) {
            TopUIManager.instance.OpenPopupAttendanceWindow();
            while (true) {
                if (PopupAttendance._instance == null) {
                    break;
                }
                yield return 0;
            }
        }

        // The final step either opens the upgrade shop for a free summon or offers the summer
        // event. The event popup needs enough FP, an active event, no other popup open, and not
        // having been shown this session.
        if (PopupUpgradeShopN.freeSummon && freeSummonShowPopup) {
            TopUIManager.instance.OpenUpgradeShopWindowN();
        } else if (Global._FPoint >= PopupFPAnimalEvent.GetFpAnimalPrice()) {
            if (Global._summerEventRabbit > 0 || Global._summerEventBear > 0) {
                if (PopupBase.sDepthCount == 0 && showFpAnimalEvent) {
                    PopupMessage popup = null;
                    if (Global._summerEventRabbit > 0) {
                        popup = (PopupMessage)TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eEventSummer_Complete), BoxType.eImageText_OK, "blockEventRabbit1");
                        
                    } else {
                        popup = (PopupMessage)TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eEventSummer_Complete), BoxType.eImageText_OK, "blockEventBear1");
                    }
                    popup.receiveObj = this.gameObject;
                    popup.functionYes = "FpAnimalEvent";
                    popup._imageDir = "Texture/Animal/";
                    showFpAnimalEvent = false;
                }
            }
        }
	}

    /// <summary>
    /// Popup callback that forwards to BtnFpEvent, which checks startWorkEnd and the event counts
    /// again.
    /// </summary>
    void FpAnimalEvent()
    {
        BtnFpEvent();
    }

    /// <summary>
    /// OK or close callback for the present and summon popups. It releases the current wait in
    /// Start.
    /// </summary>
    void ReceivePresent()
    {
        receivePresent = true;
    }

    /// <summary>
    /// Sends the review command with an empty payload. CommandDelegate_Review handles the reply.
    /// </summary>
    void ReviewYes()
    {
        string data = string.Empty;
        CommandManager.instanse.AddCommend("addreview_1120.php", data, CommandDelegate_Review, true);
    }

    void ReviewNo()
    {
        bPopupReview = true;
    }

    /// <summary>
    /// On result 1 it marks the review as done and grants 1500 cherries and one clover. The store
    /// page opens whatever the result; Application.OpenURL is given a different address on Android
    /// than on other platforms.
    /// </summary>
    IEnumerator CommandDelegate_Review(int in_result, string in_data)
    {
        if (in_result == 1) {
            Global._freview = 1;
            Global._allCherryCount += 1500;
            Global.instanse.CloverAdd(1);
        }

        DataManager._instance.bPopupReview1 = true;

        if (Application.platform == RuntimePlatform.Android) {
            Application.OpenURL("market://details?id=com.example.puzzlegame");
        } else {
            Application.OpenURL("https://apps.example/app/puzzlegame/id000000000");
        }
        yield return 0;
    }

	/// <summary>
	/// Shared OK callback for every museum alert. It releases whichever museum wait loop is active.
	/// </summary>
	void CallPopupMuseum()
	{
		popup_museum = true;
	}

	/// <summary>
	/// The mission info button is ignored until the startup chain has finished.
	/// </summary>
	void BtnMissionInfo()
	{
        if (!startWorkEnd) {
            return;
        }

		OpenPopupMission();
	}

	/// <summary>
	/// Static so it can be called from the command delegate or from outside. The text and image are
	/// chosen by mission type, and the close button is hidden so OK is the way out. The callback is
	/// wired only when a ViewRank instance exists.
	/// </summary>
	public static void OpenPopupMission()
	{
		string text = string.Empty;
		PopupMessage pMessage = null;

		if (Global._dailyMissionType < 0) {
			text = Global.instanse.GetString(EString.eMissionPopup_Info);

			pMessage = TopUIManager.instance.OpenPopupMessage("DAILY MISSION", text, BoxType.eImageText_OK, "TipMission").GetComponent<PopupMessage>();

		} else if (Global._dailyMissionType == 0) {
			text = Global.instanse.GetString(EString.eMissionPopup_Score);
			text = text.Replace("[0]", string.Format("{0:N0}", Global._dailyMissionTarget));

			pMessage = TopUIManager.instance.OpenPopupMessage("DAILY MISSION", text, BoxType.eImageText_OK, "MissionScore").GetComponent<PopupMessage>();

		} else if (Global._dailyMissionType == 1) {
			text = Global.instanse.GetString(EString.eMissionPopup_BossAll);
			text = text.Replace("[0]", Global._dailyMissionTarget.ToString());

			pMessage = TopUIManager.instance.OpenPopupMessage("DAILY MISSION", text, BoxType.eImageText_OK, "MissionBoss").GetComponent<PopupMessage>();

		} else {
			text = Global.instanse.GetString(EString.eMissionPopup_BossTarget);
			int animal = Global._dailyMissionType / 10 - 1;
			text = text.Replace("[1]", Global.instanse.GetString((EString)(EString.eAnimal_Bear + animal)));
			text = text.Replace("[0]", Global._dailyMissionTarget.ToString());

			// The boss image name is the animal index + 1 as three digits, so type 30 loads "003"
			// from Texture/Boss/.
			pMessage = TopUIManager.instance.OpenPopupMessage("DAILY MISSION", text, BoxType.eImageText_OK, string.Format("{0:D3}", animal + 1)).GetComponent<PopupMessage>();
			pMessage._imageDir = "Texture/Boss/";
			//-- Mask
			GameObject mask = Instantiate(pMessage._imgInfo.gameObject) as GameObject;
			mask.transform.parent = pMessage._imgInfo.transform.parent;
			UITexture texMask = mask.GetComponent<UITexture>();
            texMask.material = null;
			texMask.mainTexture = Resources.Load("Texture/Public/monsterBg") as Texture;
			texMask.MakePixelPerfect();
			texMask.transform.localScale *= 0.6f;
			texMask.transform.localPosition = pMessage._imgInfo.transform.localPosition + Vector3.forward;
		}
		pMessage._btnClose.gameObject.SetActiveRecursively(false);

		if (_instance != null) {
			pMessage.receiveObj = _instance.gameObject;
			pMessage.functionYes = "PopupMissionReceive";
		}
		
	}

	/// <summary>
	/// Releases the wait in Start after a new mission. When the popup came from the info button,
	/// setting the flag again has no other effect here.
	/// </summary>
	void PopupMissionReceive()
	{
		missionStart = true;
	}

	/// <summary>
	/// On result 1 it stores the server mission time and daily counters, takes the locally chosen
	/// type and target, and resets the count to 0. It then refreshes the bar and label and opens
	/// the mission popup whose OK releases Start.
	/// </summary>
	IEnumerator CommandDelegate_MissionStart(int in_result, string in_data)
	{
		if (in_result == 1) {
			Protocol_SetMission bResult = JsonFx.Json.JsonReader.Deserialize<Protocol_SetMission>(in_data);
			Global._dailyMissionTime = bResult.dmts;
			Global._dailyMissionType = mission_type;
			Global._dailyMissionCount = 0;
			Global._dailyMissionTarget = mission_target;
			Global._djspin = bResult.djspin;
			Global._bossKeyCountDaily = bResult.bossdkeycnt;
			
			Global._dailyPlayCount = bResult.dplaycnt;			
			//-- Mission Update
			if (Global._dailyMissionType < 0) {
				_dailyMissionBar.sliderValue = 0f;
			} else {
				_dailyMissionBar.sliderValue = (float)Global._dailyMissionCount / (float)Global._dailyMissionTarget;
			}
			_dailyMission.Text = GetMissionString();

            OpenPopupMission();
		}
		yield return 0;
	}

	/// <summary>
	/// On result 1 the type becomes -2, with count and target 1. GetMissionString then shows the
	/// countdown, because the type is negative but not -1 with -1, and the bar goes to 0. The
	/// completion popup opens.
	/// </summary>
	IEnumerator CommandDelegate_MissionEnd(int in_result, string in_data)
	{
		if (in_result == 1) {
			Global._dailyMissionType = -2;
			Global._dailyMissionCount = 1;
			Global._dailyMissionTarget = 1;
			PopupDailyComplete popup = TopUIManager.instance.OpenPopupMissionComplete().GetComponent<PopupDailyComplete>();

			//-- Mission Update
			if (Global._dailyMissionType < 0) {
				_dailyMissionBar.sliderValue = 0f;
			} else {
				_dailyMissionBar.sliderValue = (float)Global._dailyMissionCount / (float)Global._dailyMissionTarget;
			}
			_dailyMission.Text = GetMissionString();
		}
		yield return 0;
	}


	/// <summary>
	/// Public release for the wait in Start after a completed mission is reported.
	/// </summary>
	public void PopupBonusStageCancle()
	{
		missionSuccessBonusStageCancle = true;
	}

	/// <summary>
	/// Flags a bonus stage, loads the "Game" scene and hides every top UI window.
	/// </summary>
	public void PopupBonusStage()
	{
		Global.instanse._bonusStage = true;
		Global.LoadingScene("Game");
		TopUIManager.instance.HideAll();
	}

	/// <summary>
	/// With fewer than five clovers, the first count icons are shown along with the refill timer
	/// text. At five or more, all five icons show with "+" and the extra, so 7 gives "+2" and 5
	/// gives "+0". It indexes _lifeClover[0..4].
	/// </summary>
	void CloverInfoApply()
	{
		if (Global._cloverCount < 5) {
			_lblCloverInfo.text = Global.instanse.GetCloverTimeText();
			for (int i = 0; i < 5; i++) {
				if (i < Global._cloverCount) {
					_lifeClover[i].gameObject.active = true;
				} else {
					_lifeClover[i].gameObject.active = false;
				}
			}
		} else {
			if (Global._cloverCount == 5) {
				_lblCloverInfo.text = "+0";
			} else {
				_lblCloverInfo.text = "+" + (Global._cloverCount - 5).ToString();
			}
			for (int i = 0; i < 5; i++) {
				_lifeClover[i].gameObject.active = true;
			}
		}
	}

	void BtnMuseum()
	{
		// BtnMuseum and BtnReady are the two handlers that also return while _isStart is true.
		if (_isStart)
			return;

		if (!startWorkEnd) {
			return;
		}
		if (PopupBase.sDepthCount != 0) {
			return;
		}
		// Below level 4 the museum opens only an info message instead of the story book.
		if (Global._level < 4) {
			TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString( EString.eSBMessageBox_LowLevel ), BoxType.eAllText_OK, string.Empty);
			return;
		}
		TopUIManager.instance.OpenStoryBookWindow();
	}

	void BtnUpgrade()
	{
		if (!startWorkEnd) {
			return;
		}
		if (PopupBase.sDepthCount != 0) {
			return;
		}
		TopUIManager.instance.OpenUpgradeShopWindowN();
	}

	void BtnOption()
	{
		if (!startWorkEnd) {
			return;
		}
		if (PopupBase.sDepthCount != 0) {
			return;
		}
		TopUIManager.instance.OpenOptionWindow();
	}

	void BtnReady()
	{
		if (_isStart)
			return;

		if (!startWorkEnd) {
			return;
		}
		if (PopupBase.sDepthCount != 0) {
			return;
		}
		
		// Clears the boss flag so the item shop prepares a normal stage.
		Global._isBossStage = false;
		TopUIManager.instance.OpenItemShopWindow();
	}

	void BtnMax()
	{
		if (!startWorkEnd) {
			return;
		}
		if (PopupBase.sDepthCount != 0) {
			return;
		}
		TopUIManager.instance.OpenCloverShopWindow();
	}

	/// <summary>
	/// With clovers, a fly item starts from the rightmost lit clover icon, at index count - 1
	/// capped at 4, and flies to the start button; 3 clovers start from _lifeClover[2]. With no
	/// clovers, the empty-clover window opens.
	/// </summary>
	void BtnStart()
	{
		if (!startWorkEnd) {
			return;
		}
		if (PopupBase.sDepthCount != 0) {
			return;
		}
		if (Global._cloverCount > 0) {
			GameObject go = NGUITools.AddChild(TopUIManager.instance._panelTop.gameObject, TopUIManager.instance._objFlyItem.gameObject);
			FlyItem flyItem = go.GetComponent<FlyItem>();
			flyItem._type = FlyItem.FlyItemType.eClover;
			if (Global._cloverCount < 5) {
				flyItem._startPos = _lifeClover[Global._cloverCount - 1].transform;
			} else {
				flyItem._startPos = _lifeClover[4].transform;
			}
			flyItem._targetPos = _btnStart.transform;
		}
		else
		{
			TopUIManager.instance.OpenCloverEmpty();
		}
	}

	/// <summary>
	/// Unlike most handlers, this one does not check startWorkEnd or the popup depth. It returns
	/// only while the item shop is open, and shows a message below level 20.
	/// </summary>
	void BtnBossBattle()
	{
		if (PopupItemShopN._instance != null) {
			return;
		}
        if( Global._level < 20 ) {
            TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eMessageBox_Level20), BoxType.eImageText_OK, "Key");
            return;
        }


		// Sets boss stage mode and resets the event modifiers to neutral values. The window opens
		// only if Global.IsBossStage() agrees.
		Global._isBossStage = true;
		Global._gameEventBlueberry = false;
		Global._gameEventCherry = 1f;
		Global._gameEventEx = 1f;

		if (Global.IsBossStage()) {
			TopUIManager.instance.OpenBossBattleWindow();
		}
	}

	void BtnAttendance()
	{
		// Returns early if the attendance window is already open, so it never opens twice.
		if (PopupAttendance._instance != null) {
			return;
		}
		TopUIManager.instance.OpenPopupAttendanceWindow();
	}

	/// <summary>
	/// Picks the row prefab. Grade -1 gets the best-score placeholder, the player's member number
	/// gets their own row, member numbers 0 to 2 get the event-friend row, and all others get the
	/// normal row. Each row sits at -130 times its index, so negative indexes lie above.
	/// </summary>
	void MakeItem(GameScore in_score, int in_index)
	{
		GameObject go = null;
		bool myRank = false;
		bool eRank = false;
		if (in_score._grade == -1) {
			go = NGUITools.AddChild(_grid.gameObject, _rankItemMyPrefabBS);
		} else if (in_score._user._memberNo == DataManager._instance._myProfile._memberNo) {
			myRank = true;
			go = NGUITools.AddChild(_grid.gameObject, _rankItemMyPrefab);
		} else if (in_score._user._memberNo == 0
		           || in_score._user._memberNo == 1
		           || in_score._user._memberNo == 2) {
			eRank = true;
			go = NGUITools.AddChild(_grid.gameObject, _rankItemPrefabEF);
		} else {
			go = NGUITools.AddChild(_grid.gameObject, _rankItemPrefab);
		}

		if (minIndex < in_index) {
			minIndex = in_index;
		}

		ItemRank uiRank = go.GetComponent<ItemRank>();

		if (in_score._grade == -1) {
			uiRank.myRankBS = true;
		} else if (myRank) {
			_myUpRankItem = uiRank;
		} else if (in_score._user._memberNo == DataManager._instance._myProfile._memberNo) {
			_myDownRankItem = uiRank;
		}

		if (eRank == false) {
			uiRank.bestAnimal = in_score._bestAnimal;
		}
		uiRank.bestAnimalLevel = in_score._bestAnimalLevel;



		if( eRank == true ) {
			uiRank._userMessage = in_score._comment;
			uiRank.transform.localPosition = Vector3.down * 130f * in_index;
			uiRank._profile = in_score._user;
            // Event-friend rows take their index from the member number and skip the best-animal
            // field.
            uiRank._eventFriendsIdx = System.Convert.ToInt32(in_score._user._memberNo);
			uiRank.rankEF = eRank;
		}
		else
		{
			// 프로필 메시엔 게임 정보 요청이 있기때문에 알바들은 제외 한다. [950]
			if( in_score._reveiveClover )
			{
				// _mid is assigned only for scores flagged _reveiveClover.
				uiRank._mid = in_score._user._mid;
			}
			
			uiRank._userMessage = in_score._comment;
			uiRank.transform.localPosition = Vector3.down * 130f * in_index;
			uiRank.myRank = myRank;
			uiRank._profile = in_score._user;
		}

		// Grade display rules. Score 0 or below shows "-" when the row has a grade label. Grade -1
		// shows "0". Grade 1 keeps the prefab's medal, grades 2 and 3 switch the medal sprite, and
		// all other grades show the number with the medal removed.
		if (in_score._score <= 0) {
			if (uiRank.textGrade != null) {
				uiRank.textGrade.text = "-";
				Destroy(uiRank.textureMedal.gameObject);
			}
		} else if (in_score._grade == -1) {
			uiRank.textGrade.text = "0";
			Destroy(uiRank.textureMedal.gameObject);
		} else if (in_score._grade == 1) {
			uiRank.textGrade.text = "1";
		} else if (in_score._grade == 2) {
			uiRank.textureMedal.spriteName = "2nd";
			uiRank.textGrade.text = "2";
		} else if (in_score._grade == 3) {
			uiRank.textureMedal.spriteName = "3rd";
			uiRank.textGrade.text = "3";
		} else {
			uiRank.textGrade.text = in_score._grade.ToString();
			Destroy(uiRank.textureMedal.gameObject);
		}

		if (in_score._score > 0) {
			// "#,#" groups digits. This branch runs only for positive scores, which would
			// otherwise format as an empty string.
			uiRank.textScore.text = in_score._score.ToString("#,#");
		} else {
			uiRank.textScore.text = "NO SCORE";
		}

	}

	/// <summary>
	/// Starts true so Update cannot add the invite row before LoadItem has filled the queues.
	/// LoadItem sets it false, and Update sets it true again after adding the row once.
	/// </summary>
	bool _makeItemInvite = true;

	/// <summary>
	/// Fills _scoreListUp and _scoreListDown from either the event-friend list or the game score
	/// list. It also backfills missing extra data, adds zero rows for friends with no score, and
	/// tops the lower queue up to four rows.
	/// </summary>
	void LoadItem()
	{
        // In event-friend mode, the event-friend score list is cleared and rebuilt before use.
        if( Global._efriends ) {
            DataManager._instance._efScoreList.Clear();
            DataManager._instance.EventFriendsAdd();
        }

		bool animalDataNull = false;
		// When the player's own extra data is null or empty, it is copied from the matching member
		// in the all-scores list.
		if (DataManager._instance._myGameScore._extraData == null) {
			animalDataNull = true;
		} else if (DataManager._instance._myGameScore._extraData.Length == 0) {
			animalDataNull = true;
		}
		if (animalDataNull) {
			foreach (GameScore item in DataManager._instance._gameScoreListAll) {
				if (DataManager._instance._myGameScore._user._memberNo == item._user._memberNo) {
					DataManager._instance._myGameScore.SetExdataInfo(item._extraData);
					break;
				}
			}
		}

		int mainAnimal = 0;
		
		// The main animal is the first animal in display order with an upgrade above 0. If none
		// has one, the stored best animal is left unchanged.
		foreach (AnimalInfo item in Global.instanse._animalLevelDataOrder) {
			if (item._upgrade > 0) {
				mainAnimal = (int)item._type;
				break;
			}
		}
		if (mainAnimal > 0) {
			DataManager._instance._myGameScore._bestAnimal = (BlockType)mainAnimal;
		}

		int grade = DataManager._instance._myGameScore._grade;
		int viewOrder = DataManager._instance._myGameScore._viewOrder;
        

		// Unranked player (grade 0): the last list entry goes to the lower queue and the rest to
		// the upper queue. Then the placeholder, if any, and the player's own score are appended.
		// With 5 entries, 0 to 3 go up and 4 goes down.
		if (grade == 0) {
			//--
            if (Global._efriends) {
                if (DataManager._instance._efScoreList.Count > 0) {
                    _scoreListDown.Add(DataManager._instance._efScoreList[DataManager._instance._efScoreList.Count - 1]);
                }
                for (int i = 0; i < DataManager._instance._efScoreList.Count - 1; i++) {
                    _scoreListUp.Add(DataManager._instance._efScoreList[i]);
                }
            } else {
                if (DataManager._instance._gameScoreList.Count > 0) {
                    _scoreListDown.Add(DataManager._instance._gameScoreList[DataManager._instance._gameScoreList.Count - 1]);
                }
                for (int i = 0; i < DataManager._instance._gameScoreList.Count - 1; i++) {
                    _scoreListUp.Add(DataManager._instance._gameScoreList[i]);
                }
            }

			// A grade -1 placeholder row is added when the player has a best score but
			// _maxRecordCnt is 0.
			if (Global._myBestScore > 0 && Global._maxRecordCnt == 0) {
				GameScore tempScore = new GameScore();
				tempScore._grade = -1;
				tempScore._user = DataManager._instance._myGameScore._user;
				_scoreListDown.Add(tempScore);
			}
			_scoreListDown.Add(DataManager._instance._myGameScore);
		} else {

            // Ranked player: each entry is compared by viewOrder. Entries more than one place
            // above go up, and everything else goes down. With own viewOrder 5, orders 1 to 3 go
            // up while 4, 5 and later go down, so the row just above is built with the first
            // batch.
            if (Global._efriends) {
                for (int i = 0; i < DataManager._instance._efScoreList.Count; i++) {
                    if (viewOrder == DataManager._instance._efScoreList[i]._viewOrder) {
                        if (Global._myBestScore > 0 && Global._maxRecordCnt == 0) {
                            GameScore tempScore = new GameScore();
                            tempScore._grade = -1;
                            tempScore._user = DataManager._instance._myGameScore._user;
                            _scoreListDown.Add(tempScore);
                        }
                    }
                    if (viewOrder == DataManager._instance._efScoreList[i]._viewOrder) {
                        _scoreListDown.Add(DataManager._instance._efScoreList[i]);
                    } else if ((viewOrder - 1) > DataManager._instance._efScoreList[i]._viewOrder) {
                        _scoreListUp.Add(DataManager._instance._efScoreList[i]);
                    } else {
                        _scoreListDown.Add(DataManager._instance._efScoreList[i]);
                    }
                }

            } else {
                for (int i = 0; i < DataManager._instance._gameScoreList.Count; i++) {

                    if (viewOrder == DataManager._instance._gameScoreList[i]._viewOrder) {
                        if (Global._myBestScore > 0 && Global._maxRecordCnt == 0) {
                            GameScore tempScore = new GameScore();
                            tempScore._grade = -1;
                            tempScore._user = DataManager._instance._myGameScore._user;
                            _scoreListDown.Add(tempScore);
                        }
                    }
                
                    if (viewOrder == DataManager._instance._gameScoreList[i]._viewOrder) {
                        _scoreListDown.Add(DataManager._instance._gameScoreList[i]);
                    } else if ((viewOrder - 1) > DataManager._instance._gameScoreList[i]._viewOrder) {
                        _scoreListUp.Add(DataManager._instance._gameScoreList[i]);
                    } else {
                        _scoreListDown.Add(DataManager._instance._gameScoreList[i]);
                    }
                }
            }
		}

		//-- 싸울아비 정보 로드
		foreach (UserProfile temp1 in DataManager._instance._friendsProfileList) {
			bool skip = false;
            if (Global._efriends) {
                foreach (GameScore temp2 in DataManager._instance._efScoreList) {
                    if (temp1._memberNo == temp2._user._memberNo) {

                        bool data_null = false;
                        if (temp2._extraData == null) {
                            data_null = true;
                        } else if (temp2._extraData.Length == 0) {
                            data_null = true;
                        }
                        if (data_null) {
                            foreach (GameScore item in DataManager._instance._gameScoreListAll) {
                                if (temp1._memberNo == item._user._memberNo) {
                                    temp2.SetExdataInfo(item._extraData);
                                    break;
                                }
                            }
                        }

                        skip = true;
                        break;
                    }
                }
            } else if( Global._efriends ) {
                foreach (GameScore temp2 in DataManager._instance._efScoreList) {
                    if (temp1._memberNo == temp2._user._memberNo) {

                        bool data_null = false;
                        if (temp2._extraData == null) {
                            data_null = true;
                        } else if (temp2._extraData.Length == 0) {
                            data_null = true;
                        }
                        if (data_null) {
                            foreach (GameScore item in DataManager._instance._gameScoreListAll) {
                                if (temp1._memberNo == item._user._memberNo) {
                                    temp2.SetExdataInfo(item._extraData);
                                    break;
                                }
                            }
                        }

                        skip = true;
                        break;
                    }
                }
            } else {
                foreach (GameScore temp2 in DataManager._instance._gameScoreList) {
                    if (temp1._memberNo == temp2._user._memberNo) {

                        bool data_null = false;
                        if (temp2._extraData == null) {
                            data_null = true;
                        } else if (temp2._extraData.Length == 0) {
                            data_null = true;
                        }
                        if (data_null) {
                            foreach (GameScore item in DataManager._instance._gameScoreListAll) {
                                if (temp1._memberNo == item._user._memberNo) {
                                    temp2.SetExdataInfo(item._extraData);
                                    break;
                                }
                            }
                        }

                        skip = true;
                        break;
                    }
                }
            }

			if (skip == false) {
				GameScore tempScore = new GameScore();
				tempScore._score = 0;
				tempScore._grade = 0;
				tempScore._user = temp1;
				tempScore._bestAnimal = BlockType.none;

				foreach (GameScore item in DataManager._instance._gameScoreListAll) {
					if (temp1._memberNo == item._user._memberNo) {
						tempScore.SetExdataInfo(item._extraData);
						break;
					}
				}

				_scoreListDown.Add(tempScore);
			}
		}

		// 창 크기보다 아이템이 적으면 스슥 올려서 채운다.
		if (_scoreListDown.Count < 4) {
			if (_scoreListUp.Count > 0 && _scoreListDown.Count < 4) {
				GameScore gsUp = _scoreListUp[_scoreListUp.Count - 1];
				_scoreListDown.Insert(0, gsUp);
				_scoreListUp.Remove(gsUp);
			}
			if (_scoreListUp.Count > 0 && _scoreListDown.Count < 4) {
				GameScore gsUp = _scoreListUp[_scoreListUp.Count - 1];
				_scoreListDown.Insert(0, gsUp);
				_scoreListUp.Remove(gsUp);
			}
			if (_scoreListUp.Count > 0 && _scoreListDown.Count < 4) {
				GameScore gsUp = _scoreListUp[_scoreListUp.Count - 1];
				_scoreListDown.Insert(0, gsUp);
				_scoreListUp.Remove(gsUp);
			}
			if (_scoreListUp.Count > 0 && _scoreListDown.Count < 4) {
				GameScore gsUp = _scoreListUp[_scoreListUp.Count - 1];
				_scoreListDown.Insert(0, gsUp);
				_scoreListUp.Remove(gsUp);
			}
		}

		_makeItemInvite = false;
	}

	/// <summary>
	/// These caches start at -1 so the first Update always applies the clover timer, clover count
	/// and FP point display.
	/// </summary>
	int _cloverChargeLeftTime_ = -1;
	int _cloverCount_ = -1;
	int _fpPoint_ = -1;

	/// <summary>
	/// Public set of hidden rows. Update reactivates each row once its world y falls within plus or
	/// minus 1.9 and then drops it from the set.
	/// </summary>
	public HashSet<GameObject> _itemHideSet = new HashSet<GameObject>();

	void Update()
	{
		// Nothing updates until the data manager has loaded, the same gate Start waits on.
		if (!DataManager._instance._isDataManagerInfoLoaded) {
			return;
		}

		//-- 교신 블링크

		if (_sMessagCount != Global._messagCount) {
			_sMessagCount = Global._messagCount;
			if (Global._messagCount > 0) {
				_textMessageCount.gameObject.active = true;
				_spriteMessageCount.active = true;
				_textMessageCount.text = Global._messagCount.ToString();
			} else {
				_textMessageCount.gameObject.active = false;
				_spriteMessageCount.active = false;
			}
		}

		//-- Item Make
		if (_scoreListDown.Count > 0) {
			// Rows needed below = ceil(grid y / 130) + 5. At y = 260 that is 7, so with 5 built,
			// rows 5 and 6 are made from the front of the lower queue.
			int index = Mathf.CeilToInt(_gridTransform.localPosition.y / 130f) + 5;
			if (index > _showItemCountDown) {
				for (int i = 0; i < (index - _showItemCountDown); i++) {
					if (_scoreListDown.Count > 0) {
						MakeItem(_scoreListDown[0], _showItemCountDown + i);
						_scoreListDown.RemoveAt(0);
					}
				}
				_showItemCountDown = index;
			}
		}

		if (_scoreListUp.Count > 0) {
			// Rows needed above = -floor(grid y / 130) + 1. At y = -300, floor is -3, giving 4.
			// Rows are built at -1, -2 and so on from the end of the upper queue.
			int index = -Mathf.FloorToInt(_gridTransform.localPosition.y / 130f) + 1;


			if (index > _showItemCountUp) {
				for (int i = 0; i < (index - _showItemCountUp); i++) {
					if (_scoreListUp.Count > 0) {
						MakeItem(_scoreListUp[_scoreListUp.Count - 1], -_showItemCountUp - i - 1);
						_scoreListUp.RemoveAt(_scoreListUp.Count - 1);
					}
				}
				_showItemCountUp = index;
			}
		}

		// Once the lower queue is empty, the invite row is added a single time, one slot below the
		// deepest row index.
		if( _scoreListDown.Count <= 0 ) {
			if( !_makeItemInvite ) {
				_makeItemInvite = true;
				GameObject go = NGUITools.AddChild(_grid.gameObject, _inviteItemPrefab);
				go.transform.localPosition = Vector3.down * 130f * (minIndex + 1);
			}
		}


		// Below five clovers, the refill timer is polled each frame. The clover refresh and
		// display run only when the remaining seconds change.
		if (Global._cloverCount < 5) {
			int lt = Global.LeftTime(Global._cloverTimer);
			if (_cloverChargeLeftTime_ != lt) {
				Global.instanse.RefleshClover();
				_cloverChargeLeftTime_ = lt;
				CloverInfoApply();
			}
		}

		if (_cloverCount_ != Global._cloverCount) {
			_cloverCount_ = Global._cloverCount;
			CloverInfoApply();
		}

		if (_fpPoint_ != Global._FPoint) {
			_fpPoint_ = Global._FPoint;
			_fpPoint.text = Global._FPoint.ToString();
		}

		// The flag set by RefleshCloverButtonState is handled on the next frame by calling Reflesh
		// on every ItemRank child of the grid.
		if (_bRefleshCloverButtonState) {
			_bRefleshCloverButtonState = false;
			for (int i = _grid.transform.GetChildCount() - 1; i >= 0; --i) {
				ItemRank item = _grid.transform.GetChild(i).GetComponent<ItemRank>();
				if (item != null) {
					item.Reflesh();
				}
			}
		}


		// Matches are collected first and removed afterwards, because removing from a HashSet
		// while enumerating it throws.
		List<GameObject> _deleteList = new List<GameObject>();
		foreach (GameObject go in _itemHideSet) {
			if (go.transform.position.y <= 1.9f && go.transform.position.y >= -1.9f) {
				_deleteList.Add(go);
			}
		}
		foreach (GameObject go in _deleteList) {
			_itemHideSet.Remove(go);
			go.SetActiveRecursively(true);
		}

        // 이벤트가 끝났으면 끄기
        if (Global.LeftTime(Global._attendClosetime) < 0) {
            // Hides the attendance button once its event's remaining time has gone negative.
            _btnAttendance.SetActive(false);
        }
	}

	bool _bRefleshCloverButtonState = false;

	/// <summary>
	/// Requests a refresh of every rank row on the next Update instead of doing it immediately.
	/// </summary>
	public void RefleshCloverButtonState()
	{
		_bRefleshCloverButtonState = true;
	}

	/// <summary>
	/// A guest is sent to the login window instead of the invite window. BtnGift below uses the
	/// same rule.
	/// </summary>
	void BtnInvite()
	{
        if( !startWorkEnd ) {
            return;
        }
        if( PopupBase.sDepthCount != 0 ) {
            return;
        }
		if (DataManager._instance._isGuestLogin) {
			TopUIManager.instance.OpenLoginLine();
		} else {
			TopUIManager.instance.OpenInviteWindow();
		}
	}

	void BtnGift()
	{
		if (!startWorkEnd) {
			return;
		}
		if (PopupBase.sDepthCount != 0) {
			return;
		}

		if (DataManager._instance._isGuestLogin) {
			TopUIManager.instance.OpenLoginLine();
		} else {
			TopUIManager.instance.OpenGiftWindow();
		}
	}

	/// <summary>
	/// Opens the summer event window only while one of the summer event counts is positive.
	/// </summary>
	void BtnFpEvent()
	{
		if (!startWorkEnd) {
			return;
		}

		if (Global._summerEventRabbit > 0 || Global._summerEventBear > 0) {
			TopUIManager.instance.OpenPopupSummorEvent();
		}
    }

    public UITexture _btnCollectionEventTexture;

	public GameObject _btnInvite;

    public UIButtonPoko _btnMuseum;
    public UISprite _btnReadyBg;
    public UITexture _btnBossImg;

    /// <summary>
    /// Only BtnMuseum and BtnReady check this flag.
    /// </summary>
    public bool _isStart = false;

	public GameObject _showBossBattle;
	public GameObject _noShowBossBattle;
	public GameObject _btnWorldCup;

    // Freeze suggestion solution 2014.12.15
    public GameObject _btnAttendance;

	public UISprite _inviteEvent;

	public UISprite _fpAnimalEvent;

	public BoxCollider _collFpAnimalEvent;

    public GameObject _eventAnimal;
    public GameObject _eventMuseum;

    public UISprite[] _btnBackground;
    public UILabel _title;

    public GameObject _imgFreebossKey;

    public UITexture _btnAttendanceEventTexture;


	/// <summary>
	/// Returns early if the world cup window is already open, so it never opens twice.
	/// </summary>
	void BtnWorldCup()
	{
		if (PopupWorldCup._instance != null) {
			return;
		}
		TopUIManager.instance.OpenWorldCupWindow();
	}
}
