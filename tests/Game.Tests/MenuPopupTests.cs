using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Jobs 8-11: gift box, options, coupon, help, invite, recommend, ask for clovers, world cup.
public class MenuPopupTests
{
	const long Me = 100000001, Hanako = 100000102;

	// A finger on the button of that very row.
	static void Tap(MonoBehaviour row, string method)
	{
		Play.Tap(row, method);
		Play.Run("wait 2");
	}

	[Fact]
	public void GiftBoxListsTheAttendanceGiftsAndAcceptingOneAddsItsCherries()
	{
		Play.ToQuietLobby(newMember: true);
		Play.Run("tap ViewRank BtnGift", "wait 3");
		Assert.True(Play.Sent("listclover_v205.php"));
		MessageItem[] rows = Play.GiftRows();
		Assert.Equal(2, rows.Length);
		Assert.Equal(2, Global._messagCount);
		int cherries = Global._allCherryCount, value = rows[0]._data.value;
		Play.Tap(rows[0], "BtnAccept");
		Assert.Contains("refused: input is locked", Play.Tap(rows[0], "BtnAccept"));	// again before the answer
		Play.Run("wait 2");
		Assert.Single(PlayerHost.Server.Requests, r => r.Key == "getgift_20140923.php");
		Assert.Equal(cherries + value, Global._allCherryCount);
		Assert.Single(Play.GiftRows());
		Assert.Equal(1, Global._messagCount);
	}

	[Fact]
	public void AskingAFriendForCloversSendsTheRequestAndHidesThemForADay()
	{
		Play.ToQuietLobby(newMember: true);
		Play.Run("tap ViewRank BtnMax", "wait 2", "tap PopupCloverShop BtnRequest", "wait 2");
		RequestItem hanako = Engine.Objects.Select(o => o.GetComponent<RequestItem>()).First(r => r != null && r._fsno == Hanako);
		Tap(hanako, "BtnRequest");
		Play.Run("tap PopupMessage BtnYes", "wait 2");
		Assert.EndsWith("," + Hanako + ",0", PlayerHost.Server.Requests.Last(r => r.Key == "sendrequest.php").Value);
		Assert.Contains("LINE message to Hanako", string.Join("\n", HSPStandIn.Sent));
		Assert.True(SaveManager.GetInt("Request_" + Hanako, 0) > Global.GetTime() + 86000);
		Play.Run("tap PopupRequest BtnClose", "wait 2", "tap PopupRequest BtnClose", "wait 1", "tap PopupCloverShop BtnRequest", "wait 2");
		Assert.DoesNotContain("_nickName: Hanako", Play.Screen());
		Assert.Contains("_nickName: Taro", Play.Screen());
	}

	[Fact]
	public void AFriendAnswersTheRequestAndTheCloverIsTakenWithGetAll()
	{
		Play.ToQuietLobby(newMember: true);
		Play.Run("tap ViewRank BtnMax", "wait 2", "tap PopupCloverShop BtnRequest", "wait 2");
		Tap(Engine.Objects.Select(o => o.GetComponent<RequestItem>()).First(r => r != null && r._fsno == Hanako), "BtnRequest");
		Play.Run("tap PopupMessage BtnYes", "wait 2");
		Play.AsHanako("Poko Player", () =>
		{
			Play.Run("tap ViewRank BtnGift", "wait 3");
			MessageItem request = Play.GiftRows().Single(m => m._data.type == (int)EDeliveryType.eHonkombu);
			Assert.Equal(Me, request._user._memberNo);
			Tap(request, "BtnAccept");
			Play.Run("tap PopupMessage BtnYes", "wait 2");
			Assert.True(Play.Sent("sendrequestback.php"));
			Assert.DoesNotContain(Engine.Objects, o => o.GetComponent<UIButtonPoko>() != null && o.GetComponent<UIButtonPoko>().functionName == "PopupSendNo");	// the NO went with its popup
			Assert.Empty(Engine.Errors);
		});
		int clovers = Global._cloverCount, fp = Global._FPoint;
		Play.Run("tap ViewRank BtnGift", "wait 3");
		Assert.Contains(Play.GiftRows(), m => m._data.type == 0 && m._user._displayName == "Hanako");
		Play.Run("tap PopupGift BtnGetAll", "wait 1", "tap PopupMessage BtnYes", "wait 2", "tap PopupMessage BtnYes", "wait 2");
		Assert.True(Play.Sent("getallclover__.php"));
		Assert.Equal(clovers + 1, Global._cloverCount);
		Assert.Equal(fp + 5, Global._FPoint);
		Assert.DoesNotContain(Play.GiftRows(), m => m._data.type < 100);
	}

