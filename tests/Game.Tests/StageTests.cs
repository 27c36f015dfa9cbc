using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Jobs 21-25: the stage (play, boss, bonus stage and offers, pause, tutorials), reached from the lobby's ready button
// and the item shop's start, played by touches on the board's blocks.
public class StageTests
{
	// A new member's first stage, its recommend box answered.
	static void FirstStage()
	{
		Play.ToStage(1);
		Assert.True(Play.Until(() => Play.Find<PopupRecommend>() != null));
		Play.Run("tap PopupRecommend BtnClose", "wait 1", "tap PopupMessage BtnYes");
	}

	// The lobby of a member past the first stage (level 2).
	static void PastFirstStage()
	{
		Play.ToQuietLobby(record: "\"lev\": 2");
	}

	// The first stage's lessons as the tutorial shows them: three blocks, seven (a bomb), the bomb, the rainbow.
	static void Lessons()
	{
		Shows(EString.eToturialGame01);
		Play.Run("tap Tutorial BtnOk");
		Shows(EString.eToturialGame02);
		Play.Chain(0, 4, 1, 4, 2, 5);
		Shows(EString.eToturialGame03);
		Play.Chain(2, 3, 3, 3, 4, 4, 5, 4, 6, 5, 6, 4, 6, 3);
		Shows(EString.eToturialGame04);
		Play.Chain(Play.Board().First(b => b.Key == "blockBomb").Value);
		Shows(EString.eToturialGame05);
		Play.Run("tap Tutorial BtnOk");
		Shows(EString.eToturialGame06);
		Play.Chain(3, 4);
		foreach (EString lesson in new[] { EString.eToturialGame06_, EString.eToturialGame06__, EString.eToturialGame07 })
		{
			Shows(lesson);
			Play.Run("tap Tutorial BtnOk");
		}
		Assert.True(Play.Until(() => !LevelManager._tutorial));
	}

	// Waits for the tutorial's window to show that lesson.
	static void Shows(EString lesson)
	{
		Assert.True(Play.Until(() => Play.Find<Tutorial>()._textInfo.Text == Global.instanse.GetString(lesson) && Play.Find<Tutorial>()._twWindowPosition.gameObject.activeSelf), lesson.ToString());
	}

	static Block[] Blocks { get { return BlockManager.instanse._randomBlocks; } }

	[Fact]
	public void AStageIsPlayedByChainsUntilTimesUpAndTheResultIsSentAndReported()
	{
		FirstStage();
		Assert.True(Play.Until(() => GameManager.instanse.State == GameState.ePlay));
		Lessons();
		Play.PlayUntil(() => GameManager.instanse.State != GameState.ePlay);
		Assert.True(Global._score > 0);
		Assert.True(Play.Until(() => Play.Find<PopupResult>() != null));
		Assert.True(Play.Sent("setresult__20140923.php"));
		Assert.Equal(PopupResult.TotalGetScore(), HSPStandIn.Reported[DataManager._instance._myProfile._memberNo]);
	}

	[Fact]
	public void PauseStopsTheStageAndContinuesRetriesOrExits()
	{
		FirstStage();
		Assert.True(Play.Until(() => GameManager.instanse.State == GameState.ePlay));
		Play.Run("tap UIManager OnPause", "wait 1");
		Assert.NotNull(Play.Find<PopupPause>());
		Assert.Equal(GameState.eStop, GameManager.instanse.State);
		Play.Run("tap PopupPause OnContinue", "wait 1");
		Assert.Null(Play.Find<PopupPause>());
		Assert.Equal(GameState.ePlay, GameManager.instanse.State);
		GameManager first = GameManager.instanse;
		Play.Run("tap UIManager OnPause", "wait 1", "tap PopupPause BtnPlayTu");
		Assert.True(Play.Until(() => GameManager.instanse != first && Application.loadedLevelName == "Game"));
		Assert.True(Play.Until(() => Play.Find<Tutorial>() != null && GameManager.instanse.State == GameState.ePlay));
		Play.Run("tap UIManager OnPause", "wait 1", "tap PopupPause OnExit");
		Assert.True(Play.Until(() => Application.loadedLevelName == "Menu" && ViewRank._instance != null));
	}

	[Fact]
	public void TheFirstStageTeachesOnlyTheBlocksItShows()
	{
		FirstStage();
		Shows(EString.eToturialGame01);
		Play.Run("tap Tutorial BtnOk");
		Shows(EString.eToturialGame02);
		Assert.Equal(3, Play.Board().Count);	// the others dimmed
		Play.Chain(0, 3, 1, 3, 2, 3);
		Assert.Equal(0, Global._score);
		Play.Chain(0, 4, 1, 4, 2, 5);
		Assert.True(Play.Until(() => Global._score > 0));
		Shows(EString.eToturialGame03);
		Play.Chain(2, 3, 3, 3, 4, 4, 5, 4, 6, 5, 6, 4, 6, 3);
		Assert.True(Play.Until(() => Blocks.Any(b => b.Type == BlockType.blockBomb)));
	}

