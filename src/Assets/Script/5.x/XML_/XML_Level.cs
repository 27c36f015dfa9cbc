/*
 * Holds game tuning and feature settings read from an XML document whose root element is Level.
 * XmlSerializer builds the object with its parameterless constructor, so every field initializer
 * below runs first. Each attribute or child element present in the document then overwrites its
 * field, matched by the name given in the attribute and not by the field name. Any attribute the
 * document omits keeps its initializer, or 0 when there is none. Child elements are read into
 * XML_BlockCostPower_, XML_GemPrice, XML_GemToCherry, XML_EF and XML_LevelUpCheer.
 */
using UnityEngine;
using System.Xml.Serialization;

//XMLファイルのRoot定義
[XmlRootAttribute("Level")]
public class XML_Level
{
	// --------------------------------------------------
	// Xml設定値を入れている場所 Start
	[XmlAttribute("ve")] public float _ve;
	/// <summary>
	/// XmlElement on an array means each BlockCostPower child sits directly under Level with no
	/// wrapper element, and each one becomes one entry in document order.
	/// </summary>
	[XmlElement("BlockCostPower")] public XML_BlockCostPower_[] _block;
	/// <summary>
	/// These attributes have no initializer, so a document that omits one leaves the field at 0;
	/// because the type is int, a value such as 1.5 makes deserialization fail.
	/// </summary>
	[XmlAttribute("FPEnable")] public int _fpEnable;
	[XmlAttribute("AllMessageOldEnable")] public int _allMessageOldEnable;
	[XmlAttribute("jewelItemEvent")] public int _itemEvent;

	/// <summary>
	/// GemPrice and GemToCherry are flattened the same way as BlockCostPower: repeated sibling
	/// elements under Level, each becoming one array entry in the order written.
	/// </summary>
	[XmlElement("GemPrice")] public XML_GemPrice[] _gemPrice;
	[XmlElement("GemToCherry")] public XML_GemToCherry[] _gemToCherry;

	[XmlAttribute("change_pass")] public int _change_pass;
	[XmlAttribute("eventCoupon")] public int _eventCoupon;
	[XmlAttribute("summerEventRabbit")] public int _summerEventRabbit;
	[XmlAttribute("summerEventBear")] public int _summerEventBear;
	[XmlAttribute("summerEventJ")] public int _summerEventJ;
	[XmlAttribute("summerEventE")] public int _summerEventE;
	[XmlAttribute("summerEventTa")] public int _summerEventTa;
	[XmlAttribute("summerEventTh")] public int _summerEventTh;
	[XmlAttribute("summerEventIn")] public int _summerEventIn;
	[XmlAttribute("reviewEvent")] public int reviewEvent;
	[XmlAttribute("pushRanking")] public int _pushRanking;
	[XmlAttribute("blockSaleS")] public int _blockSaleS;
	[XmlAttribute("blockSaleE")] public int _blockSaleE;
	[XmlAttribute("myBestScore")] public int _myBestScore;
	[XmlAttribute("gemGift")] public int _gemGift;
	[XmlAttribute("efOp")] public int _efOp;
	[XmlAttribute("efNum")] public int _efNum;
	[XmlElement("EF")] public XML_EF[] _efContents;
	/// <summary>
	/// A single LevelUpCheer child, not an array; with no such element the field keeps its null
	/// default, so readers must check for null before using its members.
	/// </summary>
	[XmlElement("LevelUpCheer")] public XML_LevelUpCheer _levelUpCheer;
	/// <summary>
	/// Unlike _bossRdCherryMax further down, which falls back to 1000, this has no initializer and
	/// reads as 0 when the document omits it.
	/// </summary>
	[XmlAttribute("bossRdCherryMin")] public int _bossRdCherryMin;
	[XmlAttribute("hunashi")] public int _hunashi;
	[XmlAttribute("banana")] public int _banana;
	[XmlAttribute("lineCollabo")] public int _lineCollabo;
	[XmlAttribute("SailorMoon")] public int _sailorMoon;
	[XmlAttribute("MagicSecondsOnOff")] public int _magicSecondsOnOff;
	[XmlAttribute("isInspection")] public int _isInspection;
	[XmlAttribute("enableFeverUpgrade")] public int _enableFeverUpgrade;
	[XmlAttribute("sellFreeBossKey")] public int _sellFreeBossKey;

