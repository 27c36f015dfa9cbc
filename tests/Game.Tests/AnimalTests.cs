using System.Linq;
using UnityEngine;
using Xunit;

// Jobs 14-17: the animal shop and its slots, summoning, the monster book, the museum.
public class AnimalTests
{
	// A new member in the lobby, the first-visit messages answered, with the coupons typed.
	static void Lobby(params string[] coupons)
	{
		Play.ToQuietLobby(newMember: true);
		foreach (string code in coupons)
			Play.Coupon(code);
	}

	static int Index(BlockType type)
	{
		return System.Array.FindIndex(Global.instanse._animalLevelData, a => a._type == type);
	}

	// The free rabbit (its summon asks for the cherries) takes the first slot and the second is bought; the mole goes in it
	// from the mini list, whose NONE (listed while another slot holds an animal) empties it again.
	[Fact]
	public void ShopPutsAnOwnedAnimalInAnEmptySlotFromTheMiniListAndNoneEmptiesIt()
	{
		Lobby("POKOPANGMOLE", "POKOPANGGEMS", "POKOPANGCHRY");
		Play.Run("tap ViewRank BtnUpgrade", "wait 2", "tap PopupUpgradeShopN BtnSummons", "wait 1", "tap PopupMessage BtnYes", "wait 8", "tap PopupAniSumm BtnOk", "wait 2",
			"tap PopupAnimalDetail BtnClose", "wait 2", "tap PopupUpgradeShopN Btn2", "wait 1", "tap PopupMessage BtnYes", "wait 2", "tap PopupUpgradeShopN Btn2", "wait 2");
		AnimalListMiniItem mole = PopupAnimalListMini._instance.GetComponentsInChildren<AnimalListMiniItem>().Single(i => i._indexAnimal == Index(BlockType.blockMole1));
		Play.Run("tap AnimalListMiniItem@" + mole._animalName.text + " OnClick", "wait 2");
		Assert.EndsWith(",104,1", PlayerHost.Server.Requests.Last(r => r.Key == "slotanib.php").Value);
		Assert.Equal(1, Global.instanse._animalLevelData[Index(BlockType.blockMole1)]._slot);
		Assert.Null(PopupAnimalListMini._instance);
		Play.Run("tap PopupUpgradeShopN Btn2", "wait 2", "tap AnimalListMiniItem@NONE OnClick", "wait 2");
		Assert.EndsWith(",0,1", PlayerHost.Server.Requests.Last(r => r.Key == "slotanib.php").Value);
		Assert.Equal(-1, Global.instanse._animalLevelData[Index(BlockType.blockMole1)]._slot);
		Assert.Equal(-1, Global.instanse._animalSlotData[1]._index);
		Assert.Null(PopupAnimalListMini._instance);
	}

	[Fact]
	public void ShopGridListsAnimalsByDescendingOrderThenTheMonsters()
	{
		Lobby();
		Play.Run("tap ViewRank BtnUpgrade", "wait 2");
		var items = PopupUpgradeShopN._instance._itemList_;
		var animals = items.Where(i => !i._monster).Select(i => Global.instanse._animalLevelData[i._index]._order).ToList();
		Assert.Equal(animals.OrderByDescending(o => o), animals);
		Assert.Equal(Global.instanse._monsterData.Count, items.Count(i => i._monster));
		Assert.True(items.FindIndex(i => i._monster) == animals.Count);
		Assert.Equal("Boss Monster 1", items[animals.Count]._animalName.text);
	}

	[Fact]
	public void BuyingTheSecondSlotSpendsItsPriceInGems()
	{
		Lobby("POKOPANGGEMS");
		Play.Run("tap ViewRank BtnUpgrade", "wait 2", "tap PopupUpgradeShopN Btn2", "wait 1");
		Assert.Equal("30", Play.Find<PopupMessage>()._textPrice.text);
		Play.Run("tap PopupMessage BtnYes", "wait 2");
		Assert.EndsWith(",J1,30", PlayerHost.Server.Requests.Last(r => r.Key == "addslot.php").Value);
		Assert.Equal(2, Global._slotCount);
		Assert.Equal(20, Global._gemCount);
	}

