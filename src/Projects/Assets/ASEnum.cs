/*
 * Shared integer enums for the game: block kinds and states, animal properties, EString codes,
 * items, rewards, missions, views, languages and load steps, plus one callback delegate type. Most
 * members take implicit values, each one more than the member before, while explicit numbers
 * re-anchor certain members at fixed codes. Inserting or moving a member therefore shifts every
 * implicitly numbered member after it, up to the next explicit value. Alias members that reuse an
 * earlier value sit at the end of several enums so they do not disturb that numbering.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Values run 0 through 9 in declaration order, with PASSIVEITEM at 9, and none is explicit, so
/// inserting a member renumbers everything after it.
/// </summary>
public enum AnimalProperty : int
{
    Normal = 0, //通常
    BOMB, //BOMB付
    POISON, //聖水付
    CHERRY, //チェリー付
    RAINBOW, //レインボー付
    DRAINBOW, //ダブルレインボー付
    SUPERBOMB, //スーパーボム付
    TIME,//時間延長
    DOUBLEATTACK,//ダブル攻撃
    PASSIVEITEM,//すごろく用アイテム
}

/// <summary>
/// BlockAttribute1 and BlockAttribute2 have the same members and values but are distinct types, so
/// passing one where the other is expected needs a cast such as (BlockAttribute2)(int)a.
/// </summary>
public enum BlockAttribute1: int
{
    eNone = 0,
    eRabbit,
};

public enum BlockAttribute2: int
{
    eNone = 0,
    eRabbit,
};

public enum BlockState :int
{
	eIdle = 0,
	eSelected,
	ePang,
	eDeltaPang, //どこでもパンチ用
	eBomb,
	eBombSuper,
	eRainbow,
	ePaint,
	eStarMode,
	eBlueberry,
	eThunder,//サンダー用
	/// <summary>
	/// count evaluates to 11, one past eThunder (10). eNormal is declared after it so the alias
	/// does not push count up, and a new state must go above count to be counted.
	/// </summary>
	count,
	eNormal = eIdle,
};

/// <summary>
/// Values fall into bands: blockA..blockE are 1..5 with eNum = 6, the special, item and reward
/// blocks run 7..22, animals start at 101 after eAnimalStart = 100, and internal monster codes
/// start at 303.
/// </summary>
public enum BlockType :int
{
	none = 0,
	blockA = 1,
	blockB = 2,
	blockC,
	blockD,
	blockE,
	eNum = 6,
	
	blockBomb,
	blockBombSuper,
	blockRainbow,
	blockRainbowDouble,
	
	itemPaint,
	itemStar,
	itemBlueberry,
	
	//Item以外
	blockStone,
	blockIce,
	
	//クリアブロック
	blockKeyBoss,
	
	//報酬ブロック
	blockRewardCherry,
	blockRewardKey,			//ボスHｐ０
	blockRewardAnimalTicket,//チケット
	blockRewardGem,			//ジェム
	
	blockThunder,           //Thunder
	blockBall,              //Ball

	/// <summary>
	/// Evaluates to 23, one past blockBall, and any block added above it raises this value.
	/// </summary>
	eExNum,
	eAnimalStart = 100,
	
	//Animal
	blockRabbit1 = 101,
	blockRabbit2,
	blockRabbit3,
	
	/// <summary>
	/// Each animal family takes three consecutive codes from an explicit start 3 above the previous
	/// family's start, e.g. 104..106 here and 158..160 for the last family, so a family's codes
	/// stay fixed even if a member is added above it.
	/// </summary>
	blockMole1 = 104,
	blockMole2,
	blockMole3,
	
	blockSheep1 = 107,
	blockSheep2,
	blockSheep3,
	
	blockFox1 = 110,
	blockFox2,
	blockFox3,
	
	blockRaccoon1 = 113,
	blockRaccoon2,
	blockRaccoon3,
	
	blockDeer1 = 116,
	blockDeer2,
	blockDeer3,
	
	blockDog1 = 119,
	blockDog2,
	blockDog3,
	
	blockCat1 = 122,
	blockCat2,
	blockCat3,
	
	blockZebra1 = 125,
	blockZebra2,
	blockZebra3,
	
	blockMonkey1 = 128,
	blockMonkey2,
	blockMonkey3,
	
	blockSheepBig1 = 131,
	blockSheepBig2,
	blockSheepBig3,
	
	blockWildpig1 = 134,
	blockWildpig2,
	blockWildpig3,
	
	blockKangaroo1 = 137,
	blockKangaroo2,
	blockKangaroo3,
	
	blockWolf1 = 140,
	blockWolf2,
	blockWolf3,

	blockBear1 =143,
	blockBear2,
	blockBear3,
	
	blockCheetah1 = 146,
	blockCheetah2,
	blockCheetah3,
	
	blockRhino1 = 149,
	blockRhino2,
	blockRhino3,
	
	blockLion1 = 152,
	blockLion2,
	blockLion3,
	
	blockEagle1 = 155,
	blockEagle2,
	blockEagle3,
	
	blockTiger1 = 158,
	blockTiger2,
	blockTiger3,
	
	/// <summary>
	/// After the families, codes continue from 161 to 206 (blockHoneyBeeRabbit). Explicit values
	/// such as 166, 168 and 187 restate where the implicit count already stands.
	/// </summary>
	blockEventRabbit2 = 161,
	blockEventAnimal01,
	blockEventSekao,
	blockEventChrismasGold,
	blockEventChrismasSilver,
	
	blockDayvalentine = 166,
	blockDaywhite,
	
	block30000 = 168,
	blockHoonnasi,
	blockOjisann,
	blockTiwan,
	blockGangster,
	
	blockWCJP = 173,
	blockWC = 174,
	blockBanana = 175,
	block1Year1 = 176,
	block1Year2 = 177,
	block1Year3 = 178,
	
	blockWm = 179,
	blockScuba,
	blockGiraffe,
	blockSummerBear,
	blockHalloweenBony,

	blockLineCony, //ライン・コラボ
	blockLineBrown,
	blockLineCelly,

	blockStudentCoco = 187, //夏セレブ・コラボ
	blockStudentBony,
	blockSailorMoon,
	blockMars,
	blockJupiter,
	blockWinterCoco,
	blockSheepRabbit,
	blockGiraffe2,
	blockGiraffe3,
	blockGorilla1,
	blockGorilla2,
	blockGorilla3,
	blockBeaver1,
	blockBeaver2,
	blockBeaver3,
	blockKanahei,
	blockKanaheiMotion,
	blockKanaheiTransform,
	block2015WhiteDayRabbit,
	blockHoneyBeeRabbit,

	// ここから下に入力ＤＬ用のブロックを設定
	blockEventRabbit1 = 300,
	blockEventBear1,

	/// <summary>
	/// Evaluates to 302, one past blockEventBear1 (301), and blockNull below shares this value.
	/// </summary>
	eAnimalNum,	

	//合成モンスター（内部用）2014/12/19
	eMonsterFriend = 303, //マルチブロックエフェクト用
	blockMouse1,
	blockPig1,
	blockSumi1,
	resqueAnimal1,
	resqueAnimal2,
	resqueAnimal3,
	/// <summary>
	/// The aliases come last so they shift no implicit value: blockHole = 100, blockNull = 302,
	/// special_begin = 6 and eItemBlueberry = 13. Where two names share one value, Enum.ToString
	/// may return either name.
	/// </summary>
	blockHole = eAnimalStart,
	blockNull = eAnimalNum,
	special_begin = eNum,
	eItemBlueberry = itemBlueberry,

} ;

public enum BoxType :int
{
	eAllText_OK = 0,
	eImageText_OK,
	eImageText_Buy,
	eAllText_Buy,
	eImageText_OkWithTexture,
	eImageText,
	eYesOrNo,
};

/// <summary>
/// Six direction values run 0..5. eNum and max both equal 6, the number of directions, which suits
/// an array length or a loop bound.
/// </summary>
public enum CloseBlock :int
{
	eUp = 0,
	eDown,
	eRightUp,
	eRightDown,
	eLeftUp,
	eLeftDown,
	eNum,
	max = eNum,
}

/// <summary>
/// Because the return type is IEnumerator, an iterator method using yield can match this signature,
/// and Unity can run such a method as a coroutine. The method receives an int result code and a
/// string payload.
/// </summary>
public delegate IEnumerator CommandDelegate(int in_result, string in_data); //Web API 

/// <summary>
/// eEnglish is a second name for eNone, so 0 means both, and an unassigned CurrLang field reads as
/// eNone/eEnglish.
/// </summary>
public enum CurrLang :int
{
	eNone = 0,
	eJapan,
	eTaiwan,
	eThailand,
	eIndonesian,
	eEnglish = eNone,
}


/// <summary>
/// Unlike CurrLang, these are powers of ten, one decimal digit per language, and eNone is 1 rather
/// than 0. A sum such as eJapan + eThailand = 1010 keeps each language in its own digit.
/// </summary>
public enum CurrLangFlag :int
{
	eNone = 1,
	eJapan = 10,
	eTaiwan = 100,
	eThailand = 1000,
	eIndonesian = 10000,
}


public enum DataLoadState :int
{
	eNone = 0,
	eHSPLogin,
	eHSPFriendsData,
	eHSPScoreData,
	eUpdataData,
	eUserInfo,
}

/// <summary>
/// Numbering starts at eSBMessage_LowLevel = 0 and is re-anchored at 218, 280, 419, 468, 527 and
/// 640. Members after an anchor count up from it, e.g. eAnimalInfo_Rainbow = 469 and
/// eAttendanceStartContinue = 659. Numbers between the end of one run and the next anchor, such as
/// 282..418, have no name here.
/// </summary>
public enum EString :int
{
	//Message
	eSBMessage_LowLevel,
	eSBMessage_CommingSoon,
	eSBMessageBox_LowLevel,
	eSBMessageBox_Reentry,
	
	eHelp_Museum,
	
	eMessageBox_SpinItemInfo,
	eToturialSpinItem01,
	eToturialSpinItem02,
	eMessageBox_SpinItemStarModeInfo,
	eMessageBox_SpinItemPaintInfo,
	
	eSBMessageBox_ImmediateCommit,
	eSBMessageBox_MissionSuccess,
	eSBMessageBox_MissionSuccessNext,
	eSBMessageBox_AllMissionSuccess,
	eSBMessageBox_Continue,
	
	eSBMessageBox_AlarmMissionSuccess,
	eSBMessageBox_AlarmMissionFail,
	eSBMessageBox_AlarmCheck,
	eSBMessageBox_AlarmTime,
	eSBInfoReward,
	eSBInfoFail,
	eSBInfoOpen,
	eSB_RankProfile,
	
	eMessageBox_SpinItemEmpty,
	eMessageBox_SpinItemGaugeFull,
	
	//Mission
	eSBMissionType_PlayCount,
	eSBMissionType_FpUseCount,
	eSBMissionType_ItemUseCount,
	eSBMissionType_PlaySummonCount,
	eSBMissionType_BlockDeleteCount,
	eSBMissionType_LastMonsterCount,
	eSBMissionType_BombCount,
	eSBMissionType_RainbowCount,
	eSBMissionType_SuperBombCount,
	eSBMissionType_LuckyBombCount,
	eSBMissionType_FeverCount,
	eSBMissionType_SummonCount,
	eSBMissionType_CloverRequest,
	eSBMissionType_CloverSend,
	eSBMissionType_InviteFriend,
	
	eEventSummer_Complete,
	eEventSummer_Info,
	eEventSummer_Result,
	
	eMessageBox_MessageAllGet,
	
	//PresentData
	eEventPresent_Clover,
	eEventPresent_Cherry,
	eEventPresent_Diamond,
	eEventPresent_Item,
	eEventPresent_Summon,
	
	eMessageBox_BlockUpgradeInfo,
	eMessageBox_BlockUpgrade,
	
	//Animal
	eAnimalInfo_Normal,
	eAnimalInfo_BOMB,
	eAnimalInfo_POISON,
	eAnimalInfo_CHERRY,
	eAnimalInfo_DoubleRainbow,
	eAnimalInfo_SuperBomb,
	eAnimalInfo_Bear1,
	eAnimalInfo_Bear2,
	eAnimalInfo_Bear3,
	
	eEnemyInfo_Normal,
	eEnemyInfo_Ice,
	eEnemyInfo_Stone,
	
	eMessageBox_SpinJustEat,
	eMessageBox_SpinTry,
	eMessageBox_SpinShare,

	eMessageBox_MarketPoint,
	eMessageBox_MarketPointResult,

	eMessageBox_ErrorNetworkRetry,

	eUserBuyProperty,
	
	eTimeBeforeDay,
	eTimeBeforeHour,
	eTimeBeforeMinite,
	
	eCreditHelp,
	
	eDontHaveAnimal,
	
	eLineLogin,
	
	eNotice_DontShow,
	
	//Timeline
	eLineNickname,
	eLineTitle,
	eLineText,
	eLineSubText,
	
	eTimeLine_Send,
	eTimeLine_SendSuccess,
	eTimeLine_SendFail,
	eTimeLine_Boss,	

	eLineMessage_SendClover,
	eLineMessage_SendClover_vFP,
	
	eLineMessageSub_SendClover,
	eLineMessageAlt_SendClover,
	
	//vFriend
	eLineMessage_SendCloverFP,

	eLineMessageSub_SendCloverFP,
	eLineMessageAlt_SendCloverFP,

	eLineMessage_Invite,
	
	eLineMessageSub_Invite,
	eLineMessageAlt_Invite,

	eLineMessage_Request,

	eLineMessageSub_Request,
	eLineMessageAlt_Request,

	eLineMessage_ShowOff,
	
	eLineMessageSub_ShowOff,
	eLineMessageAlt_ShowOff,
	///////////////////////////
	
	eMessageBox_Exit,
	
	eMessageBox_ErrorNetwork,
	
	eMessageBox_ErrorGAME_INFO,
	eMessageBox_ErrorRESOURCE_UPDATE_FAIL,
	eMessageBox_ErrorBLOCKED_DEVICE,
	eMessageBox_Error_NOT_USABLE_DEVICE,
	eMessageBox_Error_SERVICE_CLOSED,
	eMessageBox_Error_INTERNAL_ERROR,
	eMessageBox_Error_ACCESS_DENIED,
	
	eMessageBox_ErrorSendMessage,
	
	eMessageBox_ErrorFriendList,
	eMessageBox_ErrorScoreList,
	
	eMessageBox_EmptyCherry,
	eMessageBox_EmptyGem,
	eMessageBox_EmptyClover,
	eMessageBox_EmptyFP,
	
	//vFriend
	eMessageBox_CloverSendSuccess,
	eMessageBox_CloverSendSuccess_vFP,
	eMessageBox_CloverSendFail,
	
	eMessageBox_InviteSendSuccess,
	eMessageBox_InviteSendFail,
	
	eMessageBox_RequestSendSuccess,
	eMessageBox_RequestSendFail,
	
	eMessageBox_SelectFriendPower,
	eMessageBox_SelectFriendPowerResult,
	eMessageBox_SlotOpen,
	eMessageBox_SlotOpenFail,
	eMessageBox_FPThankClover,
	
	eMessageBox_ShowOff,
	eMessageBox_ShowOffFail,
	///////////////////////////
	
	eMessageBox_GiftCloverFPSend,
	eMessageBox_GiftCloverSend,
	eMessageBox_GiftRequestSend,
	eMessageBox_GiftAcceptAll,
	
	eMessageBox_NewMonster,
	
	eMessageBox_BuyGem,
	eMessageBox_BuyCherry,
	eMessageBox_BuyClover,
	eMessageBox_BuyEnd,
	
	eMessageBox_AnimalBuy,
	
	eMessageBox_LevelupCherry,
	
	
	//RandomItem
	eRandomItem_TimeBonus,
	eRandomItem_RainbowBlocks,
	eRandomItem_IamPainter,
	eRandomItem_MagicSeconds,
	eRandomItem_DoubleRainbow,
	
	//Information
	eRanking_Comment,
	
	eRequestNobody,

	eInvite_NoFriend,
	eInvite_Comment,
	
	eGift_Help,
	
	eGift_No,
	eGift_CommentClover,
	eGift_CommentCloverFP,
	eGift_CommentRequest,
	
	eHelp_Animal,
	eHelp_BlockUpgrade,
	eHelp_FP,
	eHelp_Mission,
	eHelp_Stone,
	eHelp_Ice,
	
	eTip_BlockUpgrade,
	eTip_AnimalBlock,
	eTip_Mission,
	eTip_ItemShopOpen,	
	eTip_Blueberry,
	eTip_AnimalBlockLoading,
	eTip_BlockUpgradeLoading,
	
	//mission
	eMission_LeftTime,
	eMission_Score,
	eMission_BossAll,
	eMission_BossTarget,
	
	eMissionPopup_Score,
	eMissionPopup_BossAll,
	eMissionPopup_BossTarget,
	
	eMissionPopup_Info,
	
	eMissionComplete,
	eMissionCompleteExit,
	
	eSpinInfo,
	eSpinCancle,
	eSpinRetry,
	
	eInviteGauge,
	eInviteGaugeEnd,
	eInvitePresent,
	
	//Toturial
	eToturialGame01,
	eToturialGame02,
	eToturialGame03,
	eToturialGame04,
	eToturialGame05,
	eToturialGame06,
	eToturialGame06_,
	eToturialGame06__,
	eToturialGame07,	
	eToturialGame07Tu,
	
	eToturialGameFP01,
	eToturialGameFP02, 
	eToturialGameFP03,
	
	eToturialMenuBlockUpgrade01,
	eToturialMenuBlockUpgrade02,
	eToturialMenuBlockUpgrade03,
	
	eToturialMenuAnimalBuy01,
	eToturialMenuAnimalBuy02,
	eToturialMenuAnimalBuy03,
	
	eToturialMenuItemShop01,
	eToturialMenuItemShop02,
	eToturialMenuItemShop03,
	
	//powerup
	ePowerUpInfo,	
	ePowerUpInfoLevel,
	ePowerUpItem0,
	ePowerUpItem1,
	ePowerUpItem2,
	ePowerUpItem3,
	ePowerUpItem4,
	ePowerUpItem5,
	ePowerUpItem6,
	ePowerUpItem7,
	
	/// <summary>
	/// This member evaluates to 217, directly below the explicit 218 of eAnimalName00. A member
	/// added anywhere above here would make it 218, sharing a value with eAnimalName00.
	/// </summary>
	eAnimalPowerInfo,

	//パワアップ用がこの下にある
	eAnimalName00= 218,
	
	eAnimalNameEvent01 = 280,
	eAnimalNameEvent02,
	
	
	/// <summary>
	/// This anchor names a single value: eBossName00 = 419 is followed directly by the explicit
	/// eBossName40 = 468.
	/// </summary>
	eBossName00 = 419,
	
	eBossName40 = 468,
	eAnimalInfo_Rainbow,

	eMessageGiftEmptyClover,
	eMessageLastRankGiftGet,
	eLastRankInfo,
	
	//プレゼントタイトル
	eMessageGiftGet_Gem,
	eMessageGiftGet_Cherry,
	eMessageGiftGet_FP,
	eMessageGiftGet_Clover,
	eMessageGiftGet_Item,
	/// <summary>
	/// Evaluates to 478, and eMessageDescription01 below aliases it.
	/// </summary>
	eMessageGiftInfoStart,

	//2013/09/26 mobage警告
	eMessageBox_NotSupportDevice = 527,

	//クーポンイベント
	eCouponInfo,
	eCouponMessage_NoEvent,
	eCouponMessage_Success,
	eCouponMessage_ReceivedMe,
	eCouponMessage_ReceivedOther,
	eCouponMessage_None,
	
	//2014/01/23 アイテム追加
	eSummonHelpGem,
	eSummonHelpCherry,
	eSpecialGemShop,
	
	//2014/01/28
	eBestFPItemFree,

	//2014/02/20
	eItemBlueberryPopup,
	eItemBlueberryInfo,

	//2014/02/23
	eItemSummonGiftPopup,

	//2014/02/27
	eRecommendInfo,
	eRecommendError,
	eRecommendPopup,
	eRecommend_Warning,
	eRecommend_LineMessage,
	eRecommend_SubLineMessage,
	eRecommend_AltLineMessage,
	eInvite_Info2,

	eInvite_Present01,
	eInvite_Present02,
	eInvite_Present03,
	
	//2014/03/21 新しいチェリーアイテム
	eCherrySpin_B_Des,
	eMessageBox_CherrySpinAlert,
	eCherrySpin_A_Des,
	eCherrySpin_E_Des,
	
	//2014/05/21 サマーベスト５
	eMyBestScoreEvent_Name,
	eMyBestScoreEvent_Comment,
	eMyBestScoreEvent_Score,
	eMessageBox_MyBestScore,
	eMessageBox_EventFriends,
	
	//2014/06/06プレゼント進化
	eGemPresentInfo,
	eGemPresentResult,
	eGemPresentMessageArrive,
	eGemPresentMessageArriveFp,
	
	//2014/06/20 リクエスト機能
	eGemRequest,
	eGemRequestMessage,
	eGemRequestMessagePopup,
	eGemRequest_Off,
	eGemRequest_IOS_CantSend,
	
	eMessageBox_SendFail,
	
	//Line広告初期メッセージ
	eLineMessage_GemRequest,
	eLineMessage_GemRequestSub,
	eLineMessage_GemRequestAlt,
	
	eLineMessage_GemGift,
	eLineMessage_GemGiftSub,	
	eLineMessage_GemGiftAlt,
	
	//ユニットBOSS対戦
	eHelpBossKey,
	
	eForestHelperDes,
	
	eTutorialKey1,
	eTutorialKey11,
	eTutorialKey2,
	eTutorialKey3,

	eMessageBoxKey,
	eMessageBoxAbuse,
	
	eAnimalInfo_TimeBonus,
	
	eMessageBoxMonsterSlotOpen,
	
	eTutorialSupport,
	
	//2014/11/12 新ガチャ
	eMessageEventStartDes,
	eMessageEventEndDes,
	/// <summary>
	/// Evaluates to 590 and is aliased below as eMessageDescription51. The next anchor, 640, leaves
	/// 591..639 unnamed.
	/// </summary>
	eMessageGiftInfoStart2,

	//2014/12/17 クーポン重複取得
	eCouponMessageUsed = 640,
	
	//2014/12/17 クーポン重複取得
	eMessageBox_Level20,

	//2014/12/24 合成モンスター
	eBossBattleDescription,

	eMessageBox_BossBattleKeyEmpty,
	
	eMessageBanana,
	eMessage1Year,
	
	eBossPopupMessage1, //アイテム
	eBossPopupMessage2, //ガチャ	
	
	eLevelUpCheerMessage,

	//すごふく
	eAnimalInfo_DoubleAttack,
	eAnimalInfo_PassiveItem,

	//DL Event.
	eDescription_Event,
	eMessageBox_EventDescription,

	//無料BOSSKey制限
	eMessageBox_endedFreeBossKey,
	eMessageBox_remainedFreeBossKey,
	eMessageFreeBossKeyDesc,
	eMessageBox_BuyFreeBossKey,

	//出席機能
	eAttendanceGuideText,
	eAttendanceGetContinueItem,
	eAttendanceStartContinue,
	/// <summary>
	/// These aliases follow the last implicit member so they change no numbering, and they give
	/// extra names to 218, 419, 478, 590, 25, 280 and 281.
	/// </summary>
	eAlpaca = eAnimalName00,
	eAnimalHelper1Name = eAnimalName00,
	eAnimalNameString = eAnimalName00,
	eItem_Animal_MidJump_1 = eAnimalName00,
	eAnimal_Bear = eBossName00,
	eBoss = eBossName00,
	eBoss01 = eBossName00,
	eBossNameString = eBossName00,
	eMonsterText = eBossName00,
	eMonster_01 = eBossName00,
	eMessageDescription01 = eMessageGiftInfoStart,
	eMessageDescription51 = eMessageGiftInfoStart2,
	eSBMissionType0 = eSBMissionType_PlayCount,
	eSB_Mystery = eSBMissionType_PlayCount,
	event_name_001 = eAnimalNameEvent01,
	event_name_002 = eAnimalNameEvent02,
};

/// <summary>
/// EffectEnemyAttackType and EffectPassiveSkillType have identical names and values but are
/// separate types, so converting between them takes a cast.
/// </summary>
public enum EffectEnemyAttackType :int
{
	eLighting = 0,
	eThunderbolt,
}

public enum EffectPassiveSkillType :int
{
	eLighting = 0,
	eThunderbolt,
}

public enum EnemyState: int
{
	eNone = 0,
	eAppear,
	eMoveFront,
	eIdle,
	eDamage,
	eAttack,
	eDead,
};

public enum FirstViewType: int
{
	eRanking = 0,
	eShop,
};

/// <summary>
/// eNone is 4, not 0, so a field left at its default holds eStart (also named eReady) rather than
/// eNone.
/// </summary>
public enum GameState :int
{
	eStart = 0,
	ePlay,
	eStop,

	eEnd,
	eNone,
	eReady = eStart,

};

public enum ItemType :int
{
	eFriendPoint = 0,	//FP
	eRainbow,			//レインボー
	eTime,				//タイム
	eSkipBlock,			//スキップ
	eSuperBomb,			//ボム
	eFriend = eFriendPoint,
};

/// <summary>
/// Values run 0..9, with addRainbow as a second name for 0. Numbering differs from ItemType, where
/// 0 is eFriendPoint rather than rainbowBlockIcon.
/// </summary>
public enum ItemTypeN : int
{
	rainbowBlockIcon = 0,//レインボー作成
	clock,               //タイム
	removeColor,         //同色一掃
	superBomb,           //ボム
	allitemUse,          //アイテムすべて使用
	feverFP,             //FPフィーバー
	paint,               //ペイント
	throwStar,           //画面上のブロック全て消す
	itemBlueberry,       //ブルーベリー
	eSpinItem04,         //Mystery 
	addRainbow = rainbowBlockIcon,
};

/// <summary>
/// eTargetBossKill jumps to 10, leaving 2..9 unnamed, and casting those ints yields values for
/// which Enum.IsDefined returns false.
/// </summary>
public enum MissionType :int
{
	eScore = 0,
	eAllBossKill,
	eTargetBossKill = 10
}

/// <summary>
/// The codes are grouped by hundreds, so integer division by 100 separates the groups: eDia 100 /
/// 100 = 1, eSuperBomb 505 / 100 = 5 and eGoldAnimal 620 / 100 = 6.
/// </summary>
public enum RewardType :int
{
	eNone = 0,
	eDia = 100,
	eCherry = 200,
	eFp = 300,
	eClover = 400,
	eFpItem = 501,
	eDRainbow = 502,
	eAdd5Sec = 503,//Not Use
	e4Color = 504,//Not Use
	eSuperBomb = 505,
	ePaint = 506,
	eStarFever = 507,
	eBlueberry = 508,
	eNormalAnimal = 600,
	eSilverAnimal = 610,
	eGoldAnimal = 620,
};

/// <summary>
/// These fifteen values, 0..14, match the count of EString's eSBMissionType_ run, which spans
/// 25..39. Adding 25 to a value here gives the EString member at the same position.
/// </summary>
public enum StoryBookMissionType : int
{
	PlayCount = 0,			//スロット　/回
	FpUseCount,				//ＦＰバースト　/回
	ItemUseCount,			//各アイテム使用　/回(リワード付与時のアイテム付きを含む)
	PlaySummonCount,		//チャレンジ表示回数　/回
	BlockDeleteCount,		//消したブロック数 /回
	NewMonsterCount,		//生成した新種　/回
	BombCount,				//ボム /回
	RainbowCount,			//レインボー /回
	SuperBombCount,			//スーパーボム /回
	LuckyBombCount,			//チャンスブロック /回
	FeverCount,				//FPフィーバー /回
	SummonCount,			//新種生成　口表示回数 /回
	CloverRequest,			//クローバーリクエスト /回
	CloverSend,				//クローバー送信 /回
	InviteFriend,			//招待成功 /回
}

/// <summary>
/// BlockUpgradeFromThrowShop is a second name for 0. TipType below differs from value 2 on (Mission
/// here, ItemShopOpen there), so an int cast between the two enums changes meaning.
/// </summary>
public enum TipLoadType : int
{
	BlockUpgrade = 0,
	AnimalBlock,
	Mission,
	Blueberry,
	BlockUpgradeFromThrowShop = BlockUpgrade,
	
}

public enum TipType : int
{
	BlockUpgrade = 0,
	AnimalBlock,
	ItemShopOpen,
	BlockUpgradeFromThrowShop = BlockUpgrade,
}

/// <summary>
/// The ten values 0..9 are all distinct and none is an alias, so eItemShopA (5) and eCherryShop (8)
/// compare unequal.
/// </summary>
public enum ViewType :int
{
	eRank = 0, //ランキング
	eOption, //設定
	eInvite, //招待
	eResult, //リザルト
	eItemShop,//アイテムショップ
	eItemShopA,		//チェリーショップ
	eItemShopB,		//クローバーショップ
	eGift,	//ギフト
	eCherryShop,//チェリーショップ
	eCloverShop,//クローバーショップ
};
