/*
 * Boots the game session and holds its shared data. A single persistent DataManager logs in
 * through HSPCore and loads the player's profile, friends and friend rankings. It then pulls the
 * server time, a version manifest and encrypted XML tables (notices, animals, story book, strings,
 * enemies, monsters, level tuning) and copies them into Global. Its Start coroutine runs these
 * steps in a fixed order, advancing the static _state and waiting on boolean flags that the HSP
 * callbacks and CommandManager delegates flip; the user login must follow the table loads because
 * it reads them. After the tables it sends the login or join command, uploads a stored error log,
 * settles the previous ranking reward, runs attendance and event-friend scoring, and sets
 * _isDataManagerInfoLoaded.
 */
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System;
using System.IO;
using JsonFx.Json;
using UnityEngine;

/// <summary>
/// Reply of gettime.php, read by JsonReader in CommandDelegate_GetTime: ts resets the game clock,
/// and a non-empty url moves the CDN and timeline addresses.
/// </summary>
public class Protocol_GetTime
{
    public int ts;
    public string url;
}

/// <summary>
/// One entry of the listcloverx.php reply; CommandDelegate_SendCloverInfo keys local storage by
/// fsno and stores ts plus 3600.
/// </summary>
public class Protocol_SendedClover_
{
    public long fsno;
    public int ts;
}

/// <summary>
/// Wrapper for the listcloverx.php reply; data may be null, which the delegate checks before
/// looping.
/// </summary>
public class Protocol_SendedClover
{
    public Protocol_SendedClover_[] data;
}

/// <summary>
/// One animal record from the login reply. It is matched against each AnimalInfo whose _type cast
/// to int equals ano; upg becomes _upgrade, and slot becomes _slot only when it is below the slot
/// count.
/// </summary>
public class Protocol_AnimalList_
{
    public int ano;
    public int upg;
    public int slot;
}

/// <summary>
/// One boss monster record from the login reply. Its position in the list selects the _monsterData
/// entry, and upg is applied only when bno does not exceed Global._bossCount.
/// </summary>
public class Protocol_BossMonsterList_
{
    public int bno;
    public int upg;
}

/// <summary>
/// Collection event status inside the login reply; when several arrive, the values of the last one
/// are what end up in Global.
/// </summary>
public class Protocol_CollectionEventStatus
{
    public int ceventcount;
    public int iscevent;
    public int ceventitem;
}

/// <summary>
/// Reward tier for the collection event. It is copied field by field into CollectionEventProperty
/// only when the status reports the event as active.
/// </summary>
public class Protocol_CollectionEventProperty
{
    public int ceventendpoint;
    public int ceventrewardtype;
    public int ceventrewarevalues;
}

/// <summary>
/// Reply of getattendbook.php. continuecount is kept raw in Global._realContinuecount and capped at
/// continuelimit in Global.continuecount, and the three lists are copied into Global's attendance
/// lists.
/// </summary>
public class Protocol_AttendCheck
{
    public int todayfirst;
    public int continuecount;
    public int continuelimit;
    public int closetime;
    public List<AttendCheck_DayData> daydata;
    public List<AttendCheck_RewardData> rwddata;
    public List<AttendCheck_BonusData> bonusdata;
}

/// <summary>
/// Single persistent MonoBehaviour that is also the callback target for HSP login, account mapping,
/// friend query, ranking and profile requests. Each result lands in one of the On... methods below
/// and sets a flag that Start polls.
/// </summary>
public class DataManager : MonoBehaviour, HSPCore.HSPLoginCB, HSPCore.HSPRequestMappingToAccountCB, HSPLine.HSPQueryLineFriendsCB, HSPRanking.HSPQueryScoresByScopeCB, HSPRanking.HSPLoadRankingCB, HSPMyProfile.HSPLoadMyProfileCB
{
    /// <summary>
    /// Set by the first Awake; any later instance destroys itself, so other code reaches the
    /// manager through this field.
    /// </summary>
    static public DataManager _instance = null;
    static public string _appVersion = "2.2.1";
    /// <summary>
    /// Loading stage seen by the rest of the game; in the Load scene something else must move it to
    /// eHSPLogin before Start continues.
    /// </summary>
    static public DataLoadState _state = DataLoadState.eNone;
    /// <summary>
    /// Remembers across reboots that the last successful login had an authorized account, so
    /// OnLogin can reboot once when a later login comes back unauthorized.
    /// </summary>
    static bool IsAccountAuthorized = false;

    /// <summary>
    /// Game time recorded when the app pauses; it stays zero until the first pause, which keeps the
    /// resume reboot check off.
    /// </summary>
    static int _focusTime = 0;
    /// <summary>
    /// Set during a resume when the idle-time reboot fires, so the same resume skips the re-login
    /// branch.
    /// </summary>
    static public bool reboot = false;

    /// <summary>
    /// Raised by CommandDelegate_AttendCheck and cleared by Start once seen, so a later AttendCheck
    /// call can be awaited the same way.
    /// </summary>
    static public bool _attendCheck = false;

    public long editModeUserMID = 4105000000132072L;
    
    /// <summary>
    /// Page size for friend and ranking queries; a page of this many scores triggers the request
    /// for the next page.
    /// </summary>
    private const int QueryCountMax = 50;
    /// <summary>
    /// Counts friend profiles received across pages; it is reset only when a failed query restarts
    /// paging.
    /// </summary>
    private int _allFriendCount = 0;
    
    /// <summary>
    /// Notice table filled by Start: slot 0 holds the built-in opening notice, and slots 1 to n
    /// mirror the version manifest's notice list.
    /// </summary>
    public XML_Notice[] notice;
    
    /// <summary>
    /// Profile of the signed-in member, filled by OnMyProfileLoad; OnScoresReceive attaches the
    /// player's weekly and all-time scores to it.
    /// </summary>
    [System.NonSerialized]
    public UserProfile _myProfile = new UserProfile();
    [System.NonSerialized]
    public GameScore _myGameScore = new GameScore();
    /// <summary>
    /// Replaced by the HSP ticket once the profile has loaded.
    /// </summary>
    [System.NonSerialized]
    public string _ticket = "tt";
    /// <summary>
    /// Friends whose member number is not -1; OnScoresReceive matches friend scores only against
    /// this list.
    /// </summary>
    [System.NonSerialized]
    public List<UserProfile> _friendsProfileList = new List<UserProfile>();
    /// <summary>
    /// Friends reported with member number -1, kept apart as invite candidates.
    /// </summary>
    [System.NonSerialized]
    public List<UserProfile> _inviteFriendsProfileList = new List<UserProfile>();
    /// <summary>
    /// Weekly (STATEMENT period) friend scores; SortRanking assigns their grades.
    /// </summary>
    [System.NonSerialized]
    public List<GameScore> _gameScoreList = new List<GameScore>();
    /// <summary>
    /// All-time friend scores, filled while totalRanking is true.
    /// </summary>
    [System.NonSerialized]
    public List<GameScore> _gameScoreListAll = new List<GameScore>();
    /// <summary>
    /// Previous-period scores; Start clears this list and requests a reward only when the previous
    /// query leaves it empty.
    /// </summary>
    [System.NonSerialized]
    public List<GameScore> _gameLastScore = new List<GameScore>();

    /// <summary>
    /// Raw animal and boss lists from the last login reply.
    /// </summary>
    [System.NonSerialized]
    public List<Protocol_AnimalList_> sAnimalData;
    [System.NonSerialized]
    public List<Protocol_BossMonsterList_> sBossMonsterData;

    /// <summary>
    /// Ranking handle from OnRankingLoad; every later score query goes through it, so those calls
    /// need the ranking loaded first.
    /// </summary>
    [System.NonSerialized]
    public HSPRanking _leaderBoardInfo = null;
    [System.NonSerialized]
    public bool _isMyLogin = false;
    /// <summary>
    /// Set when login succeeds without an authorized account; guests skip friend loading, the
    /// previous-ranking reward and attendance.
    /// </summary>
    [System.NonSerialized]
    public bool _isGuestLogin = false;
    [System.NonSerialized]	
    public bool _isMyProfileLoaded = false;
    [System.NonSerialized]	
    public bool _isFriendsProfileLoaded = false;
    /// <summary>
    /// Consecutive failed friend queries; reaching 3 shows the friend-list error.
    /// </summary>
    private int retryFriendsProfileLoad = 0;
    [System.NonSerialized]	
    public bool _isRankingLoaded = false;
    /// <summary>
    /// Consecutive failed score queries; reaching 5 shows the score-list error.
    /// </summary>
    private int retryRankingLoad = 0;
    /// <summary>
    /// Last flag of Start, set only after every loading step has finished.
    /// </summary>
    [System.NonSerialized]	
    public bool _isDataManagerInfoLoaded = false;	
    /// <summary>
    /// True when this run created the account through join_20140923.php; it suppresses the
    /// previous-ranking reward check.
    /// </summary>
    [System.NonSerialized]
    public bool firstJoin = false;

	// Cherry Count
    [System.NonSerialized]
    public int _currCloverCount = Global._cloverCount;
    /// <summary>
    /// This counter and its neighbours copy the matching Global value once, when the component is
    /// created; later changes to Global do not reach them.
    /// </summary>
    [System.NonSerialized]
    public int _currGemCount = Global._gemCount;
    [System.NonSerialized]
    public int _currCherry = Global._allCherryCount;

    [System.NonSerialized]
    public int _currLevel = Global._level;
    [System.NonSerialized]
    public int _currExp = Global._userExp;

    /// <summary>
    /// Maintenance flag and app version, copied from the level table near the end of the table
    /// loads.
    /// </summary>
    [System.NonSerialized]
    public bool _isInspection = false;
    [System.NonSerialized]
    public string _inspectingAppVersion = string.Empty;
	
    /// <summary>
    /// Loading overlay prefab, loaded in Awake and instantiated by ShowLoading.
    /// </summary>
    private GameObject reUIRootLoading = null;

    /// <summary>
    /// Component created in Start on its own GameObject and initialised with the player's member
    /// number.
    /// </summary>
    [System.NonSerialized]
    public LGLANUnityBehavior mBehavior;

    /// <summary>
    /// Separate callback objects for previous-period and member-list queries, so their results do
    /// not pass through OnScoresReceive.
    /// </summary>
    private HSPLastRanking lastRank = new HSPLastRanking();
    private ExRefleshRanking exRefleshRank = new ExRefleshRanking();

    [System.NonSerialized]
    public List<GameScore> _efScoreList = new List<GameScore>();
    
    /// <summary>
    /// Orders _animalLevelDataOrder after the animal table has been copied.
    /// </summary>
    AnimalInfoComparer animalComparer = new AnimalInfoComparer();

    [System.NonSerialized]
    public GameScoreComparer orderComparer = new GameScoreComparer();

    /// <summary>
    /// Set to true by OnIdpIDMap whatever the outcome, so a caller of RequestMappingToAccount can
    /// stop waiting.
    /// </summary>
    public bool isRequestMappingToAccount = false;
    /// <summary>
    /// Pages of friends requested so far; OnFriendsReceive uses it both for the next offset and for
    /// the stop test.
    /// </summary>
    private int lineFriendsCallCount = 0;
    [System.NonSerialized]
    public bool lastRanking = false;
    /// <summary>
    /// Set only by a successful gettime.php reply; Start waits on it before loading any table.
    /// </summary>
    private bool time_result = false;

    /// <summary>
    /// Shared MD5 instance used to turn image URLs into cache file names.
    /// </summary>
    static private MD5CryptoServiceProvider _hash = new MD5CryptoServiceProvider();

    /// <summary>
    /// Keeps a single instance: a second DataManager destroys its whole GameObject at once, so its
    /// own Start never runs.
    /// </summary>
    void Awake()
    {
        if (_instance != null)
        {
            DestroyImmediate(gameObject);
            return;
        }

        // Resets the stage before Start begins polling it.
        _state = DataLoadState.eNone;
        _instance = this;
        // Survives scene loads so the data and the HSP callbacks stay reachable.
        DontDestroyOnLoad(this);

		// Prefab for ShowLoading, loaded once here.
		reUIRootLoading = Resources.Load("Prefab/UIRootLoading") as GameObject;
    }

    /// <summary>
    /// Removes a loading overlay still on screen; ShowLoading creates it as a separate root object,
    /// so it is not destroyed along with this one.
    /// </summary>
    void OnDestroy()
    {
        if (objLoading != null)
        {
            Destroy(objLoading);
        }
    }

    /// <summary>
    /// Set once the event-friend scores are settled, either by the setvfwin.php reply or directly
    /// by EventFriends; Start waits on it.
    /// </summary>
    private bool eventFriendsInfo = false;
    /// <summary>
    /// Reply to setvfwin.php. Success clears Global._efRefresh so the scores are not recomputed;
    /// any other result leaves the flag false and Start keeps waiting.
    /// </summary>
    IEnumerator CommandDelegate_EventFriendsInfo(int in_result, string in_data)
    {
        if (in_result == 1)
        {
            Global._efRefresh = 0;
            eventFriendsInfo = true;
        }

        yield return null;
    }
    
    private bool sendCloverInfo = false;
    /// <summary>
    /// Reply to listcloverx.php, which Start requests only while no Clover_List key is saved.
    /// </summary>
    IEnumerator CommandDelegate_SendCloverInfo(int in_result, string in_data)
    {
        if (in_result == 1)
        {
            Protocol_SendedClover clover = JsonReader.Deserialize<Protocol_SendedClover>(in_data);
            if (clover.data != null)
            {
                for (int ii = 0; ii < clover.data.Length; ii++)
                {
                    // Each record only ever raises the saved value: with ts 1000 and 4000 stored,
                    // the key becomes 4600, while a stored 5000 stays.
                    int beforeTs = SaveManager.GetInt("Clover_" + clover.data[ii].fsno, 0);
                    if (beforeTs < clover.data[ii].ts + 3600)
                    {
                        SaveManager.SetInt("Clover_" + clover.data[ii].fsno, clover.data[ii].ts + 3600);
                    }
                }
            }

        }
        // Marked even when the reply failed, so Start skips this request while the key exists.
        SaveManager.SetInt("Clover_List", 1);
        SaveManager.Save();
        sendCloverInfo = true;
        yield return null;
    }

