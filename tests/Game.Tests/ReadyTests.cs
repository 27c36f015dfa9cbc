using System.Linq;
using UnityEngine;
using Xunit;

// Jobs 18-20: the item shop and the start, friend power, support draw, item spin, boss battle select.
public class ReadyTests
{
	// The item shop from the lobby's ready button.
	static void Shop()
	{
		Play.Run("tap ViewRank BtnReady", "wait 3");
		Assert.NotNull(PopupItemShopN._instance);
	}

	// Records of long-time players: level 3 (the items open) with 10000 cherries or 50 gems; level 20 (the boss battles)
	// with 50 gems and the first boss's 5 keys.
	const string Cherries = "\"lev\": 3, \"coin\": 10000", Gems = "\"lev\": 3, \"jewel\": 50", Boss = "\"lev\": 20, \"jewel\": 50, \"bosskeycnt\": 5";

	static ItemSelect Row(ItemTypeN type)
	{
		return PopupItemShopN._instance.itemList.First(i => i._type == type);
	}

	// The row of the item: the shop lays them in the order of their types, the n-th as show numbers them.
	static void Pick(ItemTypeN type)
	{
		Play.Run("tap ItemSelect#" + ((int)type + 1) + " BtnSelect", "wait 0.5");
	}

	// The boss list from the lobby (boss battles open at level 20), then the first monster picked: the boss item shop.
	static BossMonsterItem BossShop()
	{
		Play.Run("tap ViewRank BtnBossBattle", "wait 3");
		BossMonsterItem first = Object.FindObjectsOfType(typeof(BossMonsterItem)).Cast<BossMonsterItem>().First(m => m._index == 0);
		Play.Tap(first, "OnClick");
		Play.Run("wait 3");
		Assert.True(Global.IsBossStage());
		Assert.NotNull(PopupItemShopN._instance);
		return first;
	}

	// The boss list's free-key button, then the popup's buy.
	static void FreeKeyBuy()
	{
		Play.Run("tap ViewRank BtnBossBattle", "wait 3", "tap PopupBossBattle BtnFreeKey", "wait 3", "tap PopupFreeBossKey BtnBuy", "wait 1");
	}

	static string Request(string command)
	{
		return PlayerHost.Server.Requests.Last(r => r.Key == command).Value;
	}

	[Fact]
	public void PickedItemsAreSpentAndTheStartGoesThroughLoadingToTheStage()
	{
		Play.ToQuietLobby(record: Cherries);
		Shop();
		Pick(ItemTypeN.clock);
		Assert.Equal("1200", Row(ItemTypeN.clock)._textPrice.text);
		Assert.Equal(10000 - 1200, Global._allCherryCount);
		Assert.True(Global._itemGameTime);
		Play.Run("tap PopupItemShopN BtnStart");
		Assert.True(Play.Until(() => Play.Find<PopupTipLoad>() != null, 10f));
		Assert.True(Play.Until(() => Application.loadedLevelName == "Game", 20f));
		Assert.EndsWith(",1200,0,2,0,,3", Request("startgame_1127.php"));
		Assert.Equal(4, Global._cloverCount);
		Assert.Equal(10000 - 1200 - 5, Global._allCherryCount);	// the start's 5 cherries too
		Play.ToQuietLobby(sameDevice: true);
		Assert.Equal(10000 - 1200 - 5, Global._allCherryCount);
		Play.ToQuietLobby(record: "\"lev\": 3, \"coin\": 3");	// fewer cherries than the start's 5: it takes what there is
		Shop();
		Play.Run("tap PopupItemShopN BtnStart");
		Assert.True(Play.Until(() => Application.loadedLevelName == "Game", 20f));
		Assert.Equal(0, Global._allCherryCount);
	}

	[Fact]
	public void BlockUpgradeSpendsCherriesAndShowsTheNextLevel()
	{
		Play.ToQuietLobby(record: Cherries);
		Shop();
		int cost = Global.instanse.GetBlockCost();
		Play.Run("tap PopupItemShopN BtnUpgrade", "wait 1", "tap PopupMessage BtnYes", "wait 2");
		Assert.EndsWith("," + cost + ",J1", Request("upatkb.php"));
		Assert.Equal(2, Global._userUpgrade);
		Assert.Equal(10000 - cost, Global._allCherryCount);
		Assert.Equal("(2/30)", PopupItemShopN._instance._blockLevel.text);
		Assert.EndsWith(" " + Global.instanse.GetBlockCost(), PopupItemShopN._instance._upgradeInfo.text);
	}

	[Fact]
	public void TheMenuStartButtonOpensTheItemShopAsTheLobbyDoes()
	{
		Play.ToQuietLobby(record: Boss);
		BossShop();
		Play.Run("tap PopupItemShopN BtnClose", "wait 2", "tap PopupBossBattle BtnClose", "wait 2");
		Assert.True(Global.IsBossStage());	// a boss picked last
		Play.Run("tap M_UIManager BtnStart", "wait 3");
		Assert.NotNull(PopupItemShopN._instance);
		Assert.False(Global.IsBossStage());
	}

