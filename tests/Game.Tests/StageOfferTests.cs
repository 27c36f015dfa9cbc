using System.Linq;
using UnityEngine;
using Xunit;

// Issue 15's offers: the magic seconds' box game and the in-stage item offers, and the lessons they open.
public class StageOfferTests
{
	// A member at that level (the stand-in server starts every member at level 1), with a coupon's 50 gems, in a stage.
	static void ToStage(int level, System.Action inLobby = null)
	{
		Play.ToQuietLobby(newMember: true);
		Play.Coupon("POKOPANGGEMS");
		Global._level = level;
		Global._userExp = 0;
		if (inLobby != null)
			inLobby();
		Play.Run("tap ViewRank BtnReady", "wait 1", "tap PopupItemShopN BtnStart");
		Assert.True(Play.Until(() => Application.loadedLevelName == "Game" && GameManager.instanse != null && BlockManager.instanse._randomBlocks != null));
	}

	static Block[] Blocks { get { return BlockManager.instanse._randomBlocks; } }

	static void PlayUntil(System.Func<bool> condition)
	{
		for (int n = 0; n < 400 && !condition(); n++)
		{
			int[] chain = GameManager.instanse.State == GameState.ePlay ? Play.FindChain(3) : null;
			if (chain != null)
				Play.Chain(chain);
			Play.Run("wait 0.3");
		}
		Assert.True(condition(), GameManager.instanse.State + "\n" + Play.Screen());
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
		PlayUntil(() => Blocks.Any(b => b.Type == BlockType.blockRainbowDouble));
	}

	// After the lobby's animal summon lesson (the one a result hands the lobby), the next stage starts with the
	// friend power lesson; the support draw of a member who never fought a boss (the login's bosshp -1, which the stand-in
	// server does not give) is free and taught.
	[Fact]
	public void TheFriendPowerAndSupportLessonsOpenWhereTheGameOpensThem()
	{
		ToStage(3, () =>
		{
			Global.instanse._tutorialAnimalBuy = true;
			TopUIManager.instance.OpenPopupTutorialMenu();
			for (int i = 0; i < 3; i++)
				Play.Run("wait 1", "tap PopupMessage BtnYes", "wait 1");
		});
		Assert.True(Play.Until(() => Play.Find<TutorialFP>() != null && Play.Find<TutorialFP>()._textInfo.Text == Global.instanse.GetString(EString.eToturialGameFP01)));
		Play.Run("tap TutorialFP BtnOk");
		Assert.True(Play.Until(() => Play.Find<TutorialFP>()._textInfo.Text == Global.instanse.GetString(EString.eToturialGameFP02)));
		ToStage(20, () => { Global._isSuppFree = true; Global._bossKeyCount = 5; Play.Run("tap ViewRank BtnBossBattle", "wait 1", "tap BossMonsterItem@5 OnClick", "wait 1"); });
		Assert.True(Play.Until(() => Play.Find<TutorialSupport>() != null));
		Assert.Equal(Global.instanse.GetString(EString.eTutorialSupport), Play.Find<TutorialSupport>()._textInfo.Text);
		Play.Run("wait 1", "tap PopupSupport BtnLegendary", "wait 1");
		Assert.Null(Play.Find<TutorialSupport>());
		Assert.False(Global._isSuppFree);
	}

	// A member holding the free best-animal friend power (the login's f10), with friend points from clovers sent, picks
	// the friend power: its popup opens the lesson on the free resummon, which the free resummon closes.
	[Fact]
	public void TheFreeFriendPowerResummonIsTaught()
	{
		ToStage(3, () =>
		{
			Global._freeItem[9] = 1;
			foreach (ItemRank row in Object.FindObjectsOfType(typeof(ItemRank)).Cast<ItemRank>().Where(r => r.btnClover != null && r.btnClover.activeInHierarchy).ToList())
			{
				row.gameObject.SendMessage("BtnClover");
				Play.Run("wait 1", "tap PopupMessage BtnYes", "wait 2");
			}
			Play.Run("tap ViewRank BtnReady", "wait 2");
			PopupItemShopN._instance.itemList.First(i => i._type == ItemTypeN.feverFP).gameObject.SendMessage("BtnSelect");
		});
		Assert.True(Play.Until(() => Play.Find<TutorialFpFree>() != null));
		Assert.Equal(Global.instanse.GetString(EString.eBestFPItemFree), Play.Find<TutorialFpFree>()._textInfo.Text);
		Play.Run("tap PopupFriendPoint BtnRetryFree", "wait 1");
		Assert.Null(Play.Find<TutorialFpFree>());
		Assert.False(Play.Sent("sethelpfp.php"));
	}
}