    /// <summary>
    /// 0 until login_20140923.php or join_20140923.php answers; Start branches on 1 (user loaded)
    /// and -10.
    /// </summary>
    private int login_result = 0;
    /// <summary>
    /// Shared by the login and join commands. On result 1 it copies the user record into Global and
    /// rebuilds boss upgrades, collection-event data and animal slots; any result goes into
    /// login_result. It reads the story book pages, boss and monster lists, animal data and
    /// maxBlockLevel loaded earlier, so it must not run before those loads.
    /// </summary>
    IEnumerator CommandDelegate_Login(int in_result, string in_data)
    {
        
        if (in_result == 1)
        {
            Protocol_user user = JsonReader.Deserialize<Protocol_user>(in_data);
            
            // キュートはちみつ
            Global._allCherryCount = user.coin;
            Global._gemCount = user.jewel;
            
            // レベル
            Global._level = user.lev;
            
            // 経験値
            Global._userExp = user.exp;
            
            // Clamps to the table's maximum: blev 12 with a maximum of 10 gives 10.
            Global._userUpgrade = Mathf.Min(user.blev, Global.maxBlockLevel);

            Global._cloverCount = user.clover;
            Global._cloverTimer = user.cloverts;
            Global._FPoint = user.fp;
            // At most three animal slots; negative values become 0.
            Global._slotCount = Mathf.Clamp(user.scnt, 0, 3);
            Global._messagCount = user.msgcnt;
            // The boss kill level cannot exceed the number of boss entries kept after the enemy
            // table trimmed _bossData.
            Global._bossKillLevel = Mathf.Min(user.mlev, Global.instanse._bossData.Count);

            // dmtype packs two values. For dmtype of 0 or more, the low three digits are the
            // mission type and the rest is the target: 25003 gives type 3 and target 25. A
            // negative dmtype is kept whole as the type.
            if (user.dmtype < 0)
            {
                Global._dailyMissionType = (int)user.dmtype;
            }
            else
            {
                Global._dailyMissionType = (int)(user.dmtype % 1000);
            }
            Global._dailyMissionTime = user.dmts;
            // Integer division, so a negative dmtype above -1000 gives a target of 0.
            Global._dailyMissionTarget = user.dmtype / 1000;
            Global._dailyMissionCount = user.dmcount;
            Global._dailyMissionCountOld = Global._dailyMissionCount;

            Global._freeItem[0] = user.f1;
            Global._freeItem[1] = user.f2;
            Global._freeItem[2] = user.f3;
            Global._freeItem[3] = user.f4;
            Global._freeItem[4] = user.f5;
            Global._freeItem[5] = user.f6;
            Global._freeItem[6] = user.f7;
            Global._freeItem[7] = user.f8;
            Global._freeItem[8] = user.f9;
            Global._freeItem[9] = user.f10;

            Global._wreward_ts = user.wreward;

            Global._djspin = user.djspin;
            Global._storyBookPage = user.mpage;
            Global._storyBookPiece = user.mpiece;
            // The saved page is clamped into the book's page range before its piece count caps
            // _storyBookPiece; page 99 in a 5-page book reads page 4.
            XML_Page page = Global._storyBookData._pages[Mathf.Clamp(Global._storyBookPage, 0, Global._storyBookData._pages.Length - 1)];
            if (Global._storyBookPiece > page._piece.Length)
            {
                Global._storyBookPiece = page._piece.Length;
            }
            Global._storyBookTime = user.mts;
            Global._storyBookProgress = user.mprog;

            //スコアアイテム
            Global._spinItem_playCount = user.spoint;
            Global._beforeBestScore = Global._myBestScoreDefault;

            // レビュー　ランキング
            Global._freview = user.freview;
            Global._dreward = user.dreward;
            Global._wreward = user.wreward;
            Global._maxRecordCnt = user.maxrecordcnt;

            // アカウント認証バナー
            Global._baccount = user.baccount;

            // 週が替わるタイミングか
            Global._changeweek = user.changeweek;

            // The three stored event-friend scores, which EventFriends uses by position when no
            // refresh is requested.
            Global.instanse._fScore = new int[] { user.fscore1, user.fscore2, user.fscore3 };
            Global._efRefresh = user.refresh_vf;

            // ボス
            Global._dailyPlayCount = user.dplaycnt;
            Global._bossSlot = user.bossslot;
            Global._bossBlockLevel = user.bblev;
            Global._bossKeyCount = user.bosskeycnt;
            Global._bossCount = user.bossnumcnt;
            Global._bossAtk = user.bossatk;
            Global._freeBossKeyTimer = user.freebosskeyts;

            // Boss records are applied by list position, so the reply must not list more bosses
            // than _monsterData holds. An entry changes its monster's _upgrade only when bno <=
            // Global._bossCount.
            sBossMonsterData = user.bossdata;
            int bossMonsterCount = 0;
            foreach (var monster in sBossMonsterData)
            {
                if (monster.bno <= Global._bossCount)
                {
                    Global.instanse._monsterData[bossMonsterCount]._upgrade = monster.upg;
                }
                bossMonsterCount++;
            }
            Global._bossHP = user.bosshp;
            Global._bossPrevHp = Global._bossHP;


            // Every status entry overwrites the same Global fields, so the last one wins; an empty
            // list leaves the previous values.
            foreach (var collectionEventState in user.ceventstatus)
            {
                Global._cEventCount = collectionEventState.ceventcount;
                Global._isCevent = collectionEventState.iscevent;
                Global._cEventItemType = collectionEventState.ceventitem;
            }

            List<Protocol_CollectionEventProperty> collEventList = new List<Protocol_CollectionEventProperty>();
            // Event properties are rebuilt only while the event is active; otherwise the previous
            // list in Global is left as it is.
            if (Global._isCevent > 0)
            {
                collEventList = user.ceventproperty;
                Global.instanse._collectionEventpry = new List<CollectionEventProperty>();
                foreach (var colleEventPrty in collEventList)
                {
                    int collePoint = colleEventPrty.ceventendpoint;
                    int colleType = colleEventPrty.ceventrewardtype;
                    int colleValue = colleEventPrty.ceventrewarevalues;
                    CollectionEventProperty data = new CollectionEventProperty();
                    data.ceventendpoint = collePoint;
                    data.ceventrewardtype = colleType;
                    data.ceventrewarevalues = colleValue;
                    Global.instanse._collectionEventpry.Add(data);
                }
            }

            // A boss HP of -1 together with a zero boss count sets _isSuppFree; this method only
            // ever sets it to true.
            if (user.bosshp == -1 && user.bossnumcnt == 0)
            {
                Global._isSuppFree = true;
            }

            // どうぶつ
            sAnimalData = user.data;
            // All slots and animals are reset before the server list is applied, so an animal
            // missing from the reply ends with upgrade 0 and no slot.
            for (int i = 0; i < Global.instanse._animalSlotData.Length; i++)
            {
                Global.instanse._animalSlotData[i]._index = -1;
            }
            foreach (var animalInfo in Global.instanse._animalLevelData)
            {
                animalInfo._slot = -1;
                animalInfo._upgrade = 0;
            }
            // Linear search by type; animalCount is the animal's index in _animalLevelData, and a
            // slot stores that index.
            foreach (var animal in sAnimalData)
            {
                int animalCount = 0;
                foreach (var animalInfo in Global.instanse._animalLevelData)
                {
                    if ((int)animalInfo._type == animal.ano)
                    {
                        animalInfo._upgrade = animal.upg;
                        animalInfo._slot = animal.slot;
                        // A slot at or beyond the unlocked count is dropped: with _slotCount 2,
                        // slot 2 becomes -1.
                        if(animalInfo._slot >= Global._slotCount)
                        {
                            animalInfo._slot = -1;
                        }
                        // If two animals claim one slot, the first one processed keeps it; the
                        // second keeps its _slot value, but the slot does not point to it.
                        if(animalInfo._slot >= 0 && Global.instanse._animalSlotData[animalInfo._slot]._index == -1)
                        {
                            Global.instanse._animalSlotData[animalInfo._slot]._index = animalCount;
                        }
                        break;
                    }
                    animalCount++;
                }
            }
        }
        else if (in_result == -10)
        {
            // ユーザーが存在しない
        }
        // Stored last, so Start sees the result only after Global has been filled.
        login_result = in_result;
        yield return null;
    }

    /// <summary>
    /// Decides whether the player may send to a mid. Null or anything not exactly 33 characters is
    /// refused. A mid found first in the weekly list, then in the all-time list, returns that
    /// score's _reveiveClover. An unknown 33-character mid is allowed.
    /// </summary>
    public bool CanSendMessage(string in_mid)
    {
        if(in_mid == null)
        {
            return false;
        }

        if(in_mid.Length != 33)
        {
            return false;
        }

        foreach (GameScore value in _instance._gameScoreList)
        {
            if (value._user._mid == in_mid)
            {
                return value._reveiveClover;
            }
        }
        
        foreach (GameScore value in _instance._gameScoreListAll)
        {
            if (value._user._mid == in_mid)
            {
                return value._reveiveClover;
            }
        }
        return true;
    }

    /// <summary>
    /// Raised on Android when the manifest's verGame exceeds the build's version; while it is set,
    /// OnGUI draws the exit and download buttons and Start waits.
    /// </summary>
    bool appDownload = false;
	/// <summary>
	/// Buttons are 320 by 55 when either screen side is at least 800 pixels, otherwise 160 by 30,
	/// and are centred horizontally. On a 1080 by 1920 screen the exit button's top is at y 960,
	/// and the download button sits 71.5 pixels lower.
	/// </summary>
	void OnGUI()
	{
		if(appDownload)
		{
			float height = Screen.height * 0.5f;
			float width = Screen.width * 0.5f;

            float bw = Screen.width >= 800 || Screen.height >= 800 ? 320 : 160;
            float bh = Screen.width >= 800 || Screen.height >= 800 ? 55 : 30;
			if(GUI.Button(new Rect( width - bw * 0.5f , height , bw , bh ) , "Exit."))
			{
			    Application.Quit();
			}

			height = Screen.height * 0.5f + bh * 1.3f;

			if(GUI.Button(new Rect( width - bw * 0.5f , height , bw , bh ) , "Download New Version."))
			{
                // Opens the package path under Global.globalPath without quitting, so both buttons
                // stay on screen.
                Application.OpenURL(Global.globalPath + "apk/POKOPANG.apk");
			}
		}
	}

