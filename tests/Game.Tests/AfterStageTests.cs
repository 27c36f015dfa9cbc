using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Jobs 26-27: after a stage (result, level up, rank up, best record, spins) and anywhere (quit, error, loading, message).
public class AfterStageTests
{
	[Fact]
	public void BackKeyOpensTheQuitBoxWhoseAnswersCloseItOrQuit()
	{
		Play.ToQuietLobby();
		Play.Run("key Escape", "wait 1");
		Assert.Contains("Do you want to end the game?", Play.Screen());
		Play.Run("key Escape", "wait 1");
		Assert.Single(Engine.Objects.Where(o => o.GetComponent<PopupExit>() != null));
		Play.Run("tap PopupExit BtnClose", "wait 1");
		Assert.Null(Play.Find<PopupExit>());
		Assert.DoesNotContain("Quit", Engine.DeviceCalls);
		Play.Run("key Escape", "wait 1");
		Assert.False(PlayerHost.Execute("tap PopupExit BtnOk", new System.IO.StringWriter()));	// the run ends
		Assert.Contains("Quit", Engine.DeviceCalls);
	}

	[Fact]
	public void LoadingBoxShowsWhileARequestIsOut()
	{
		Play.ToQuietLobby();
		Play.Run("tap M_UIManager BtnOption", "wait 2", "tap PopupOption BtnProperty");
		Assert.NotNull(Play.Find<PopupLoading>());
		Play.Run("wait 1");
		Assert.True(Play.Sent("getproperty.php"));
		Assert.Null(Play.Find<PopupLoading>());
	}

	[Fact]
	public void ServerRefusalOpensTheErrorBoxWhoseButtonReboots()
	{
		Play.ToQuietLobby();
		PlayerHost.Server.Ret["getproperty.php"] = -1;	// forced: reading the purchase counts is never refused a player
		try
		{
			Play.Run("tap M_UIManager BtnOption", "wait 2", "tap PopupOption BtnProperty", "wait 1");
		}
		finally
		{
			PlayerHost.Server.Ret.Remove("getproperty.php");
		}
		Assert.NotNull(Play.Find<PopupError>());
		Assert.Contains(Global.instanse.GetString(EString.eMessageBox_ErrorNetwork), Play.Screen());
		Play.Run("tap PopupError BtnOk", "wait 1");
		Assert.Equal("Load", Application.loadedLevelName);
		Assert.Null(TopUIManager.instance);
		Play.Run("wait 1", "tap ViewLoad BtnStart");
		Assert.True(Play.Until(() => Application.loadedLevelName != "Load"));
		while (Application.loadedLevelName == "Prologue")
			Play.Run("tap Prologue BtnNext", "wait 3");
		Assert.True(Play.Until(() => ViewRank._instance != null && Application.loadedLevelName == "Menu"));
		Assert.True(DataManager._instance._friendsProfileList.Count > 0);
		Assert.Empty(Engine.Errors);
	}

	// The cherry roulette from the cherry shop: 5 gems for 1000 x the wheel's multiplier, after a confirm box whose
	// answer comes back to the roulette (PopupMessage.functionYes "PlaySpin").
	[Fact]
	public void CherrySpinPaysGemsForTheServersMultipleOfCherries()
	{
		Play.ToQuietLobby(newMember: true);
		Play.Coupon("POKOPANGGEMS");
		Assert.Equal(50, Global._gemCount);
		int spins = Global._djspin;
		Play.Run("tap TopUIManager BtnCherryShop", "wait 2", "tap PopupCherryShop BtnCherrySpin", "wait 2", "tap PopupCherrySpin BtnSpin", "wait 1");
		Assert.False(Play.Sent("getcoinspin.php"));
		Play.Run("tap PopupMessage BtnYes", "wait 10");
		Assert.True(Play.Sent("getcoinspin.php"));
		Assert.Equal(45, Global._gemCount);
		Assert.Equal(spins - 1, Global._djspin);
		string total = Play.Find<PopupCherrySpin>()._totalCherry.text;
		Assert.Contains(int.Parse(total.Replace(",", "")) / 1000, new[] { 3, 5, 7, 10, 30, 100 });
		Assert.Equal(Global._allCherryCount.ToString("#,##0"), total);
	}

	// Without 5 gems the roulette opens the "not enough gems" message instead, whose answer opens the gem shop.
	[Fact]
	public void CherrySpinWithoutGemsLeadsToTheGemShop()
	{
		Play.ToQuietLobby(newMember: true);
		Play.Run("tap TopUIManager BtnCherryShop", "wait 2", "tap PopupCherryShop BtnCherrySpin", "wait 2", "tap PopupCherrySpin BtnSpin", "wait 1");
		Assert.Equal(Global.instanse.GetString(EString.eMessageBox_EmptyGem), Play.Find<PopupMessage>()._text.Text);
		Play.Run("tap PopupMessage BtnYes", "wait 2");
		Assert.NotNull(Play.Find<PopupJewelryShop>());
		Assert.False(Play.Sent("getcoinspin.php"));
	}