	[Fact]
	public void OptionsSetSoundAndPushAndACouponsGemsShowInTheProperty()
	{
		Play.ToQuietLobby(newMember: true);
		Play.Run("tap ViewRank BtnOption", "wait 2");
		bool effect = Global.instanse._soundEffect, push = HSPMessage.IsEnablePushNotification();
		bool line = DataManager._instance._myGameScore._reveiveClover;
		Play.Run("tap PopupOption BtnEffect", "tap PopupOption BtnPush", "tap PopupOption BtnLineMessage", "wait 1");
		PopupOption option = Play.Find<PopupOption>();
		Assert.Equal(!effect, Global.instanse._soundEffect);
		Assert.Equal(effect ? 0 : 1, SaveManager.GetInt("optionEff", -1));
		Assert.Equal(effect ? "imgOff_en" : "imgOn_en", option._btnEffect.spriteName);
		Assert.Equal(!push, HSPMessage.IsEnablePushNotification());
		Assert.Equal(push ? "imgOff_en" : "imgOn_en", option._btnPush.spriteName);
		Assert.Equal(!line, DataManager._instance._myGameScore._reveiveClover);
		Assert.Equal(line ? "imgOff_en" : "imgOn_en", option.btnLineMessage.spriteName);
		Play.Run("tap PopupOption BtnCoupon", "wait 1", "type PopupCoupon _helpCode POKOPANGGEMS", "wait 1", "tap PopupCoupon BtnCommit", "wait 2");
		Assert.EndsWith(",POKOPANGGEMS", PlayerHost.Server.Requests.Last(r => r.Key == "usecoupon.php").Value);
		Assert.Equal(50, Global._gemCount);
		Assert.Equal("Coupon accepted! Your present has arrived.", Play.Find<PopupMessage>()._text.Text);
		Play.Run("tap PopupMessage BtnYes", "wait 1", "tap PopupOption BtnProperty", "wait 2");
		Assert.Equal("50\n0", Play.Find<PopupBuyInfo>()._textCountFree.Text);
		Assert.Equal("0\n0", Play.Find<PopupBuyInfo>()._textCount.Text);
	}

