using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Jobs 8 and 9 (rest): gems a friend bought for this member, taken from the gift box; help pausing and resuming a stage.
public class GiftTests
{
	const long Hanako = 100000102;

	[Fact]
	public void GemsAFriendBoughtForThisMemberAreTakenFromTheGiftBox()
	{
		Play.ToQuietLobby(newMember: true);
		Play.AsHanako("Poko", () =>
		{
			Play.Run("tap TopUIManager BtnJewelryShop", "wait 2", "tap PopupJewelryShop BtnGift2", "wait 2");
			HSPStandIn.Paid = true;
			try { Play.Run("tap GiftGemItem@Poko BtnGift", "wait 3"); }
			finally { HSPStandIn.Paid = false; }
		});
		int gems = Global._gemCount, messages = Global._messagCount;
		Play.Run("tap ViewRank BtnGift", "wait 3");
		MessageItem gift = Play.GiftRows().Single(m => m._data.type == (int)EDeliveryType.eGiftSend);
		Assert.Equal("Hanako", gift._user._displayName);
		Play.Tap(gift, "BtnAccept");
		Play.Run("wait 2");
		Assert.EndsWith("," + gift._data.id + ",J1", PlayerHost.Server.Requests.Last(r => r.Key == "getsendjewel.php").Value);
		Assert.Equal(gems + 65, Global._gemCount);
		Assert.Equal(messages - 1, Global._messagCount);
		Assert.DoesNotContain(Play.GiftRows(), m => m._data.type == (int)EDeliveryType.eGiftSend);
	}

	// A clover a friend sent, taken from the gift box with the NO of its message (take it, send none back), which is
	// labelled its own.
	[Fact]
	public void AFriendsCloverIsTakenFromTheGiftBox()
	{
		Play.ToQuietLobby(newMember: true);
		Play.AsHanako("Poko", () => Play.Run("tap ItemRank#1 BtnClover", "wait 1", "tap PopupMessage BtnYes", "wait 2"));
		int clovers = Global._cloverCount;
		Play.Run("tap ViewRank BtnGift", "wait 3", "tap MessageItem#3 BtnAccept", "wait 1");
		UIButtonPoko no = Engine.Objects.Select(o => o.GetComponent<UIButtonPoko>()).Single(b => b != null && b.functionName == "PopupSendNo");
		Assert.Equal("no_e", no.GetComponentInChildren<UISprite>().spriteName);
		Play.Run("tap MessageItem#3 PopupSendNo", "wait 2");
		Assert.True(Play.Sent("getclover.php"));
		Assert.Equal(clovers + 1, Global._cloverCount);
		Assert.Empty(Engine.Errors);
	}

	// From level 20 a stage lays the boss key among the blocks that refill its last 20 seconds; the first time, help explains it and the game waits.
	[Fact]
	public void TheBossKeysHelpPausesTheStageAndClosingItResumes()
	{
		Play.ToStage(20);
		Assert.True(Play.Until(() =>
		{
			Play.CloseOffers();
			Vector2[] chain = Global._leftGameTime < 19 && GameManager.instanse.State == GameState.ePlay ? Play.FindChain() : null;
			if (chain != null)
				Play.Chain(chain);
			return Play.Find<PopupHelp>() != null;
		}, 120f), Play.Screen());
		Assert.Equal(EString.eHelpBossKey, PopupHelp.instance._textData);
		Assert.Equal(GameState.eStop, GameManager.instanse.State);
		Assert.True(Global._leftGameTime < 20);
		float left = Global._leftGameTime;
		Play.Run("wait 2");
		Assert.Equal(left, Global._leftGameTime);
		Play.Run("tap PopupHelp BtnClose", "wait 2");
		Assert.Null(Play.Find<PopupHelp>());
		Assert.Equal(GameState.ePlay, GameManager.instanse.State);
		Assert.True(Global._leftGameTime < left);
	}
}