    /// <summary>
    /// Main loading coroutine. Every wait is a polling loop on a flag, so a step whose flag never
    /// turns true stops the sequence there. A failed table download shows the network popup and
    /// then yields forever.
    /// </summary>
    IEnumerator Start()
    {
        #region Login_Setrtup
        // In the Load scene something else advances _state to eHSPLogin; in any other scene the
        // stage is set here directly.
        if (Application.loadedLevelName == "Load")
        {
            while (_state != DataLoadState.eHSPLogin)
            {
                yield return null;
            }
        }
        else
        {
            _state = DataLoadState.eHSPLogin;
        }

        {
            
            _state = DataLoadState.eHSPLogin;
            _state = DataLoadState.eHSPLogin;
            // The HSP core is created only when no instance exists yet, with this class's
            // _appVersion.
            if(HSPCore.GetInstance() == null)
            {
                HSPCore.CreateInstance(0,"GAME_ID_PLACEHOLDER",_appVersion);
            }
        }
        yield return new WaitForSeconds(1);

        // The result arrives in OnLogin; cancelled or failed logins leave _isMyLogin false, so
        // this loop keeps waiting.
        MyLogin();
        while (true)
        {
            if (_isMyLogin)
            {
                break;
            }
            yield return null;
        }

        // The ticket and the LAN component both need the loaded member profile, so they come after
        // this wait.
        HSPMyProfile.LoadMyProfile(this);

        while (true)
        {
            if (_isMyProfileLoaded)
            {
                break;
            }
            yield return null;
        }

        _ticket = HSPCore.GetInstance().GetTicket();

        // The LAN component lives on its own named GameObject; initLANSDK receives the member
        // number as a string.
        GameObject lanObject = new GameObject(LGLANUnityBehavior.gGameObjectName);
        mBehavior = lanObject.AddComponent<LGLANUnityBehavior>();
        mBehavior.initLANSDK("LAN_APP_ID_PLACEHOLDER",_myProfile._memberNo.ToString(), "REAL");
        #endregion

        #region HSPFriends_Setup
        _state = DataLoadState.eHSPFriendsData;

        _friendsProfileList = new List<UserProfile>();
        _inviteFriendsProfileList = new List<UserProfile>();

        lineFriendsCallCount = 0;

        // Guests have no friend list, so the query is skipped and both lists stay empty.
        if(!_isGuestLogin)
        {
            HSPLine.QueryLineFriends(0, QueryCountMax, this);
            while (true)
            {
                if (_isFriendsProfileLoaded)
                {
                    break;
                }
                yield return null;
            }
        }
        #endregion

		#region HSPScore_Setup
        _state = DataLoadState.eHSPScoreData;

        // Loads the ranking object and, through OnRankingLoad and OnScoresReceive, the weekly
        // friend scores; SortRanking then numbers them.
        HSPRanking.LoadRanking(HSPCore.GetInstance().GetGameNo(), 1, this);

        while (true)
        {
            if (_isRankingLoaded)
            {
                break;
            }
            yield return null;
        }

        SortRanking();
        #endregion

        // The player's weekly score defaults to 0 with grade 0 when the player is not in the
        // weekly list.
        _myGameScore = new GameScore();
        _myGameScore._user = _myProfile;
        _myGameScore._grade = 0;
        _myGameScore._score = 0;

        foreach (GameScore value in _gameScoreList)
        {
            if (value._user._memberNo == _myProfile._memberNo)
            {
                _myGameScore = value;
                break;
            }
        }
        // _bestScore is the weekly best; _bestBestScore starts from it and is raised below when
        // the all-time list holds a higher value.
        Global._bestScore = (int)_myGameScore._score;

        Global._bestBestScore = Global._bestScore;
        // totalRanking, set by LoadTotalRankingData, routes OnScoresReceive into
        // _gameScoreListAll; it is reset after this wait so later reloads fill the weekly list
        // again.
        _isTotalRankingLoaded = false;
        LoadTotalRankingData();
        while (true)
        {
            if (_isTotalRankingLoaded)
            {
                break;
            }
            yield return null;
        }

		// Example: a weekly 5000 and an all-time 8000 give _bestBestScore 8000; when the all-time
		// value is not higher, the weekly value stays.
		foreach (GameScore value in _gameScoreListAll)
		{
			if (value._user._memberNo == _myProfile._memberNo)
			{
				if( Global._bestScore < (int)value._score )
				{
					Global._bestBestScore = (int)value._score;
				}
				break;
			}
		}


        totalRanking = false;

        // The game server address comes from the HSP service properties; the koreaTest switch
        // overrides it with the test server.
        HSPServiceProperties serviceProperties = HSPCore.GetInstance().GetServiceProperties();
        if (serviceProperties != null)
        {
            Global.gameServerAddress = serviceProperties.GetServerAddress(HSPServiceProperties.HSPServerName.AceOfWallLite); //サーバー
        }
        if (Global.instanse.koreaTest)
        {
            Global.gameServerAddress = Global.testGameServer;
        }

        #region CommandManager_Update
        _state = DataLoadState.eUpdataData;
        {
            string data = string.Empty;
            // gettime.php must succeed before any table load, because its reply sets the clock and
            // can move the CDN address that WWW_LoadData uses.
            CommandManager.instanse.AddCommend("gettime.php", data, CommandDelegate_GetTime, false);
        }
        while (true)
        {
            if (time_result)
            {
                break;
            }
            yield return null;
        }

        _state = DataLoadState.eUpdataData;

        XML_Version version = null;
        string fileName = "data0v";
        {
            // The manifest is always fetched remotely and not cached. After the MoveNext loop,
            // etr.Current holds the last value WWW_LoadData yielded, which is null on failure.
            IEnumerator etr = WWW_LoadData<XML_Version>(fileName, false);
            while (etr.MoveNext()) { yield return etr.Current; }
            if (etr.Current == null)
            {
                CommandManager.instanse.OpenPopupNetworkError(EString.eMessageBox_ErrorNetwork);
                // After the network popup the coroutine yields forever instead of continuing
                // without the table.
                while (true) { yield return null; }
            }
            version = (etr.Current as XML_Version);
        }

        // Only Android builds are held back by verGame; other platforms continue regardless.
        if (Application.platform == RuntimePlatform.Android)
		{
            if(version.verGame > Global.instanse.version)
            {
                appDownload = true;
            }
            while(appDownload)
            {
                yield return null;
            }
		}

        {
            // Removes the manifest entry that duplicates the built-in opening notice put in slot 0
            // later; only the first match is removed.
            for (int i = 0; i < version.notice.Count; i++)
            {
                if (version.notice[i].id == "notice0527_e")
                {
                    version.notice.RemoveAt(i);
                    break;
                }
            }
        }

        //広告の最新データ取得
        if (version.viewLoad != "none" && version.viewLoad != PlayerPrefs.GetString("_ViewLoad_", "none"))
        {
            // The eight images are downloaded only when the manifest names a set other than the
            // one saved in _ViewLoad_. Successes are counted so the key is written only after all
            // eight arrive, and a partial set is tried again next launch.
            int seccessCount = 0;
            for (int i = 0; i < 8; i++)
            {
                Texture2D image = null;
                string url = string.Empty;
                url = Global.cdnAddress + version.viewLoad;
                if (Global.instanse.koreaTest)
                {
                    url = Global.testDataServer + version.viewLoad; //テスト用
                }

                // Images 0, 1 and 2 have a Japanese variant, and image 7 also has Thai and Taiwan
                // variants. For set X, index 7 and Thai, the address is the CDN plus X7Th.png, and
                // the saved file uses the same name.
                if (i == 0 || i == 1 || i == 2)
                {
                    if (Global.systemLanguage == SystemLanguage.Japanese)
                    {
                        url = url + i + "J.png";
                    }
                    else
                    {
                        url = url + i + ".png";
                    }
                }
                else if (i == 7)
                {
                    if (Global.systemLanguage == SystemLanguage.Japanese)
                    {
                        url = url + i + "J.png";
                    }
                    else if (Global.currLang == CurrLang.eThailand)
                    {
                        url = url + i + "Th.png";
                    }
                    else if (Global.currLang == CurrLang.eTaiwan)
                    {
                        url = url + i + "Ta.png";
                    }
                    else
                    {
                        url = url + i + ".png";
                    }
                }
                else
                {
                    url = url + i + ".png";
                }
                WWW www = new WWW(url);
                yield return www;

                // A download counts only with no error, a texture and a non-empty body.
                if (www.error == null && www.texture != null && www.text.Length > 0)
                {
                    image = www.texture;
                    if (i == 0 || i == 1 || i == 2)
                    {
                        if (Global.systemLanguage == SystemLanguage.Japanese)
                        {
                            SaveData(image.EncodeToPNG(), version.viewLoad + i + "J.png");
                        }
                        else
                        {
                            SaveData(image.EncodeToPNG(), version.viewLoad + i + ".png");
                        }
                    }
                    else if (i == 7)
                    {
                        if (Global.systemLanguage == SystemLanguage.Japanese)
                        {
                            SaveData(image.EncodeToPNG(), version.viewLoad + i + "J.png");
                        }
                        else if (Global.currLang == CurrLang.eThailand)
                        {
                            SaveData(image.EncodeToPNG(), version.viewLoad + i + "Th.png");
                        }
                        else if (Global.currLang == CurrLang.eTaiwan)
                        {
                            SaveData(image.EncodeToPNG(), version.viewLoad + i + "Ta.png");
                        }
                        else
                        {
                            SaveData(image.EncodeToPNG(), version.viewLoad + i + ".png");
                        }
                    }
                    else
                    {
                        SaveData(image.EncodeToPNG(), version.viewLoad + i + ".png");
                    }

                    seccessCount++;
                }
                www.Dispose();
            }

            if (seccessCount == 8)
            {
                PlayerPrefs.SetString("_ViewLoad_", version.viewLoad);
            }
        }

        if (version != null)
        {
            // One extra slot holds the built-in opening notice at index 0, so manifest notice i
            // goes to slot i + 1.
            notice = new XML_Notice[version.notice.Count + 1];
            for (int i = 0; i < version.notice.Count; i++)
            {
                string noticeString = version.notice[i].id;
                // Each notice is read from the cache first. Only a cache miss downloads it and
                // saves the encrypted bytes, and a failed download stops loading with the network
                // popup.
                IEnumerator etr = WWW_LoadData<XML_Notice>(noticeString, true);
                while (etr.MoveNext()) { yield return etr.Current; }
                if (etr.Current == null)
                {
                    etr = WWW_LoadData<XML_Notice>(noticeString, false,true);
                    while (etr.MoveNext()) { yield return etr.Current; }
                    if (etr.Current == null)
                    {
                        CommandManager.instanse.OpenPopupNetworkError(EString.eMessageBox_ErrorNetwork);
                        while (true) { yield return null; }
                    }
                    notice[i + 1] = (etr.Current as XML_Notice);
                    // The id comes from the manifest and overrides whatever the file holds.
                    notice[i + 1].id = version.notice[i].id;
                }
                else
                {
                    notice[i + 1] = (etr.Current as XML_Notice);
                    notice[i + 1].id = version.notice[i].id;
                }
            }
            // Built in code rather than loaded; its id is the one removed from the manifest list
            // above.
            XML_Notice opening = new XML_Notice();
            opening.id = "notice0527_e";
            opening.image = "opening";
            opening.startTime = 1367553600;
            opening.endTime = 1975174800;
            opening.titleImage = "02";
            opening.titleImageJ = "02";
            opening.titleImageTh = "02";
            opening.titleImageTa = "02";
            notice[0] = opening;
        }

        if (version != null)
        {
            string animalString = "data0aa";
            XML_Animal animal = null;
            {
                // Cache-first load: a cached table whose _ve is below the manifest's verAnimalA is
                // downloaded and cached again. The book, strings, enemy, monster and level tables
                // below repeat this pattern with their own version fields.
                IEnumerator etr = WWW_LoadData<XML_Animal>(animalString, true);
                while (etr.MoveNext()) { yield return etr.Current; }
                if (etr.Current == null)
                {
                    etr = WWW_LoadData<XML_Animal>(animalString, false,true);
                    while (etr.MoveNext()) { yield return etr.Current; }
                    if (etr.Current == null)
                    {
                        CommandManager.instanse.OpenPopupNetworkError(EString.eMessageBox_ErrorNetwork);
                        while (true) { yield return null; }
                    }
                    animal = (etr.Current as XML_Animal);
                }
                else
                {
                    animal = (etr.Current as XML_Animal);
                    if (version.verAnimalA > animal._ve)
                    {
                        etr = WWW_LoadData<XML_Animal>(animalString, false,true);
                        while (etr.MoveNext()) { yield return etr.Current; }
                        if (etr.Current == null)
                        {
                            CommandManager.instanse.OpenPopupNetworkError(EString.eMessageBox_ErrorNetwork);
                            while (true) { yield return null; }
                        }
                        animal = (etr.Current as XML_Animal);
                    }
                }
            }

            // Animal entries are copied by position: table entry n fills _animalLevelData[n].
            // Entries beyond the table's length are left untouched and kept out of the ordered
            // list.
            Global.instanse._animalLevelDataOrder.Clear();

            int count = 0;
            foreach (var info in Global.instanse._animalLevelData)
            {
                if (animal.animal.Length > count)
                {
                    XML_Animal_ data = animal.animal[count];
                    info._class = data._class;
                    info._power = data._power;
                    info._propertyPower = (int)data._propertyPower;
                    info._property = (AnimalProperty)data._property;
                    info._propertyPower2 = (int)data._propertyPower2;
                    info._property2 = (AnimalProperty)data._property2;
                    info._order = data._order;
                    // Records the entry's original position before the ordered list is sorted.
                    info._orderHelpIndex = count;
                    info._offsetX = data._offsetX;
                    info._open = (data._open != 0);
                    info._new = (data._new != 0);
                    info._cost = data._cost;
                    info._local = data._local;

                    info._hasMotion = data._hasMotion==1?true:false;

                    info._motionCount = data._motionCount;
					info._pingpong = data._pingpong==1?true:false;

                    info._iconMotionCount = data._iconMotionCount;
					info._iconPingpong = data._iconPingpong==1?true:false;


                    info._motionInterval = data._motionInterval;
                    info._iconMotionInterval = data._iconMotionInterval;
                    
                    Global.instanse._animalLevelDataOrder.Add(info);
                }
                count++;
            }

            Global.instanse._animalLevelDataOrder.Sort(animalComparer);
        }

        if (version != null)
        {
            string bookString = "data0b";
            {
                IEnumerator etr = WWW_LoadData<XML_Book>(bookString, true);
                while (etr.MoveNext()) { yield return etr.Current; }
                if (etr.Current == null)
                {
                    etr = WWW_LoadData<XML_Book>(bookString, false,true);
                    while (etr.MoveNext()) { yield return etr.Current; }
                    if (etr.Current == null)
                    {
                        CommandManager.instanse.OpenPopupNetworkError(EString.eMessageBox_ErrorNetwork);
                        while (true) { yield return null; }
                    }
                    Global._storyBookData = (etr.Current as XML_Book);
                }
                else
                {
                    Global._storyBookData = (etr.Current as XML_Book);
                    if (version.verBook > Global._storyBookData._ve)
                    {
                        etr = WWW_LoadData<XML_Book>(bookString, false,true);
                        while (etr.MoveNext()) { yield return etr.Current; }
                        if (etr.Current == null)
                        {
                            CommandManager.instanse.OpenPopupNetworkError(EString.eMessageBox_ErrorNetwork);
                            while (true) { yield return null; }
                        }
                        Global._storyBookData = (etr.Current as XML_Book);
                    }
                }
            }
        }

        if (version != null)
        {
            {
                // Picks the string table and its manifest version by language; unmatched languages
                // use stringE and verSe.
                float sV = version.verSe;
                string stringString = "stringE";
                if (Global.currLang == CurrLang.eJapan)
                {
                    sV = version.verSj;
                    stringString = "stringJ";
                }
                else if (Global.currLang == CurrLang.eTaiwan)
                {
                    sV = version.verSta;
                    stringString = "stringTa";
                }
                else if (Global.currLang == CurrLang.eThailand)
                {
                    sV = version.verSth;
                    stringString = "stringTh";
                }
                else if (Global.currLang == CurrLang.eIndonesian)
                {
                    sV = version.verSin;
                    stringString = "stringIn";
                }

                IEnumerator etr = WWW_LoadData<StringArrayData>(stringString, true);
                while (etr.MoveNext()) { yield return etr.Current; }
                if (etr.Current == null)
                {
                    etr = WWW_LoadData<StringArrayData>(stringString, false,true);
                    while (etr.MoveNext()) { yield return etr.Current; }
                    if (etr.Current == null)
                    {
                        CommandManager.instanse.OpenPopupNetworkError(EString.eMessageBox_ErrorNetwork);
                        while (true) { yield return null; }
                    }
                    Global.instanse._stringData = (etr.Current as StringArrayData);
                }
                else
                {
                    Global.instanse._stringData = (etr.Current as StringArrayData);
                    if (sV > Global.instanse._stringData._ve)
                    {
                        etr = WWW_LoadData<StringArrayData>(stringString, false,true);
                        while (etr.MoveNext()) { yield return etr.Current; }
                        if (etr.Current == null)
                        {
                            CommandManager.instanse.OpenPopupNetworkError(EString.eMessageBox_ErrorNetwork);
                            while (true) { yield return null; }
                        }
                        Global.instanse._stringData = (etr.Current as StringArrayData);
                    }
                }
            }
        }

        if (version != null)
        {
            string enemyString = "data0e";
            XML_Enemy enemy = null;
            {
                IEnumerator etr = WWW_LoadData<XML_Enemy>(enemyString, true);
                while (etr.MoveNext()) { yield return etr.Current; }
                if (etr.Current == null)
                {
                    etr = WWW_LoadData<XML_Enemy>(enemyString, false,true);
                    while (etr.MoveNext()) { yield return etr.Current; }
                    if (etr.Current == null)
                    {
                        CommandManager.instanse.OpenPopupNetworkError(EString.eMessageBox_ErrorNetwork);
                        while (true) { yield return null; }
                    }
                    enemy = (etr.Current as XML_Enemy);
                }
                else
                {
                    enemy = (etr.Current as XML_Enemy);
                    if (version.verEnemy > enemy._ve)
                    {
                        etr = WWW_LoadData<XML_Enemy>(enemyString, false,true);
                        while (etr.MoveNext()) { yield return etr.Current; }
                        if (etr.Current == null)
                        {
                            CommandManager.instanse.OpenPopupNetworkError(EString.eMessageBox_ErrorNetwork);
                            while (true) { yield return null; }
                        }
                        enemy = (etr.Current as XML_Enemy);
                    }
                }
            }

            int count = 0;

            // _bossData is trimmed to the enemy table's length, so later code, including the
            // boss-kill clamp in the login reply, sees only bosses the table defines; a longer
            // table adds no entries.
            if(enemy.enemy.Length < Global.instanse._bossData.Count)
            {
                Global.instanse._bossData.RemoveRange(enemy.enemy.Length , Global.instanse._bossData.Count - enemy.enemy.Length);
            }

            foreach (var info in Global.instanse._bossData)
            {
                if (enemy.enemy.Length > count)
                {
                    XML_Enemy_ data = enemy.enemy[count];
                    info._score = data._score;
                    info._startEnergy = data._startEnergy;
                    info._cherry = data._cherry;
                    info._attackByDamageRatio = data._attackByDamageRatio;
                    info._attackStone = data._attackStone;
                    info._attackIce = data._attackIce;
                }
                count++;
            }
        }

        if (version != null)
        {
            string monsterString = "data0m";
            XML_FMonster moster = null;
            {
                IEnumerator etr = WWW_LoadData<XML_FMonster>(monsterString, true);
                while (etr.MoveNext()) { yield return etr.Current; }
                if (etr.Current == null)
                {
                    etr = WWW_LoadData<XML_FMonster>(monsterString, false,true);
                    while (etr.MoveNext()) { yield return etr.Current; }
                    if (etr.Current == null)
                    {
                        CommandManager.instanse.OpenPopupNetworkError(EString.eMessageBox_ErrorNetwork);
                        while (true) { yield return null; }
                    }
                    moster = (etr.Current as XML_FMonster);
                }
                else
                {
                    moster = (etr.Current as XML_FMonster);
                    if (version.verMonster > moster._ve)
                    {
                        etr = WWW_LoadData<XML_FMonster>(monsterString, false,true);
                        while (etr.MoveNext()) { yield return etr.Current; }
                        if (etr.Current == null)
                        {
                            CommandManager.instanse.OpenPopupNetworkError(EString.eMessageBox_ErrorNetwork);
                            while (true) { yield return null; }
                        }
                        moster = (etr.Current as XML_FMonster);
                    }
                }
            }

            Global.instanse._monsterData.Clear();

            // Rebuilt from scratch, pairing monster i with _bossData[i], so the monster table must
            // not be longer than the trimmed boss list.
            for (int i = 0; i < moster.monster.Length; i++)
            {
                MonsterData mon = new MonsterData();
                mon._bossData = Global.instanse._bossData[i];
                mon._energy = moster.monster[i]._energy;
                mon._power = moster.monster[i]._power;
                mon._property = moster.monster[i]._property;
                mon._propertyPower = moster.monster[i]._propertyPower;
                mon._property2 = moster.monster[i]._property2;
                mon._propertyPower2 = moster.monster[i]._propertyPower2;
                mon._local = moster.monster[i]._local;
                mon._key = moster.monster[i]._key;
                mon._index = moster.monster[i]._index;
                mon._name = moster.monster[i]._name;
                mon._nameJ = moster.monster[i]._nameJ;
                mon._attackByDamageRatio = moster.monster[i]._attackByDamageRatio;
                mon._attackIce = moster.monster[i]._attackIce;
                mon._attackStone = moster.monster[i]._attackStone;
                Global.instanse._monsterData.Add(mon);
            }
            // Fixed-size arrays: five key-make values and ten thunder values are copied from
            // numbered fields.
            Global._bossKeyMake[0] = moster._key1;
            Global._bossKeyMake[1] = moster._key2;
            Global._bossKeyMake[2] = moster._key3;
            Global._bossKeyMake[3] = moster._key4;
            Global._bossKeyMake[4] = moster._key5;
            Global._bossThunderMake[0] = moster._thun1;
            Global._bossThunderMake[1] = moster._thun2;
            Global._bossThunderMake[2] = moster._thun3;
            Global._bossThunderMake[3] = moster._thun4;
            Global._bossThunderMake[4] = moster._thun5;
            Global._bossThunderMake[5] = moster._thun6;
            Global._bossThunderMake[6] = moster._thun7;
            Global._bossThunderMake[7] = moster._thun8;
            Global._bossThunderMake[8] = moster._thun9;
            Global._bossThunderMake[9] = moster._thun10;
            Global._bossThunderPower = moster._thunPower;


            // The boss block attack array is replaced only when the table has a block list;
            // otherwise the previous array stays.
            if (moster._block != null)
            {
                Global.instanse._bossBlockAttack = new BlockAttackInfo[moster._block.Length];
                int count = 0;
                foreach (var block in moster._block)
                {
                    Global.instanse._bossBlockAttack[count] = new BlockAttackInfo();
                    Global.instanse._bossBlockAttack[count]._cost = block._cost;
                    Global.instanse._bossBlockAttack[count]._power = block._power;
                    count++;
                }
            }
        }

        if (version != null)
        {
            string levelString = "data0l";
            XML_Level level = null;
            {
                IEnumerator etr = WWW_LoadData<XML_Level>(levelString, true);
                while (etr.MoveNext()) { yield return etr.Current; }
                if (etr.Current == null)
                {
                    etr = WWW_LoadData<XML_Level>(levelString, false,true);
                    while (etr.MoveNext()) { yield return etr.Current; }
                    if (etr.Current == null)
                    {
                        CommandManager.instanse.OpenPopupNetworkError(EString.eMessageBox_ErrorNetwork);
                        while (true) { yield return null; }
                    }
                    level = (etr.Current as XML_Level);
                }
                else
                {
                    level = (etr.Current as XML_Level);
                    if (version.verlevel > level._ve)
                    {
                        etr = WWW_LoadData<XML_Level>(levelString, false,true);
                        while (etr.MoveNext()) { yield return etr.Current; }
                        if (etr.Current == null)
                        {
                            CommandManager.instanse.OpenPopupNetworkError(EString.eMessageBox_ErrorNetwork);
                            while (true) { yield return null; }
                        }
                        level = (etr.Current as XML_Level);
                    }
                }
            }
            Global._comboScore = level._comboScore;
            Global._rainbowMakeScore = level._rainbowMakeScore;
            Global._rainbowMakeAddScore = level._rainbowMakeAddScore;
            Global._pangScore = level._pangScore;
            Global._randomItemCost = level._randomItemCost;
            Global._bonusItemCost = level._bonusItemCost;
            Global._bossBonusScore = level._bossBonusScore;
            Global._blockAttackScore = level._blockAttackScore;
            Global._userEx1 = level._userEx1;
            Global._userEx2 = level._userEx2;
            Global._userEx3 = level._userEx3;
            Global._userEx3_70Level = level._userEx3_70Level;
            Global._userEx2Low = level._userEx2Low;
            Global._userEx3Low = level._userEx3Low;

            Global._bunusScore1 = level._bunusScore1;
            Global._bunusScore2 = level._bunusScore2;

            Global._museumScore1 = level._museumScore1;
            Global._museumScore2 = level._museumScore2;

            // Each power-up event flag compares the earlier cost held in the _old field with the
            // table's new cost and turns on when the new cost is lower. An old rainbow cost of 300
            // against a table cost of 200 marks a rainbow discount.
            Global.powerUpCost_Rainbow_event = false;
            Global.powerUpCost_Time_event = false;
            Global.powerUpCost_SkipBlock_event = false;
            Global.powerUpCost_FP_event = false;
            Global.powerUpCost_SuperBomb_event = false;
            if (Global.powerUpCost_Rainbow_old > level._powerUpCost_Rainbow)
            {
                Global.powerUpCost_Rainbow_event = true;
            }
            if (Global.powerUpCost_Time_old > level._powerUpCost_Time)
            {
                Global.powerUpCost_Time_event = true;
            }
            if (Global.powerUpCost_SkipBlock_old > level._powerUpCost_SkipBlock)
            {
                Global.powerUpCost_SkipBlock_event = true;
            }
            if (Global.powerUpCost_SuperBomb_old > level._powerUpCost_Bomb)
            {
                Global.powerUpCost_SuperBomb_event = true;
            }
            if (Global.powerUpCost_FP_old > level._powerUpCost_FP)
            {
                Global.powerUpCost_FP_event = true;
            }

            Global.powerUpCost_Rainbow = level._powerUpCost_Rainbow;
            Global.powerUpCost_Time = level._powerUpCost_Time;
            Global.powerUpCost_SkipBlock = level._powerUpCost_SkipBlock;
            Global.powerUpCost_SuperBomb = level._powerUpCost_Bomb;
            Global.powerUpCost_FP = level._powerUpCost_FP;
            Global.powerUpCost_AllSelect = level._powerUpCost_AllSelect;
            Global._spinItem_playCountFree = level._spinItem_playCountFree;
            Global._gameEndItemShowPercentage = level._gameEndItemShowPercentage;
            Global.mission_BestScoreScaleMin = level.mission_BestScoreScaleMin;
            Global.mission_BestScoreScaleMax = level.mission_BestScoreScaleMax;
            Global.mission_BossAllMin = level.mission_BossAllMin;
            Global.mission_BossAllMax = level.mission_BossAllMax;
            Global.mission_BossTargetMin = level.mission_BossTargetMin;
            Global.mission_BossTargetMax = level.mission_BossTargetMax;


            Global.makeBigCherry = level.makeBigCherry;
            Global.makeBigCherryBS = level.makeBigCherryBS;

            Global._animalAttackScore = level._animalAttackScore;
            Global._bombDelta = level._bombDelta;
            Global._getCherryCount = level._cherryCount;
            Global._getBlueberryCount = level._blueberryCount;
            Global._blockMoveMin = level._blockMoveMin;
            Global._blockMoveMax = level._blockMoveMax;
            Global._blockMoveMu = level._blockMoveMu;

            Global.stoneDamage    = level._stoneDamage;
            Global.stoneScore     = level._stoneScore;
            Global.iceScore       = level._iceScore;
			
			Global.damageRatioByPoisoned                    = level._damageRatioByPoisoned;
			Global.damageRatioByDoubleAttackADV             = level._damageRatioByDoubleAttackADV;
			Global.damageRatioByDoubleAttackMED             = level._damageRatioByDoubleAttackMED;
			Global.damageRatioByDoubleAttackLOW             = level._damageRatioByDoubleAttackLOW;

            Global.intervalsOfPassiveItem[0] = level._intervalOfPassiveItem1;
            Global.intervalsOfPassiveItem[1] = level._intervalOfPassiveItem2;
            Global.intervalsOfPassiveItem[2] = level._intervalOfPassiveItem3;
            Global.intervalsOfPassiveItem[3] = level._intervalOfPassiveItem4;
            Global.intervalsOfPassiveItem[4] = level._intervalOfPassiveItem5;
            Global.randomItemPro = level._randomItemPro;
            Global.bonusItemPro = level._bonusItemPro;

            // focusReboot is the idle limit OnApplicationPause applies on resume.
            Global.focusReboot = level._focusReboot;
            // maxBlockLevel caps the block upgrade read from the login reply that follows the
            // table loads.
            Global.maxBlockLevel = level._maxBlockLevel;
            Global.maxBossBlockLevel = level._maxBossBlockLevel;
            Global._animalPowerUp = level._animalPowerUp;

            Global._spinItemCost = level._spinItemCost;
            Global._starModeLen = level._starModeLen;
            Global._starModePower = level._starModePower;
            Global._imCompleteCost = level._imCompleteCost;
            Global._storyBookContinueCost = level._storyBookContinueCost;
            Global._slotPrice[0] = level._slotPrice1;
            Global._slotPrice[1] = level._slotPrice2;
            Global._slotPrice[2] = level._slotPrice3;

            // Integer switches become booleans: any value above zero turns the feature on.
            Global._eventCoupon = level._eventCoupon > 0;
            Global.fpEnable = level._fpEnable > 0;
            Global._rankComment = level._rankCommendEnable > 0;
            Global.allMessageOldEnable = level._allMessageOldEnable > 0;

            Global._rankResetHour = level._rankResetHour;

            Global._gemGift = level._gemGift > 0;
            Global._cherrySpinCount = level._cherrySpinCount;
            Global._myBestScore = level._myBestScore;
            Global._vsBossSuppJewel = level._vsBossSuppJewel;
            Global._vsBossSuppCherry = level._vsBossSuppCherry;
            Global._hunashi = level._hunashi;
            Global._lineCollabo = level._lineCollabo;
            Global._sailorMoon = level._sailorMoon;
            Global._kanahei = level._kanahei;
            Global._magicSecondsOnOff = level._magicSecondsOnOff;
            // Both options write Global._hunashiUrl, and the banana URL is written second, so it
            // wins when both are enabled.
            if (level._hunashi > 0)
            {
                Global._hunashiUrl = level._hunashiUrl;
            }
            Global._banana = level._banana;
            if (level._banana > 0)
            {
                Global._hunashiUrl = level._bananaUrl;
            }


            {
                int count = 0;

                // Normal block attack costs are replaced only when the table has a block list.
                if (level._block != null)
                {
                    Global.instanse._blockAttackData = new BlockAttackInfo[level._block.Length];
                    foreach (var block in level._block)
                    {
                        Global.instanse._blockAttackData[count] = new BlockAttackInfo();
                        Global.instanse._blockAttackData[count]._cost = block._cost;
                        Global.instanse._blockAttackData[count]._power = block._power;
                        count++;
                    }
                }
            }

            // Each price starts from a fixed base; the event flag goes up when the table's price
            // is lower, and the table's price is then used. A base of 6000 against a table value
            // of 4800 gives a price of 4800 with the event shown. The bases of 20 and 5 below work
            // the same way.
            Global._summonsPrice = 6000; // BSぺぺ召喚コスト
            Global._summonsPriceEvent = false;
            if (Global._summonsPrice > level._summonsPrice)
            {
                Global._summonsPriceEvent = true;
            }
            Global._summonsPrice = level._summonsPrice;

            Global._summonsPrice_p = 20; // BSぺぺ召喚コスト
            Global._summonsPriceEvent_p = false;
            if (Global._summonsPrice_p > level._summonsPriceP)
            {
                Global._summonsPriceEvent_p = true;
            }
            Global._summonsPrice_p = level._summonsPriceP;

            Global._fpRetryPrice = 5; // FPリトライコスト
            Global._fpRetryEvent = false;
            if (Global._fpRetryPrice > level._fpRetry)
            {
                Global._fpRetryEvent = true;
            }
            Global._fpRetryPrice = level._fpRetry;


            Global._loadingAnimalData[0] = level._loadingAnimal1;
            Global._loadingAnimalData[1] = level._loadingAnimal2;
            Global._loadingAnimalData[2] = level._loadingAnimal3;
            Global._loadingAnimalData[3] = level._loadingAnimal4;
            Global._loadingAnimalData[4] = level._loadingAnimal5;

            Global._maxLevel = level._maxLevel;

            Global._magicSecondsFirstSelect = level._msFirst;
            Global._magicSecondsSecondSelect = level._msSecond;

            Global._magicSecondsSelectCount = level._msSelectCount;

            Global._luckLevelBlockMakeMin = level._luckLevelBlockMakeMin;
            Global._luckLevelBlockMakeMax = level._luckLevelBlockMakeMax;

            Global._luckBlockMakeMin = level._luckBlockMakeMin;
            Global._luckBlockMakeMax = level._luckBlockMakeMax;

            Global._luckBlockScore = level._luckBlockScore;

            Global.cloverReloadDelta = level.cloverReloadDelta;

            Global._itemEvent = level._itemEvent;

            // Gem packs are reset to fixed base counts, and a table entry with more gems than its
            // base marks that pack as an event, e.g. 80 against 65. The loop indexes packs by
            // position, so the table may list at most as many packs as _GemPriceNew holds.
            Global.instanse._GemPriceNew[0]._gemCount = 20;
            Global.instanse._GemPriceNew[1]._gemCount = 65;
            Global.instanse._GemPriceNew[2]._gemCount = 300;
            Global.instanse._GemPriceNew[3]._gemCount = 460;
            Global.instanse._GemPriceNew[4]._gemCount = 800;

            if (level._gemPrice != null)
            {
                int i = 0;
                foreach (var gem in level._gemPrice)
                {
                    Global.instanse._GemPriceNew[i]._event = false;
                    if (Global.instanse._GemPriceNew[i]._gemCount < gem._gemCount)
                    {
                        Global.instanse._GemPriceNew[i]._event = true;
                    }
                    Global.instanse._GemPriceNew[i]._gemCount = gem._gemCount;
                    Global.instanse._GemPriceNew[i]._bonus_event = gem._bonus2;
                    Global.instanse._GemPriceNew[i]._priceJ = gem._priceJ;
                    Global.instanse._GemPriceNew[i]._priceE = gem._priceE;
                    Global.instanse._GemPriceNew[i]._productID = gem._productID;
                    Global.instanse._GemPriceNew[i]._itemCount = gem._itemCount;
                    i++;
                }
            }

            // Gem-to-cherry exchanges get fixed bases, and a table entry with a higher cherry
            // count than its base is flagged: 10 gems against a table value of 7000 cherries beats
            // the 6000 base.
            Global.instanse._GemToCherryDataNew[0]._gemCount = 10;
            Global.instanse._GemToCherryDataNew[0]._cherryCount = 6000;

            Global.instanse._GemToCherryDataNew[1]._gemCount = 60;
            Global.instanse._GemToCherryDataNew[1]._cherryCount = 39600;

            Global.instanse._GemToCherryDataNew[2]._gemCount = 120;
            Global.instanse._GemToCherryDataNew[2]._cherryCount = 86400;

            Global.instanse._GemToCherryDataNew[3]._gemCount = 250;
            Global.instanse._GemToCherryDataNew[3]._cherryCount = 195000;

            if (level._gemToCherry != null)
            {
                int i = 0;
                foreach (var gem in level._gemToCherry)
                {
                    Global.instanse._GemToCherryDataNew[i]._event = false;
                    if (Global.instanse._GemToCherryDataNew[i]._cherryCount < gem._cherryCount)
                    {
                        Global.instanse._GemToCherryDataNew[i]._event = true;
                    }
                    Global.instanse._GemToCherryDataNew[i]._gemCount = gem._gemCount;
                    Global.instanse._GemToCherryDataNew[i]._bonus = gem._bonus;
                    Global.instanse._GemToCherryDataNew[i]._cherryCount = gem._cherryCount;

                    i++;
                }
            }

            Global._change_pass = level._change_pass;
            Global._pushRanking = level._pushRanking;
            Global._summerEventRabbit = level._summerEventRabbit;
            Global._summerEventBear = level._summerEventBear; 

            // Optional images named by the table are read from the local cache first. They are
            // downloaded from the CDN or test server only when the cached read fails, then saved
            // as PNG under the same name. A null file name would throw at Length, so the table
            // must give empty strings instead.
            if (level._blockBallFileName.Length > 0)
            {
                Global._blockBallFileName = level._blockBallFileName;
                string url = Global.cdnAddress + level._blockBallFileName + ".png";
                if (Global.instanse.koreaTest)
                {
                    url = Global.testDataServer + level._blockBallFileName + ".png"; //テスト用
                }
                string localPath = Global.localPath + level._blockBallFileName + ".png";
                WWW www = new WWW(localPath);
                yield return www;

                if (www.error == null && www.texture != null)
                {
                    if (www.text.Length > 0)
                    {
                        Global._blockBallImage = www.texture;
                    }
                }
                else
                {
                    www = new WWW(url);
                    yield return www;
                    if (www.error == null && www.texture != null && www.text.Length > 0)
                    {
                        Global._blockBallImage = www.texture;
                        SaveData(Global._blockBallImage.EncodeToPNG(), level._blockBallFileName + ".png");
                    }
                }
            }

            if (level._smallBlockBallFileName.Length > 0)
            {
                Global._smallBlockBallFileName = level._smallBlockBallFileName;
                string url = Global.cdnAddress + level._smallBlockBallFileName + ".png";
                if (Global.instanse.koreaTest)
                {
                    url = Global.testDataServer + level._smallBlockBallFileName + ".png"; //テスト用
                }
                string localPath = Global.localPath + level._smallBlockBallFileName + ".png";
                WWW www = new WWW(localPath);
                yield return www;
                
                if (www.error == null && www.texture != null)
                {
                    if (www.text.Length > 0)
                    {
                        Global._blockBallImageSmall = www.texture;
                    }
                }
                else
                {
                    www = new WWW(url);
                    yield return www;
                    if (www.error == null && www.texture != null && www.text.Length > 0)
                    {
                        Global._blockBallImageSmall = www.texture;
                        SaveData(Global._blockBallImageSmall.EncodeToPNG(), level._smallBlockBallFileName + ".png");
                    }
                }
            }
            
            if (level._collectionEventButtonFileName.Length > 0)
            {
                Global._collectionEventButtonFileName = level._collectionEventButtonFileName;
                string url = Global.cdnAddress + level._collectionEventButtonFileName + ".png";
                if (Global.instanse.koreaTest)
                {
                    url = Global.testDataServer + level._collectionEventButtonFileName + ".png"; //テスト用
                }
                string localPath = Global.localPath + level._collectionEventButtonFileName + ".png";
                WWW www = new WWW(localPath);
                yield return www;

                if (www.error == null && www.texture != null)
                {
                    if (www.text.Length > 0)
                    {
                        Global._collectionEventButtonImage = www.texture;
                    }
                }
                else
                {
                    www = new WWW(url);
                    yield return www;
                    if (www.error == null && www.texture != null && www.text.Length > 0)
                    {
                        Global._collectionEventButtonImage = www.texture;
                        SaveData(Global._collectionEventButtonImage.EncodeToPNG(), level._collectionEventButtonFileName + ".png");
                    }
                }
            }
            
            
            if (level._collectionEventBgFileName.Length > 0)
            {
                Global._collectionEventBgFileName = level._collectionEventBgFileName;
                string url = Global.cdnAddress + level._collectionEventBgFileName + ".png";
                if (Global.instanse.koreaTest)
                {
                    url = Global.testDataServer + level._collectionEventBgFileName + ".png"; //テスト用
                }
                string localPath = Global.localPath + level._collectionEventBgFileName + ".png";
                WWW www = new WWW(localPath);
                yield return www;

                if (www.error == null && www.texture != null)
                {
                    if (www.text.Length > 0)
                    {
                        Global._collectionEventBgImage = www.texture;
                    }
                }
                else
                {
                    www = new WWW(url);
                    yield return www;
                    if (www.error == null && www.texture != null && www.text.Length > 0)
                    {
                        Global._collectionEventBgImage = www.texture;
                        SaveData(Global._collectionEventBgImage.EncodeToPNG(), level._collectionEventBgFileName + ".png");
                    }
                }
            }
                       
            
            Global._efEventNum = level._efNum;

            
            // Event friends are set up only when the table has contents and _efOp is 1. Setting
            // Global._efriends here adds the flag to the login payload and makes Start run
            // EventFriends later.
            if (level._efContents != null && level._efOp == 1)
            {
                Global._efriends = true;
                int i = 0;

                Global.instanse._EventFriendsData.Clear();

                foreach (var ef in level._efContents)
                {
                    EventFriends data = new EventFriends();
                    data._scale = ef._scale;
                    data._bestScoreScale = ef._bestScoreScale;
                    // Name, comment and photo follow the language; only the Japanese branch uses
                    // its own photo.
                    if (Global.systemLanguage == SystemLanguage.Japanese)
                    {
                        data._name = ef._nameJ;
                        data._comment = ef._commentJ;
                        data._photoFileName = ef._photoJ;

                    }
                    else if (Global.currLang == CurrLang.eThailand)
                    {
                        data._name      = ef._nameTh;
                        data._comment   = ef._commentTh;
                        data._photoFileName = ef._photo; 
                    }
                    else if (Global.currLang == CurrLang.eTaiwan)
                    {
                        data._name = ef._nameTa;
                        data._comment = ef._commentTa;
                        data._photoFileName = ef._photo;
                    }
                    else if (Global.currLang == CurrLang.eIndonesian)
                    {
                        data._name = ef._nameIn;
                        data._comment = ef._commentIn;
                        data._photoFileName = ef._photo;
                    }
                    else
                    {
                        data._name = ef._name;
                        data._comment = ef._comment;
                        data._photoFileName = ef._photo;
                    }
                   
                    data._rewardType    = ef._rewardType;
                    data._rewardCount   = ef._rewardCount;
                    data._efScore       = ef._efScore;

                    string localFileName = data._photoFileName + ".png";
                    string url = Global.cdnAddress + data._photoFileName + ".png";
                    if (Global.instanse.koreaTest)
                    {
                        url = Global.testDataServer + data._photoFileName + ".png"; //テスト用
                    }
                    // _photoFileName becomes the full download URL, which EventFriendsAdd later
                    // hands out as the profile photo URL, while the PNG itself is cached under the
                    // short name.
                    data._photoFileName = url;
                    
                    Texture2D image = null;
                    WWW www = new WWW(Global.localPath + localFileName);
                    yield return www;
                    if (www.error == null && www.texture != null)
                    {
                        if (www.text.Length > 0)
                        {
                            image = www.texture;
                        }
                    }
                    else
                    {
                        www = new WWW(url);
                        yield return www;
                        if (www.error == null && www.texture != null && www.text.Length > 0)
                        {
                            image = www.texture;
                            SaveData(image.EncodeToPNG(), localFileName);
                        }
                    }
                    www.Dispose();

                    data._photoTexture = image;

                    Global.instanse._EventFriendsData.Add(data);
                    i++;
                }
            }
            
            // Fixed magic-seconds art: four GrandFather images, five RareEffect0 and five
            // RareEffect images, and two each of MagicSecondsBg and MagicSecondsMagic, each read
            // from the cache first and downloaded when that read fails.
            for (int i = 0; i < 4; i++)
            {
                string localPath = Global.localPath + "GrandFather" + i + ".png";
                string url = Global.cdnAddress + "GrandFather" + i + ".png";
                if (Global.instanse.koreaTest)
                {
                    url = Global.testDataServer + "GrandFather" + i + ".png"; //テスト用
                }

                WWW www = new WWW(localPath);
                yield return www;
                if (www.error == null && www.texture != null)
                {
                    if (www.text.Length > 0)
                    {
                        Global._magicSecondsGrandFather[i] = www.texture;
                    }
                }
                else
                {
                    www = new WWW(url);
                    yield return www;
                    if (www.error == null && www.texture != null && www.text.Length > 0)
                    {
                        Global._magicSecondsGrandFather[i] = www.texture;
                        SaveData(Global._magicSecondsGrandFather[i].EncodeToPNG(), "GrandFather"+i+".png");
                    }
                }
            }
            
            for (int i = 0; i < 5; i++)
            {
                string localPath = Global.localPath + "RareEffect0" + i + ".png";
                string url = Global.cdnAddress + "RareEffect0" + i + ".png";
                if (Global.instanse.koreaTest)
                {
                    url = Global.testDataServer + "RareEffect0" + i + ".png"; //テスト用
                }

                WWW www = new WWW(localPath);
                yield return www;
                if (www.error == null && www.texture != null)
                {
                    if (www.text.Length > 0)
                    {
                        Global._magicSecondsRareEffect01[i] = www.texture;
                    }
                }
                else
                {
                    www = new WWW(url);
                    yield return www;
                    if (www.error == null && www.texture != null && www.text.Length > 0)
                    {
                        Global._magicSecondsRareEffect01[i] = www.texture;
                        SaveData(Global._magicSecondsRareEffect01[i].EncodeToPNG(), "RareEffect0" + i + ".png");
                    }
                }
            }

            for (int i = 0; i < 5; i++)
            {
                string localPath = Global.localPath + "RareEffect" + i + ".png";
                string url = Global.cdnAddress + "RareEffect" + i + ".png";
                if (Global.instanse.koreaTest)
                {
                    url = Global.testDataServer + "RareEffect" + i + ".png"; //テスト用
                }

                WWW www = new WWW(localPath);
                yield return www;
                if (www.error == null && www.texture != null)
                {
                    if (www.text.Length > 0)
                    {
                        Global._magicSecondsRareEffect1[i] = www.texture;
                    }
                }
                else
                {
                    www = new WWW(url);
                    yield return www;
                    if (www.error == null && www.texture != null && www.text.Length > 0)
                    {
                        Global._magicSecondsRareEffect1[i] = www.texture;
                        SaveData(Global._magicSecondsRareEffect1[i].EncodeToPNG(), "RareEffect" + i + ".png");
                    }
                }
            }

            for (int i = 0; i < 2; i++)
            {
                string localPath = Global.localPath + "MagicSecondsBg" + i + ".png";
                string url = Global.cdnAddress + "MagicSecondsBg" + i + ".png";
                if (Global.instanse.koreaTest)
                {
                    url = Global.testDataServer +  "MagicSecondsBg" + i + ".png"; //テスト用
                }

                WWW www = new WWW(localPath);
                yield return www;
                if (www.error == null && www.texture != null)
                {
                    if (www.text.Length > 0)
                    {
                        Global._magicSecondsBg[i] = www.texture;
                    }
                }
                else
                {
                    www = new WWW(url);
                    yield return www;
                    if (www.error == null && www.texture != null && www.text.Length > 0)
                    {
                        Global._magicSecondsBg[i] = www.texture;
                        SaveData(Global._magicSecondsBg[i].EncodeToPNG(), "MagicSecondsBg" + i + ".png");
                    }
                }
            }
            
            for (int i = 0; i < 2; i++)
            {
                string localPath = Global.localPath + "MagicSecondsMagic" + i + ".png";
                string url = Global.cdnAddress + "MagicSecondsMagic" + i + ".png";
                if (Global.instanse.koreaTest)
                {
                    url = Global.testDataServer + "MagicSecondsMagic" + i + ".png"; //テスト用
                }

                WWW www = new WWW(localPath);
                yield return www;
                if (www.error == null && www.texture != null)
                {
                    if (www.text.Length > 0)
                    {
                        Global._magicSecondsMagic[i] = www.texture;
                    }
                }
                else
                {
                    www = new WWW(url);
                    yield return www;
                    if (www.error == null && www.texture != null && www.text.Length > 0)
                    {
                        Global._magicSecondsMagic[i] = www.texture;
                        SaveData(Global._magicSecondsMagic[i].EncodeToPNG(), "MagicSecondsMagic" + i + ".png");
                    }
                }
            }

            // The summer event stays on only if the table enables it for the current language;
            // languages outside the five listed keep the values read earlier.
            if (Global.currLang == CurrLang.eJapan)
            {
                if (level._summerEventJ <= 0)
                {
                    Global._summerEventRabbit = 0;
                    Global._summerEventBear = 0; 
                }
            }
            else if (Global.currLang == CurrLang.eTaiwan)
            {
                if (level._summerEventTa <= 0)
                {
                    Global._summerEventRabbit = 0;
                    Global._summerEventBear = 0; 
                }
            }
            else if (Global.currLang == CurrLang.eThailand)
            {
                if (level._summerEventTh <= 0)
                {
                    Global._summerEventRabbit = 0; 
                    Global._summerEventBear = 0; 
                }
            }
            else if (Global.currLang == CurrLang.eIndonesian)
            {
                if (level._summerEventIn <= 0)
                {
                    Global._summerEventRabbit = 0;
                    Global._summerEventBear = 0; 
                }
            }
            else if (Global.currLang == CurrLang.eEnglish)
            {
                if (level._summerEventE <= 0)
                {
                    Global._summerEventRabbit = 0;
                    Global._summerEventBear = 0; 
                }
            }
            
            Global._showOffFp = level._showOffFp;

            Global.bReviewEvent = false;
            if (level.reviewEvent > 0)
            {
                Global.bReviewEvent = true;
            }
            
            Global._blockSale           = level._blockSale;
            Global._blockSaleS          = level._blockSaleS;
            Global._blockSaleE          = level._blockSaleE;
            
            Global._bossRdCherryMin     = level._bossRdCherryMin;
            Global._bossRdCherryMax     = level._bossRdCherryMax;
            
            Global._recommendGemMy      = level._recommendGemMy;
            Global._recommendGemFriend  = level._recommendGemFriend;

            Global._isMessageNotice = level._isMessageItemNotice > 0;
            if( Global._isMessageNotice )
            {
                Global._mNoticeCommentE = level._mNoticeCommentE;
                Global._mNoticeCommentJ = level._mNoticeCommentJ;
                Global._mNoticeCommentTh = level._mNoticeCommentTh;
                Global._mNoticeCommentTa = level._mNoticeCommentTa;
                Global._mNoticeProperty = level._mNoticeProperty;
            }
            
            // Without a level-up cheer section every related Global value is reset, so no event
            // from an earlier load remains.
            if(level._levelUpCheer != null)
            {
                Global._lvUpEventOn     = level._levelUpCheer._levelupCheerOp == 1 ? true : false;
                Global._lvUpEventLvMin  = level._levelUpCheer._lvMin;
                Global._lvUpEventLvMax  = level._levelUpCheer._lvMax;
                Global._lvUpEventLvTarget = level._levelUpCheer._lvTarget;
                Global._lvUpEventRewardType = (RewardType)level._levelUpCheer._rewType;
                Global._lvUpEventRewardValue = level._levelUpCheer._rewValue;
                if (Global.currLang == CurrLang.eJapan)
                {
                    Global._lvUpEventText  = level._levelUpCheer._textJ; 
                }
                else if (Global.currLang == CurrLang.eTaiwan)
                {
                    Global._lvUpEventText  = level._levelUpCheer._textTa;
                }
                else if (Global.currLang == CurrLang.eThailand)
                {
                    Global._lvUpEventText  = level._levelUpCheer._textTh;
                }
                else if (Global.currLang == CurrLang.eIndonesian)
                {
                    Global._lvUpEventText  = level._levelUpCheer._textIn;
                }
                else
                {
                    Global._lvUpEventText  = level._levelUpCheer._textE; 
                }
            }
            else
            {
                Global._lvUpEventOn     = false;
                Global._lvUpEventLvMin  = 0;
                Global._lvUpEventLvMax  = 0;
                Global._lvUpEventLvTarget = 0;
                Global._lvUpEventRewardType = RewardType.eNone;
                Global._lvUpEventRewardValue = 0;
                Global._lvUpEventText = string.Empty;
            }

            _isInspection           = level._isInspection == 1 ? true : false;
            _inspectingAppVersion   = level._inspectingAppVersion;

            Global._sellFreeBossKey = level._sellFreeBossKey == 1 ? true : false;
            Global._freeBossKeyPrice = level._freeBossKeyPrice;
            Global._enableFeverUpgrade = level._enableFeverUpgrade == 1 ? true : false;
        }
        
        // Table loading is done; the user login below reads several of these tables.
        _state = DataLoadState.eUserInfo;
        yield return null;
        
        string command;
        {
            // The payload is comma separated and starts with a comma: platform code, language, HSP
            // game version without dots, OS, event-friend flag, event number and device model. A
            // Japanese iPhone on version 2.2.1 with event friends off and event 0 sends
            // ,J0,ja,221,IOS,0,0 followed by the model.
            string data = string.Empty;
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                data += ",J0";
            }
            else
            {
                data += ",J1";
            }

            if (Global.systemLanguage == SystemLanguage.Japanese)
            {
                data += ",ja";
            }
            else if (Global.currLang  == CurrLang.eTaiwan)
            {
                data += ",ta";
            }
            else if (Global.currLang == CurrLang.eThailand)
            {
                data += ",th";
            }
            else if (Global.currLang == CurrLang.eIndonesian)
            {
                data += ",in";
            }
            else
            {
                data += ",en";
            }

            if (HSPCore.GetInstance() != null)
            {
                string ve = HSPCore.GetInstance().GetGameVersion();
                ve = ve.Replace(".", string.Empty);
                data += "," + ve;
            }
            else
            {
                data += ",1";
            }

            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                data += ",IOS";
            }
            else
            {
                data += ",AOS";
            }