	[Fact]
	public void BuyingTheBossSlotOpensItAndExplainsTheBossKey()
	{
		Lobby("POKOPANGGEMS");
		Play.Run("tap ViewRank BtnUpgrade", "wait 2", "tap PopupUpgradeShopN Btn4", "wait 1", "tap PopupMessage BtnYes", "wait 2");
		Assert.True(Play.Sent("addslotboss.php"));
		Assert.Equal(0, Global._bossSlot);
		Assert.Equal(0, Global._gemCount);
		Assert.Equal(EString.eHelpBossKey, Play.Find<PopupHelp>()._textData);
	}

	[Fact]
	public void ASlotIsNotBoughtWhenGemsAreShort()
	{
		Lobby();
		Play.Run("tap ViewRank BtnUpgrade", "wait 2", "tap PopupUpgradeShopN Btn2", "wait 1");
		Assert.Equal("30", Play.Find<PopupMessage>()._textPrice.text);
		Play.Run("tap PopupMessage BtnYes", "wait 2");
		Assert.False(Play.Sent("addslot.php"));
		Assert.Equal(1, Global._slotCount);
		Assert.Contains(Engine.Objects, o => o.activeInHierarchy && o.GetComponent<PopupMessage>() != null && o.GetComponent<PopupMessage>()._text.Text == Global.instanse.GetString(EString.eMessageBox_EmptyGem));
	}

	[Fact]
	public void SummonGivesTheFreeRabbitFirstThenAnAnimalForCherriesOrGems()
	{
		Lobby("POKOPANGCHRY", "POKOPANGGEMS");
		Play.Run("tap ViewRank BtnUpgrade", "wait 2", "tap PopupUpgradeShopN BtnSummons", "wait 1", "tap PopupMessage BtnYes", "wait 8");
		Assert.EndsWith(",0", PlayerHost.Server.Requests.Last(r => r.Key == "addanib101.php").Value);
		Assert.Equal(1, Global.instanse._animalLevelData[0]._upgrade);
		Assert.Equal(0, Global.instanse._animalLevelData[0]._slot);
		Play.Run("tap PopupAniSumm BtnOk", "wait 2", "tap PopupAnimalDetail BtnClose", "wait 2", "tap PopupUpgradeShopN BtnSummons", "wait 1", "tap PopupMessage BtnYes", "wait 8");
		Assert.EndsWith(",-1,6000,0,0", PlayerHost.Server.Requests.Last(r => r.Key == "getanib.php").Value);
		Assert.Equal(4000, Global._allCherryCount);
		PopupAniSumm summ = Play.Find<PopupAniSumm>();
		Assert.True(Global.instanse._animalLevelData[summ._selectIndex]._upgrade > 0);
		Play.Run("tap PopupAniSumm BtnOk", "wait 2");
		Assert.Equal(summ._selectIndex, PopupAnimalDetail._selectIndex);
		Assert.NotNull(PopupAnimalDetail._instance);
		Play.Run("tap PopupAnimalDetail BtnClose", "wait 2", "tap PopupUpgradeShopN BtnSummonsP", "wait 1", "tap PopupMessage BtnYes", "wait 8");
		Assert.EndsWith(",-1,20,0,0,J1", PlayerHost.Server.Requests.Last(r => r.Key == "getanib_minimumgold.php").Value);
		Assert.Equal(30, Global._gemCount);
		Assert.Equal(4000, Global._allCherryCount);
	}

	[Fact]
	public void AnimalListDetailBuysAnAnimalForGemsAndEquipsIt()
	{
		Lobby("POKOPANGGEMS");
		Play.Run("tap ViewRank BtnUpgrade", "wait 2", "tap PopupUpgradeShopN BtnList", "wait 2", "tap AnimalListItem@Rabbit+ OnClick", "wait 2");
		Assert.Equal(1, PopupAnimalDetail._selectIndex);
		Play.Run("tap PopupAnimalDetail BtnBuy", "wait 1", "tap PopupMessage BtnYes", "wait 2");
		BlockType type = Global.instanse._animalLevelData[1]._type;
		Assert.EndsWith(",-1," + (int)type + ",J1", PlayerHost.Server.Requests.Last(r => r.Key == "buyanib.php").Value);
		Assert.Equal(1, Global.instanse._animalLevelData[1]._upgrade);
		Assert.Equal(50 - Global.instanse._animalLevelData[1]._cost, Global._gemCount);
		Play.Run("tap PopupAnimalDetail BtnOk", "wait 2", "tap PopupEquip Btn1", "wait 2");
		Assert.EndsWith("," + (int)type + ",0", PlayerHost.Server.Requests.Last(r => r.Key == "slotanib.php").Value);
		Assert.Equal(0, Global.instanse._animalLevelData[1]._slot);
		Assert.Null(PopupAnimalList._instance);
		Assert.Empty(Engine.Errors);	// the equip popup showed its three slots
	}