	// A new member's first stage, played to its end as StageTests plays it: the tutorial's lessons, then chains of
	// three until the clock runs out; the result popup opens. The member has played this week already (a score in the
	// ranking, last of the friends), and Sakura scored less this week than in the member file.
	static void PlayFirstStage()
	{
		Play.ToQuietLobby(newMember: true, member: Play.Member(m => m.Replace("120500", "20500").Replace("\"memberNo\": 100000001,", "\"memberNo\": 100000001, \"score\": 1000,")));
		Play.Coupon("POKOPANGGEMS");
		Assert.Equal(50, Global._gemCount);
		Play.Run("tap ViewRank BtnReady", "wait 2", "tap PopupItemShopN BtnStart");
		Assert.True(Play.Until(() => Application.loadedLevelName == "Game" && GameManager.instanse != null && Play.Find<PopupRecommend>() != null));
		Play.Run("tap PopupRecommend BtnClose", "wait 1", "tap PopupMessage BtnYes");
		Assert.True(Play.Until(() => GameManager.instanse.State == GameState.ePlay));
		Play.Run("wait 2", "tap Tutorial BtnOk", "wait 1");
		Play.Chain(0, 4, 1, 4, 2, 5);
		Play.Run("wait 3");
		Play.Chain(2, 3, 3, 3, 4, 4, 5, 4, 6, 5, 6, 4, 6, 3);
		Play.Run("wait 3");
		Play.Chain(Play.Board().First(b => b.Key == "blockBomb").Value);
		Play.Run("wait 4", "tap Tutorial BtnOk", "wait 1");
		Play.Chain(3, 4);
		Play.Run("wait 8", "tap Tutorial BtnOk", "wait 1", "tap Tutorial BtnOk", "wait 1", "tap Tutorial BtnOk");
		Assert.True(Play.Until(() => !LevelManager._tutorial));
		Play.PlayUntil(() => GameManager.instanse.State != GameState.ePlay);
		Assert.True(Play.Until(() => Play.Find<PopupResult>() != null));
		Play.Run("wait 0.1");	// its Start fills the labels
	}

	// Job 26, as a new member plays on: the first stage's result (score, best record, cherries and experience flying to
	// the top bar, boss strip) and passing a friend (RankUp, show-off); the second stage's experience crosses level 1
	// (LevelUp, whose cheer puts a summon ticket in the gift box) and completes the daily mission, whose bonus stage ends
	// in the lucky spin; back to the lobby each time, where the ticket summons an animal.
	[Fact]
	public void ResultRankUpLevelUpAndLuckySpinFollowThePlayedStages()
	{
		FirstResultAndRankUp();
		SecondStageLevelsUp();
		BonusStageLuckySpin();
		LevelUpTicketSummons();
	}

	static void FirstResultAndRankUp()
	{
		PlayFirstStage();
		PopupResult result = PopupResult.instanse;
		Assert.Equal(Global._score.ToString("N0"), result._gameScore.text);
		Assert.Equal("44", result._newExp.text);	// a first stage stops one short of level 2 (45)
		int cherries = Global._cherryCount, before = Global._allCherryCount;
		Assert.Equal(cherries.ToString(), result._newCherry.text);
		Assert.True(Play.Until(() => Play.Find<PopupNewBestRecord>() != null && Play.Find<PopupNewBestRecord>()._score.text != "", 5f));
		Assert.Equal(Global._bestScore.ToString("N0"), Play.Find<PopupNewBestRecord>()._score.text);
		Play.AnswerResult();
		Assert.Equal(before + cherries, Global._allCherryCount);
		Assert.Equal(44, Global._userExp);
		Assert.NotNull(Play.Find<ItemBoss>());
		Assert.True(Global._rankingUp, "score " + Global._score + " before " + ViewRankUp.beforeRanking + " list " + string.Join(",", DataManager._instance._gameScoreList.Select(g => g._user._displayName + ":" + g._score + ":" + g._grade)) + " login " + DataManager._instance._isMyLogin);
		Play.Run("tap PopupResult BtnClose");
		Assert.True(Play.Until(() => Application.loadedLevelName == "RankUp" && Play.Find<ViewRankUp>() != null, 10f));
		Play.Run("wait 2");
		Assert.Contains("Sakura", Play.Screen());
		Play.Run("tap ViewRankUp BtnShowOff", "wait 1", "tap PopupMessage BtnYes", "wait 2");
		Assert.True(Play.Sent("showoff.php"));
		Assert.Contains(HSPStandIn.Sent, m => m.Contains("Sakura"));
		Assert.Equal(Global._showOffFp, Global._FPoint);
		Assert.Contains("refused: its button's collider is off", Play.Run("tap ViewRankUp BtnShowOff"));	// once
		Play.Run("tap ViewRankUp BtnClose");
		Assert.True(Play.Until(() => Application.loadedLevelName == "Menu" && ViewRank.startWorkEnd, 10f));
	}