            command = data;
            
            data = command + "," + (Global._efriends ? "1" : "0") + "," + Global._efEventNum;
            data += "," + SystemInfo.deviceModel;
            
            CommandManager.instanse.AddCommend("login_20140923.php", data, CommandDelegate_Login, false);
        }
        // Both 1 and -10 end the wait; any other result keeps Start waiting here.
        while (true)
        {
            if (login_result == 1 || login_result == -10)
            {
                yield return null;
                break;
            }
            yield return null;
        }
        #endregion

        if (login_result == 1)
        {
            yield return null;
            // The clover list is fetched only when no Clover_List key exists yet.
            if(!SaveManager.HasKey("Clover_List"))
            {
                string data = string.Empty;
                CommandManager.instanse.AddCommend("listcloverx.php", data, CommandDelegate_SendCloverInfo, true);
                while (true)
                {
                    if (sendCloverInfo)
                    {
                        break;
                    }
                    yield return null;
                }
            }
            while (true)
            {
                if (login_result == 1 || login_result == -10)
                {
                    yield return null;
                    break;
                }
                yield return null;
            }
        }

        #region CommandManager_Login
        // For -10 the same payload goes to join_20140923.php, whose reply is also handled by
        // CommandDelegate_Login, and Start waits for a 1.
        if (login_result == -10)// 初めてのログイン
        {
            yield return new WaitForSeconds(0.1f);
            string data = string.Empty;
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                data += ",J0";
            }
            else
            {
                data += ",J1";
            }

            if (Global.systemLanguage == SystemLanguage.Japanese)
            {
                data += ",ja";
            }
            else if (Global.currLang == CurrLang.eTaiwan)
            {
                data += ",ta";
            }
            else if (Global.currLang == CurrLang.eThailand)
            {
                data += ",th";
            }
            else if (Global.currLang == CurrLang.eIndonesian)
            {
                data += ",in";
            }
            else
            {
                data += ",en";
            }

            if (HSPCore.GetInstance() != null)
            {
                string ve = HSPCore.GetInstance().GetGameVersion();
                ve = ve.Replace(".", string.Empty);
                data += "," + ve;
            }
            else
            {
                data += ",1";
            }

            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                data += ",IOS";
            }
            else
            {
                data += ",AOS";
            }

            command = data;

            data = command + "," + (Global._efriends ? "1" : "0") + "," + Global._efEventNum;
            data += "," + SystemInfo.deviceModel;
            
            CommandManager.instanse.AddCommend("join_20140923.php", data, CommandDelegate_Login, false);
            firstJoin = true;
            while (true)
            {
                if (login_result == 1)
                {
                    break;
                }
                yield return null;
            }

            // A new account starts with Clover_List set, so listcloverx.php is not requested for
            // it, and with Invite_List2 at 0.
            SaveManager.SetInt("Invite_List2", 0);
            SaveManager.SetInt("Clover_List", 1);
        }
        #endregion
        // A stored error message is uploaded once. The device model is appended, commas become
        // underscores because commas separate payload fields, and the text is cut to 200
        // characters. The key is deleted before waiting for the reply.
        if (PlayerPrefs.HasKey("_errorM_"))
        {
            string data = string.Empty;
            string mes = PlayerPrefs.GetString("_errorM_") + SystemInfo.deviceModel;
            mes = mes.Replace(",", "_");
            if (mes.Length > 200)
            {
                mes = mes.Remove(200);
            }
            data += "," + mes;
            CommandManager.instanse.AddCommend("addlog.php", data, CommandDelegate_AddLog, false);
            PlayerPrefs.DeleteKey("_errorM_");
            while (true)
            {
                if (addlog)
                {
                    break;
                }
                yield return null;
            }
        }

        // Cleared so data from an earlier run cannot satisfy the empty check below.
        _gameLastScore.Clear();
        // The previous-period check runs only for returning, non-guest players whose saved
        // weekly-reward stamp differs from the current reset time.
        if (!firstJoin && Global._wreward_ts != Global.GetRankResetTimeInt() && !_isGuestLogin)
        {
            LoadLastRankingData();
            while (true)
            {
                if (lastRanking)
                {
                    break;
                }
                yield return null;
            }

            // When the previous query returns no scores, getwreward.php is called with 0 and the
            // current reset time, and Start waits for any reply.
            if (_instance._gameLastScore.Count == 0)
            {
                string data = string.Empty;
                data += ",0";
                data += "," + Global.GetRankResetTimeInt();
                _receiveReward = false;
                CommandManager.instanse.AddCommend("getwreward.php", data, CommandDelegate_Reward,true);
                while (true)
                {
                    if (_receiveReward)
                    {
                        break;
                    }
                    yield return null;
                }
            }
        }


        if (!_instance._isGuestLogin)
        {
            // The reply handler raises _attendCheck on success or -10; any other result keeps this
            // loop waiting.
            AttendCheck();

            while (true)
            {
                if (_attendCheck)
                {
                    _attendCheck = false;
                    break;
                }
                yield return null;
            }
        }

        if (Global._efriends)
        {
            // EventFriends runs as its own coroutine; Start only waits for eventFriendsInfo.
            StartCoroutine(EventFriends());
            while (true)
            {
                if (eventFriendsInfo)
                {
                    break;
                }
                yield return null;
            }
        }
        
        yield return null;
        yield return null;

        // Set after two more frames, once every step above has completed.
        _isDataManagerInfoLoaded = true;
        
        yield return null;
    }

    /// <summary>
    /// Any reply, successful or not, releases the reward wait in Start.
    /// </summary>
    IEnumerator CommandDelegate_Reward(int in_result, string in_data)
    {
        _receiveReward = true;
        yield return null;
    }

    /// <summary>
    /// Any reply releases the log-upload wait in Start.
    /// </summary>
    IEnumerator CommandDelegate_AddLog(int in_result, string in_data)
    {
        addlog = true;
        yield return null;
    }

    bool _receiveReward = false;
    bool addlog = false;


    GameObject objLoading = null;
    int objLoadingCount = 0;
    /// <summary>
    /// Reference counted: only the first call creates the overlay and applies in_delay to its five
    /// color delays; later calls only count. Two ShowLoading calls need two HideLoading calls
    /// before the overlay goes away.
    /// </summary>
    public void ShowLoading(float in_delay = 1)
    {
        if(objLoadingCount == 0)
        {
            objLoading = Instantiate(reUIRootLoading) as GameObject;
            PopupLoading comp = objLoading.GetComponent<PopupLoading>();
            comp._rabbitColor.delay = in_delay;
            comp._blockColor.delay = in_delay;
            comp._sphereColor.delay = in_delay;
            comp._boxColor.delay = in_delay;
            comp._textColor.delay = in_delay;
        }
        objLoadingCount++;
    }
    /// <summary>
    /// Decrements the count and destroys the overlay once it reaches zero; extra calls clamp the
    /// count at 0 instead of letting it go negative.
    /// </summary>
    public void HideLoading()
    {
        objLoadingCount--;
        if(objLoadingCount <= 0)
        {
            objLoadingCount = 0;
            if (objLoading != null)
            {
                Destroy(objLoading);
            }
            objLoading = null;
        }
    }

    /// <summary>
    /// Both must be true when CoLogin finishes for the review-result popup to appear;
    /// OnApplicationPause raises the second only when the first is already set.
    /// </summary>
    public bool bPopupReview1 = false;
    public bool bPopupReview2 = false;

    /// <summary>
    /// Clears the flag before calling Login, so a waiting loop sees only the new result; the
    /// callback is OnLogin.
    /// </summary>
    void MyLogin()
    {
        _isMyLogin = false;
        HSPCore.GetInstance().Login(true, this);
    }

    /// <summary>
    /// Re-login used on resume, with the loading overlay shown while it waits.
    /// </summary>
    public void StartLogin()
    {
        _isMyLogin = false;
        StartCoroutine(CoLogin());
    }

    IEnumerator CoLogin()
    {
        ShowLoading();
        MyLogin();
        while (true)
        {
            if (_isMyLogin)
            {
                break;
            }
            yield return null;
        }
        HideLoading();

        // The popup names PopupReview as both its close and yes handler on this GameObject; both
        // flags are cleared so it shows once.
        if (bPopupReview1 && bPopupReview2)
        {
            bPopupReview1 = false;
            bPopupReview2 = false;

            PopupMessage popup = TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eMessageBox_MarketPointResult), BoxType.eImageText_OK, "Cherry", false, false);
            popup.receiveObj = gameObject;
            popup.functionClose = "PopupReview";
            popup.functionYes = "PopupReview";
        }

        yield return null;
    }

    /// <summary>
    /// Raises the flag that ViewRank reads for the review popup.
    /// </summary>
    void PopupReview()
    {
        ViewRank.bPopupReview = true;
    }

    /// <summary>
    /// The result arrives in OnIdpIDMap.
    /// </summary>
    public void RequestMappingToAccount()
    {
        HSPCore.GetInstance().RequestMappingToAccount(this);
    }

    #region interface
    /// <summary>
    /// Success with a playable state ends the login wait. An unauthorized account is treated as a
    /// guest, and if the previous login had been authorized the app reboots once; the static flag
    /// is cleared first, so a second unauthorized login does not reboot again.
    /// </summary>
    public void OnLogin(HSPResult in_result, bool in_isPlayable)
    {
        if (in_result.IsSuccess() && in_isPlayable)
        {
            if (HSPLine.IsAccountAuthorized())
            {
                _isMyLogin = true;
                IsAccountAuthorized = true;
            }
            else
            {
                _isMyLogin = true;
                _isGuestLogin = true;
                if (IsAccountAuthorized)
                {
                    IsAccountAuthorized = false;
                    CommandManager.ReBoot();
                }
            }
        }
        else
        {
            // Failure codes lead to nothing (4107), to a reboot with the start button enabled, or
            // to a specific error popup; unlisted codes get the generic network popup. In every
            // failure case _isMyLogin stays false.
            int code = in_result.GetCode();
            if(code == 4107)
            {
                //キャンセル
            }

            else if (
                code == 8194 || 
                code == 8195 || 
                code == 8196 || 
                code == 8197 || 
                code == 8198
                )
            {
                ViewLoad._buttonStart = true;
                CommandManager.ReBoot();
            }
            else if (code == 8193)
            {
                CommandManager.instanse.OpenPopupNetworkError(EString.eMessageBox_ErrorGAME_INFO);
            }
            else if (code == 8201)
            {
                CommandManager.instanse.OpenPopupNetworkError(EString.eMessageBox_ErrorRESOURCE_UPDATE_FAIL);
            }
            else if (code == 8199)
            {
                CommandManager.instanse.OpenPopupNetworkError(EString.eMessageBox_ErrorBLOCKED_DEVICE);
            }
            else if (code == 8200)
            {
                CommandManager.instanse.OpenPopupNetworkError(EString.eMessageBox_Error_NOT_USABLE_DEVICE);
            }
            else if (code == 61441)
            {
                CommandManager.instanse.OpenPopupNetworkError(EString.eMessageBox_Error_INTERNAL_ERROR);
            }
            else if (code == 16389)
            {
                ViewLoad._buttonStart = true;
                CommandManager.ReBoot();
            }
            else
            {
                // ネットワークエラー
                CommandManager.instanse.OpenPopupNetworkError(EString.eMessageBox_ErrorNetwork);
            }
        }
    }

    /// <summary>
    /// On success the player stops being a guest and the app reboots to reload under the mapped
    /// account.
    /// </summary>
    public void OnIdpIDMap(HSPResult result)
    {
        if (result.IsSuccess())
        {
            _isMyLogin = true;
            _isGuestLogin = false;
            CommandManager.ReBoot();
        }
        isRequestMappingToAccount = true;
    }

    /// <summary>
    /// Stores the clipped nickname and photo URL and marks the profile loaded. A failed load shows
    /// the network popup and leaves Start waiting.
    /// </summary>
    public void OnMyProfileLoad(HSPMyProfile in_myProfile, HSPResult in_result)
    {
        if (in_result.IsSuccess())
        {
            _myProfile._memberNo = in_myProfile.GetMemberNo();
            _myProfile._displayName = in_myProfile.GetNickname();
            _myProfile._displayName = ClipString(_myProfile._displayName, 10);
            _myProfile._photoURL =in_myProfile.GetProfileImageURL(true);
            _isMyProfileLoaded = true;

            long memberNo = SaveManager.GetLong("_usermemberNo", 0);

            // A different, non-zero saved member number wipes all SaveManager data and saves the
            // new number, so one member's local state is not used for another. When 0 is stored,
            // nothing is written here.
            if (memberNo != _myProfile._memberNo && memberNo != 0)
            {
                SaveManager.DeleteAll();
                SaveManager.SetLong("_usermemberNo", _myProfile._memberNo);
            }
        }
        else
        {
            CommandManager.instanse.OpenPopupNetworkError(EString.eMessageBox_ErrorNetwork);
            
        }
    }

    /// <summary>
    /// Removes UTF-16 values from D83C to DFFF, which covers emoji surrogates, and the symbols from
    /// □ to ⛰, then cuts to in_len characters and adds an ellipsis. ABCDEFGHIJKL with in_len 10
    /// gives ABCDEFGHIJ... An in_len of 0 means no cut, and a null name throws from Regex.Replace.
    /// </summary>
    public static string ClipString(string in_name,int in_len = 0)
    {
        System.Text.RegularExpressions.Regex emoji = new System.Text.RegularExpressions.Regex(@"[\uD83C-\uDFFF]");
        System.Text.RegularExpressions.Regex japan = new System.Text.RegularExpressions.Regex(@"[□-⛰]");

        string clipName = emoji.Replace(in_name, string.Empty);
        clipName = japan.Replace(clipName, string.Empty);

        if(in_len > 0 && clipName.Length > in_len)
        {
            clipName = clipName.Remove(in_len);
            clipName += "...";
        }

        return clipName;
    }

    /// <summary>
    /// Pages through friends 50 at a time. maxCount is total / 50 + 1, so 120 friends allow 3
    /// calls, at offsets 0, 50 and 100. Paging stops on an empty page or once that many calls were
    /// made, and then sets the loaded flag.
    /// </summary>
    public void OnFriendsReceive(List<HSPLine.HSPLineProfile> in_lineFriends, int in_totalLineFriendCount, HSPResult in_result)
    {
        if (in_result.IsSuccess())
        {
            int maxCount = in_totalLineFriendCount / QueryCountMax + 1;
            lineFriendsCallCount++;
            foreach (HSPLine.HSPLineProfile lineFriend in in_lineFriends)
            {
                UserProfile userProfile = new UserProfile();
                userProfile._mid = lineFriend.GetMid();
                userProfile._displayName = lineFriend.GetDisplayName();
                userProfile._displayName = ClipString(userProfile._displayName, 10);
                userProfile._photoURL = lineFriend.GetPhotoUrl(true);
                userProfile._memberNo = lineFriend.GetMemberNo();

                // -1 marks a friend without a game account, kept for invitations.
                if (userProfile._memberNo != -1L)
                {
                    _friendsProfileList.Add(userProfile);
                }
                else
                {
                    _inviteFriendsProfileList.Add(userProfile);
                }

                _allFriendCount++;
            }
            if (in_lineFriends.Count != 0 && maxCount > lineFriendsCallCount)
            {
                HSPLine.QueryLineFriends(lineFriendsCallCount * QueryCountMax, QueryCountMax, this);
            }
            else
            {
                _isFriendsProfileLoaded = true;
                retryFriendsProfileLoad = 0;
            }
        }
        else
        {
            // A failure restarts paging from offset 0 with cleared lists; the third consecutive
            // failure shows the friend-list error and leaves the flag unset.
            retryFriendsProfileLoad++;
            if (retryFriendsProfileLoad < 3)
            {
                _allFriendCount = 0;
                lineFriendsCallCount = 0;
                _friendsProfileList.Clear();
                _inviteFriendsProfileList.Clear();
                HSPLine.QueryLineFriends(0, QueryCountMax, this);
            }
            else
            {
                CommandManager.instanse.OpenPopupNetworkError(EString.eMessageBox_ErrorFriendList);
            }
        }
    }

    /// <summary>
    /// On success the weekly friend query starts at rank 1; a failure shows the score-list error.
    /// </summary>
    public void OnRankingLoad(HSPRanking in_ranking, HSPResult in_result)
    {
        if (in_result.IsSuccess())
        {
            _leaderBoardInfo = in_ranking;
            _leaderBoardInfo.QueryScoresByScope(HSPRanking.HSPRankingScope.Friends, HSPRanking.HSPRankingPeriod.STATEMENT, 1, QueryCountMax, this);
        }
        else
        {
            CommandManager.instanse.OpenPopupNetworkError(EString.eMessageBox_ErrorScoreList);
        }
    }

    /// <summary>
    /// Reloads the ranking object itself, then the weekly scores through OnRankingLoad.
    /// </summary>
    public void ReloadRankingData_All()
    {
        _isRankingLoaded = false;
        _gameScoreList.Clear();
        HSPRanking.LoadRanking(HSPCore.GetInstance().GetGameNo(), 1, this);
    }

    /// <summary>
    /// Reuses _leaderBoardInfo, so the ranking must already be loaded; only the weekly scores are
    /// fetched again.
    /// </summary>
    public void ReloadRankingData()
    {
        _isRankingLoaded = false;
        _gameScoreList.Clear();
        _leaderBoardInfo.QueryScoresByScope(HSPRanking.HSPRankingScope.Friends, HSPRanking.HSPRankingPeriod.STATEMENT, 1, QueryCountMax, this);
    }
    
    /// <summary>
    /// Results go to the lastRank callback object, not to OnScoresReceive; Start then waits on
    /// lastRanking.
    /// </summary>
    public void LoadLastRankingData()
    {
        _leaderBoardInfo.QueryPreviousScoresByScope(HSPRanking.HSPRankingScope.Friends, HSPRanking.HSPRankingPeriod.STATEMENT, 1, QueryCountMax, lastRank);
    }
    
    bool _isTotalRankingLoaded = false;
    bool totalRanking = false;

    /// <summary>
    /// Sets totalRanking so OnScoresReceive files the pages in _gameScoreListAll; the caller resets
    /// totalRanking once _isTotalRankingLoaded is true.
    /// </summary>
    public void LoadTotalRankingData()
    {
        totalRanking = true;
        _isTotalRankingLoaded = false;
        _gameScoreListAll.Clear();
        _leaderBoardInfo.QueryScoresByScope(HSPRanking.HSPRankingScope.Friends, HSPRanking.HSPRankingPeriod.ALLTIME, 1, QueryCountMax, this);
    }

    /// <summary>
    /// Queries all-time scores for the given members, up to 490 from rank 1, with exRefleshRank as
    /// the callback.
    /// </summary>
    public void ExRefleshRankingData(List<long> in_memberNos)
    {
        _leaderBoardInfo.QueryScoresByScopeInMembers(in_memberNos, HSPRanking.HSPRankingPeriod.ALLTIME, 1, 490, exRefleshRank);
    }
    
    /// <summary>
    /// Handles weekly and all-time pages alike, choosing the lists by totalRanking. A score is kept
    /// only when its member is the player or a friend in _friendsProfileList with a display name,
    /// and it is linked back to that profile's _score or _totalScore.
    /// </summary>
    public void OnScoresReceive(HSPScore in_myScore, List<HSPScore> in_scores, HSPResult in_result)
    {
        if (in_result.IsSuccess())
        {
            foreach (HSPScore value in in_scores)
            {
                GameScore score   = new GameScore();
                score._grade        = value.GetGrade();
                score._score        = value.GetScore();
                score._comment      = string.Empty;
                score._extraData    = string.Empty;
                score._bestAnimal   = BlockType.none;
                score._reveiveClover = true;

                string ExtraData = value.GetExtraData();
                if (ExtraData != null && ExtraData.Length > 0)
                {
                    score.SetExdataInfo(ExtraData);
                }
                long memberNo = value.GetMemberNo();
                bool setData = false;
                if (_myProfile._memberNo == memberNo)
                {
                    score._user = _myProfile;
                    if (totalRanking)
                    {
                        _myProfile._totalScore = score;
                    }
                    else
                    {
                        _myProfile._score = score;
                    }
                    setData = true;
                }
                else
                {
                    foreach (UserProfile profile in _friendsProfileList)
                    {
                        if (profile._memberNo == memberNo)
                        {
                            score._user = profile;
                            if (totalRanking)
                            {
                                profile._totalScore = score;
                            }
                            else
                            {
                                profile._score = score;
                            }
                            setData = true;
                            break;
                        }
                    }
                }

                if (score._user != null && score._user._displayName != null && setData)
                {
                    if (totalRanking)
                    {
                        _gameScoreListAll.Add(score);
                    }
                    else
                    {
                        _gameScoreList.Add(score);
                    }
                }
            }
            // A full page of 50 means more may follow, so the next query starts after the scores
            // collected so far. A shorter page ends paging and raises both loaded flags, since
            // either query may be the one being awaited.
            if (in_scores.Count != 0 && in_scores.Count >= QueryCountMax)
            {
                if (totalRanking)
                {
                    _leaderBoardInfo.QueryScoresByScope(HSPRanking.HSPRankingScope.Friends, HSPRanking.HSPRankingPeriod.ALLTIME, _gameScoreListAll.Count + 1, QueryCountMax, this);
                }
                else
                {
                    _leaderBoardInfo.QueryScoresByScope(HSPRanking.HSPRankingScope.Friends, HSPRanking.HSPRankingPeriod.STATEMENT, _gameScoreList.Count + 1, QueryCountMax, this);
                }
            }
            else
            {
                _isTotalRankingLoaded = true;
                _isRankingLoaded = true;
                retryRankingLoad = 0;
            }
        }
        else
        {
            // Failures restart the same query from rank 1 at most four times; the fifth
            // consecutive failure shows the score-list error.
            Global.Log(" HSP OnScoresReceive   " + in_result.GetDetail() + " " + Global.GetTime() % 360);
            retryRankingLoad++;
            if (retryRankingLoad < 5)
            {
                if (totalRanking)
                {
                    LoadTotalRankingData();
                }
                else
                {
                    ReloadRankingData();
                }
            }
            else
            {
                CommandManager.instanse.OpenPopupNetworkError(EString.eMessageBox_ErrorScoreList);
            }
        }
    }
    #endregion

    /// <summary>
    /// Sorts the weekly list with GameScoreComparer and numbers it from 1 into both _grade and
    /// _viewOrder. With event friends on, the combined list gets only _viewOrder, so real friends
    /// keep their weekly grade.
    /// </summary>
    public void SortRanking()
    {
        _gameScoreList.Sort(orderComparer);
        int grade = 1;
        foreach (GameScore value in _gameScoreList)
        {
            value._grade = grade;
            value._viewOrder = grade;
            grade++;
        }

        if (Global._efriends)
        {
            _efScoreList.Sort(orderComparer);
            int viewOrder = 1;
            foreach (GameScore value in _efScoreList)
            {
                value._viewOrder = viewOrder;
                viewOrder++;
            }
        }
    }

    /// <summary>
    /// On pause, the game time is recorded and a playable HSP session is suspended. On resume with
    /// no error popup open, a gap longer than Global.focusReboot reboots the app: paused at 1000
    /// and resumed at 1700 with a limit of 600 gives 700 &gt; 600. Otherwise, outside the editor
    /// and the Intro and Load scenes, a session not in START state calls StartLogin.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        reboot = false;
        if (!pause)
        {
            // On iPhone, any open HSP views are closed first.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                if(HSPUiLauncher.GetInstance().IsShow())
                {
                    HSPUiLauncher.GetInstance().CloseAllView();
                }
            }

            if (PopupError._show == false)
            {
                if (_focusTime != 0 && Global.GetTime() - _focusTime > Global.focusReboot && Application.loadedLevelName != "Intro" && Application.loadedLevelName != "Load")
                {
                    ViewLoad._buttonStart = true;
                    CommandManager.ReBoot();
                    reboot = true;
                }

				if( Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor && Application.loadedLevelName != "Intro" && Application.loadedLevelName != "Load" && !reboot)
                {
                    HSPCore.HSPState state = HSPCore.GetInstance().GetState();

                    if (state != HSPCore.HSPState.START)
                    {
                        if (_instance.bPopupReview1)
                        {
                            _instance.bPopupReview2 = true;
                        }
                        StartLogin();
                    }
                }
            }
        }
        else
        {
            _focusTime = Global.GetTime();


            if (PopupError._show == false)
            {
                if (Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor && Application.loadedLevelName != "Intro" && Application.loadedLevelName != "Load" && HSPCore.GetInstance() != null)
                {
                    HSPCore.HSPState state = HSPCore.GetInstance().GetState();

                    if (state == HSPCore.HSPState.PLAYABLE)
                    {
                        HSPCore.GetInstance().Suspend(null);
                    }

                }

            }
        }
    }

    /// <summary>
    /// Sets Global's clock from ts and, when url is given, points the CDN and timeline addresses at
    /// url plus UpdateFile/ and url plus timeline/. Only success sets time_result, so a failure
    /// leaves Start waiting.
    /// </summary>
    IEnumerator CommandDelegate_GetTime(int in_result, string in_data)
    {
        if (in_result == 1)
        {
            Protocol_GetTime time = JsonReader.Deserialize<Protocol_GetTime>(in_data);
            Global.ResetTime(time.ts);
            if (time.url != null && time.url.Length > 0)
            {
                Global.cdnAddress = time.url + "UpdateFile/";
                Global.timeLineAddress = time.url + "timeline/";
            }
            time_result = true;
        }
        yield return null;
    }

    /// <summary>
    /// When Global._efRefresh is 1, each event friend's score is recomputed with EFScore from the
    /// player's all-time and weekly scores and sent as a comma list to setvfwin.php. Otherwise the
    /// scores are taken by position from the three values in _fScore.
    /// </summary>
    IEnumerator EventFriends()
    {
        string data = string.Empty;

        int totalScore          = 0;
        int score               = 0;
        int defaultScore        = 0;
        float scale             = 0.0f;
        float bestScoreScale    = 0.0f;
        
        if (Global._efRefresh == 1)
        {
            for (int i = 0; i < Global.instanse._EventFriendsData.Count; i++)
            {
                totalScore  = _myProfile._totalScore != null ? (int)_myProfile._totalScore._score : 0;
                score       = _myProfile._score != null ? (int)_myProfile._score._score : 0;
                
                defaultScore        = Global.instanse._EventFriendsData[i]._efScore;
                scale               = Global.instanse._EventFriendsData[i]._scale;
                bestScoreScale      = Global.instanse._EventFriendsData[i]._bestScoreScale;
                Global.instanse._EventFriendsData[i]._efScore = EFScore(totalScore, score, defaultScore, scale, bestScoreScale);
                data += "," + Global.instanse._EventFriendsData[i]._efScore;
            }
            CommandManager.instanse.AddCommend("setvfwin.php", data, CommandDelegate_EventFriendsInfo, true);
        }
        else
        {
            for (int i = 0; i < Global.instanse._EventFriendsData.Count; i++)
            {
                Global.instanse._EventFriendsData[i]._efScore = Global.instanse._fScore[i];
            }
            eventFriendsInfo = true;
        }


        yield return null;
    }

    /// <summary>
    /// Adds each event friend with a positive score as a made-up profile whose member number is its
    /// index and whose score receives no clovers, then appends the real weekly scores and re-sorts.
    /// </summary>
    public void EventFriendsAdd()
    {
        if (Global._efriends)
        {
            for (int i = 0; i < Global.instanse._EventFriendsData.Count; i++)
            {
                if (Global.instanse._EventFriendsData[i]._efScore > 0)
                {
                    UserProfile profile = new UserProfile();
                    profile._memberNo = i;
                    profile._displayName = Global.instanse._EventFriendsData[i]._name;
                    profile._photoURL = Global.instanse._EventFriendsData[i]._photoFileName;

                    GameScore score = new GameScore();
                    score._user = profile;
                    profile._score = score;
                    score._reveiveClover = false;
                    score._score = Global.instanse._EventFriendsData[i]._efScore;
                    score._comment = Global.instanse._EventFriendsData[i]._comment;

                    _efScoreList.Add(score);
                }
            }

            foreach (GameScore data in _gameScoreList)
            {
                _efScoreList.Add(data);
            }

            SortRanking();
        }
    }

    /// <summary>
    /// No scores at all give the default. Only a weekly score gives weekly × bestScoreScale. An
    /// all-time score above the weekly one gives weekly plus the gap × scale (10000 and 6000 with
    /// scale 0.5 give 8000). Equal scores give the score × bestScoreScale. Anything else, such as a
    /// weekly score above a non-zero all-time score, returns -1.
    /// </summary>
    int EFScore(int in_totalScore, int in_score, int in_defaultScore, float in_scale, float in_bestScoreScale)
    {
        int ret = -1;
        if (in_totalScore == 0 && in_score == 0)
        {
            ret = in_defaultScore;
        }
        else if (in_totalScore == 0 && in_score > 0)
        {
            ret = (int)(in_score * in_bestScoreScale);
        }
        else if (in_totalScore > in_score)
        {
            ret = (int)(in_score + ((in_totalScore - in_score) * in_scale));
        }
        else if (in_totalScore == in_score)
        {
            ret = (int)(in_totalScore * in_bestScoreScale);
        }
        return ret;
    }

    /// <summary>
    /// Writes the bytes to persistentDataPath/fileName, replacing any existing file.
    /// </summary>
    public static void SaveData(byte[] byteData , string fileName)
    {
        FileStream fileStream = new FileStream(Application.persistentDataPath + "/" + fileName, FileMode.Create);
        fileStream.Seek(0, SeekOrigin.Begin);
        fileStream.Write(byteData, 0, byteData.Length);
        fileStream.Close();
    }

    private static string ByteArrayToString(byte[] arrInput)
    {
        int i;
        StringBuilder sOutput = new StringBuilder(arrInput.Length);
        for (i = 0; i < arrInput.Length - 1; i++)
        {
            sOutput.Append(arrInput[i].ToString("X2"));
        }
        return sOutput.ToString();
    }

    /// <summary>
    /// Hashes the URL's ASCII bytes with MD5 to build a fixed-length cache file name.
    /// </summary>
    static string GetHashfromPath(string in_path)
    {

        Byte[] textToHash = Encoding.ASCII.GetBytes(in_path);
        Byte[] result = _hash.ComputeHash(textToHash);

        return ByteArrayToString(result);
    }

    /// <summary>
    /// Cache-first image load keyed by the URL's hash: a readable cached PNG is used, otherwise the
    /// URL is downloaded and saved under the hash name. The last value yielded is the texture or
    /// null, which callers read from Current after iterating; an empty URL yields null at once.
    /// </summary>
    public static IEnumerator WWW_LoadImage(string in_url)
    {
        Texture2D image = null;
        if (in_url != null && in_url.Length > 0)
        {
            string fileName = GetHashfromPath(in_url) + ".png";
            string localPath = Global.localPath + fileName;
            WWW www = new WWW(localPath);
            yield return www;
            if (www.error == null && www.texture != null)
            {
                if (www.text.Length > 0)
                {
                    image = www.texture;
                }
            }
            else
            {
                www = new WWW(in_url);
                yield return www;
                if (www.error == null && www.texture != null && www.text.Length > 0)
                {
                    image = www.texture;
                    SaveData(image.EncodeToPNG(), fileName);
                }
            }
            www.Dispose();
        }
        yield return image;
    }

    
    /// <summary>
    /// Reads an encrypted XML table from the cache when in_local is set, otherwise from the CDN or
    /// test server. Its last yielded value is the deserialized LevelType, or null after an error;
    /// callers iterate it and take Current. With in_saveLocal the raw encrypted bytes are saved, so
    /// each local read decrypts the cached copy again.
    /// </summary>
    public static IEnumerator WWW_LoadData<LevelType>(string filePath, bool in_local , bool in_saveLocal=false)
    {
        WWW www;
        if(in_local)
        {
            www = new WWW(Global.localPath + filePath);
        }
        else {
            if (Global.instanse.koreaTest)
            {
                www = new WWW(Global.testDataServer + filePath);
            }
            else
            {
                www = new WWW(Global.cdnAddress + filePath);
            }
        }
        yield return www;
        yield return null;

        // On error the request is yielded once more, and the error branch ends with null so
        // Current signals the failure.
        if (www.error != null)
        {
            yield return www;
        }

        if (www.error != null)
        {
            www.Dispose();
            yield return null;
        }
        else
        {
            MemoryStream memoryStream = new MemoryStream(www.bytes);
            XmlSerializer serializer = new XmlSerializer(typeof(LevelType));
            if(in_saveLocal)
            {
                SaveData(www.bytes , filePath);
            }
            MemoryStream outMemoryStream = new MemoryStream();
            //復号化
            SharpAESCrypt.SharpAESCrypt.Decrypt("AES_PASSWORD_PLACEHOLDER", memoryStream, outMemoryStream);
            
            // 最初に戻しておく
            outMemoryStream.Position = 0;

            XmlReaderSettings readerSettings = new XmlReaderSettings();
            // With no resolver, the reader does not fetch external DTDs or entities named in the
            // file.
            readerSettings.XmlResolver = null;
            XmlReader reader = XmlReader.Create(outMemoryStream, readerSettings);

            www.Dispose();
            yield return (LevelType)serializer.Deserialize(reader);
        }
    }

    /// <summary>
    /// The reply is handled by CommandDelegate_AttendCheck, which sets _attendCheck.
    /// </summary>
    public void AttendCheck()
    {
        CommandManager.instanse.AddCommend("getattendbook.php", string.Empty, CommandDelegate_AttendCheck, true);
    }

    /// <summary>
    /// Success copies the attendance book into Global, and -10 releases the wait without data;
    /// other results leave _attendCheck false.
    /// </summary>
    IEnumerator CommandDelegate_AttendCheck(int in_result, string in_data)
    {
        if (in_result == 1)
        {
            Protocol_AttendCheck data = JsonReader.Deserialize<Protocol_AttendCheck>(in_data);

            if (data.todayfirst == 1)
            {
                Global._attendCheckState = true;
            }

            Global.continuecount = data.continuecount;
            Global._realContinuecount = data.continuecount;
            Global.continuelimit = data.continuelimit;

            Global._attendClosetime = data.closetime;
            
            // Example: continuecount 9 with continuelimit 7 shows 7, while _realContinuecount
            // keeps 9.
            if (Global.continuecount >= Global.continuelimit)
            {
                Global.continuecount = Global.continuelimit;
            }

            // Day and reward lists are cleared first; _todayAttendIdx ends as the index of the
            // last day whose check is 1.
            Global._attendDayData.Clear();
            Global._attendRewardData.Clear();

            int _checkIdx = 0;
            foreach (var _pad in data.daydata)
            {
                var ad = new AttendCheck_DayData();
                ad.check = _pad.check;
                ad.continued = _pad.continued;
                ad.rwd = _pad.rwd;
                ad.rwdcnt = _pad.rwdcnt;
                Global._attendDayData.Add(ad);

                if (ad.check == 1)
                {
                    Global._todayAttendIdx = _checkIdx;
                }

                _checkIdx++;
            }

            foreach (var _par in data.rwddata)
            {
                var ar = new AttendCheck_RewardData();
                ar.rwd = _par.rwd;
                ar.rwdcnt = _par.rwdcnt;
                Global._attendRewardData.Add(ar);
            }

            foreach (var _pab in data.bonusdata)
            {
                var ab = new AttendCheck_BonusData();
                ab.crwd = _pab.crwd;
                ab.crwdcnt = _pab.crwdcnt;
                Global._attendBonusData.Add(ab);
            }

            _attendCheck = true;
        }
        else if (in_result == -10)
        {
            _attendCheck = true;
        }
        yield return null;
    }
}