	/// <summary>
	/// From here on each field has an initializer, and that value stays in effect whenever the
	/// document leaves the attribute out; for example, _pangScore stays 15 unless pangScore is
	/// present.
	/// </summary>
	[XmlAttribute("pangFirstDelay")] public float _pangFirstDelay = 0.2f;
	[XmlAttribute("pangLeftDelay")] public float _pangLeftDelay = 0.05f;
	[XmlAttribute("comboScore")] public float _comboScore = 0.1f;
	[XmlAttribute("rainbowMakeScore")] public int _rainbowMakeScore = 30;
	[XmlAttribute("rainbowMakeAddScore")] public int _rainbowMakeAddScore = 60;
	[XmlAttribute("pangScore")] public int _pangScore = 15;
	[XmlAttribute("randomItemCost")] public int _randomItemCost = 5;
	[XmlAttribute("bonusItemCost")] public int _bonusItemCost = 7;
	[XmlAttribute("bossBonusScore")] public float _bossBonusScore = 0.01f;
	/// <summary>
	/// The integer literal 15 becomes 15f at compile time; the document may still supply a
	/// fractional value because the field is float.
	/// </summary>
	[XmlAttribute("blockAttackScore")] public float _blockAttackScore = 15;
	[XmlAttribute("userEx1")] public float _userEx1 = 2;
	[XmlAttribute("userEx2")] public float _userEx2 = 3;
	[XmlAttribute("userEx3")] public float _userEx3 = 30;
	/// <summary>
	/// The XML attribute name and the field name differ here: the document must write userEx3_70,
	/// and a userEx3_70Level attribute would be ignored, leaving 50.
	/// </summary>
	[XmlAttribute("userEx3_70")] public float _userEx3_70Level = 50; // てこ入れ
	[XmlAttribute("userEx2Low")] public float _userEx2Low = 2;
	[XmlAttribute("userEx3Low")] public float _userEx3Low = 30;
	/// <summary>
	/// The attribute names keep the spelling bunusScore1 and bunusScore2; a document writing
	/// bonusScore1 would not match, and the defaults 0.001 and 0.005 would stay.
	/// </summary>
	[XmlAttribute("bunusScore1")] public float _bunusScore1 = 0.001f;
	[XmlAttribute("bunusScore2")] public float _bunusScore2 = 0.005f;
	[XmlAttribute("museumScore1")] public float _museumScore1 = 0.001f;
	[XmlAttribute("museumScore2")] public float _museumScore2 = 0.009f;
	[XmlAttribute("powerUpCost_Rainbow")] public int _powerUpCost_Rainbow = 1200;
	[XmlAttribute("powerUpCost_Time")] public int _powerUpCost_Time = 1200;
	[XmlAttribute("powerUpCost_SkipBlock")] public int _powerUpCost_SkipBlock = 1500;
	[XmlAttribute("powerUpCost_Bomb")] public int _powerUpCost_Bomb = 2000;
	[XmlAttribute("powerUpCost_FP")] public int _powerUpCost_FP = 20;
	[XmlAttribute("powerUpCost_AllSelect")] public int _powerUpCost_AllSelect = 5000;
	/// <summary>
	/// Filled from spinItemCountFree, not from the field name; likewise museumContinue and
	/// museumImComplete on the next two lines fill _storyBookContinueCost and _imCompleteCost.
	/// </summary>
	[XmlAttribute("spinItemCountFree")] public int _spinItem_playCountFree = 20;
	[XmlAttribute("museumContinue")] public int _storyBookContinueCost = 10;
	[XmlAttribute("museumImComplete")] public int _imCompleteCost = 10;
	/// <summary>
	/// Three Min/Max pairs with defaults 4 to 7, 3 to 6 and 5 to 10; these fields only store the
	/// numbers, so keeping Min at or below Max is left to the document.
	/// </summary>
	[XmlAttribute("missionScoreMin")] public int mission_BestScoreScaleMin = 4;
	[XmlAttribute("missionScoreMax")] public int mission_BestScoreScaleMax = 7;
	[XmlAttribute("missionBossAllMin")] public int mission_BossAllMin = 3;
	[XmlAttribute("missionBossAllMax")] public int mission_BossAllMax = 6;
	[XmlAttribute("missionBossTargetMin")] public int mission_BossTargetMin = 5;
	[XmlAttribute("missionBossTargetMax")] public int mission_BossTargetMax = 10;
	/// <summary>
	/// makeBigCherry and makeBigCherryBS, like reviewEvent and cloverReloadDelta, have no leading
	/// underscore, so code must refer to them by these exact names.
	/// </summary>
	[XmlAttribute("makeBigCherry")] public int makeBigCherry = 10;
	[XmlAttribute("makeBigCherryBS")] public int makeBigCherryBS = 5;
	[XmlAttribute("animalAttackScore")] public float _animalAttackScore = 25.0F;
	[XmlAttribute("bombDelta")] public float _bombDelta = 0.1F;
	[XmlAttribute("cherryCount")] public int _cherryCount = 1;
	[XmlAttribute("blueberryCount")] public int _blueberryCount = 10;
	/// <summary>
	/// Min and Max both default to 0.2, so unless the document sets them apart, the two ends of
	/// this pair start out equal.
	/// </summary>
	[XmlAttribute("blockMoveMin")] public float _blockMoveMin = 0.2f;
	[XmlAttribute("blockMoveMax")] public float _blockMoveMax = 0.2f;
	[XmlAttribute("blockMoveMu")] public float _blockMoveMu = 0.15f;
	[XmlAttribute("gameEndItemShowPercentage")] public float _gameEndItemShowPercentage = 0.7f;
	[XmlAttribute("stoneDamage")] public int _stoneDamage = 300;
	[XmlAttribute("stoneScore")] public int _stoneScore = 3000;
	[XmlAttribute("iceScore")] public int _iceScore = 2000;
	[XmlAttribute("damageRatioByPoisoned")] public float _damageRatioByPoisoned = 0.2f;
	[XmlAttribute("damageRatioByDoubleAttackADV")] public float _damageRatioByDoubleAttackADV = 1.0f;
	[XmlAttribute("damageRatioByDoubleAttackMED")] public float _damageRatioByDoubleAttackMED = 0.7f;
	[XmlAttribute("damageRatioByDoubleAttackLOW")] public float _damageRatioByDoubleAttackLOW = 0.5f;
	[XmlAttribute("intervalOfPassiveItem1")] public float _intervalOfPassiveItem1 = 1f;
	[XmlAttribute("intervalOfPassiveItem2")] public float _intervalOfPassiveItem2 = 5f;
	[XmlAttribute("intervalOfPassiveItem3")] public float _intervalOfPassiveItem3 = 15f;
	[XmlAttribute("intervalOfPassiveItem4")] public float _intervalOfPassiveItem4 = 30f;
	[XmlAttribute("intervalOfPassiveItem5")] public float _intervalOfPassiveItem5 = 60f;
	[XmlAttribute("spinItemCost")] public int _spinItemCost = 5;
	[XmlAttribute("starModeLen")] public float _starModeLen = 8.0f;
	[XmlAttribute("starModePower")] public float _starModePower = 0.8f;
	[XmlAttribute("randomItemPro")] public int _randomItemPro = 5;
	[XmlAttribute("bonusItemPro")] public int _bonusItemPro = 1;
	[XmlAttribute("focusReboot")] public int _focusReboot = 1200;
	[XmlAttribute("maxBlockLevel")] public int _maxBlockLevel = 30;
	[XmlAttribute("maxBossBlockLevel")] public int _maxBossBlockLevel = 10;
	[XmlAttribute("animalPowerUp")] public float _animalPowerUp = 0.2f;
	[XmlAttribute("summonsPrice")] public int _summonsPrice = 6000;
	[XmlAttribute("summonsPriceP")] public int _summonsPriceP = 20;
	[XmlAttribute("fpRetry")] public int _fpRetry = 5;
	[XmlAttribute("maxLevel")] public int _maxLevel = 40;
	// ランキングおすすめ機能を利用するか？
	[XmlAttribute("RCEnable")] public int _rankCommendEnable = 1;
	[XmlAttribute("RankResetHour")] public int _rankResetHour = 5;			// 前回リセットから、リクエスト側で何時かんを待つ設定

