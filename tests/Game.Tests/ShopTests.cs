using System.Linq;
using UnityEngine;
using Xunit;

// Jobs 12 and 13: the gem shop (buying goes through the payment stand-in), gifting a pack, asking for free gems, the
// special offer, the purchase info; the cherry and clover shops and the "empty" messages leading to them.
public class ShopTests
{
	// A new member redeems the gem coupon (50 gems) from the options.
	static void ToLobbyWithGems()
	{
		Play.ToQuietLobby(newMember: true);
		Play.Coupon("POKOPANGGEMS");
		Assert.Equal(50, Global._gemCount);
	}

	// What the game put after the request's time and member number.
	static string Request(string command)
	{
		return "," + string.Join(",", PlayerHost.Server.Requests.Last(r => r.Key == command).Value.Split(',').Skip(3));
	}

	// Whether the game sent that command after the server had received `since` requests.
	static bool SentSince(int since, string command)
	{
		return PlayerHost.Server.Requests.Skip(since).Any(r => r.Key == command);
	}

	static string Message()
	{
		return Play.Find<PopupMessage>()._text.Text;
	}

	[Fact]
	public void GemShopListsThePacksAndAnUnpaidPurchaseAddsNoGems()
	{
		Play.ToLobby();
		int gems = Global._gemCount;
		int since = PlayerHost.Server.Requests.Count;
		Play.Run("tap TopUIManager BtnJewelryShop", "wait 2");
		JewelryItem pack = Play.Find<PopupJewelryShop>().items[1];
		Assert.Equal(new[] { "65", "5.99", "BONUS + 5" }, new[] { pack._cherryCount.text, pack._priceCount.text, pack._bonusCount.text });
		Assert.Equal(new[] { "1", "3", "15", "25", "45" }, Play.Find<PopupJewelryShop>()._itemEvent.Take(5).Select(e => e.GetComponent<EventItem>()._lblCount.text));	// data0l's item event
		Play.Run("tap PopupJewelryShop BtnBuy2", "wait 2");
		Assert.False(SentSince(since, "getjewel_20140923.php"));
		Assert.Equal(gems, Global._gemCount);
	}

	[Fact]
	public void GiftingAGemPackPaidByTheTestSendsItToTheFriendOnce()
	{
		Play.ToLobby();
		HSPStandIn.Sent.Clear();
		int since = PlayerHost.Server.Requests.Count;
		Play.Run("tap TopUIManager BtnJewelryShop", "wait 2", "tap PopupJewelryShop BtnGift2", "wait 2");
		Assert.Contains("Hanako", Play.Screen());
		HSPStandIn.Paid = true;
		try { Play.Run("tap GiftGemItem@Hanako BtnGift", "wait 3"); }
		finally { HSPStandIn.Paid = false; }
		Assert.Equal(",J1,100000102,65,3", Request("sendjewel_20140923.php"));	// the pack's event items
		Assert.True(SentSince(since, "getjewel_20140923.php"));
		Assert.Contains(HSPStandIn.Sent, s => s.StartsWith("LINE message to Hanako") && s.Contains("gave you gems"));
		Assert.Equal(0, PopupJewelryShop._giftFriendsNo);
	}

	// An unpaid gift sends nothing; nor does the special gem offer that the result of a stage reaching level 6 opens
	// (a member of level 5 one experience point short of it: 4500), bought unpaid.
	[Fact]
	public void AnUnpaidGiftOrSpecialOfferSendsNothing()
	{
		Play.ToStage(5, () =>
		{
			Play.Run("tap TopUIManager BtnJewelryShop", "wait 2", "tap PopupJewelryShop BtnGift1", "wait 2", "tap GiftGemItem@Hanako BtnGift", "wait 2");
			Assert.Equal(0, PopupJewelryShop._giftFriendsNo);
			Assert.Contains("refused: GoPay is not a button's message", Play.Run("tap PopupJewelryShop GoPay", "wait 2"));	// the purchase's answer
			Assert.Contains("refused", Play.Run("tap TopUIManager OpenSpecialGemWindow", "wait 1"));	// a level-up's offer
			Play.Quiet();
		}, "\"exp\": 4499");
		Play.PlayUntil(() => GameManager.instanse.State == GameState.eEnd);
		Assert.True(Play.Until(() => Play.Find<PopupResult>() != null));
		Play.AnswerResult();
		Assert.Equal(6, Global._level);
		Assert.Equal("3.99", Play.Find<PopupSpecialGem>()._price.text);
		Play.Run("tap PopupSpecialGem BtnBuy", "wait 2");
		Assert.False(Play.Sent("sendjewel_20140923.php") || Play.Sent("getjewel_20140923.php"));
	}

	[Fact]
	public void AskingAFriendForAGemSendsTheRequestAndLocksTheRowForADay()
	{
		Play.ToLobby();
		HSPStandIn.Sent.Clear();
		Play.Run("tap TopUIManager BtnJewelryShop", "wait 2", "tap PopupJewelryShop BtnFreeDia", "wait 2", "tap FreeGiftItem@Taro BtnSendGift", "wait 1");
		Assert.Equal("Ask Taro for a gem?", Message());
		Play.Run("tap PopupMessage BtnYes", "wait 3");
		Assert.Equal(",100000103", Request("sendrequestjewel.php"));
		Assert.InRange(PlayerPrefs.GetInt("RequestGem_100000103") - Global.GetTime(), 86390, 86400);
		Assert.Contains(HSPStandIn.Sent, s => s.StartsWith("LINE message to Taro") && s.Contains("asks you for a gem"));
		Assert.False(((FreeGiftItem)PlayerHost.Find("FreeGiftItem@Taro"))._button.collider.enabled);
	}