	static void SecondStageLevelsUp()
	{
		Play.Quiet();	// the menu tutorial's lesson
		Play.Run("tap ViewRank BtnReady", "wait 2", "tap PopupItemShopN BtnStart");
		Assert.True(Play.Until(() => Application.loadedLevelName == "Game" && GameManager.instanse != null && GameManager.instanse.State == GameState.ePlay, 20f));
		Play.Run("key Escape", "wait 1");
		Assert.Null(Play.Find<PopupExit>());	// no quit box in a stage
		Play.PlayUntil(() => GameManager.instanse.State != GameState.ePlay);
		Assert.True(Play.Until(() => Play.Find<PopupResult>() != null, 30f));
		Assert.True(Global.scene_levelUp);
		int gems = Global._gemCount;
		Play.AnswerResult();
		Assert.Equal(2, Global._level);
		Play.Run("tap PopupResult BtnClose");
		Assert.True(Play.Until(() => Application.loadedLevelName == "LevelUp" && Play.Find<ViewLevelUp>() != null, 10f));
		Play.Run("wait 3");
		Assert.Equal("2", Play.Find<ViewLevelUp>()._textLevel.text);
		Assert.Equal(gems + 1, Global._gemCount);
		Assert.Equal(5, Global._cloverCount);
		Assert.Equal(Global.instanse.GetString(EString.eLevelUpCheerMessage), Play.Find<PopupMessage>()._message);	// data0l's cheer: level 2's summon ticket
		Play.Run("tap PopupMessage BtnYes", "wait 1");
		Play.Run("tap ViewLevelUp BtnClose", "wait 5", "tap ViewRankUp BtnClose");
		Assert.True(Play.Until(() => Application.loadedLevelName == "Menu" && ViewRank._instance != null, 10f));
	}

	static void BonusStageLuckySpin()
	{
		Assert.Equal(Global._dailyMissionTarget, Global._dailyMissionCount);
		for (int i = 0; i < 5 && !Play.Until(() => Play.Find<PopupDailyComplete>() != null, 2f); i++)
			Play.Run("tap PopupMessage BtnYes");	// the level-up cherries, the mission's end
		Play.Run("wait 2", "tap PopupDailyComplete BtnBonusStage");
		Assert.True(Play.Until(() => Application.loadedLevelName == "Game" && GameManager.instanse != null && GameManager.instanse.State == GameState.ePlay, 20f));
		Play.PlayUntil(() => GameManager.instanse.State != GameState.ePlay);
		Assert.True(Play.Until(() => Play.Find<PopupLuckySpin>() != null, 30f));
		int cherries = Global._allCherryCount, gems = Global._gemCount;
		Play.Run("tap PopupLuckySpin BtnSpin", "wait 10");
		Assert.True(Play.Sent("setdmresult.php"));
		int won = int.Parse(Play.Find<PopupLuckySpin>()._totalCherry.text);
		Assert.Equal(cherries + won, Global._allCherryCount);
		Play.Run("tap PopupLuckySpin BtnRetry", "wait 10");
		Assert.True(Play.Sent("setdmresult2_1120.php"));
		Assert.Equal(gems - (won / 400 + 1), Global._gemCount);
		Play.Run("tap PopupLuckySpin BtnClose");
		Assert.True(Play.Until(() => Application.loadedLevelName == "Menu" && ViewRank.startWorkEnd, 10f));
	}

	// Job 8's summon ticket: the one the level-up cheer put in the gift box summons an animal when accepted.
	static void LevelUpTicketSummons()
	{
		Play.Quiet();	// the menu tutorial's next lesson
		Play.Run("tap ViewRank BtnGift", "wait 3");
		MessageItem ticket = Play.GiftRows().Single(m => m._data.type == (int)EDeliveryType.ePresent);
		int messages = Global._messagCount;
		Play.Tap(ticket, "BtnAccept");
		Play.Run("wait 3");
		Assert.EndsWith("," + ticket._data.id + "," + (int)Global.currLang, PlayerHost.Server.Requests.Last(r => r.Key == "getanib_coupon.php").Value);
		PopupAniSumm summon = Play.Find<PopupAniSumm>();
		Assert.Equal((BlockType)PopupAniSumm._messageReceive.ano, Global.instanse._animalLevelData[summon._selectIndex]._type);
		Assert.Equal(PopupAniSumm._messageReceive.upg, Global.instanse._animalLevelData[summon._selectIndex]._upgrade);
		Assert.Equal(messages - 1, Global._messagCount);
	}

}