	// スロットアイテムの値段
	[XmlAttribute("SlotPrice1")] public int _slotPrice1 = 30;
	[XmlAttribute("SlotPrice2")] public int _slotPrice2 = 45;
	[XmlAttribute("SlotPrice3")] public int _slotPrice3 = 50;
	//ラックブロック関連
	[XmlAttribute("luckLevelBlockMakeMin")] public int _luckLevelBlockMakeMin = 3;		//出現 Min
	[XmlAttribute("luckLevelBlockMakeMax")] public int _luckLevelBlockMakeMax = 7;		//出現 Max
	[XmlAttribute("luckBlockMakeMin")] public int _luckBlockMakeMin = 3;				//同時使用 Min
	[XmlAttribute("luckBlockMakeMax")] public int _luckBlockMakeMax = 7;				//同時使用 Max
	[XmlAttribute("luckBlockScore")] public int _luckBlockScore = 15000;				//スコア
	//ログインプッシュ間隔
	[XmlAttribute("cloverReloadDelta")] public int cloverReloadDelta = 60 * 12;

	// ショーオフ
	[XmlAttribute("showOffFp")] public int _showOffFp = 10;

	// ブロック割引値
	[XmlAttribute("blockSale")] public float _blockSale = 1;

	// 広告のランキング文言のジェム数
	[XmlAttribute("recommendGemMy")] public int _recommendGemMy = 5;
	[XmlAttribute("recommendGemFriend")] public int _recommendGemFriend = 5;