	[Fact]
	public void AFailedGemRequestSaysSoAndLocksNothing()
	{
		Play.ToLobby();
		PlayerHost.Server.Ret["sendrequestjewel.php"] = -10;	// forced: the server takes every request a phone sends
		try { Play.Run("tap TopUIManager BtnJewelryShop", "wait 2", "tap PopupJewelryShop BtnFreeDia", "wait 2", "tap FreeGiftItem@Yuki BtnSendGift", "wait 1", "tap PopupMessage BtnYes", "wait 3"); }
		finally { PlayerHost.Server.Ret.Remove("sendrequestjewel.php"); }
		Assert.Equal("Sending failed. Please try again later.", Message());
		Assert.Equal(0, PlayerPrefs.GetInt("RequestGem_100000104"));
	}

	[Fact]
	public void PurchaseInfoShowsThePaidAndFreeGemsTheServerCounts()
	{
		ToLobbyWithGems();
		Play.Run("tap ViewRank BtnOption", "wait 2", "tap PopupOption BtnProperty", "wait 3");
		PopupBuyInfo info = Play.Find<PopupBuyInfo>();
		Assert.Equal("0\n0", info._textCount.Text);
		Assert.Equal("50\n0", info._textCountFree.Text);
	}

	[Fact]
	public void CherryShopTradesGemsForCherries()
	{
		ToLobbyWithGems();
		Play.Run("tap TopUIManager BtnCherryShop", "wait 2");
		PopupCherryShop shop = Play.Find<PopupCherryShop>();
		Assert.Equal(new[] { "6,000", "39,600", "86,400", "195,000" }, shop._cherryCount.Select(l => l.text));
		Play.Run("tap PopupCherryShop BtnBuy1", "wait 1", "tap PopupMessage BtnYes", "wait 3");
		Assert.Equal(",10,J1,6000", Request("buycoin.php"));
		Assert.Equal(40, Global._gemCount);
		Assert.Equal(6000, Global._allCherryCount);
		Assert.Equal("Thank you! The purchase is done.", Message());
	}

	[Fact]
	public void CloverShopTradesGemsForCloversAndLeadsToAskingFriends()
	{
		ToLobbyWithGems();
		int clovers = Global._cloverCount;
		Play.Run("tap ViewRank BtnMax", "wait 2", "tap PopupCloverShop BtnBuy", "wait 1", "tap PopupMessage BtnYes", "wait 3");
		Assert.Equal(",J1", Request("buyclover.php"));
		Assert.Equal(45, Global._gemCount);
		Assert.Equal(clovers + 5, Global._cloverCount);
		Play.Run("tap PopupMessage BtnYes", "wait 1", "tap PopupCloverShop BtnRequest", "wait 2");
		Assert.NotNull(Play.Find<PopupRequest>());
	}

	[Fact]
	public void ShortOfGemsTheShopsRefuseAndOfferTheGemShop()
	{
		Play.ToQuietLobby(newMember: true);
		Assert.Equal(0, Global._gemCount);
		Play.Run("tap ViewRank BtnMax", "wait 2", "tap PopupCloverShop BtnBuy", "wait 1");
		Assert.Equal("Not enough gems. Go to the gem shop?", Message());
		Play.Run("tap PopupMessage BtnClose", "wait 1", "tap TopUIManager BtnCherryShop", "wait 2", "tap PopupCherryShop BtnBuy1", "wait 1");
		Assert.Equal("Not enough gems. Go to the gem shop?", Message());
		Play.Run("tap PopupMessage BtnYes", "wait 2");
		Assert.NotNull(Play.Find<PopupJewelryShop>());
		Assert.False(Play.Sent("buyclover.php") || Play.Sent("buycoin.php"));
	}

	// With no clover left the lobby's start, and short of cherries the item shop's block upgrade, offer their shops.
	[Fact]
	public void TheEmptyCloverAndCherryMessagesLeadToTheirShops()
	{
		Play.ToQuietLobby(record: "\"lev\": 3, \"clover\": 0, \"cloverts\": " + (Play.Now + 700));	// the last clover spent a minute ago, no cherries
		Play.Run("tap ViewRank BtnStart", "wait 1");
		Assert.Equal("No clovers left. Go to the clover shop?", Message());
		Play.Run("tap PopupMessage BtnYes", "wait 2");
		Assert.NotNull(Play.Find<PopupCloverShop>());
		Play.Run("tap PopupCloverShop BtnClose", "wait 2", "tap ViewRank BtnReady", "wait 2", "tap PopupItemShopN BtnUpgrade", "wait 1");
		Assert.Equal("Not enough cherries. Go to the cherry shop?", Message());
		Play.Run("tap PopupMessage BtnYes", "wait 2");
		Assert.NotNull(Play.Find<PopupCherryShop>());
		Assert.False(Play.Sent("startgame_1127.php") || Play.Sent("upatkb.php"));
	}
}
