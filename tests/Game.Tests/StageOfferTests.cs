using System.Linq;
using UnityEngine;
using Xunit;

// Jobs 23 and 25: the magic seconds' box game and the in-stage item offers, and the lessons they open.
public class StageOfferTests
{
	// A member at that level with 50 gems (and what else the record gives), in a stage.
	static void ToStage(int level, System.Action inLobby = null, string record = null, string member = null)
	{
		Play.ToStage(level, inLobby, "\"jewel\": 50" + (record != null ? ", " + record : ""), member);
	}

	static Block[] Blocks { get { return BlockManager.instanse._randomBlocks; } }

	// A stage ending just under the member's best score (70 % of it or more) may offer the magic seconds (one draw in 4):
	// a member whose ranking score is 30000 plays a stage to 22000 or more and lets its time run out, again until the
	// offer comes. Bought, the box game shuffles three boxes, the picked one gives its item, which the extra seconds start with.
	[Fact]
	public void MagicSecondsBoxGameGivesThePickedBoxsItem()
	{
		string member = Play.Member(m => m.Replace("\"memberNo\": 100000001,", "\"memberNo\": 100000001, \"score\": 30000,"));
		for (int i = 0; i < 30 && Play.Find<PopupMagicSeconds>() == null; i++)
		{
			ToStage(4, member: member);
			Play.PlayUntil(() => GameManager.instanse.State == GameState.eEnd || GameManager.instanse.State == GameState.ePlay
				&& Global._score + PopupResult.GetLevelBunusScore() + EnemyManager.instanse.GetBossBonusScore() >= 22000);
			Assert.True(Play.Until(() => Play.Find<PopupMagicSeconds>() != null || Play.Find<PopupResult>() != null, 90f));
		}
		Assert.InRange(Play.Find<PopupMagicSeconds>().score, 22000, 29999);
		Play.Run("wait 3", "tap PopupMagicSeconds BtnBuy", "wait 8");
		Box_g game = Play.Find<Box_g>();
		Assert.Equal(3, game.GetComponentsInChildren<Box>().Length);
		Play.Run("tap Box OnClick", "wait 5");
		Box picked = game._box.Single(b => b._active);
		Assert.Equal(new[] { picked._itemtype }, PopupMagicSeconds._itemType);
		Play.Run("tap PopupMagicSeconds StartMagicSeconds");
		Assert.True(Play.Until(() => GameManager.instanse.State == GameState.ePlay));
		Assert.Empty(PopupMagicSeconds._itemType);
		Assert.Equal(50 - Global._bonusItemCost, Global._gemCount);
	}

	// Members at levels 5, 6 and 7 are offered a free try of the rainbow party, the painter and the double rainbow.
	[Fact]
	public void TheFreeOffersOfLevels5To7ChangeTheBoard()
	{
		ToStage(5);
		Assert.True(Play.Until(() => Play.Find<PopupRainbowParty>() != null));
		Play.Run("tap PopupRainbowParty BtnFree");
		Assert.Equal(6, Blocks.Count(b => b.Type == BlockType.blockRainbow));
		ToStage(6);
		Assert.True(Play.Until(() => Play.Find<PopupimaPainter>() != null));
		Play.Run("tap PopupimaPainter BtnFree");
		Assert.All(Blocks.Where(b => b._indexX == 0 || b._indexX == 6), b => Assert.Equal(BlockType.blockA, b.Type));
		Assert.Equal(4, Blocks.Where(b => b.Type < BlockType.special_begin).Select(b => b.Type).Distinct().Count());
		ToStage(7);
		Assert.True(Play.Until(() => Play.Find<PopupDoubleRainbow>() != null));
		Play.Run("tap PopupDoubleRainbow BtnFree");
		Assert.Equal("rainbowDIcon", UIManager.instanse._rainbowIcon.spriteName);
		Assert.True(Play.Until(() => GameManager.instanse.State == GameState.ePlay));
		Play.PlayUntil(() => Blocks.Any(b => b.Type == BlockType.blockRainbowDouble));
	}

	// A boss stage at an odd level from 21 offers one item, not free: 21 the double rainbow, 25 the rainbow party, 27
	// the painter. Bought, useitem.php (with the item's use type) takes its gems and the item works on the board.
	[Fact]
	public void ABossStageAtAnOddLevelSellsTheOffersForGems()
	{
		BossStage(25, "PopupRainbowParty", 2);
		Assert.Equal(6, Blocks.Count(b => b.Type == BlockType.blockRainbow));
		BossStage(27, "PopupimaPainter", 1);
		Assert.All(Blocks.Where(b => b._indexX == 0 || b._indexX == 6), b => Assert.Equal(BlockType.blockA, b.Type));
		BossStage(21, "PopupDoubleRainbow", 3);
		Assert.Equal("rainbowDIcon", UIManager.instanse._rainbowIcon.spriteName);
	}