	// さくらんぼのスピン（固定）の最小数
	[XmlAttribute("cherrySpinCount")] public int _cherrySpinCount = 5;

	// ボスモードを再開した時に渡されるジェムの量
	[XmlAttribute("vsBossSuppJewel")] public int _vsBossSuppJewel = 7;
	[XmlAttribute("vsBossSuppCherry")] public int _vsBossSuppCherry = 3000;

	// ボストロフィー獲得の最大数
	[XmlAttribute("bossRdCherryMax")] public int _bossRdCherryMax = 1000;

	// 花梨対応 1→花梨
	[XmlAttribute("hunashiUrl")] public string _hunashiUrl = string.Empty;
	/// <summary>
	/// These string fields default to string.Empty rather than null, so a document that omits
	/// hunashiUrl or bananaUrl still yields a non-null value.
	/// </summary>
	[XmlAttribute("bananaUrl")] public string _bananaUrl = string.Empty;
	/// <summary>
	/// The attribute is Kanahei with a capital K; XML attribute matching is case-sensitive, so
	/// kanahei would not set this field and it would stay 1.
	/// </summary>
	[XmlAttribute("Kanahei")] public int _kanahei=1;

	// メッセージ通信で受け取ったアイテムを持った時にお知らせを表示する
	[XmlAttribute("isMessageItemNotice")] public int _isMessageItemNotice = 1;
	/// <summary>
	/// Four suffixed variants of one notice text, each read from its own attribute; any that is
	/// left out stays empty regardless of the others.
	/// </summary>
	[XmlAttribute("mNoticeCommentE")] public string _mNoticeCommentE = string.Empty;
	[XmlAttribute("mNoticeCommentJ")] public string _mNoticeCommentJ = string.Empty;
	[XmlAttribute("mNoticeCommentTh")] public string _mNoticeCommentTh = string.Empty;
	[XmlAttribute("mNoticeCommentTa")] public string _mNoticeCommentTa = string.Empty;

	// メッセージ通信で受け取ったアイテムの情報を表示する
	[XmlAttribute("mNoticeProperty")] public string _mNoticeProperty = string.Empty;

	// 通常フィーバー用７色ボールの画像名、コレクションのボタンとBG画像
	// 持ち主　BlockPrefabManager、WavePlay、levelUpCheer、MuseuemScene
	[XmlAttribute("blockBallFileName")] public string _blockBallFileName = string.Empty;
	[XmlAttribute("collectionEventButtonFileName")] public string _collectionEventButtonFileName = string.Empty;
	[XmlAttribute("collectionEventBgFileName")] public string _collectionEventBgFileName = string.Empty;

	// 通常フィーバー用７色の小さい方ボールの画像名
	// 持ち主　ChanceTimePanel、MovieGapAnimation、TipsPanel
	[XmlAttribute("smallBlockBallFileName")] public string _smallBlockBallFileName = string.Empty;

	// ローディング画像差し替え用
	[XmlAttribute("loadingAnimal1")] public int _loadingAnimal1 = 180;
	[XmlAttribute("loadingAnimal2")] public int _loadingAnimal2 = 181;
	[XmlAttribute("loadingAnimal3")] public int _loadingAnimal3 = 183;
	[XmlAttribute("loadingAnimal4")] public int _loadingAnimal4 = 184;
	[XmlAttribute("loadingAnimal5")] public int _loadingAnimal5 = 185;

	// 魔法のセカンズ
	[XmlAttribute("magicSecondsFirstSelect")] public int _msFirst = 40;
	/// <summary>
	/// _msFirst, _msSecond and _msSelectCount are filled from the longer attribute names
	/// magicSecondsFirstSelect, magicSecondsSecondSelect and magicSecondsSelectCount, not from the
	/// short field names.
	/// </summary>
	[XmlAttribute("magicSecondsSecondSelect")] public int _msSecond = 40;
	[XmlAttribute("magicSecondsSelectCount")] public int _msSelectCount = 3;

	// eリミは今審査中ですか
	[XmlAttribute("inspectingAppVersion")] public string _inspectingAppVersion = string.Empty;

	// 250円ボスキー購入完了による「ボスキー」
	[XmlAttribute("freeBossKeyPrice")] public int _freeBossKeyPrice = 10;

	// Xml設定値を入れている場所 End
	// ----------------------------------------------------
};