	[Fact]
	public void TheTimeBonusOfferedFreeAtLevel4PutsThreeTimeItemsOnTheBoard()
	{
		Play.ToStage(4);
		Assert.True(Play.Until(() => Play.Find<PopupTimeBonus>() != null));
		Assert.Equal(GameState.eStart, GameManager.instanse.State);
		Play.Run("tap PopupTimeBonus BtnFree");
		Assert.True(Play.Until(() => GameManager.instanse.State == GameState.ePlay));
		Assert.Equal(3, Blocks.Count(b => b.itemItem != null));
	}

	// The first boss at level 20 (a record's fields added), past the support draw and the boss lesson.
	static void ToBoss(string record = null)
	{
		Play.ToBossStage(20, record);
		Assert.True(Play.Sent("startgame_boss.php"));
		for (int i = 0; i < 40 && GameManager.instanse.State != GameState.ePlay; i++)
		{
			if (Play.Find<TutorialBoss>() != null)
				Play.Run("tap TutorialBoss BtnOk");
			Play.CloseOffers();
			Play.Run("wait 0.5");
		}
	}

	[Fact]
	public void TheBossLosesEnergyMagicSecondsBuyTimeAndTheResultIsSent()
	{
		ToBoss();
		int hp = Global._bossHP;
		Play.PlayUntil(() => GameManager.instanse.State == GameState.eEnd);
		Assert.True(Global._bossHP < hp);
		Assert.True(Play.Until(() => Play.Find<PopupMagicSeconds>() != null));
		Play.Run("tap PopupMagicSeconds BtnBuy", "wait 2", "tap PopupMagicSeconds StartMagicSeconds");	// the close button turned start
		Assert.True(Play.Sent("useitem.php"));
		Assert.Equal(50 - Global._bonusItemCost, Global._gemCount);
		Assert.True(Play.Until(() => GameManager.instanse.State == GameState.ePlay && Global._leftGameTime > 5));
		Play.PlayUntil(() => GameManager.instanse.State == GameState.eEnd);
		Assert.True(Play.Until(() => Play.Find<TutorialBoss>() != null));
		Play.Run("wait 3", "tap TutorialBoss BtnOk");
		Assert.True(Play.Until(() => Play.Find<PopupBossMonster>() != null));
		Assert.EndsWith("," + Global._bossHP + ",J1", PlayerHost.Server.Requests.Last(r => r.Key == "setresult_boss.php").Value);
	}

	// The first boss, left at 3,000 energy last time, beaten: its first kill's 2 gems on the phone and on the server alike.
	[Fact]
	public void TheServerKeepsTheGemsAndCherriesOfABossesFirstKill()
	{
		ToBoss("\"bossatk\": 0, \"bosshp\": 3000");
		Play.PlayUntil(() => GameManager.instanse.State == GameState.eEnd);
		Assert.True(Play.Until(() => Play.Find<TutorialBoss>() != null));
		Play.Run("wait 3", "tap TutorialBoss BtnOk");
		Assert.True(Play.Until(() => Play.Find<PopupBossMonster>() != null));
		Play.Run("wait 1");
		Assert.Equal((Global._rewardItemGemCount + 2).ToString(), Play.Find<PopupBossMonster>()._jewel.text);
		int gems = Global._gemCount, cherries = Global._allCherryCount;
		Play.ToQuietLobby(sameDevice: true);
		Assert.Equal(new[] { gems, cherries }, new[] { Global._gemCount, Global._allCherryCount });
	}

	// The first boss (5 keys) fought with 12 and not beaten: the result's key, which PopupBossMonster shows won or lost,
	// is the server's too: 8 keys.
	[Fact]
	public void TheBossResultsKeyIsTheServersToo()
	{
		ToBoss("\"bosskeycnt\": 12");
		Play.PlayUntil(() => Play.Find<PopupMagicSeconds>() != null, 99);	// no chain that long: the time runs out
		Play.Run("tap PopupMagicSeconds BtnClose");
		Assert.True(Play.Until(() => Play.Find<TutorialBoss>() != null));
		Play.Run("wait 3", "tap TutorialBoss BtnOk");
		Assert.True(Play.Until(() => Play.Find<PopupBossMonster>() != null));
		Assert.Equal("1", Play.Find<PopupBossMonster>()._key.text);
		Assert.Equal(8, Global._bossKeyCount);	// the answer's bosskey
	}