	// A member of level 4 (the museum's door) or the level given, with 10000 cherries and 50 gems, starts the first page
	// for its ticket.
	static void MuseumStarted(int level = 4)
	{
		Play.ToQuietLobby(record: "\"lev\": " + level + ", \"coin\": 10000, \"jewel\": 50");
		Play.Run("tap ViewRank BtnMuseum", "wait 3", "tap MuseumItem@TICKET BtnStart", "wait 2", "tap PopupMessage BtnYes", "wait 1");
		Assert.Equal(1, Global._storyBookPiece);
		Assert.Matches(",1000,\\d+$", PlayerHost.Server.Requests.Last(r => r.Key == "mpgstart.php").Value);
		Assert.Equal(9000, Global._allCherryCount);
		Assert.Contains("refused: its button is not shown", Play.Tap(PopupMuseum._instance.GetComponentsInChildren<MuseumItem>()[0], "BtnStart"));	// started
	}

	// A level-4 member whose first page was started, its first piece's seconds left.
	static void PageStarted(string piece, int seconds)
	{
		Play.ToQuietLobby(record: "\"lev\": 4, \"coin\": 9000, \"jewel\": 50, \"mpiece\": 1, " + piece + "\"mts\": " + (Play.Now + seconds));
	}

	// A started page whose minute runs out in the lobby, then the museum.
	static void PageRanOut()
	{
		PageStarted("", 60);
		Assert.True(Play.Until(() => Global.LeftTime(Global._storyBookTime) < 0, 90f));
		Play.Run("tap ViewRank BtnMuseum");
	}