	[Fact]
	public void ACouponOfTheWrongLengthOrUsedTwiceIsRefused()
	{
		Play.ToQuietLobby(newMember: true);
		foreach (string code in new[] { "POKOPANG", "POKOPANGCHRY", "POKOPANGCHRY", "POKOPAN" })	// each typed over a longer code, its last letters taken back
			Play.Run("tap ViewRank BtnOption", "wait 2", "tap PopupOption BtnCoupon", "wait 1", "type PopupCoupon _helpCode POKOPANGCHRYS", "wait 1",
				"type PopupCoupon _helpCode " + code, "wait 1", "tap PopupCoupon BtnCommit", "wait 2",
				"show", "tap PopupMessage BtnYes", "wait 1", "tap PopupOption BtnClose", "wait 1");
		Assert.Equal(new[] { ",POKOPANG", ",POKOPANGCHRY", ",POKOPANGCHRY", ",POKOPAN" }, PlayerHost.Server.Requests.Where(r => r.Key == "usecoupon.php").Select(r => r.Value.Substring(r.Value.LastIndexOf(','))));
		Assert.Equal(10000, Global._allCherryCount);
		string[] messages = Play.Output.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("_text: ") && l.Contains("oupon")).ToArray();
		Assert.Equal(new[] { "_text: This coupon code does not exist.", "_text: Coupon accepted! Your present has arrived.", "_text: You have already used this coupon.", "_text: This coupon code does not exist." }, messages);
	}

	[Fact]
	public void HelpOpensFromTheAnimalShopAndCloses()
	{
		Play.ToQuietLobby(newMember: true);
		Play.Run("tap ViewRank BtnUpgrade", "wait 2", "tap PopupUpgradeShopN BtnBlockUpgradeQuestion", "wait 2");
		PopupHelp help = Play.Find<PopupHelp>();
		Assert.Equal(EString.eHelp_BlockUpgrade, help._textData);
		Assert.Equal("Upgrade your thrown block with cherries. A stronger block does more damage to the enemy.", help._text.Text);
		Assert.Equal("helpBlock", help._sprite.mainTexture.name);
		Play.Run("tap PopupHelp BtnClose", "wait 2");
		Assert.Null(Play.Find<PopupHelp>());
		Assert.NotNull(Play.Find<PopupUpgradeShopN>());
	}

	[Fact]
	public void InvitingAFriendWhoDoesNotPlayGivesCherriesAndLocksTheRow()
	{
		Play.ToQuietLobby(newMember: true);
		Play.Run("tap ViewRank BtnInvite", "wait 3");
		InviteItem[] rows = Engine.Objects.Select(o => o.GetComponent<InviteItem>()).Where(i => i != null).ToArray();
		Assert.Equal(new[] { "Aiko", "Daisuke", "Mei" }, rows.Select(r => r._nickName.Text).OrderBy(n => n));
		int cherries = Global._allCherryCount;
		Tap(rows.First(r => r._nickName.Text == "Aiko"), "BtnInvite");
		Play.Run("tap PopupMessage BtnYes", "wait 2");
		Assert.EndsWith(",u6f708192a3b4c5d6e7f8091a2b3c4d56,0", PlayerHost.Server.Requests.Last(r => r.Key == "addinvite_v204.php").Value);
		Assert.Equal(cherries + 1000, Global._allCherryCount);
		Assert.Contains("LINE message to Aiko: Poko Playe... invites you to play POKOPANG!", HSPStandIn.Sent.Last());
		Assert.Equal(1, PopupInvite.instance.inviteCount);
		Play.Run("tap PopupInvite BtnClose", "wait 2", "tap ViewRank BtnInvite", "wait 3");
		InviteItem aiko = Engine.Objects.Select(o => o.GetComponent<InviteItem>()).First(i => i != null && i._nickName.Text == "Aiko");
		Assert.Contains("refused: its button's collider is off", Play.Tap(aiko, "BtnInvite"));
		Play.Run("wait 2");
		Assert.Null(Play.Find<PopupMessage>());
	}

	[Fact]
	public void TheWorldCupPopupShowsTheTenCollectionEventTiers()
	{
		Play.ToQuietLobby(newMember: true);
		Play.Run("tap ViewRank BtnWorldCup", "wait 2");
		CEventItem[] tiers = Engine.Objects.Select(o => o.GetComponent<CEventItem>()).Where(i => i != null && i.gameObject.activeInHierarchy).ToArray();
		Assert.Equal(Enumerable.Range(1, 10).Select(i => (i * 10).ToString()), tiers.Select(t => t._lblBallPrice.text));
		Assert.Equal(new[] { "1000", "2", "3000", "4" }, tiers.Take(4).Select(t => t._lblCount.text));
		Assert.Equal("0", Play.Find<PopupWorldCup>()._ballCount.text);
		Assert.All(tiers, t => Assert.Equal("itemSelectBg", t._bg.spriteName));
	}

	[Fact]
	public void GiftBoxOrderPutsTheYearPresentAndFriendsGemsFirstThenGiftsThenClovers()
	{
		Func<int, int, Protocol_CloverList_> m = (type, ts) => new Protocol_CloverList_ { type = type, ts = ts };
		var list = new[] { m(0, 5), m(2200, 1), m(200, 3), m(1000, 2), m(10, 4), m(100, 9), m(2200, 2), m(1000, 8) }.ToList();
		list.Sort(new MessageComparer());
		Assert.Equal(new[] { 2200, 2200, 1000, 1000, 100, 200, 10, 0 }, list.Select(x => x.type));
		Assert.Equal(8, list[2].ts);
		Assert.Equal(0, new MessageComparer().Compare(list[0], list[0]));
	}

	[Fact]
	public void AGiftTheServerRefusesStaysInTheBox()
	{
		Play.ToQuietLobby(newMember: true);
		Play.Run("tap ViewRank BtnGift", "wait 3");
		int cherries = Global._allCherryCount;
		PlayerHost.Server.Ret["getgift_20140923.php"] = -1;	// forced: a phone lists only the gifts the server holds
		try { Tap(Play.GiftRows()[0], "BtnAccept"); }
		finally { PlayerHost.Server.Ret.Remove("getgift_20140923.php"); }
		Assert.Equal(cherries, Global._allCherryCount);
		Assert.Equal(2, Play.GiftRows().Length);
		Assert.NotNull(Play.Find<PopupError>());
	}

	[Fact]
	public void TheFirstTutorialGameOffersToRecommendTheGameToAFriend()
	{
		Play.ToQuietLobby(newMember: true);
		int messages = Global._messagCount;
		Play.Run("tap ViewRank BtnOption", "wait 2", "tap PopupOption BtnTutorial");
		Assert.True(Play.Until(() => PopupRecommend.instance != null, 20f), "recommend offered");
		Assert.True(LevelManager._tutorial);
		Play.Run("wait 2");
		Tap(Engine.Objects.Select(o => o.GetComponent<RecommendItem>()).First(r => r != null && r._user._memberNo == Hanako), "BtnSendGift");
		Play.Run("tap PopupMessage BtnYes", "wait 2");
		Assert.EndsWith(",5," + Hanako + ",5", PlayerHost.Server.Requests.Last(r => r.Key == "send_recommend.php").Value);
		Assert.Contains("LINE message to Hanako: Poko Playe... recommends POKOPANG to you!", HSPStandIn.Sent.Last());
		Assert.Equal(messages + 1, Global._messagCount);
		Assert.Null(PopupRecommend.instance);
	}
}