	// The daily mission's completion box (the lobby of a member whose mission is done) leads to the bonus stage, whose
	// end opens the lucky spin.
	[Fact]
	public void TheBonusStageFromTheMissionBoxIsPlayedForCherriesAndEndsOnTheSpin()
	{
		Play.ToLobby(record: "\"lev\": 2, " + Play.MissionDone());
		Play.Quiet("PopupDailyComplete");
		Play.Run("wait 1", "tap PopupDailyComplete BtnBonusStage");
		Assert.True(Play.Until(() => Application.loadedLevelName == "Game" && GameManager.instanse != null && GameManager.instanse.State == GameState.ePlay));
		Assert.NotNull(Play.Find<BonusStage>());
		Play.PlayUntil(() => GameManager.instanse.State != GameState.ePlay);
		Assert.True(Global._cherryCount > 0);
		Assert.True(Play.Until(() => Play.Find<PopupLuckySpin>() != null));
		Assert.False(Play.Sent("setresult__20140923.php"));
	}

	// Options' credits: an untimed stage of three kinds of blocks after the credit lesson, left through the pause.
	[Fact]
	public void TheCreditGameFromTheOptionsTeachesRunsUntimedAndIsLeftByThePause()
	{
		PastFirstStage();
		Play.Run("tap M_UIManager BtnOption", "wait 1", "tap PopupOption BtnCredit");
		Assert.True(Play.Until(() => Play.Find<TutorialCredit>() != null));
		Assert.True(Blocks.All(b => (int)b.Type < 4));
		Play.Run("wait 3", "tap TutorialCredit BtnOk");
		Play.PlayUntil(() => !LevelManager._tutorial && Global._score > 1000);
		Assert.Equal(60f, Global._leftGameTime);
		Play.Run("tap UIManager OnPause", "wait 1", "tap PopupPause OnExit");
		Assert.True(Play.Until(() => Application.loadedLevelName == "Menu" && ViewRank._instance != null));
		Assert.False(Play.Sent("setresult__20140923.php"));
	}

	// A member with the coupon's mole in the first slot (set in the animal shop): its block comes on the board, falls to
	// the bottom (chains under it, and beside it to free the one under it) and sends the mole to attack.
	[Fact]
	public void AnAnimalInASlotComesOnTheBoardAndAttacks()
	{
		Play.ToStage(2, () =>
		{
			Play.Coupon("POKOPANGMOLE");
			Play.Run("tap ViewRank BtnUpgrade", "wait 2", "tap PopupUpgradeShopN Btn1", "wait 2", "tap AnimalListMiniItem OnClick", "wait 2", "tap PopupUpgradeShopN BtnClose", "wait 2");
		});
		Assert.True(Play.Until(() => GameManager.instanse.State == GameState.ePlay), Play.Screen());
		Assert.Single(Blocks, b => b.Type == BlockType.blockMole1);
		// The attack may end (its animal destroyed) within one chain and wait, so the animal is looked at as it was kept.
		Play.PlayUntil(() => !ReferenceEquals(Animal._currentAnimal, null) && Animal._currentAnimal._attack,
			from: p => Blocks.Where(m => m.Type == BlockType.blockMole1).Select(m => Play.Point(m._indexX, m._indexY))
				.Sum(m => m.y <= p.y ? 0 : m.x == p.x ? 2 : Mathf.Abs(m.x - p.x) < 100f ? 1 : 0), upTo: 12);
		Assert.Equal(BlockType.blockMole1, Animal._currentAnimal._info._type);
	}

	// A member past the first stage, playing from what `show` prints: two blocks clear nothing, three or more clear and
	// score; chains in quick succession raise the combo until the fever, seven make a bomb.
	[Fact]
	public void TwoBlocksClearNothingAndQuickChainsRaiseTheComboUntilTheFeverAndLongOnesMakeABomb()
	{
		Play.ToStage(2);
		Assert.True(Play.Until(() => GameManager.instanse.State == GameState.ePlay));
		Vector2[] pair = Play.FindChain(2).Take(2).ToArray();
		Play.Chain(pair);
		Play.Run("wait 1");
		Assert.Equal(0, Global._score);
		Assert.Contains(Play.Board(), b => b.Value.Equals(pair[0]));
		int combo = 0;
		bool fever = false, bomb = false;
		Play.PlayUntil(() => (combo = System.Math.Max(combo, Global._comboCount)) > 0 & (fever |= Global._fever) & (bomb |= GameManager.museum_bomb + GameManager.museum_superBomb > 0), upTo: 12);
		Assert.True(Global._score > 0);
		Assert.True(combo >= 2);
	}
}