	[Fact]
	public void AllFourSingleItemsBecomeTheCheaperBundle()
	{
		Play.ToQuietLobby(record: Cherries);
		Shop();
		foreach (ItemTypeN type in new[] { ItemTypeN.addRainbow, ItemTypeN.clock, ItemTypeN.removeColor, ItemTypeN.superBomb })
			Pick(type);
		Assert.True(Row(ItemTypeN.allitemUse).bSelect);
		Assert.False(Row(ItemTypeN.clock).bSelect);
		Assert.Equal(Global.powerUpCost_AllSelect, (int)Global._itemCoin);
		Assert.Equal(10000 - Global.powerUpCost_AllSelect, Global._allCherryCount);
		Play.Run("tap PopupItemShopN BtnClose", "wait 2");
		Assert.Equal(10000, Global._allCherryCount);
	}

	[Fact]
	public void ShortCherriesOrCloversOpenTheEmptyMessageInstead()
	{
		Play.ToQuietLobby(record: "\"lev\": 3, \"clover\": 0, \"cloverts\": " + (Play.Now + 700));	// the last clover spent a minute ago
		Shop();
		Pick(ItemTypeN.superBomb);
		Assert.False(Row(ItemTypeN.superBomb).bSelect);
		Assert.Equal("OpenCherryShopWindow", PopupMessage.instance.functionYes);
		Play.Run("tap PopupMessage BtnClose", "wait 2", "tap PopupItemShopN BtnStart", "wait 2");
		Assert.Equal("OpenCloverShopWindow", PopupMessage.instance.functionYes);
		Assert.False(Play.Sent("startgame_1127.php"));
	}

	[Fact]
	public void FriendPowerShowsAFriendsAnimalAndResummonsForGems()
	{
		Play.ToQuietLobby(record: Gems);
		foreach (ItemRank row in Object.FindObjectsOfType(typeof(ItemRank)).Cast<ItemRank>().Where(r => r.btnClover != null && r.btnClover.activeInHierarchy).ToList())
		{
			Play.Tap(row, "BtnClover");
			Play.Run("wait 1", "tap PopupMessage BtnYes", "wait 2");
		}
		Shop();
		Pick(ItemTypeN.feverFP);
		Assert.NotNull(PopupItemShopN._selectFriend);
		Play.Run("tap PopupItemShopN BtnStart");
		Assert.True(Play.Until(() => Play.Find<PopupFriendPoint>() != null, 30f));
		Assert.Contains(",0," + Global.powerUpCost_FP + ",", Request("startgame_1127.php"));
		Play.Run("wait 3", "tap PopupFriendPoint BtnRetry", "wait 3");
		Assert.EndsWith("," + Global._fpRetryPrice + ",J1", Request("sethelpfp.php"));
		Assert.Equal(50 - Global._fpRetryPrice, Global._gemCount);
		Assert.Contains(PopupItemShopN._selectFriend._user._displayName, Play.Screen());
	}

	[Fact]
	public void ItemSpinDealsAPrizeForGems()
	{
		Play.ToQuietLobby(record: Gems);
		Shop();
		int messages = Global._messagCount;
		int[] free = (int[])Global._freeItem.Clone();
		Play.Run("tap PopupItemShopN BtnSpinItem", "wait 3", "tap PopupItemSpin BtnSpinDai");
		Assert.True(Play.Until(() => Play.Sent("additemspin_v204.php"), 20f));
		Play.Run("wait 3");
		string[] spin = Request("additemspin_v204.php").Split(',');
		Assert.Equal(Global._spinItemCost.ToString(), spin[3]);
		Assert.Equal(50 - Global._spinItemCost, Global._gemCount);
		int won = spin.Skip(4).Take(11).Select(int.Parse).ToList().FindIndex(n => n > 0);
		int count = int.Parse(spin[4 + won]);
		Assert.Equal(count, won == 10 ? Global._messagCount - messages : Global._freeItem[won] - free[won]);
	}

	[Fact]
	public void BossListPicksAMonsterUpgradesTheBossBlockAndStartsTheBattle()
	{
		Play.ToQuietLobby(record: Boss);
		BossMonsterItem boss = BossShop();
		Assert.Equal("Boss Monster 1", boss._monsterName.text);
		Assert.Equal("5", boss._keyCount.text);
		int cost = Global.instanse._bossBlockAttack[0]._cost;
		Play.Run("tap PopupItemShopN BBkUpgrade", "wait 1", "tap PopupMessage BtnYes", "wait 2");
		Assert.EndsWith("," + cost + ",J1", Request("upbossatk.php"));
		Assert.Equal(2, Global._bossBlockLevel);
		Assert.Equal(50 - cost, Global._gemCount);
		Play.Run("tap PopupMessage BtnYes", "wait 1", "tap PopupItemShopN BtnStart");
		Assert.True(Play.Until(() => Application.loadedLevelName == "Game", 20f));
		Assert.EndsWith(",0,5,,,J1,0", Request("startgame_boss.php"));
		Assert.Equal(0, Global._bossKeyCount);	// the server spent the 5 keys
	}