	static void BossStage(int level, string offer, int useType)
	{
		Play.ToBossStage(level);
		Assert.True(Play.Until(() => PlayerHost.Find(offer) != null));
		Play.Run("tap " + offer + " BtnBuy", "wait 2");
		Assert.Matches("," + Global._randomItemCost + ",J[01]," + useType + "$", PlayerHost.Server.Requests.Last(r => r.Key == "useitem.php").Value);
		Assert.Equal(50 - Global._randomItemCost, Global._gemCount);
	}

	// The result of a stage at level 2 of a member past the block lesson (blev 2) with no animal hands the lobby the animal
	// summon lesson; after it the next stage starts with the friend power lesson. The support draw of a member who never
	// fought a boss (the login's bosshp -1) is free and taught.
	[Fact]
	public void TheFriendPowerAndSupportLessonsOpenWhereTheGameOpensThem()
	{
		ToStage(2, record: "\"blev\": 2");
		Play.PlayUntil(() => GameManager.instanse.State == GameState.eEnd);
		Assert.True(Play.Until(() => Play.Find<PopupResult>() != null));
		Play.AnswerResult();
		Play.Run("tap PopupResult BtnClose");
		Assert.True(Play.Until(() => Play.Find<TutorialMenu>() != null));
		for (int i = 0; i < 3; i++)
			Play.Run("wait 1", "tap PopupMessage BtnYes", "wait 1");
		Play.Run("tap ViewRank BtnReady", "wait 1", "tap PopupItemShopN BtnStart");
		Assert.True(Play.Until(() => Play.Find<TutorialFP>() != null && Play.Find<TutorialFP>()._textInfo.Text == Global.instanse.GetString(EString.eToturialGameFP01)));
		Play.Run("tap TutorialFP BtnOk");
		Assert.True(Play.Until(() => Play.Find<TutorialFP>()._textInfo.Text == Global.instanse.GetString(EString.eToturialGameFP02)));
		ToStage(20, () => Play.Run("tap ViewRank BtnBossBattle", "wait 1", "tap BossMonsterItem@5 OnClick", "wait 1"), "\"bosskeycnt\": 5, \"bosshp\": -1");
		Assert.True(Play.Until(() => Play.Find<TutorialSupport>() != null));
		Assert.Equal(Global.instanse.GetString(EString.eTutorialSupport), Play.Find<TutorialSupport>()._textInfo.Text);
		Play.Run("wait 1", "tap PopupSupport BtnLegendary", "wait 1");
		Assert.Null(Play.Find<TutorialSupport>());
		Assert.False(Global._isSuppFree);
	}

	// A member holding the free best-animal friend power (the login's f10), with friend points from clovers sent, picks
	// the friend power: its popup opens the lesson on the free resummon, which the free resummon closes (the lesson's OK
	// and the popup's are off till then).
	[Fact]
	public void TheFreeFriendPowerResummonIsTaught()
	{
		ToStage(3, () =>
		{
			foreach (ItemRank row in Object.FindObjectsOfType(typeof(ItemRank)).Cast<ItemRank>().Where(r => r.btnClover != null && r.btnClover.activeInHierarchy).ToList())
			{
				Play.Tap(row, "BtnClover");
				Play.Run("wait 1", "tap PopupMessage BtnYes", "wait 2");
			}
			Play.Run("tap ViewRank BtnReady", "wait 2");
			Play.Run("tap ItemSelect#6 BtnSelect");	// the friend power, the sixth item
		}, "\"f10\": 1");
		Assert.True(Play.Until(() => Play.Find<TutorialFpFree>() != null));
		Assert.Equal(Global.instanse.GetString(EString.eBestFPItemFree), Play.Find<TutorialFpFree>()._textInfo.Text);
		Assert.Contains("refused: its button is not there", Play.Run("tap TutorialFpFree BtnOk"));	// the lesson's OK goes at its start
		Assert.Contains("refused: its button's collider is off", Play.Run("tap PopupFriendPoint BtnYes"));
		Play.Run("tap PopupFriendPoint BtnRetryFree", "wait 1");
		Assert.Null(Play.Find<TutorialFpFree>());
		Assert.False(Play.Sent("sethelpfp.php"));
	}

	// The free best-animal use (f10) goes with the first start with the friend power: after a restart the friend power
	// (still picked) offers the paid resummon, no lesson.
	[Fact]
	public void TheFreeFriendPowerIsUsedOnce()
	{
		ToStage(3, () => Play.Run("tap ViewRank BtnReady", "wait 2", "tap ItemSelect#6 BtnSelect"), "\"f10\": 1, \"fp\": 40");
		Assert.True(Play.Until(() => Play.Find<TutorialFpFree>() != null));
		Play.ToQuietLobby(sameDevice: true);
		Assert.Equal(0, Global._freeItem[9]);
		Play.Run("tap ViewRank BtnReady", "wait 1", "tap PopupItemShopN BtnStart");
		PopupFriendPoint popup = null;
		Assert.True(Play.Until(() => (popup = Play.Find<PopupFriendPoint>()) != null && popup._text.Text.EndsWith("will help you!"), 30f));
		Play.Run("wait 2");	// past the free lesson's second
		Assert.Equal(Global._fpRetryPrice.ToString(), popup._retryPrice.text);
		Assert.Null(Play.Find<TutorialFpFree>());
	}
}
