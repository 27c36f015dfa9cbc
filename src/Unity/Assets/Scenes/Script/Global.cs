/*
 * Holds the game's shared state in one object that survives scene loads: inspector-assigned
 * tables, fonts and audio clips on the singleton instance, plus many static fields for per-play
 * counters, prices, event flags and server-fed settings. Awake publishes the first instance,
 * resets the per-play statics and loads default player values, and Update samples frame timing,
 * the back key and one tracked pointer into statics that other scripts read. Time comes from a
 * server clock anchored by ResetTime and advanced by local ticks in GetTime, and that clock drives
 * clover regeneration: RefleshClover queues a refill request through CommandManager and
 * CommandDelegate_Refill applies the reply. Many numbers are stored masked behind properties, and
 * several of those properties recompute a checksum on every read and write so that an altered raw
 * value opens the internal-error popup. The remaining methods turn the tables into display
 * strings, texture paths, prices and powers.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json ;

/// <summary>
/// Shape of the JSON reply to the refill request, deserialized in CommandDelegate_Refill; clover is
/// taken as the server's clover total after the refill.
/// </summary>
public class Protocol_Refill
{
	public int clover;
}

/// <summary>
/// Instance fields are reached through instanse and come from the inspector, while the static
/// fields belong to the type and keep their values across scene loads whether or not this object
/// exists.
/// </summary>
public class Global : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake; any later copy destroys itself. Static helpers such as AudioPlay,
	/// AudioPlayButton and GetAnimalInfo dereference it, so they need Awake to have run first.
	/// </summary>
	public static Global instanse = null ;
	/// <summary>
	/// Read by GetString only when no string table is loaded; eJapan selects the Japanese fallback
	/// texts and every other value the English ones.
	/// </summary>
	public static CurrLang currLang = CurrLang.eNone ;
	public float version = 0.01f ;
	[NonSerialized] public bool koreaTest = false ;
	public SystemLanguage languageEditor = SystemLanguage.English ;
	public CurrLang currLangEditor = CurrLang.eNone ;
	public GemToCherryNew[] _GemToCherryDataNew ;
	public GemPriceNew[] _GemPriceNew ;
	public AnimalInfo[] _animalLevelData ;
	[NonSerialized] public List<AnimalInfo> _animalLevelDataOrder = new List<AnimalInfo>() ;
	/// <summary>
	/// Five entries, each replaced by a new AnimalSlotData in Awake before instanse is published,
	/// so readers reaching it through instanse never see null slots.
	/// </summary>
	[NonSerialized] public AnimalSlotData[] _animalSlotData = new AnimalSlotData[5] ;
	public List<EventFriends> _EventFriendsData = new List<EventFriends>() ;
	[NonSerialized] public List<MonsterData> _monsterData = new List<MonsterData>() ;
	public List<BossData> _bossData ;
	public BossData[] _creditData ;
	public BlockAttackInfo[] _blockAttackData ;
	/// <summary>
	/// Optional boss-specific attack table; while it is null, GetBlockPower reads boss block power
	/// from _blockAttackData instead.
	/// </summary>
	[NonSerialized] public BlockAttackInfo[] _bossBlockAttack = null ;
	
	[NonSerialized] public bool _bonusStage = false ;
	[NonSerialized] public bool _tutorialBlockUpgrade = false ;
	[NonSerialized] public bool _tutorialAnimalBuy = false ;
	[NonSerialized] public bool _tutorialAnimalBuy_Use = false ;
	[NonSerialized] public bool _tutorialItemShop = false ;
	[NonSerialized] public bool _tutorialSpinItem = false ;
	
	public UIFont _titleFont_j ;
	public UIFont _shadowFont_j ;
	public UIFont _shadowFont ;
	public UIFont _effectFont ;
	
	// 固定
	public int _animalProperty_PosionCount = 5 ;

	public int[] _fScore ;
	
	/// <summary>
	/// Finger tracked by Update on touch devices; -1 means none, so a Began touch is adopted only
	/// when no other finger is already being followed.
	/// </summary>
	private int fingerId = -1 ;
	/// <summary>
	/// Both flags are loaded in Start from SaveManager, defaulting to on; AudioPlay and
	/// AudioPlayButton play nothing while _soundEffect is false.
	/// </summary>
	public bool _soundEffect = true ;
	public bool _soundBgm = true ;

	public int mission_BossTargetGap = 2 ;

	public List<CollectionEventProperty> _collectionEventpry = new List<CollectionEventProperty>();

	public static bool _gamePause = false ;
	public static float _deltaTime = 0.0f ;
	/// <summary>
	/// Real seconds since the previous Update, capped at 0.1 so a stall or the first frame never
	/// yields a larger step; unlike _deltaTime it ignores Time.timeScale.
	/// </summary>
	public static float _deltaTimeNoScale = 0.0f ;
	public static DateTime server_date = System.DateTime.Now ;
	/// <summary>
	/// Pointer position in screen pixels, updated by Update from the mouse in the editor or from
	/// the tracked finger on devices; _mouseDeltaPos is the movement since the previous sample.
	/// </summary>
	public static Vector3 _mousePos = Vector3.zero ;
	public static Vector3 _mouseDeltaPos = Vector3.zero ;
	/// <summary>
	/// Cleared at the start of every Update and set again only while the tracked pointer is held,
	/// moving, stationary or being released that frame.
	/// </summary>
	public static bool _touching = false ;

	public static string globalPath = string.Empty ;
	public static bool _fromGameStage = false ;
	public static FirstViewType _firstViewType = FirstViewType.eRanking ;
	/// <summary>
	/// LoadingScene stores the requested scene name here just before it spawns the loading prefab.
	/// </summary>
	public static string _stageLoadingName = string.Empty ;

	/// <summary>
	/// Board layout constants; the grid is _blockWidthCount by _blockHeightCount cells, 7 by 6, so
	/// 42 cells in all.
	/// </summary>
	public static readonly float _blockSize = 75.0f ;
	public static readonly Vector2 _blockAnimalSize = new Vector2( 108.64f, 94.08f );
	public static readonly float _blockOffsetX = 82.0f ;
	public static readonly float _blockOffsetY = 94.5f ;
	public static readonly float _blockStartY = 79.0f ;
	public static readonly int _blockWidthCount = 7 ;
	public static readonly int _blockHeightCount = 6 ;
	

	public static readonly int _maxSlotCount = 4 ;
	
	public static bool _vibrate = false ;
	
	public static readonly int _itemShopOpenlevel = 3 ;
	
	/// <summary>
	/// Render queue values used for effects and popups; the popup value is higher, so popups draw
	/// after effects.
	/// </summary>
	public static readonly int _renderQueueEffect = 3001 ;
	public static readonly int _renderQueuePopup = 3900 ;



	public static string localPath ;
	
	[NonSerialized] public StringArrayData _stringData = null ;
	
	[NonSerialized] public static bool _check_checkHelpKey = false ;
	
	/// <summary>
	/// Masked sum of the ten guarded backing fields, written by SetCheckSum and compared by
	/// Check_CheckSum; it starts at 0, so it only matches once some guarded setter has run.
	/// </summary>
	private static int checkSum = 0 ;
	
	/// <summary>
	/// Backing fields for the masked properties further down; the literal initial values are in
	/// stored form and must be read and written through the properties, since writing one directly
	/// skips the masking and, for the summed ones, leaves checkSum out of step.
	/// </summary>
	public static int mScore = 221 ; // スコア
	public static int mCherryCount = 345 ; // チェリー総数
	public static int mRewardItemKeyCount = 345 ;
	public static int mRewardItemGemCount = 345 ;
	public static int mRewardItemAnimalTicketCount = 345 ;
	public static int mExp = 118 ; // 経験値
	
	public static bool _rankingUp = false ; // ランキング表示するかどうか(ランキング未取得)
	
	
	/// <summary>
	/// Stored forms for the read-only _gameTime and _bonusGameTime properties; they have no
	/// setters, so these fields fix the play lengths.
	/// </summary>
	public static int mGameTime = 2232607 ;
	public static int mBonusGameTime = 5576764 ;
	/// <summary>
	/// Remaining play time in masked fixed-point form; see _leftGameTime for the scale.
	/// </summary>
	private static int mLeftGameTime = 3 ;   // 残り時間
	public static int mComboCount = 446 ;  // コンボ数
	public static int mMaxComboCount = 123 ; // 最大コンボ数
	public static int mFeverCount  = 123 ; // フィーバーまでのコンボ
	public static bool _enableFeverUpgrade = false ;
	public static int _feverGrade = 0 ;						// フィーバーの強化度（最大→２）
	public static int _feverUpgradeStep = 0 ;				// フィーバーの強化ステップ（１０まで）
	public static float _feverUpgradeStepTimer = 0.0f ;		// フィーバーの強化用タイマー

	public static float _comboTimer = 0.0f ;			// ブロック消しから次の入力までの時間

	public static int _rainbowCount = 0 ;				// レインボーブロックの数
	public static int mRainbowPoint =  435 ;			// レインボーブロック消し数によるアップ

	public static bool _fever = false ;					// 現在フィーバー？
	public static float _feverTimer = 0.0f ; 			// フィーバー中継続時間

	public static bool scene_levelUp = false ;			// レベルアップ演出するかどうか
	public static float _starModeLen = 8.0f ;			// どこまで星マーク
	public static float _starModePower = 0.8f ;			// アタック倍既加算値
	public static bool _starMode = false ;				// 星状態になっているかどうか
	public static float _starModeTimer = 0.0f ;			// 星状態になっている継続時間

	public static int _debugBlockAttackCount = 0 ;
	public static int _debugBlockPangScore = 0 ;
	public static int _debugBlockAttackScore = 0 ;
	public static int _debugMonsterScore = 0 ;
	public static int _debugAnimalScore = 0 ;

	public static int _bossKillCount = 0 ;

	public static bool scene_rankingUp = false ;			// ランキングレベルアップ演出するかどうか

	/// <summary>
	/// Discount factor for block upgrades; GetBlockCost applies it only when it is below 1 and
	/// _userUpgrade lies in the closed range from _blockSaleS to _blockSaleE.
	/// </summary>
	public static float _blockSale = 1.0f ;
	public static int _blockSaleS = 0 ;
	public static int _blockSaleE = 0 ;
	
	public static int _pushRanking = 0 ;					// 指定ランキング時前後一名を表示
	public static bool bReviewEvent = false ;
	
	// ゲーム内ボーナスアイテム
	public static bool _specialDoubleRainbow = false ;
	public static bool _itemFriendPower = false ;
	public static bool _itemAddRainbow = false ;
	public static bool _itemfeverTime = false ;
	public static bool _itemGameTime = false ;
	public static bool _itemRemoveColor = false ;
	public static bool _itemSuperBomb = false ;
	public static bool _itemSpin_paint = false;
	public static bool _itemSpin_star = false;
	public static bool _itemSpin_blueberry = false;
	public static int	_itemCoin = 0;
	public static int	_itemFPoint = 0;
	public static bool _itemSpecialItem = false;
	
	/// <summary>
	/// Static start-event data shared across scenes; _gameEventCherry and _gameEventEx default to a
	/// factor of 1.
	/// </summary>
	public static Protocol_Start _gameStartEvent = new Protocol_Start() ;
	public static float _gameEventCherry = 1.0f ;
	public static float _gameEventEx = 1.0f ;
	public static bool _gameEventBlueberry = false ;
	public static bool _checkItemBlueBerry = false ;	

	public static float _gameEndItemShowPercentage = 0.7f ;
	
	public static int _cherrySpinCount = 0 ;

	public static int _myBestScore = 0 ;
	public static int _maxRecordCnt = 0 ;
	public static int _myBestScoreDefault = 500000 ;
	public static int _beforeBestScore = 0 ;
	
	public static int _vsBossSuppJewel = 7 ;
	public static int _default_vsBossSuppJewel = 7 ;
	public static int _vsBossSuppCherry = 3000 ;
	public static int _default_vsBossSuppCherry = 3000 ;
	
	public static int _hunashi = 0 ;
	public static int _callanix = 0 ;
	public static string _hunashiUrl = string.Empty ;
	public static int _banana = 0 ;
	public static int _lineCollabo = 0 ;
	public static int _sailorMoon = 0 ;
	public static int _kanahei = 0 ;
	
	public static DateTime _dmDate ;
	
	// 常に継続
	public void RefleshClover()
	{
		// While a refill request is in flight no second one is queued; CommandDelegate_Refill
		// clears the flag when the reply arrives.
		if( refleshClovering )	{	return ;	}
		
		// 回復タイマー
		if( Global._cloverCount < 5 ){
			// A zero timer is handled by the else branch, which restarts regeneration from now.
			if( Global._cloverTimer != 0 )
			{
				// Seconds until the next clover is due; zero or negative means at least one clover
				// is owed.
				int leftTime = Global.LeftTime( Global._cloverTimer ) ;
			
				if( leftTime <= 0 )
				{
					// Counts owed clovers with cloverReloadDelta of 720 seconds: a timer that
					// expired 1000 seconds ago gives 1 + floor(1000 / 720) = 2.
					int leftCount = 1 + (int)Mathf.FloorToInt( -leftTime / cloverReloadDelta ) ;

					int cloverCount = _cloverCount ;
					
					// Caps the grant at five clovers: holding 4 with 2 owed gives 6, so leftCount
					// drops to 1.
					cloverCount += leftCount ;
					if( cloverCount > 5 ){
						leftCount -= cloverCount - 5 ; 
					}
					// Predicted totals are kept in sendClover and sendCloverTimer because the
					// callback may apply them instead of the server's numbers.
					sendClover = _cloverCount+leftCount ;
					
					sendCloverTimer = _cloverTimer ;

					sendClover = Mathf.Min( sendClover, 5 ) ;

					// Below five the timer advances one period per clover granted, keeping the
					// leftover part of the wait: a timer at T with 2 granted becomes T + 1440. At
					// five regeneration stops with timer 0.
					if( sendClover < 5 ){
						sendCloverTimer += leftCount * cloverReloadDelta ;
					}
					else {
						sendCloverTimer = 0 ;
					}

					// Request payload is two comma-prefixed values, the number of clovers granted
					// and the new timer, for example ",2,12345".
					string reload = string.Empty ;
					reload += "," + leftCount ;
					reload += "," + sendCloverTimer ;

					// The flag is raised before the command is queued so that no later call of
					// this method can queue a second refill first.
					refleshClovering = true ;
					CommandManager.instanse.AddCommend( "refill.php", reload, CommandDelegate_Refill, true ) ;
				}
				
			}
			else {
				// Timer値がおかしいので、回復して本data再取得
				
				sendClover = _cloverCount + 1 ;
				// With a zero timer one clover is granted at once and, below five, the next one is
				// scheduled a full cloverReloadDelta from the current server time.
				if( sendClover < 5){
					sendCloverTimer =  GetTime() + cloverReloadDelta ;
				}
				else {
					sendCloverTimer = 0 ;
				}
				
				string reload = string.Empty ;
				reload += "," + 1 ;
				reload += "," + sendCloverTimer ;
				
				refleshClovering = true ;
				CommandManager.instanse.AddCommend( "refill.php", reload, CommandDelegate_Refill, true ) ;
			}
		}
	}
	
	/// <summary>
	/// Applies the refill reply. It runs as a coroutine callback from CommandManager with a result
	/// code and the raw JSON body.
	/// </summary>
	private System.Collections.IEnumerator CommandDelegate_Refill( int in_result, string in_data )
	{
		// Only result 1 changes clover state; on any other result the counts stay as they were,
		// but the in-flight flag is still cleared below.
		if( in_result == 1 )
		{
			Protocol_Refill data = JsonFx.Json.JsonReader.Deserialize<Protocol_Refill>( in_data ) ;
			
			// During a level-up in the Game scene the locally predicted count and timer are
			// applied directly and the server's clover value is ignored.
			if( scene_levelUp && Application.loadedLevelName == "Game" )
			{
				// 強制的に加算
				_cloverTimer = sendCloverTimer ;
				_cloverCount = sendClover ;
			}
			else {
				// Otherwise the server's clover total wins, and a total of five or more stops the
				// timer.
				if( data.clover >= 5 ){
					sendCloverTimer = 0 ;
				}
				
				_cloverTimer = sendCloverTimer ;
				sendClover = data.clover ;
				_cloverCount = sendClover ;
			}
			
		}
		
		// Cleared on every path so that the next RefleshClover can send again.
		refleshClovering = false ;
		yield return null ;
	}
	
	/// <summary>
	/// Tops up to five without lowering a count already above five, and always stops the
	/// regeneration timer.
	/// </summary>
	public void CloverFull()
	{
		if( _cloverCount < 5 ){
			_cloverCount = 5 ;
		}
		_cloverTimer = 0 ;
	}
	
	/// <summary>
	/// Adds without an upper clamp, so counts above five are possible; the timer stops at five or
	/// more but is not restarted when the count stays below five.
	/// </summary>
	public void CloverAdd( int in_count )
	{
		_cloverCount += in_count ;
		if( _cloverCount >= 5 ){
			_cloverTimer = 0 ;
		}
	}
	
	/// <summary>
	/// Same timer rule as CloverAdd, but replaces the count outright.
	/// </summary>
	public void CloverSet( int in_count )
	{
		_cloverCount = in_count ;
		if( _cloverCount >= 5 ){
			_cloverTimer = 0 ;
		}
	}
	
	/// <summary>
	/// Formats the wait until the next clover as minutes and two-digit seconds, clamping overdue
	/// timers to zero: 125 seconds gives "2:05", 45 gives "0:45".
	/// </summary>
	public string GetCloverTimeText()
	{
		int leftTime = LeftTime( _cloverTimer ) ;
		if( leftTime < 0 ){
			leftTime = 0 ;
		}
		
		string text = string.Empty ;
		if( leftTime / 60 > 0 ){
			text = string.Format( "{0:D1}", leftTime / 60 ) + ":" ;
		}
		else {
			text = "0:" ;
		}
		text += string.Format( "{0:D2}", leftTime % 60 ) ;
		
		return text ;
	}
	
	/// <summary>
	/// Sets up the singleton. The order matters: the duplicate check comes first, slots are created
	/// before instanse is published, and the per-play statics are reset before LoadData sets the
	/// player defaults.
	/// </summary>
	private void Awake()
	{
		// A second Global, for example from reloading the scene that holds it, is removed at once
		// so that only the first one survives.
		if( instanse )
		{
			GameObject.DestroyImmediate( this.gameObject ) ;
			return ;
		}

		// File URL prefix for the app's persistent data folder, usable with URL-based loaders.
		localPath = "file:///" + Application.persistentDataPath + "/" ;

		// Seeds Unity's random generator from the server clock helper; before any ResetTime call
		// serverTime is still 0.
		UnityEngine.Random.seed = GetTime() ;


		systemLanguage = Application.systemLanguage ;

		for( int i = 0 ; i < _animalSlotData.Length ; i ++ )
		{
			_animalSlotData[i] = new AnimalSlotData() ;
		}

		// Publishing the instance and marking it DontDestroyOnLoad keeps this object alive across
		// scene loads.
		instanse = this ;
		GameObject.DontDestroyOnLoad( this.gameObject ) ;
		
		// Goes through the guarded setters, so checkSum is rebuilt from defaults here.
		ResetStaticData() ;
		
		LoadData() ;
		
		stageCount = 0 ;
		
		// Credit bosses get starting energy rising in steps of 500: entry 0 gets 500, entry 2 gets
		// 1500.
		for( int i = 0 ; i < _creditData.Length ; i ++ )
		{
			_creditData[i]._startEnergy = 500 * ( i + 1 ) ;
		}
	}
	
	/// <summary>
	/// Returns localized text by enum index from the loaded string table, with hard-coded fallbacks
	/// before the table is loaded.
	/// </summary>
	public string GetString( EString in_index )
	{
		// Before the string table exists only the exit prompt and network-error texts are
		// available; any other index falls through to the ranking-fetch failure message.
		if( _stringData == null )
		{
			if( currLang == CurrLang.eJapan )
			{
				if( in_index == EString.eMessageBox_Exit ){
					return "ゲームを終了しますか？";
				}
				
				// 対策本部サーバーエラー
				if( in_index == EString.eMessageBox_ErrorNetwork ){
					return "通信環境が不安定です。\n 時間をおいてもう一度お試しください。";
				}
				// 残りのエラー
				else if( in_index == EString.eMessageBox_ErrorGAME_INFO ){
					return "このゲームはご利用になれません。\n 詳細は弊社お問い合わせ窓口にお問い合わせください。";
				}
				else if( in_index == EString.eMessageBox_ErrorRESOURCE_UPDATE_FAIL ){
					return "ゲームのアップデートに失敗しました。\n 詳細は弊社お問い合わせ窓口にお問い合わせください。";
				}
				else if( in_index == EString.eMessageBox_ErrorBLOCKED_DEVICE ){
					return "お客さまの端末からはご利用できません。\n 詳細は弊社お問い合わせ窓口にお問い合わせください。";
				}
				else if( in_index == EString.eMessageBox_Error_NOT_USABLE_DEVICE ){
					return "お客さまの端末はサービス対象外端末です。\n 詳細は弊社お問い合わせ窓口にお問い合わせください。";
				}
				else if( in_index == EString.eMessageBox_Error_SERVICE_CLOSED ){
					return "本サービスは提供を終了いたしました。\n ご利用いただきありがとうございました。";
				}
				else if( in_index == EString.eMessageBox_Error_INTERNAL_ERROR ){
					return "エラーが発生しました。\n 詳細は弊社お問い合わせ窓口にお問い合わせください。";
				}
				else if( in_index == EString.eMessageBox_Error_ACCESS_DENIED ){
					return "サーバーへのアクセスに失敗しました。時間をおいてもう一度お試しください。改善しない場合は弊社お問い合わせ窓口にお問い合わせください。";
				}
				else if( in_index == EString.eMessageBox_ErrorSendMessage ){
					return "通信環境が不安定なため、メッセージが送信できません。時間をおいてもう一度お試しください。";
				}
				else if( in_index == EString.eMessageBox_ErrorFriendList ){
					return "通信環境が不安定なため、友だちリストが取得できません。時間をおいてもう一度お試しください。";
				}
				else {
					return "ランキングデータの取得に失敗しました。 時間をおいてもう一度お試しください。" ;
				}
			}
			else {
				if( in_index == EString.eMessageBox_Exit ){
					return "Do you want to end the game?";
				}
				
				// 対策本部サーバーエラー
				if( in_index == EString.eMessageBox_ErrorNetwork ){
					return "Network connection is unstable.\n Please try again later.";
				}
				// 残りのエラー
				else if( in_index == EString.eMessageBox_ErrorGAME_INFO ){
					return "This App is unavailable.\n Please refer to our support team for details.";
				}
				else if( in_index == EString.eMessageBox_ErrorRESOURCE_UPDATE_FAIL ){
					return "Resource file update failed.\n Please refer to our support team for details.";
				}
				else if( in_index == EString.eMessageBox_ErrorBLOCKED_DEVICE ){
					return "This App is not supported on your devices.\n Please refer to our support team for details.";
				}
				else if( in_index == EString.eMessageBox_Error_NOT_USABLE_DEVICE ){
					return "This App is not compatible with your device.\n Please refer to our support team for details.";
				}
				else if( in_index == EString.eMessageBox_Error_SERVICE_CLOSED ){
					return "Service is closed.\n Thank you for using our services.";
				}
				else if( in_index == EString.eMessageBox_Error_INTERNAL_ERROR ){
					return "Internal error has occurred.\n Please refer to our support team for details.";
				}
				else if( in_index == EString.eMessageBox_Error_ACCESS_DENIED ){
					return "Server disconnected.\n Please try again later.\n If the situation will not be improved, please refer to our support team for details.";
				}
				else if( in_index == EString.eMessageBox_ErrorSendMessage ){
					return "Network connection is not stable and unable to send message.\n Please try again later.";
				}
				else if( in_index == EString.eMessageBox_ErrorFriendList ){
					return "Network connection is not stable and unable to receive friend list.\n Please try again later.";
				}
				else {
					return "Failed to retrieve RANKING data.\n Please try again later.";
				}
			}
		}
		
		// An index past the end of the loaded table returns "..." instead of throwing.
		if( (int)in_index >= _stringData.text.Length ){
			return "..." ;
		}
		
		return _stringData.text[(int)in_index].t ;
	}
	
	// 本来はセーブデータ
	public void LoadData()
	{
		// Resets the player's profile values to fixed defaults: level 2, zero experience, scores,
		// clovers and gems, block upgrade 1, no animal levels. The guarded setters keep checkSum
		// in step.
		_level = 2 ;
		
		_userExp = 0 ;
		_bestScore = 0 ;
		_bestBestScore = 0 ;
		_allCherryCount = 0 ;
		
		_cloverCount = 0;
		_gemCount = 0;
		_userUpgrade = 1 ;

		_rankingUp = false ;
		
		_animalLevelA.Clear() ;

		// Five empty slots; the elements stay null until filled elsewhere.
		_animalLevelB = new AnimalLevel[ 5 ] ;
	}
	
	/// <summary>
	/// Plays a one-shot clip at the world origin unless sound effects are off; needs instanse to
	/// exist.
	/// </summary>
	public static void AudioPlay( AudioClip in_audio )
	{
		if( instanse._soundEffect ){
			AudioSource.PlayClipAtPoint( in_audio, Vector3.zero ) ;
		}
	}
	/// <summary>
	/// Replays the clip on the singleton's own AudioSource at the highest priority, 0, so the
	/// button sound is least likely to be cut off.
	/// </summary>
	public static void AudioPlayButton()
	{
		if( instanse._soundEffect )
		{
			instanse.audio.priority = 0 ;
			instanse.audio.Play() ;
		}
	}	
	
	/// <summary>
	/// Stores the target scene name and spawns the loading prefab from Resources; the scene switch
	/// itself is not done here.
	/// </summary>
	public static void LoadingScene( string in_name )
	{
		_stageLoadingName = in_name ;
		
		GameObject loading = Resources.Load( "Prefab/SceneLoading4" ) as GameObject ;
		GameObject.Instantiate( loading ) ;
	}
	
	public AudioClip _audioButton ;
	public AudioClip _audioPopup ;	
	public AudioClip _audioStageReady ;
	public AudioClip _audioStageGO ;
	public AudioClip _audioBlockPang ;
	public AudioClip[] _audioBlockSelectNormal ;
	public AudioClip _audioBlockBombGet ;
	public AudioClip _audioBlockBomb ;
	public AudioClip _audioBlockRainbowGet ;
	public AudioClip _audioBlockRainbow ;
	public AudioClip _audioFeverStart ;
	public AudioClip _audioFeverStart2 ;
	public AudioClip _audioFeverStart3 ;
	public AudioClip _audioFeverPang;
	public AudioClip _audioTimesUp ;
	public AudioClip _audioTimesUpBGM ;
	public AudioClip _audioBonuseTime ;
	public AudioClip _audioFriendPower ;
	public AudioClip _audioEnemyHit0 ;
	public AudioClip _audioAnimalBlock ;
	public AudioClip _audioAnimalCrash ;
	public AudioClip _audioGlassBreak ;
	public AudioClip _audioGetCherry ;
	public AudioClip _audioHitStone;
	
	public AudioClip[] _audioBlockSelect ;
	
	public AudioClip[] _audioPangAnimal ;
	public AudioClip[] _audioCombo ;
	public AudioClip _audioLucky;
	public AudioClip _audioLuckyYam;
	public AudioClip _audioBlueberryStart;
	public AudioClip _audioBlueberryBlock;
	public AudioClip _audioBigBombShuu;
	public AudioClip _audioBigBomb;
	public AudioClip _audioThunderbolt;
	public AudioClip _audioHunashi;
	public AudioClip _audioFeverBgm1;
	public AudioClip _audioFeverBgm2;
	public AudioClip _audioFeverBgm3;
	
	/// <summary>
	/// Experience needed for the current level, picked by level band with float division. Level 5:
	/// (5 + 55) × (5 / 2) × 30 = 4500. Level 20: 75 × (20 / 7) × 30 ≈ 6428. Above 70 the last
	/// factor is 50, so level 80 gives about 135 × 11.43 × 50 ≈ 77142.
	/// </summary>
	public int GetExData()
	{
		if( _level <= 10 ){
			return (int)(( _level + _userEx1 ) * ( _level / _userEx2Low ) * _userEx3Low) ;
		}
		if( _level > 70 ){
			return (int)(( _level + _userEx1 ) * ( _level / _userEx2 ) * _userEx3_70Level) ;
		}
		else if(_level >= 100){
			return (int)(( _level - 49 + _userEx1 ) * ( ( _level - 49 ) / _userEx2 ) * _userEx3) ;
		}
		return (int)(( _level + _userEx1 ) * ( _level / _userEx2 ) * _userEx3) ;
	}
	
	/// <summary>
	/// Price of the current block upgrade from the 1-based _blockAttackData; zero or negative
	/// upgrades cost 0.
	/// </summary>
	public int GetBlockCost()
	{
		if( _userUpgrade <= 0 ){
			return 0 ;
		}
		
		// A sale applies only inside the sale's upgrade range and only when it is a real discount:
		// cost 1000 with _blockSale 0.8 gives 800, truncated toward zero.
		if( _blockSaleS <= _userUpgrade && _blockSaleE >= _userUpgrade )
		{
			if( _blockSale < 1.0f )
			{
				return (int)(_blockAttackData[ _userUpgrade - 1 ]._cost * _blockSale) ;
			}
		}
		
		return _blockAttackData[ _userUpgrade - 1 ]._cost ;
	}
	
	/// <summary>
	/// Block attack power. Boss stages use _bossBlockLevel as a 1-based index, preferring
	/// _bossBlockAttack when it is set; other stages use _userUpgrade, and an upgrade of zero or
	/// less gives 0.
	/// </summary>
	public float GetBlockPower()
	{
		
		if( IsBossStage() )
		{
			if( _bossBlockAttack == null )
			{
				return _blockAttackData[ _bossBlockLevel - 1 ]._power ;
			}
			return _bossBlockAttack[ _bossBlockLevel - 1 ]._power ;
		}
		
		if( _userUpgrade <= 0 ){
			return 0.0f ;
		}
		return _blockAttackData[ _userUpgrade - 1 ]._power ;
	}
	
	public static bool IsBossStage()
	{
		return _isBossStage ;
	}

	/// <summary>
	/// Fills in_info as a temporary monster friend copied from the _monsterData entry for the
	/// current boss slot; _bossSlot is 1-based, so it must be at least 1 here.
	/// </summary>
	public void SetMonsterInfo( ref AnimalInfo in_info )
	{
		in_info._type = BlockType.eMonsterFriend ;
		
		in_info._property = (AnimalProperty)_monsterData[ _bossSlot - 1 ]._property ;
		in_info._propertyPower = (int)_monsterData[ _bossSlot - 1 ]._propertyPower ;
		in_info._property2 = (AnimalProperty)_monsterData[ _bossSlot - 1 ]._property2 ;
		in_info._propertyPower2 = (int)_monsterData[ _bossSlot - 1 ]._propertyPower2 ;
		
		in_info._power = _monsterData[ _bossSlot - 1 ]._power ;
		in_info._tempMonster = true ;

		in_info._upgrade = _monsterData[ _bossSlot - 1 ]._upgrade ;
		
		
		// ボスのコピーでない場合、存在するメッシュを表示（大きさ不正）
		if( _monsterData[ _bossSlot - 1 ]._index == -1 )
		{
			in_info._mesh = _bossData[ _bossSlot - 1 ]._meshBoss ;
		}
		else {
			in_info._mesh = _bossData[ _monsterData[ _bossSlot - 1 ]._index ]._mesh ;
		}
	}

	/// <summary>
	/// Same copy as the slot-based overload, but for an explicit 0-based index into both
	/// _monsterData and _bossData.
	/// </summary>
	public void SetMonsterInfo( ref AnimalInfo in_info, int in_idx )
	{
		in_info._type = BlockType.eMonsterFriend ;
		
		in_info._property = (AnimalProperty)_monsterData[in_idx]._property ;
		in_info._propertyPower = (int)_monsterData[in_idx]._propertyPower ;
		in_info._property2 = (AnimalProperty)_monsterData[in_idx]._property2 ;
		in_info._propertyPower2 = (int)_monsterData[in_idx]._propertyPower2 ;
		
		in_info._power = _monsterData[in_idx]._power ;
		in_info._tempMonster = true ;

		in_info._mesh = _bossData[ in_idx ]._mesh ;
		
		in_info._upgrade = _monsterData[in_idx]._upgrade ;
		
		// ボスのコピーでない場合、存在するメッシュを表示（大きさ不正）
		if( _monsterData[in_idx]._index == -1 )
		{
			in_info._mesh = _bossData[ in_idx ]._meshBoss ;
		}
		else {
			in_info._mesh = _bossData[ _monsterData[in_idx]._index ]._mesh ;
		}
	}

	// 強化されたとき
	public static float GetAnimalPower( AnimalInfo in_info, int in_upgrade = 0 )
	{
		// Power grows by a shrinking bonus per upgrade step: base × _animalPowerUp / i for i from
		// 1 to upgrade − 1. Base 100 at upgrade 3 gives 100 + 5 + 2.5 = 107.5, and upgrade 1 or
		// less returns the base. A positive in_upgrade overrides the animal's own upgrade.
		float power = in_info._power ;
		int upgrade = in_info._upgrade ;
		if( in_upgrade > 0 )
		{
			upgrade = in_upgrade ;
		}
		
		for( int i = 1 ; i < upgrade ; i ++ )
		{
			power += in_info._power * _animalPowerUp / i ;
		}
		
		return power ;
	}
	
	// 動物のステータス表示用
	public static string GetAnimalInfo( AnimalInfo in_info )
	{
		// Builds the status text: the template for the first property with "[0]" replaced by its
		// value, then a new line with the template for the second property. The first replacement
		// has already removed its placeholder, so the second Replace only hits the newly appended
		// one.
		string ret = instanse.GetString( EString.eAnimalInfo_Normal ) ;
		
		if( in_info._property == AnimalProperty.BOMB ){
			ret = instanse.GetString( EString.eAnimalInfo_BOMB ) ;
			ret = ret.Replace("[0]",in_info._propertyPower.ToString()) ;
		}
		else if( in_info._property == AnimalProperty.POISON ){
			ret = instanse.GetString( EString.eAnimalInfo_POISON ) ;
			ret = ret.Replace("[0]",in_info._propertyPower.ToString()) ;
		}
		else if( in_info._property == AnimalProperty.CHERRY ){
			ret = instanse.GetString( EString.eAnimalInfo_CHERRY ) ;
			// Cherry power is shown times ten: a power of 3 displays as 30.
			ret = ret.Replace("[0]",(in_info._propertyPower * 10).ToString()) ;
		}
		else if( in_info._property == AnimalProperty.RAINBOW ){
			ret = instanse.GetString( EString.eAnimalInfo_Rainbow ) ;
			ret = ret.Replace("[0]",in_info._propertyPower.ToString()) ;
		}
		else if( in_info._property == AnimalProperty.DRAINBOW ){
			ret = instanse.GetString( EString.eAnimalInfo_DoubleRainbow ) ;
			ret = ret.Replace("[0]",in_info._propertyPower.ToString()) ;
		}
		else if( in_info._property == AnimalProperty.SUPERBOMB ){
			ret = instanse.GetString( EString.eAnimalInfo_SuperBomb ) ;
			ret = ret.Replace("[0]",in_info._propertyPower.ToString()) ;
		}
		else if( in_info._property == AnimalProperty.TIME ){
			ret = instanse.GetString( EString.eAnimalInfo_TimeBonus ) ;
			ret = ret.Replace("[0]",in_info._propertyPower.ToString()) ;
		}
		else if( in_info._property == AnimalProperty.DOUBLEATTACK ){
			// Double-attack power 1, 2 or 3 shows the LOW, MED or ADV damage ratio as a whole
			// percent, 50, 70 or 100 with the defaults; any other power shows 0.
			int per = 0 ;
			
			if( in_info._propertyPower == 1 ){
				per = (int)(damageRatioByDoubleAttackLOW * 100.0f) ;
			}
			else if( in_info._propertyPower == 2 ){
				per = (int)(damageRatioByDoubleAttackMED * 100.0f) ;
			}
			else if( in_info._propertyPower == 3 ){
				per = (int)(damageRatioByDoubleAttackADV * 100.0f) ;
			}
			
			ret = instanse.GetString( EString.eAnimalInfo_DoubleAttack ) ;
			ret = ret.Replace("[0]",per.ToString()) ;
		}
		else if( in_info._property == AnimalProperty.PASSIVEITEM ){
			ret = instanse.GetString( EString.eAnimalInfo_PassiveItem ) ;
			// For passive items the power value holds an AnimalProperty, shown through its
			// localized name.
			ret = ret.Replace("[0]",GetAnimalPorpertyName( (AnimalProperty)in_info._propertyPower )) ;
		}
		
		if( in_info._property2 == AnimalProperty.BOMB ){
			ret += "\n" + instanse.GetString( EString.eAnimalInfo_BOMB ) ;
			ret = ret.Replace("[0]",in_info._propertyPower2.ToString()) ;
		}
		else if( in_info._property2 == AnimalProperty.POISON ){
			ret += "\n" + instanse.GetString( EString.eAnimalInfo_POISON ) ;
			ret = ret.Replace("[0]",in_info._propertyPower2.ToString()) ;
		}
		else if( in_info._property2 == AnimalProperty.CHERRY ){
			ret += "\n" + instanse.GetString( EString.eAnimalInfo_CHERRY ) ;
			ret = ret.Replace("[0]",(in_info._propertyPower2 * 10).ToString()) ;
		}
		else if( in_info._property2 == AnimalProperty.RAINBOW ){
			ret += "\n" + instanse.GetString( EString.eAnimalInfo_Rainbow ) ;
			ret = ret.Replace("[0]",in_info._propertyPower2.ToString()) ;
		}
		else if( in_info._property2 == AnimalProperty.DRAINBOW ){
			ret += "\n" + instanse.GetString( EString.eAnimalInfo_DoubleRainbow ) ;
			ret = ret.Replace("[0]",in_info._propertyPower2.ToString()) ;
		}
		else if( in_info._property2 == AnimalProperty.SUPERBOMB ){
			ret += "\n" + instanse.GetString( EString.eAnimalInfo_SuperBomb ) ;
			ret = ret.Replace("[0]",in_info._propertyPower2.ToString()) ;
		}
		else if( in_info._property2 == AnimalProperty.TIME ){
			ret += "\n" + instanse.GetString( EString.eAnimalInfo_TimeBonus ) ;
			ret = ret.Replace("[0]",in_info._propertyPower2.ToString()) ;
		}
		else if( in_info._property2 == AnimalProperty.DOUBLEATTACK ){
			int per = 0 ;
			
			if( in_info._propertyPower2 == 1 ){
				per = (int)(damageRatioByDoubleAttackLOW * 100.0f) ;
			}
			else if( in_info._propertyPower2 == 2 ){
				per = (int)(damageRatioByDoubleAttackMED * 100.0f) ;
			}
			else if( in_info._propertyPower2 == 3 ){
				per = (int)(damageRatioByDoubleAttackADV * 100.0f) ;
			}
			
			ret += "\n" + instanse.GetString( EString.eAnimalInfo_DoubleAttack ) ;
			ret = ret.Replace("[0]",per.ToString()) ;
		}
		else if( in_info._property2 == AnimalProperty.PASSIVEITEM ){
			ret += "\n" + instanse.GetString( EString.eAnimalInfo_PassiveItem ) ;
			ret = ret.Replace("[0]",GetAnimalPorpertyName( (AnimalProperty)in_info._propertyPower2 )) ;
		}
		
		
		return ret ;
	}
	
	// 言語に合わせて変更(タイトル用)
	public static string GetAnimalPowerTypeName( int in_power )
	{
		string ret = string.Empty ;
		
		// Maps power 1 to 3 to a grade label, using Japanese labels when the device language is
		// Japanese and Roman numerals otherwise; any other value returns an empty string.
		if( systemLanguage == SystemLanguage.Japanese )
		{
			if( in_power == 1 ){
				ret = "小" ;
			}
			else if( in_power == 2 ){
				ret = "中" ;
			}
			else if( in_power == 3 ){
				ret = "大" ;
			}
		}
		else {
			if( in_power == 1 ){
				ret = "I" ;
			}
			else if( in_power == 2 ){
				ret = "II" ;
			}
			else if( in_power == 3 ){
				ret = "III" ;
			}
		}
		return ret ;
	}
	
	// 言語に合わせて変更(動物のステータス用)
	public static string GetAnimalPorpertyName( AnimalProperty in_property  )
	{
		string ret = string.Empty ;
		
		// Unlisted properties return the Japanese word for normal in Japanese but an empty string
		// in other languages; PASSIVEITEM is empty in both.
		if( systemLanguage == SystemLanguage.Japanese )
		{
			if( in_property == AnimalProperty.CHERRY ){
				ret = "チェリー" ;
			}
			else if( in_property == AnimalProperty.BOMB ){
				ret = "爆弾" ;
			}
			else if( in_property == AnimalProperty.POISON ){
				ret = "ポイズン" ;
			}
			else if( in_property == AnimalProperty.RAINBOW ){
				ret = "レインボー" ;
			}
			else if( in_property == AnimalProperty.DRAINBOW ){
				ret = "Dレインボー" ;
			}
			else if( in_property == AnimalProperty.SUPERBOMB ){
				ret = "スーパー爆弾" ;
			}
			else if( in_property == AnimalProperty.TIME ){
				ret = "タイム" ;
			}
			else if( in_property == AnimalProperty.DOUBLEATTACK ){
				ret = "Dアタック" ;
			}
			else if( in_property == AnimalProperty.PASSIVEITEM ){
				ret = string.Empty;
			}
			else {
				ret = "一般" ;
			}
		}
		else {
			if( in_property == AnimalProperty.CHERRY ){
				ret = "CHERRY" ;
			}
			else if( in_property == AnimalProperty.BOMB ){
				ret = "BOMB" ;
			}
			else if( in_property == AnimalProperty.POISON ){
				ret = "POISON" ;
			}
			else if( in_property == AnimalProperty.RAINBOW ){
				ret = "RAINBOW" ;
			}
			else if( in_property == AnimalProperty.DRAINBOW ){
				ret = "D-RAINBOW" ;
			}
			else if( in_property == AnimalProperty.SUPERBOMB ){
				ret = "SUPERBOMB" ;
			}
			else if( in_property == AnimalProperty.TIME ){
				ret = "TIME" ;
			}
			else if( in_property == AnimalProperty.DOUBLEATTACK ){
				ret = "D-ATTACK" ;
			}
			else if( in_property == AnimalProperty.PASSIVEITEM ){
				ret = string.Empty;
			}
			else {
				ret = string.Empty ;
			}
		}
		
		return ret ;
	}
	
	public static int GetSlotPrice()
	{
		// Maps the upgrade shop's 1-based slot index to _slotPrice; any index other than 1 to 4 is
		// charged the last price.
		if( PopupUpgradeShopN._slotIndex == 1 ){
			return _slotPrice[0] ;
		}
		if( PopupUpgradeShopN._slotIndex == 2 ){
			return _slotPrice[1] ;
		}
		if( PopupUpgradeShopN._slotIndex == 3 ){
			return _slotPrice[2] ;
		}
		if( PopupUpgradeShopN._slotIndex == 4 ){
			return _slotPrice[3] ;
		}
		return _slotPrice[3] ;
	}
	
	[NonSerialized]
	public static int _changeweek = 0;

	[NonSerialized]
	public static int _efRefresh = 0 ;
	[NonSerialized]
	public static bool _efriends = false ;
	[NonSerialized]
	public static int _efEventNum = 0;

	
	// スロット増やす
	public static int[] _slotPriceOld = new int[]{ 30, 45, 70, 120 } ;	// 購入価格
	/// <summary>
	/// The only price table GetSlotPrice reads; _slotPriceOld is kept alongside it.
	/// </summary>
	public static int[] _slotPrice = new int[]{ 30, 45, 50, 120 } ;	// 購入価格
	
	public static bool _summonsPriceEvent = false ;
	private static int mSummonsPrice = 115 ;
	public static bool _summonsPriceEvent_p = false ;
	private static int mSummonsPrice_p = 105 ;
	private static int mFpRetryPrice = 101 ;
	public static bool _fpRetryEvent = false ;
	
	[NonSerialized]
	public static XML_Book _storyBookData = null ;
	[NonSerialized]
	public static int _storyBookPage = 0 ;
	[NonSerialized]
	public static int _storyBookPiece = 0 ;
	[NonSerialized]
	public static int _storyBookTime = 0 ;
	[NonSerialized]
	public static int _storyBookProgress = 0 ; // 0:未開始　8:開始済 9:完成

	[NonSerialized]
	public static int _imCompleteCost = 10 ;
	[NonSerialized]
	public static int _default__imCompleteCost = 10 ;

	[NonSerialized]
	public static int _storyBookContinueCost = 10 ;
	[NonSerialized]
	public static int _default_storyBookContinueCost = 10 ;

	[NonSerialized]
	public static int _spinItem_playCountFree = 20 ;
	[NonSerialized]
	public static int _spinItem_playCount = 0 ;

	// 本来はセーブデータ
	[NonSerialized]
	public static int _freview = 0 ;
	[NonSerialized]
	public static int _dreward = 0 ;
	[NonSerialized]
	public static int _wreward = 0 ;
	
	[NonSerialized]
	public static bool _sellFreeBossKey = false ;
	[NonSerialized]
	public static int _freeBossKeyTimer = 0 ;
	[NonSerialized]
	public static int _usefreebosskey = 0 ;
	[NonSerialized]
	public static int _freeBossKeyPrice = 10 ;
	
	public static int[] _bossKeyMake = new int[] { 5, 50, 100, -1, -1 } ;
	
	public static int[] _bossThunderMake = new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 } ;
	
	public static int _bossThunderMakeCount = 0 ;
	public static int _bossThunderPower = 100 ;
	
	
	
	public static int _callAnimalCount = 0 ;
	public static bool _isBossStage = false ;
	public static int _dailyPlayCount = 0 ;
	
	public static int _bossKeyCount = 0 ;
	public static int _bossKeyCountDaily = 0 ;
	
	public static int _bossHP = 0 ;
	public static int _bossPrevHp = 0 ;
	public static int _currBossHp = 0 ;
	public static int _bossHPMax = 999999 ;
	
	// チェックする際はこれ
	public static int _bossCount = 0 ;
	public static int _bossSlot = -1 ;
	public static int mission_BestScoreScaleMin = 5 ;
	public static int mission_BestScoreScaleMax = 10 ;
	public static int mission_BossAllMin = 5 ;
	public static int mission_BossAllMax = 10 ;
	public static int mission_BossTargetMin = 3 ;
	public static int mission_BossTargetMax = 5 ;

	public static int _bossAtk = -1 ;
	public static int _bossAtkTmp = -1 ;
	public static int _bossBlockLevel = 1 ;
	public static bool _bossClear = false ;
	public static int _currBossKey = 0 ;
	public static int _baccount = -1 ;
	public static bool _isSuppFree = false ;
	public static bool _isCurrBoss = false ;
	
	// 出席チェック
	[NonSerialized]
	public static bool _attendCheckState = false ;
	[NonSerialized]
	public static List<AttendCheck_DayData> _attendDayData = new List<AttendCheck_DayData>() ;
	[NonSerialized]
	public static List<AttendCheck_RewardData> _attendRewardData = new List<AttendCheck_RewardData>() ;
	[NonSerialized]
	public static List<AttendCheck_BonusData> _attendBonusData = new List<AttendCheck_BonusData>() ;
	[NonSerialized]
	public static int continuelimit = 0 ;
	[NonSerialized]
	public static int continuecount = 0 ;
	[NonSerialized]
	public static int _attendClosetime = 0 ;
	[NonSerialized]
	public static int _todayAttendIdx = 0 ;
	[NonSerialized]
	public static int _realContinuecount = 0 ;
	
	public static int makeBigCherry = 7 ;
	public static int makeBigCherryBS = 7 ;
	
	public static int stoneDamage = 200 ;
	public static int stoneScore = 2000 ;
	
	public static int iceScore = 2000 ;
	
	public static float damageRatioByPoisoned = 0.2f ;
	public static float damageRatioByDoubleAttackADV = 1.0f ;
	public static float damageRatioByDoubleAttackMED = 0.7f ;
	public static float damageRatioByDoubleAttackLOW = 0.5f ;
	public static float[] intervalsOfPassiveItem = new float[ 5 ] ;
	
	// アイテムが出現する確率（分母）
	public static int randomItemPro = 20 ;
	/// <summary>
	/// Both values are the denominator of a one-in-N chance.
	/// </summary>
	public static int bonusItemPro = 4 ;

	// フォーカス復帰で毎回再起動する時間（秒）
	public static int focusReboot = 60 * 60 * 1 ;

	// ブロックレベル
	public static int maxBlockLevel = 20 ;
	/// <summary>
	/// Upper level bound kept separately from maxBlockLevel.
	/// </summary>
	public static int _maxLevel = 40 ;

	public static int maxBossBlockLevel = 20 ;

	public static string testGameServer = string.Empty ;
	public static string testDataServer = string.Empty ;
	
	public static string gameServerAddress = string.Empty ;
	
	
	public static bool _gemGift = false ;
	
	
	
	public static string cdnAddress = "http://cdn.example/dist/app/UpdateFile/" ;

	public static string timeLineAddress = "http://timeline.example/dist/app/timeline/" ;

	
	public static bool fpEnable = false ;
	
	public static bool allMessageOldEnable = false ;
	
	
	public static bool craditGame = false ;
	
	// 旧ハンドリング
	public static int _change_pass = 0 ;
	
	// 本来はセーブデータ
	public static int powerUpCost_Rainbow_old = 1200  ;
	public static int powerUpCost_Time_old = 1200  ;
	public static int powerUpCost_SkipBlock_old = 1500  ;
	public static int powerUpCost_SuperBomb_old = 2000 ;
	public static int powerUpCost_AllSelect_old = 5000 ;
	public static int powerUpCost_FP_old = 20 ;
	
	// 本来はセーブデータ
	private static int _powerUpCost_Rainbow = 123  ;
	private static int _powerUpCost_Time = 123  ;
	private static int _powerUpCost_SkipBlock = 123  ;
	private static int _powerUpCost_SuperBomb = 123 ;
	private static int _powerUpCost_AllSelect = 123 ;
	private static int _powerUpCost_FP = 123 ;
	
	// 本来はセーブデータ
	public static int mRecommendGemMy = 20 ;
	public static int mRecommendGemFriend = 20 ;
	
	public static bool powerUpCost_Rainbow_event = false ;
	public static bool powerUpCost_Time_event = false ;
	public static bool powerUpCost_SkipBlock_event = false ;
	public static bool powerUpCost_SuperBomb_event = false ;
	public static bool powerUpCost_AllSelect_event = false ;
	public static bool powerUpCost_FP_event = false ;

	public static bool _isMessageNotice = false ;
	public static string _mNoticeCommentE = string.Empty;
	public static string _mNoticeCommentJ = string.Empty;
	public static string _mNoticeCommentTh = string.Empty;
	public static string _mNoticeCommentTa = string.Empty;
	public static string _mNoticeProperty = string.Empty;

	public static int _luckBlockMakeMin = 3 ;
	public static int _luckBlockMakeMax = 7 ;
	public static int _luckBlockScore = 15000 ;
	
	public static int _luckLevelBlockMakeMin = 3 ;
	public static int _luckLevelBlockMakeMax = 7 ;
		
	public static bool _rankComment = true ;
	
	public static int _summerEventRabbit = 0 ;
	public static int _summerEventBear = 0 ;
	
	public static bool _eventCoupon = false ;
	
	// 任意
	public static int _bonusItemCost = 7 ;

	// レベルアップイベント
	public static bool _lvUpEventOn = false;
	/// <summary>
	/// checkLevelUpEvent treats _lvUpEventLvMin as inclusive and _lvUpEventLvMax as exclusive, with
	/// _lvUpEventLvTarget always eligible.
	/// </summary>
	public static int _lvUpEventLvMin = 0;
	public static int _lvUpEventLvMax = 0;
	public static int _lvUpEventLvTarget = 0;
	public static RewardType _lvUpEventRewardType = RewardType.eNone ;
	public static int _lvUpEventRewardValue = 0;
	public static string _lvUpEventText = string.Empty;
	
	public static int _cEventItemType = 0;
	public static int _cEventMaxCount = 0 ;
	public static int _isCevent = 0;
	public static bool _iscEventFirst = false;
	public static int _cEventCount = 0;
	public static int _cEventCurrCount = 0;

	public static string _blockBallFileName = string.Empty;
	public static string _smallBlockBallFileName = string.Empty;
	public static Texture2D _blockBallImage = null;
	public static Texture2D _blockBallImageSmall = null;

	public static string _collectionEventButtonFileName = string.Empty;
	public static Texture2D _collectionEventButtonImage = null;

	public static string _collectionEventBgFileName = string.Empty;
	public static Texture2D _collectionEventBgImage = null;

	public static int _showOffFp = 10 ;
	
	public static float _userEx1 = 55.0f ;
	public static float _userEx2 = 7.0f ;
	public static float _userEx3 = 30.0f  ;
	
	public static float _userEx3_70Level = 50.0f ;

	// 過去の掛け合わせ
	public static int _spinItemCost_old = 5 ;
	public static int _spinItemCost = 5 ;
	

	public static float _userEx2Low = 2.0f ;
	public static float _userEx3Low = 30.0f ;
	
	public static float _bunusScore1 = 0.05f ;
	public static float _bunusScore2 = 0.01f ;
	public static float _museumScore1 = 0.001f ;
	public static float _museumScore2 = 0.009f ;
	public static float _animalAttackScore = 1.0f ;

	// チェリースピン
	public static int _randomItemCost = 5 ;
	public static int _bossRdCherryMin = 0 ;
	public static int _bossRdCherryMax = 1000 ;
	
	// 動物レベルアップ用定数
	public static float _animalPowerUp = 0.05f ;
	/// <summary>
	/// Five entries, one per animal slot.
	/// </summary>
	public static int[] _loadingAnimalData = new int[ 5 ] ;
	
	// マジックセコンド
	public static int _magicSecondsFirstSelect = 20 ;
	/// <summary>
	/// _magicSecondsBg and the other texture arrays below start with null elements of fixed
	/// lengths.
	/// </summary>
	public static int _magicSecondsSecondSelect = 30 ;
	[NonSerialized]
	public static Texture2D[] _magicSecondsBg = new Texture2D[2] ;
	[NonSerialized]
	public static Texture2D[] _magicSecondsRareEffect1 = new Texture2D[5] ;
	[NonSerialized]
	public static Texture2D[] _magicSecondsRareEffect01 = new Texture2D[5] ;
	[NonSerialized]
	public static Texture2D[] _magicSecondsMagic = new Texture2D[2] ;
	[NonSerialized]
	public static Texture2D[] _magicSecondsGrandFather = new Texture2D[4] ;
	[NonSerialized]
	public static int _magicSecondsSelectCount = 1 ;
	public static int _magicSecondsOnOff = 1;

	
	/// <summary>
	/// Masked backing fields for _level, _userUpgrade and _userExp; all three take part in the
	/// checksum.
	/// </summary>
	private static int mLevel = 644 ;      // レベル
	private static int mUserUpgrade = 1 ;  // ブロックレベル
	private static int mUserExp = 888 ;	   // なつき
	
	public static int _bestScore = 0 ; // 自己ベストスコア
	public static int _bestBestScore = 0 ; // 自己ベストスコア
	public static int _allCherryCount = 0 ; // 獲得さくらんぼ数
	
	/// <summary>
	/// Plain fields, unmasked: the clover count is normally capped at five, and the timer is the
	/// server time in seconds at which the next clover is due, 0 meaning regeneration is stopped.
	/// </summary>
	public static int _cloverCount = 5 ; // クローバー総数
	public static int _cloverTimer = 0 ; // クローバー再生産タイマー

	public static int _djspin = 0 ;
	
	private static int mGemCount = 5 ;
	public static int _FPoint = 0 ;  // フレンドポイント
	
	public static int _slotCount = 0 ;      // スロットの有り無し(0 or 1) 
	public static int _messagCount = 0 ; // メッセージ数(メッセージチェック用で使用)

	public static float _pangFirstDelay = 0.2f ;
	public static float _pangLeftDelay = 0.05f ;
	
	public static float _comboScore = 0.1f ;
	
	public static int _rainbowMakeScore = 80 ;
	public static int _rainbowMakeAddScore = 50 ;

	public static int _pangScore = 10 ;
	public static float _pangScoreScale1 = 1.5f ;
	public static float _pangScoreScale2 = 2.0f ;
	
	public static int _bossKillLevel = 0 ;
	
	public static float _bossBonusScore = 0.1f ;
	
	public static float _blockAttackScore = 1.0f ;
	
	public static int _dailyMissionType = -1 ;
	public static int _dailyMissionTime = 0 ;
	
	public static long _dailyMissionTarget = 0 ;
	public static long _dailyMissionCount = 0 ;
	public static long _dailyMissionCountOld = 0 ;

	public static int _resultEventType = 0 ;

	public static int _wreward_ts = 0 ;
	
	public static int[] _freeItem = new int[10] ;
	
	public static bool[] _freeItemUseTemp = new bool[10] ;
	public static bool[] _ItemUseTemp = new bool[10] ;
	
	// Animal
	public static List<AnimalLevel> _animalLevelA = new List<AnimalLevel>() ;
	/// <summary>
	/// Allocated as five null entries by LoadData.
	/// </summary>
	public static AnimalLevel[] _animalLevelB = null ;
	
	/// <summary>
	/// Seconds per clover regenerated, 720.
	/// </summary>
	public static int cloverReloadDelta = 60 * 12 ;

	public static float _bombDelta = 0.1f ;
	
	public static int _getCherryCount = 2 ;
	public static int _getBlueberryCount = 10 ;

	public static float _blockMoveMin = 0.2f ;
	public static float _blockMoveMax = 0.4f ;
	public static float _blockMoveMu = 0.15f ;
	
	public static int _itemEvent = 0 ;
	public static int _rankResetHour = 5 ;
	
	/// <summary>
	/// Caps the frame rate at 60, loads the two sound options and writes the power-up prices
	/// through the masking properties; the old price fields get the same plain values.
	/// </summary>
	private void Start()
	{
		Application.targetFrameRate = 60 ;

		_soundEffect = SaveManager.GetInt( "optionEff", 1 ) == 1 ;
		_soundBgm = SaveManager.GetInt( "optionBgm", 1 ) == 1 ;
		
		
		
		powerUpCost_Rainbow_old = 1200  ;
		powerUpCost_Time_old = 1200  ;
		powerUpCost_SkipBlock_old = 1500  ;
		powerUpCost_SuperBomb_old = 2000 ;
		powerUpCost_AllSelect_old = 5000 ;
		
		
		powerUpCost_Rainbow = 1200  ;
		powerUpCost_Time = 1200 ;
		powerUpCost_SkipBlock = 1500 ;
		powerUpCost_SuperBomb = 2000 ;
		powerUpCost_AllSelect = 5000 ;

		
		powerUpCost_FP = 20 ;
		powerUpCost_FP_old = 20 ;
	}

	/// <summary>
	/// Current server time in whole seconds: the server value last set by ResetTime plus local
	/// seconds elapsed since then, using 10,000,000 ticks per second. A reset to 5000 followed by
	/// 30 local seconds returns 5030.
	/// </summary>
	public static int GetTime()
	{
		int addTime = (int)((System.DateTime.Now.Ticks - serverTime_updataTime) / ((long)10000 * (long)1000)) ;
		return ( addTime + serverTime ) ;
	}

	/// <summary>
	/// Same clock shifted by 32400 seconds, nine hours.
	/// </summary>
	public static int GetTime9()
	{
		int addTime = (int)((System.DateTime.Now.Ticks - serverTime_updataTime) / ((long)10000 * (long)1000)) ;
		return ( addTime + serverTime + 32400 ) ;
	}
	
	/// <summary>
	/// Next weekly ranking reset. The server time is turned into a DateTime from the 1970 base,
	/// shifted nine hours and reduced to whole seconds, then truncated to a multiple of 604800
	/// seconds, one week, counted from DateTime's zero, and _rankResetHour hours are added. The
	/// returned value keeps the nine-hour shift.
	/// </summary>
	public static DateTime GetRankResetTime()
	{
		DateTime resetTime = new DateTime( dtDateTime.Ticks + serverTime * (long)10000 * (long)1000 ) ;
		resetTime = resetTime.AddHours( 9.0 ) ;
		
		long newTicks = resetTime.Ticks / (long)10000000 ;
		
		// 週単位に切り捨て
		long tickTime = newTicks - newTicks % ( 7 * 24 * 60 * 60 ) ;
		
		// リセット時刻を足す
		tickTime += ((long)3600 * (long)_rankResetHour) ;
		
		// 既に過ぎていれば次の週を返す
		if( newTicks > tickTime ){
			// If the reset in this week window has already passed, the next one is returned. With
			// 5 as the hour: 100000 seconds into the window is past 18000, so the result is the
			// window start plus 622800; 10000 seconds in gives the start plus 18000.
			tickTime += ( 7 * 24 * 60 * 60 ) ;
		}
		
		return new DateTime( tickTime * (long)10000000 ) ;
	}

	/// <summary>
	/// Runs the same reset calculation as GetRankResetTime and packs the resulting date as Year ×
	/// 10000 + Month × 1000 + Day.
	/// </summary>
	public static long GetRankResetTimeInt()
	{
		DateTime resetTime = new DateTime( dtDateTime.Ticks + serverTime * (long)10000 * (long)1000 ) ;
		resetTime = resetTime.AddHours( 9.0 ) ;
		
		long newTicks = resetTime.Ticks / (long)10000000 ;
		
		// 週単位に切り捨て
		long tickTime = newTicks - newTicks % ( 7 * 24 * 60 * 60 ) ;
		
		// リセット時刻を足す
		tickTime += ((long)3600 * (long)_rankResetHour) ;
		
		// 既に過ぎていれば次の週を返す
		if( newTicks > tickTime ){
			tickTime += ( 7 * 24 * 60 * 60 ) ;
		}
		
		// ランキングリセットの時間
		DateTime rankResetDt = new DateTime( tickTime * (long)10000000 ) ;
		
		// Month is weighted by 1000 rather than 100: month 2, day 5 adds 2005 to Year × 10000.
		int rankResetTime = rankResetDt.Year * 10000 + rankResetDt.Month * 1000 + rankResetDt.Day ;
		
		return rankResetTime ;
	}
	
	/// <summary>
	/// Positive while in_time is still in the future on the server clock, zero or negative once it
	/// has passed.
	/// </summary>
	public static int LeftTime( int in_time )
	{
		return in_time - GetTime() ;
	}
		
	/// <summary>
	/// Anchors the clock: GetTime counts forward from in_time using local ticks taken at this
	/// moment.
	/// </summary>
	public static void ResetTime( int in_time )
	{
		serverTime = in_time ;
		
		serverTime_updataTime = System.DateTime.Now.Ticks ;
	}
	
	/// <summary>
	/// Clears the power-up and spin item flags chosen for a play; _itemSpecialItem, _itemCoin and
	/// _itemFPoint are not reset here.
	/// </summary>
	public static void PowerUpItemReset()
	{
		_itemFriendPower = false ; // フレンドパワー
		_itemRemoveColor = false ; // 色消し
		_itemSuperBomb = false ; // スーパー爆弾UP
		_itemfeverTime = false ; // フィーバータイムUP
		_itemGameTime = false ; // ゲームタイムUP
		_itemAddRainbow = false ; // レインボー
		
		_itemSpin_paint = false ;
		_itemSpin_star = false ;
		_itemSpin_blueberry = false ;
		
		_specialDoubleRainbow = false ; // 特別にDレインボー
	}
	
	public static int serverTime = 0 ;
	/// <summary>
	/// Resets per-play state before a round. The guarded setters keep checkSum current.
	/// _leftGameTime is set from _gameTime, or from _bonusGameTime on a bonus stage, before the
	/// game-time item adds its five seconds, and Time.timeScale is forced back to 1.
	/// </summary>
	public void ResetStaticData()
	{
		_checkItemBlueBerry = false ;
		
		if( _starMode ){
			_starMode = false ;
		}

		Time.timeScale = 1 ;
		
		_bossThunderMakeCount = 0 ;
		
		_starMode = false ;
		_starModeTimer = 0.0f ;

		_comboCount = 0 ;
		_maxComboCount = 0 ;
		_feverCount = 0 ;
		_score = 0 ;
		_rainbowCount = 0 ;
		_leftGameTime = _gameTime ;
		
		if( _bonusStage ){
			_leftGameTime = _bonusGameTime ;
		}
		
		if( _itemGameTime ){
			// +5.0fの時間
			_leftGameTime += 5.0f ;
		}
		
		_gamePause = false ;
		_rainbowPoint = 0 ;
		_feverTimer =  0.0f ;
		_cherryCount = 0 ;
		_callAnimalCount = 0 ;
		
		_rewardItemGemCount = 0 ;
		_rewardItemKeyCount = 0 ;
		_rewardItemAnimalTicketCount = 0 ;

		_fever = false ;
		_firstViewType = FirstViewType.eRanking ;
		
		_bossKillCount = 0 ;
		_debugBlockAttackCount = 0 ;
		_debugBlockPangScore = 0 ;
		_debugBlockAttackScore = 0 ;
		_debugMonsterScore = 0 ;
		_debugAnimalScore = 0 ;
		
		_resultEventType = 0 ;
		
		_cEventCurrCount = 0 ;
		
		_feverGrade = 0 ;
		_feverUpgradeStep = 0 ;
		_feverUpgradeStepTimer = 0.0f ;
	}
	
	[NonSerialized]
	public bool refleshClovering = false ;
	
	private int sendClover = 0 ;
	private int sendCloverTimer = 0 ;
	
	/// <summary>
	/// Local tick count taken at the last ResetTime, the base GetTime measures elapsed seconds
	/// from.
	/// </summary>
	private static long serverTime_updataTime = 0 ;

	
	private void Update()
	{
		
		
		// Measures the unscaled frame step from realtimeSinceStartup; on the first frame
		// _startTime is -1, so the cap at 0.1 applies, and from then on _startTime is
		// non-negative, which turns on the popup in Check_CheckSum.
		float realtime = Time.realtimeSinceStartup ;
		
		_deltaTimeNoScale = Mathf.Min( realtime - _startTime, 0.10f ) ;
		_startTime = realtime ;
		
		
		_deltaTime = Time.deltaTime ;
		
		// The back or Escape key opens the exit popup unless one is already showing or the Game
		// scene is loaded.
		if( Input.GetKeyDown( KeyCode.Escape ) ){
			if( !PopupExit._show && Application.loadedLevelName != "Game" )
			{
				GameObject pop = Resources.Load( "Prefab/UIRootExit" ) as GameObject ;
				GameObject.Instantiate( pop ) ;
			}
		}


		
		// 繰り返しの中での入力
		
		
		_touching = false ;
		// In the editor the primary mouse button stands in for a touch: the press records the
		// start position and every held frame reports movement since the last frame.
		if( Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor )
		{
			if( Input.GetButtonDown( "Fire1" ) )
			{
				_mousePos = Input.mousePosition ;
			}
			
			if( Input.GetButton( "Fire1" ) )
			{
				_touching = true ;
				
				_mouseDeltaPos = Input.mousePosition - _mousePos ;
				_mousePos = Input.mousePosition ;
			}
		}
		else {
			// スマフォ用
			
			for( int i = 0 ; i < Input.touchCount ; i ++ )
			{
				// On devices only the first finger down is followed, by id; other fingers are
				// ignored until it lifts.
				Touch t = Input.GetTouch( i ) ;
				
				if( t.phase == TouchPhase.Began ){
					if( fingerId < 0 ){
						fingerId = t.fingerId ;
						_mousePos = t.position ;
					}
				}
				else if( t.phase == TouchPhase.Moved ){
					if( fingerId == t.fingerId ){
						_touching = true ;
						
						_mouseDeltaPos = new Vector3( t.position.x, t.position.y, 0.0f ) - _mousePos ;
						_mousePos = t.position ;
					}
				}
				else if( t.phase == TouchPhase.Stationary ) {
					if( fingerId == t.fingerId ){
						_touching = true ;
					}
				}
				else if( t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled ){
					// The release frame still reports _touching with a final delta so that readers
					// see the last movement, then the finger id is freed for the next touch.
					if( fingerId == t.fingerId ){
						_touching = true ;
						
						_mouseDeltaPos = new Vector3( t.position.x, t.position.y, 0.0f ) - _mousePos ;
						_mousePos = t.position ;
						
						fingerId = -1 ;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Masked property: the setter stores (value ^ key) + offset and the getter subtracts the
	/// offset and applies the same XOR, returning the value that was set. This pair is not part of
	/// the checksum.
	/// </summary>
	public static int _recommendGemMy
	{
		get { return ( mRecommendGemMy - 20 ) ^ 1152578; }
		set { mRecommendGemMy = ( value ^ 1152578 ) + 20 ; }
	}
	public static int _recommendGemFriend
	{
		get { return ( mRecommendGemFriend - 20 ) ^ 1152578; }
		set { mRecommendGemFriend = ( value ^ 1152578 ) + 20 ; }
	}
	/// <summary>
	/// Power-up prices share one key and offset; Start writes them through these setters, so
	/// reading them before Start returns values derived from the raw initial fields.
	/// </summary>
	public static int powerUpCost_Rainbow
	{
		get {  return  (  _powerUpCost_Rainbow - 123 ) ^ 4298306 ;  }
		set { _powerUpCost_Rainbow = ( value ^ 4298306 ) + 123  ; }
	}
	public static int powerUpCost_Time
	{
		get {  return  (  _powerUpCost_Time - 123 ) ^ 4298306 ;  }
		set { _powerUpCost_Time = ( value ^ 4298306 ) + 123  ; }
	}
	public static int powerUpCost_SkipBlock
	{
		get {  return  (  _powerUpCost_SkipBlock - 123 ) ^ 4298306 ;  }
		set { _powerUpCost_SkipBlock = ( value ^ 4298306 ) + 123  ; }
	}
	public static int powerUpCost_SuperBomb
	{
		get {  return  (  _powerUpCost_SuperBomb - 123 ) ^ 4298306 ;  }
		set { _powerUpCost_SuperBomb = ( value ^ 4298306 ) + 123  ; }
	}
	public static int powerUpCost_AllSelect
	{
		get {  return  (  _powerUpCost_AllSelect - 123 ) ^ 4298306 ;  }
		set { _powerUpCost_AllSelect = ( value ^ 4298306 ) + 123  ; }
	}
	public static int powerUpCost_FP
	{
		get {  return  (  _powerUpCost_FP - 123 ) ^ 4298306 ;  }
		set { _powerUpCost_FP = ( value ^ 4298306 ) + 123  ; }
	}
	
	/// <summary>
	/// Guarded summons prices: both setters refresh checkSum and both getters check it, and the two
	/// backing fields are part of the sum.
	/// </summary>
	public static int _summonsPrice
	{
		get
		{
			Check_CheckSum() ;
			return ( mSummonsPrice - 115 ) ^ 4265282 ;
		}
		set { mSummonsPrice = ( value ^ 4265282 ) + 115 ; SetCheckSum() ; }
	}
	public static int _summonsPrice_p
	{
		get
		{
			Check_CheckSum() ;
			return ( mSummonsPrice_p - 105 ) ^ 4265282 ;
		}
		set { mSummonsPrice_p = ( value ^ 4265282 ) + 105 ; SetCheckSum() ; }
	}
	/// <summary>
	/// Masked but not guarded; mFpRetryPrice is not in the checksum sum.
	/// </summary>
	public static int _fpRetryPrice
	{
		get { return ( mFpRetryPrice - 101 ) ^ 4265282 ; }
		set { mFpRetryPrice = ( value ^ 4265282 ) + 101 ; }
	}
	
	/// <summary>
	/// Sums the ten raw backing fields of score, cherries, left time, combo, upgrade, level,
	/// experience, gems and the two summons prices, then masks the sum. Every guarded setter calls
	/// this after storing its value.
	/// </summary>
	public static void SetCheckSum()
	{
		int sum = mScore + mCherryCount + mLeftGameTime + mComboCount + mUserUpgrade + mLevel + mUserExp + mGemCount + mSummonsPrice + mSummonsPrice_p ;
		
		checkSum = sum ^ 8942371 ;
	}
	
	/// <summary>
	/// Recomputes the same sum and compares it with checkSum; a mismatch opens the internal-error
	/// popup through CommandManager, but only once Update has run at least once and _startTime is
	/// no longer negative.
	/// </summary>
	public static void Check_CheckSum()
	{
		int sum = mScore + mCherryCount + mLeftGameTime + mComboCount + mUserUpgrade + mLevel + mUserExp + mGemCount + mSummonsPrice + mSummonsPrice_p ;
		int truth = sum ^ 8942371 ;
		
		// Hackが見つかるとエラー表示
		if( checkSum != truth )
		{
			if( _startTime >= 0.0f )
			{
				CommandManager.instanse.OpenPopupNetworkError( EString.eMessageBox_Error_INTERNAL_ERROR ) ;
			}
		}
	}

	/// <summary>
	/// Guarded masked properties: each setter stores the masked value and refreshes checkSum, and
	/// each getter checks checkSum before unmasking.
	/// </summary>
	public static int _score
	{
		get
		{
			Check_CheckSum() ;
			return ( mScore - 221 ) ^ 9990931 ; 
		}
		set { mScore = ( value ^ 9990931 ) + 221 ; SetCheckSum() ; }
	}
	
	public static int _cherryCount
	{
		get
		{
			Check_CheckSum() ;
			return ( mCherryCount - 345 ) ^ 5391395 ; 
		}
		set { mCherryCount = ( value ^ 5391395 ) + 345 ; SetCheckSum() ; }
	}
	/// <summary>
	/// The reward counters refresh checkSum on write, but their backing fields are not part of the
	/// sum.
	/// </summary>
	public static int _rewardItemKeyCount
	{
		get
		{
			Check_CheckSum() ;
			return ( mRewardItemKeyCount - 345 ) ^ 5391395 ; 
		}
		set { mRewardItemKeyCount = ( value ^ 5391395 ) + 345 ; SetCheckSum() ; }
	}
	public static int _rewardItemGemCount
	{
		get
		{
			Check_CheckSum() ;
			return ( mRewardItemGemCount - 345 ) ^ 5391395 ; 
		}
		set { mRewardItemGemCount = ( value ^ 5391395 ) + 345 ; SetCheckSum() ; }
	}
	public static int _rewardItemAnimalTicketCount
	{
		get
		{
			Check_CheckSum() ;
			return ( mRewardItemAnimalTicketCount - 345 ) ^ 5391395 ; 
		}
		set { mRewardItemAnimalTicketCount = ( value ^ 5391395 ) + 345 ; SetCheckSum() ; }
	}
	/// <summary>
	/// Masked without checksum, as are _maxComboCount, _feverCount and _rainbowPoint below.
	/// </summary>
	public static int _exp
	{
		get { return ( mExp - 118 ) ^ 5731363 ; }
		set { mExp = ( value ^ 5731363 ) + 118 ;  }
	}
	
	/// <summary>
	/// Read-only play lengths in seconds, unmasked from their fixed backing fields with no offset.
	/// </summary>
	public static int _gameTime { get { return mGameTime ^ 2232611 ; } }
	public static int _bonusGameTime { get { return mBonusGameTime ^ 5576738 ; } }
	/// <summary>
	/// Fixed-point seconds with four decimal places: 60.5 is stored as 605000 before masking, and
	/// digits beyond that are truncated by the int cast. Subtraction binds tighter than XOR, so the
	/// offset is removed before unmasking.
	/// </summary>
	public static float _leftGameTime
	{
		get
		{
			Check_CheckSum() ;
			return ( mLeftGameTime - 3 ^ 556868401 ) / 10000.0f ;
		}
		set
		{
			mLeftGameTime = ( (int)( value * 10000.0f ) ^ 556868401 ) + 3 ; 
			SetCheckSum() ; 
		}
	}
	
	public static int _comboCount
	{
		get
		{
			Check_CheckSum() ;
			return ( mComboCount - 446 ) ^ 2175769 ; 
		}
		set
		{
			mComboCount = ( value ^ 2175769 ) + 446 ; 
			SetCheckSum() ; 
		}
	}

	public static int _maxComboCount { get { return ( mMaxComboCount - 123 ) ^ 2188057 ; } set { mMaxComboCount = ( value ^ 2188057 ) + 123 ; } }
	public static int _feverCount   { get { return ( mFeverCount   - 123 ) ^ 2188057 ; } set { mFeverCount   = ( value ^ 2188057 ) + 123 ; } }
	
	public static int _rainbowPoint { get { return ( mRainbowPoint - 435 ) ^ 2167065 ; } 
		set { mRainbowPoint = ( value ^
				2167065 ) + 435 ; } }
	
	// 強化データ
	public static int _level
	{
		get
		{
			Check_CheckSum() ;
			return ( mLevel - 644 ) ^ 2236709 ; 
		}
		set
		{
			mLevel = ( value ^ 2236709 ) + 644 ; 
			SetCheckSum() ; 
		}
	}
	
	/// <summary>
	/// Masked by XOR only, with no offset; still part of the checksum.
	/// </summary>
	public static int _userUpgrade
	{
		get
		{
			Check_CheckSum() ;
			return mUserUpgrade ^ 2175785 ; 
		}
		set
		{
			mUserUpgrade = value ^ 2175785 ; 
			SetCheckSum() ; 
		}
	}
	
	public static int _userExp
	{
		get
		{
			Check_CheckSum() ;
			return ( mUserExp - 888 ) ^ 4298306 ; 
		}
		set
		{
			mUserExp = ( value ^ 4298306 ) + 888 ; 
			SetCheckSum() ; 
		}
	}

	public static int _gemCount
	{
		get
		{
			Check_CheckSum() ;
			return ( mGemCount - 5 ) ^ 4298306 ; 
		}
		set
		{
			mGemCount = ( value ^ 4298306 ) + 5 ; 
			SetCheckSum() ; 
		}
	}
	
	/// <summary>
	/// Reset to 0 in Awake.
	/// </summary>
	public static int stageCount = 0 ;


	/// <summary>
	/// Set from the device language in Awake; until then it is Japanese, which selects the Japanese
	/// labels in the name helpers.
	/// </summary>
	public static SystemLanguage systemLanguage = SystemLanguage.Japanese ;
	
	/// <summary>
	/// Depth-first search by name over the descendants of in_obj, excluding in_obj itself. Each
	/// child is compared, then its own subtree is searched before the next sibling, so the first
	/// match in that order wins; null if none matches.
	/// </summary>
	public static GameObject FindChildName( GameObject in_obj, string in_name )
	{
		for( int i = 0 ; i < in_obj.transform.childCount ; i ++ )
		{
			if( in_obj.transform.GetChild( i ).name == in_name )
			{
				return in_obj.transform.GetChild( i ).gameObject ;
			}
			
			GameObject ret = FindChildName( in_obj.transform.GetChild( i ).gameObject, in_name ) ;
			
			if( ret != null ){
				return ret ;
			}
		}
		
		return null ;
	}


	
	/// <summary>
	/// Empty, so calls to it have no effect.
	/// </summary>
	public static void Log( string text )
	{
	}

	/// <summary>
	/// Base date for serverTime, which GetRankResetTime treats as seconds since 1970-01-01.
	/// </summary>
	public static DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0) ;
	/// <summary>
	/// Negative only until the first Update; Check_CheckSum uses that to stay silent during
	/// start-up.
	/// </summary>
	private static float _startTime = -1.0f ;
	
	
	/// <summary>
	/// Resource path of an animal's board texture. Transformable types pick one of three stages by
	/// upgrade level: below 5 gives stage 1, below 15 or 10 gives stage 2, higher gives stage 3.
	/// The first type checked uses 15 as its upper bound, the others 10.
	/// </summary>
	public string GetAnimalTextureName(	BlockType in_blockType, int	in_level = -1 )
	{
		if( in_blockType == BlockType.blockHoonnasi ){
			// A level of -1 means using the current upgrade stored in a fixed entry of
			// _animalLevelData for that type.
			if( in_level == -1 ){
				in_level = instanse._animalLevelData[68]._upgrade ; 
			}
			
			if( in_level < 5 ){
				return "Texture/Animal/blockHoonnasi1" ;
			}
			else if( in_level < 15 ){
				return "Texture/Animal/blockHoonnasi2" ;
			}
			else if( in_level >= 15 ){
				return "Texture/Animal/blockHoonnasi3" ;
			}
		}
		else if( in_blockType == BlockType.blockBanana ){
			if( in_level == -1 ){
				in_level = instanse._animalLevelData[74]._upgrade ; 
			}
			
			if( in_level < 5 ){
				return "Texture/Animal/blockBanana1" ;
			}
			else if( in_level < 10 ){
				return "Texture/Animal/blockBanana2" ;
			}
			else if( in_level >= 10 ){
				return "Texture/Animal/blockBanana3" ;
			}
		}

		else if( in_blockType == BlockType.blockSummerBear ){
			if( in_level == -1 ){
				in_level = instanse._animalLevelData[81]._upgrade ; 
			}
			
			if( in_level < 5 ){
				return "Texture/Animal/blockSummerBear1" ;
			}
			else if( in_level < 10 ){
				return "Texture/Animal/blockSummerBear2" ;
			}
			else if( in_level >= 10 ){
				return "Texture/Animal/blockSummerBear3" ;
			}
		}

		else if( in_blockType == BlockType.blockLineCony ){
			if( in_level == -1 ){
				in_level = instanse._animalLevelData[84]._upgrade ; 
			}
			
			if( in_level < 5 ){
				return "Texture/Animal/blockLineCony1" ;
			}
			else if( in_level < 10 ){
				return "Texture/Animal/blockLineCony2" ;
			}
			else if( in_level >= 10 ){
				return "Texture/Animal/blockLineCony3" ;
			}
		}
		else if( in_blockType == BlockType.blockLineBrown ){
			if( in_level == -1 ){
				in_level = instanse._animalLevelData[85]._upgrade ; 
			}
			
			if( in_level < 5 ){
				return "Texture/Animal/blockLineBrown1" ;
			}
			else if( in_level < 10 ){
				return "Texture/Animal/blockLineBrown2" ;
			}
			else if( in_level >= 10 ){
				return "Texture/Animal/blockLineBrown3" ;
			}
		}
		else if( in_blockType == BlockType.blockSailorMoon ){
			if( in_level == -1 ){
				in_level = instanse._animalLevelData[88]._upgrade ;
			}
			
			if( in_level < 5 ){
				return "Texture/Animal/blockSailorMoon1" ;
			}
			else if( in_level < 10 ){
				return "Texture/Animal/blockSailorMoon2" ;
			}
			else if( in_level >= 10 ){
				return "Texture/Animal/blockSailorMoon3" ;
			}
		}
		else if( in_blockType == BlockType.blockKanaheiTransform ){
			if( in_level == -1 ){
				in_level = instanse._animalLevelData[103]._upgrade ;
			}
			
			if( in_level < 5 ){
				return "Texture/Animal/blockKanaheiTransform1" ;
			}
			else if( in_level < 10 ){
				return "Texture/Animal/blockKanaheiTransform2" ;
			}
			else if( in_level >= 10 ){
				return "Texture/Animal/blockKanaheiTransform3" ;
			}
		}
		
		// Non-transformable types map straight to their enum name under Texture/Animal.
		return "Texture/Animal/" + in_blockType.ToString() ;
	}
	
	/// <summary>
	/// Loads the texture named by GetAnimalTextureName; the result is null when no resource exists
	/// at that path.
	/// </summary>
	public Texture GetAnimalTexture( BlockType in_blockType, int	in_level = -1 )
	{
		return Resources.Load( GetAnimalTextureName( in_blockType, in_level ) ) as Texture ;
	}
	
	/// <summary>
	/// Icon path with the same stage thresholds as GetAnimalTextureName. The "_" stroke suffix is
	/// only added for one transformable type and the two types tested in the final branch; all
	/// others ignore hasStroke.
	/// </summary>
	public string GetAnimalIconTextureName(	BlockType in_blockType, int	in_level = -1, bool hasStroke = false ) 
	{	
		string strokeWord = string.Empty ;
		if( hasStroke ){
			strokeWord = "_" ;
		}
		
		if( in_blockType == BlockType.blockHoonnasi ){
			if( in_level == -1 ){
				in_level = instanse._animalLevelData[68]._upgrade ; 
			}
			
			if( in_level < 5 ){
				return "AnimalIcon/blockHoonnasi1" ;
			}
			else if( in_level < 15 ){
				return "AnimalIcon/blockHoonnasi2" ;
			}
			else if( in_level >= 15 ){
				return "AnimalIcon/blockHoonnasi3" ;
			}
		}
		else if( in_blockType == BlockType.blockBanana ){
			if( in_level == -1 ){
				in_level = instanse._animalLevelData[74]._upgrade ; 
			}
			
			if( in_level < 5 ){
				return "AnimalIcon/blockBanana1" ;
			}
			else if( in_level < 10 ){
				return "AnimalIcon/blockBanana2" ;
			}
			else if( in_level >= 10 ){
				return "AnimalIcon/blockBanana3" ;
			}
		}
		else if( in_blockType == BlockType.blockSummerBear ){
			if( in_level == -1 ){
				in_level = instanse._animalLevelData[81]._upgrade ; 
			}
			
			if( in_level < 5 ){
				return "AnimalIcon/blockSummerBear1" ;
			}
			else if( in_level < 10 ){
				return "AnimalIcon/blockSummerBear2" ;
			}
			else if( in_level >= 10 ){
				return "AnimalIcon/blockSummerBear3" ;
			}
		}
		else if( in_blockType == BlockType.blockLineCony ){
			if( in_level == -1 ){
				in_level = instanse._animalLevelData[84]._upgrade ; 
			}
			
			if( in_level < 5 ){
				return "AnimalIcon/blockLineCony1" ;
			}
			else if( in_level < 10 ){
				return "AnimalIcon/blockLineCony2" ;
			}
			else if( in_level >= 10 ){
				return "AnimalIcon/blockLineCony3" ;
			}
		}
		else if( in_blockType == BlockType.blockLineBrown ){
			if( in_level == -1 ){
				in_level = instanse._animalLevelData[85]._upgrade ; 
			}
			
			if( in_level < 5 ){
				return "AnimalIcon/blockLineBrown1" ;
			}
			else if( in_level < 10 ){
				return "AnimalIcon/blockLineBrown2" ;
			}
			else if( in_level >= 10 ){
				return "AnimalIcon/blockLineBrown3" ;
			}
		}
		else if( in_blockType == BlockType.blockSailorMoon ){
			if( in_level == -1 ){
				in_level = instanse._animalLevelData[88]._upgrade ;
			}
			
			if( in_level < 5 ){
				return "AnimalIcon/blockSailorMoon1" + strokeWord ;
			}
			else if( in_level < 10 ){
				return "AnimalIcon/blockSailorMoon2" + strokeWord ;
			}
			else if( in_level >= 10 ){
				return "AnimalIcon/blockSailorMoon3" + strokeWord ;
			}
		}
		else if( in_blockType == BlockType.blockKanaheiTransform ){
			if( in_level == -1 ){
				in_level = instanse._animalLevelData[103]._upgrade ; 
			}
			
			if( in_level < 5 ){
				return "AnimalIcon/blockKanaheiTransform1" ;
			}
			else if( in_level < 10 ){
				return "AnimalIcon/blockKanaheiTransform2" ;
			}
			else if( in_level >= 10 ){
				return "AnimalIcon/blockKanaheiTransform3" ;
			}
		}
		else if( in_blockType == BlockType.blockMars ||
				in_blockType == BlockType.blockJupiter ){
			return "AnimalIcon/" + in_blockType.ToString() + strokeWord ;
		}
		
		return "AnimalIcon/" + in_blockType.ToString() ;
	}
	
	/// <summary>
	/// Loads the icon named by GetAnimalIconTextureName; the result is null when no resource exists
	/// at that path.
	/// </summary>
	public Texture GetAnimalIconTexture( BlockType in_blockType, int in_level = -1, bool hasStroke = false )
	{
		return Resources.Load( GetAnimalIconTextureName( in_blockType, in_level, hasStroke ) ) as Texture ;
	}
	
	/// <summary>
	/// True for exactly the seven types that have staged textures in GetAnimalTextureName.
	/// </summary>
	public bool IsTransformableAnimal( BlockType in_blockType )
	{
		if( in_blockType == BlockType.blockHoonnasi ||
				in_blockType == BlockType.blockBanana ||
				in_blockType == BlockType.blockSummerBear ||
				in_blockType == BlockType.blockLineBrown ||
				in_blockType == BlockType.blockLineCony ||
				in_blockType == BlockType.blockSailorMoon ||
				in_blockType == BlockType.blockKanaheiTransform ){
			return true ;
		}
		
		return false ;
	}

	/// <summary>
	/// Eligible when the event is on and the level is in the range from min up to but not including
	/// max, or equals the target. With min 10, max 20 and target 25: level 15 and 25 pass, level 20
	/// fails.
	/// </summary>
	public bool checkLevelUpEvent()
	{
		if( !_lvUpEventOn ) return false;
		if( ( _level < _lvUpEventLvMin || _level >= _lvUpEventLvMax ) && _level != _lvUpEventLvTarget )
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// True only while the event is on and level equals the target exactly.
	/// </summary>
	public bool checkTargetLevelOfLevelUpEvent( int level )
	{
		if( !_lvUpEventOn ) return false;
		if( level != _lvUpEventLvTarget )
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Tests one decimal digit of in_local, chosen by language: eNone and unknown values use the
	/// ones digit, eJapan the tens, eTaiwan the hundreds, eThailand the thousands and eIndonesian
	/// the ten-thousands. The digit must be exactly 1.
	/// </summary>
	public bool checkAnimalLocalCode( CurrLang in_currLang, int in_local )
	{
		int determinant = 1 ;
		
		if( in_currLang == CurrLang.eNone )
		{
			determinant = 1 ;
		}
		else if( in_currLang == CurrLang.eJapan )
		{
			determinant = 10 ;
		}
		else if( in_currLang == CurrLang.eTaiwan )
		{
			determinant = 100 ;
		}
		else if( in_currLang == CurrLang.eThailand )
		{
			determinant = 1000 ;
		}
		else if( in_currLang == CurrLang.eIndonesian )
		{
			determinant = 10000 ;
		}
		else {
			determinant = 1 ;
		}
		
		// Example with 10110: eJapan gives 10110 % 100 / 10 = 1, true; eThailand gives 10110 %
		// 10000 / 1000 = 0, false; eNone gives 0, false.
		if( in_local % ( determinant * 10 ) / determinant == 1 ){
			return true ;
		}
		
		return false ;
	}
	
	/// <summary>
	/// A basic stage is any play that is not a boss stage, bonus stage, tutorial or credit game.
	/// </summary>
	public bool isBasicStage()
	{
		if( !IsBossStage() && !instanse._bonusStage && ! LevelManager._tutorial && !craditGame )
		{
			return true ;
		}
		return false ;
	}
}