	[Fact]
	public void BossBattleDrawsThreeSupportAnimalsForGems()
	{
		Play.ToQuietLobby(record: Boss);
		BossShop();
		Play.Run("tap PopupItemShopN BtnStart");
		Assert.True(Play.Until(() => PopupSupport.instance != null, 30f));
		Play.Run("wait 2");
		Assert.NotNull(SupportAnimation.instance);
		Play.Run("tap PopupSupport BtnLegendary", "wait 8");
		Assert.True(SupportAnimation.instance == null);
		Assert.EndsWith(",2,2," + Global._vsBossSuppJewel + "," + (int)Global.currLang + ",J1", Request("setforestsupport.php"));
		Assert.Equal(50 - Global._vsBossSuppJewel, Global._gemCount);
		Assert.Equal(3, Object.FindObjectsOfType(typeof(SupportAnimal)).Length);
		Assert.DoesNotContain(-1, PopupSupport.selectId);
		Play.Run("tap PopupSupport BtnClose", "wait 2");
		Assert.True(PopupSupport._isEndPopup);
	}

	// The boss list's free boss key, bought for gems (again while it runs: the server's -23, the "still running" message),
	// runs on the list and starts a boss without keys: the server spends none. A free key the server ended answers -22,
	// which ends it on the phone too; then the item shop refuses the start.
	[Fact]
	public void TheFreeBossKeyBoughtForGemsStartsABossWithoutKeysUntilTheServerEndsItWithMinus22()
	{
		Play.ToQuietLobby(record: "\"lev\": 20, \"jewel\": 25");
		FreeKeyBuy();
		Play.Run("tap PopupMessage BtnYes", "wait 3");
		Assert.EndsWith(",10,J1", Request("buyfreebosskey.php"));
		Assert.Equal(15, Global._gemCount);
		Play.Run("tap PopupMessage BtnYes", "wait 1", "tap PopupFreeBossKey BtnBuy", "wait 1", "tap PopupMessage BtnYes", "wait 3");
		Assert.Contains("Your free boss key is still running.", Play.Screen());
		Assert.Equal(15, Global._gemCount);
		Play.Run("tap PopupMessage BtnYes", "wait 1", "tap PopupFreeBossKey BtnClose", "wait 2", "tap ViewRank BtnBossBattle", "wait 3");
		Assert.Matches("_lbLeftTimeFreeKey: 59:[0-5][0-9]", Play.Screen());
		Play.Run("tap BossMonsterItem@5 OnClick", "wait 3", "tap PopupItemShopN BtnStart");
		Assert.True(Play.Until(() => Application.loadedLevelName == "Game", 20f));
		Assert.EndsWith(",0,5,,,J1,1", Request("startgame_boss.php"));
		Assert.Equal(0, Global._bossKeyCount);
		Play.ToQuietLobby(sameDevice: true);
		Assert.Equal(15, Global._gemCount);	// the server's
		BossShop();
		PlayerHost.Server.Ret["startgame_boss.php"] = -22;	// forced: the phone's free key and the server's end together, so no player ends only the server's
		try { Play.Run("tap PopupItemShopN BtnStart", "wait 3"); }
		finally { PlayerHost.Server.Ret.Remove("startgame_boss.php"); }
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.Equal(0, Global._freeBossKeyTimer);
		Assert.Contains("The free boss key has ended.", Play.Screen());
		Play.Run("tap PopupMessage BtnYes", "wait 2");
		Assert.Null(PopupItemShopN._instance);
		int sent = PlayerHost.Server.Requests.Count(r => r.Key == "startgame_boss.php");
		BossShop();
		Play.Run("tap PopupItemShopN BtnStart", "wait 2");
		Assert.Contains("Not enough boss keys.", Play.Screen());
		Assert.Equal(sent, PlayerHost.Server.Requests.Count(r => r.Key == "startgame_boss.php"));
	}

	[Fact]
	public void TheFreeBossKeyWithTooFewGemsShowsTheGemEmptyMessage()
	{
		Play.ToQuietLobby(record: "\"lev\": 20, \"jewel\": 5");
		FreeKeyBuy();
		Assert.Contains("Not enough gems. Go to the gem shop?", Play.Screen());
		Assert.False(Play.Sent("buyfreebosskey.php"));
	}
}