	// A button of the failed first page, in the list's middle (one made by code on it), its message answered; the next
	// page's is off the screen.
	static void TapPage(string method)
	{
		Play.Run("wait 4");
		Assert.Contains("refused: MuseumItem is not on the screen", Play.Run("tap MuseumItem#2 " + method));
		Play.Run("tap MuseumItem@\"MISSION FAIL\" " + method, "wait 1", "tap PopupMessage BtnYes", "wait 2");
		Assert.Contains("refused: its button is not there", Play.Run("tap MuseumItem#1 " + method));	// the page's buttons went
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void APiecesDoneMissionIsClaimedWhenTheMuseumOpens()
	{
		PageStarted("\"mprog\": 3, ", 604800);	// the first piece's mission (data0b: count 3) done, its 7 days running
		Play.Run("tap ViewRank BtnMuseum", "wait 4");
		XML_Piece piece = Global._storyBookData._pages[0]._piece[0];
		Assert.EndsWith(",2,0," + piece._rewardCount, PlayerHost.Server.Requests.Last(r => r.Key == "mpcfinish.php").Value);
		Assert.Equal(2, Global._storyBookPiece);
		Assert.Equal(9000 + piece._rewardCount, Global._allCherryCount);
	}

	[Fact]
	public void SkippingEveryPieceForGemsEndsThePageWithTheRoadPresent()
	{
		MuseumStarted();
		int pieces = Global._storyBookData._pages[0]._piece.Length;
		for (int i = 1; i < pieces; i++)
			SkipPiece();
		Assert.Equal(pieces, Global._storyBookPiece);
		Assert.Contains("refused", Play.Run("tap PopupMuseum BtnSkip", "wait 1"));	// the last piece is not skipped
		Assert.Equal(50 - (pieces - 1) * Global._imCompleteCost, Global._gemCount);
		Play.Run("tap PopupRoadPresent BtnAnimal1", "wait 8");
		Assert.EndsWith(",J1,0", PlayerHost.Server.Requests.Last(r => r.Key == "mpgreward_v204.php").Value);
		Assert.Equal(1, Global._storyBookPage);
		Assert.Equal(MuseumItem.StoryBookState.eClear, PopupMuseum._instance.GetComponentsInChildren<MuseumItem>()[0]._state);
		Play.Run("tap PopupRoadPresent BtnOk", "wait 1", "tap PopupMuseum BtnZoom", "wait 1");
		Assert.Equal("The forest story, part 1.", Play.Find<PopupStory>()._textData);
	}

	// The museum's skip of the piece being played, for gems, its messages answered.
	static void SkipPiece()
	{
		Play.Run("tap PopupMuseum BtnSkip", "wait 1", "tap PopupMessage BtnYes", "wait 4", "tap PopupMessage BtnYes", "wait 3");
	}

	// The first page done by skips and its road present, the second is started in the museum still open: a skipped
	// piece of it is laid on it, not on the third.
	[Fact]
	public void ThePageStartedAfterAPageIsDoneTakesItsPieces()
	{
		MuseumStarted(5);
		SkipPiece();
		SkipPiece();
		Play.Run("tap PopupRoadPresent BtnAnimal1", "wait 8", "tap PopupRoadPresent BtnOk", "wait 1", "tap PopupMuseum BtnArrowR", "wait 1");
		Play.Run("tap MuseumItem@TICKET BtnStart", "wait 2", "tap PopupMessage BtnYes", "wait 1");
		Assert.Equal(2, Global._storyBookPage + Global._storyBookPiece);
		MuseumItem[] pages = PopupMuseum._instance.GetComponentsInChildren<MuseumItem>();
		int[] images = pages.Select(p => p.GetComponentsInChildren<UITexture>().Length).ToArray();
		SkipPiece();
		Assert.Equal(images[1] + 1, pages[1].GetComponentsInChildren<UITexture>().Length);
		Assert.Equal(images[2], pages[2].GetComponentsInChildren<UITexture>().Length);
	}

	// A level-5 member whose first page is done opens the museum on the second's ticket; the arrows turn the pages.
	[Fact]
	public void TheMuseumsArrowsBringTheNextPageToTheMiddle()
	{
		Play.ToQuietLobby(record: "\"lev\": 5, \"coin\": 10000, \"mpage\": 1");
		Play.Run("tap ViewRank BtnMuseum", "wait 3", "tap PopupMuseum BtnArrowL", "wait 1");
		Assert.Equal("The forest story, part 1.", PopupMuseum._instance._textInfo.Text);
		Assert.Contains("refused: MuseumItem is not on the screen", Play.Run("tap MuseumItem@TICKET BtnStart"));
		Play.Run("tap PopupMuseum BtnArrowR", "wait 1", "tap MuseumItem@TICKET BtnStart", "wait 2");
		Assert.Matches(",3000,\\d+$", PlayerHost.Server.Requests.Last(r => r.Key == "mpgstart.php").Value);
	}

	[Fact]
	public void APageWhoseTimeRanOutIsContinuedForGemsOrGivenUp()
	{
		PageRanOut();
		TapPage("BtnRetryYes");
		Assert.EndsWith(",J1", PlayerHost.Server.Requests.Last(r => r.Key == "mpgcontinue.php").Value);
		Assert.True(Global.LeftTime(Global._storyBookTime) > 0);
		PageRanOut();
		TapPage("BtnRetryNo");
		Assert.True(Play.Sent("mpgfail.php"));
		Assert.Equal(0, Global._storyBookPiece);
	}

	// A page with two days left: the lobby's reminder, whose one button only closes it, tells the time left and asks nothing.
	[Fact]
	public void TheMuseumReminderTellsTheTimeLeft()
	{
		PageStarted("", 2 * 86400 + 3600);
		Assert.Matches(@"_text: Your museum mission has 2D \d\dH \d\dM \d\dS left\.\r?\n", Play.Output);
	}

	[Fact]
	public void MonsterBookFromAFriendsProfileShowsTheBossesMetAndOneInDetail()
	{
		Play.ToQuietLobby(record: "\"mlev\": 2");	// two bosses beaten (job 22)
		Play.Run("tap ItemRank@Sakura BtnProfile", "wait 2", "tap PopupProfile BtnList", "wait 2");
		MonsterItem[] items = Engine.Objects.Select(o => o.GetComponent<MonsterItem>()).Where(m => m != null && m.gameObject.activeInHierarchy).ToArray();
		Assert.Equal(Global.instanse._bossData.Count, items.Length);
		Assert.Equal(new[] { 0, 1 }, items.Select(m => m._index).Where(i => i >= 0));
		Play.Run("tap MonsterItem@Beetle OnBtn", "wait 2");
		Assert.Equal(1, Play.Find<PopupMonsterDetail>()._index);
	}

	[Fact]
	public void AMonsterPickedFromTheShopGridGoesInTheBossSlot()
	{
		Lobby("POKOPANGGEMS");
		Play.Run("tap ViewRank BtnUpgrade", "wait 2", "tap PopupUpgradeShopN Btn4", "wait 1", "tap PopupMessage BtnYes", "wait 2", "tap PopupHelp BtnClose", "wait 1");
		AnimalListItem second = PopupUpgradeShopN._instance._itemList_.Where(i => i._monster).ElementAt(1);
		Play.Tap(second, "OnClick");
		Play.Run("wait 2");
		Assert.True(PopupAnimalDetail._isMonster);
		Play.Run("tap PopupAnimalDetail BtnClick", "wait 2");
		Assert.EndsWith(",2", PlayerHost.Server.Requests.Last(r => r.Key == "slotboss.php").Value);
		Assert.Equal(2, Global._bossSlot);
		Assert.Null(PopupAnimalDetail._instance);
	}

	[Fact]
	public void TheFriendPointEventAnimalIsBoughtWithTheFriendPointsOfSentClovers()
	{
		Lobby();
		Play.Run("tap ViewRank BtnFpEvent", "wait 2", "tap PopupFPAnimalEvent BtnBuy", "wait 1");
		Assert.Equal(Global.instanse.GetString(EString.eMessageBox_EmptyFP), Play.Find<PopupMessage>()._text.Text);
		Assert.False(Play.Sent("addanibss.php"));
		Play.Run("tap PopupMessage BtnYes", "wait 1", "tap PopupFPAnimalEvent BtnClose", "wait 2");
		foreach (string friend in new[] { "Sakura", "Kenji" })
			Play.Run("tap ItemRank@" + friend + " BtnClover", "wait 0.5", "tap PopupMessage BtnYes", "wait 2");
		Play.Run("tap ViewRank BtnFpEvent", "wait 2");
		Assert.Equal("20", Play.Find<PopupFPAnimalEvent>()._price.text);	// data0l's summerEventRabbit
		Play.Run("tap PopupFPAnimalEvent BtnBuy", "wait 2");
		Assert.EndsWith(",300,20", PlayerHost.Server.Requests.Last(r => r.Key == "addanibss.php").Value);
		Assert.Equal(0, Global._FPoint);
		int rabbit = Index(BlockType.blockEventRabbit1);
		Assert.Equal(1, Global.instanse._animalLevelData[rabbit]._upgrade);
		Assert.Equal("You got Summer Rabbit!", Play.Find<PopupMessage>()._text.Text);
		Play.Run("tap PopupMessage BtnYes", "wait 2");
		Assert.Equal(rabbit, PopupAnimalDetail._selectIndex);
		Assert.Equal("Summer Rabbit", PopupAnimalDetail._instance._animalName.text);
	}

	[Fact]
	public void InTheLobbyAtLevel20TheMuseumIsShownOnceThenTheBossMessage()
	{
		Play.ToLobby(record: "\"lev\": 20");	// levels come from stages (job 21)
		Play.Quiet("PopupMessage@" + Global.instanse.GetString(EString.eSBMessageBox_AlarmCheck));
		Assert.Contains("refused: its button is not there", Play.Run("tap PopupMessage BtnClose"));	// only its YES is left
		Play.Run("tap PopupMessage BtnYes", "wait 4");
		Assert.NotNull(PopupMuseum._instance);
		Assert.Equal(EString.eHelp_Museum, Play.Find<PopupHelp>()._textData);
		Play.Run("tap PopupHelp BtnClose", "wait 1", "tap PopupMuseum BtnClose");
		Assert.True(Play.Until(() => PopupBossMessage.instance != null, 5f));
		Assert.Equal(1, PlayerPrefs.GetInt("popup_bossmessage"));
		Play.Run("tap PopupBossMessage BtnClose", "wait 1");
		Assert.True(ViewRank.startWorkEnd);
	}
}
