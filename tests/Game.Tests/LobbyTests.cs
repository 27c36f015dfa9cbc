using System.Linq;
using UnityEngine;
using Xunit;

// Jobs 3-7: the lobby's ranking, clovers and profile, the daily mission, last week's ranking, attendance and notices.
public class LobbyTests
{
	static readonly Color Grey = new Color(0.5f, 0.5f, 0.5f);	// a day stamped

	static string Request(string command)
	{
		return PlayerHost.Server.Requests.Last(r => r.Key == command).Value;
	}

	static ItemRank Row(string name)
	{
		return ViewRank._instance._grid.GetComponentsInChildren<ItemRank>(true).First(r => r._name.Text == name);
	}

	[Fact]
	public void RankingListsFriendsInScoreOrderWithProfilesAndTheInviteRowBelow()
	{
		Play.ToQuietLobby(newMember: true);
		Assert.DoesNotContain("Hanako", Play.Screen());
		Play.Run("drag 200 700 200 50", "release", "wait 3");	// the list dragged down: the rows above are made
		Assert.Contains("_name: Hanako", Play.Screen());
		ItemRank[] rows = ViewRank._instance._grid.GetComponentsInChildren<ItemRank>(true).OrderByDescending(r => r.transform.localPosition.y).ToArray();
		Assert.Equal(new[] { "Hanako", "Taro", "Boni", "Yuki", "Kenji", "Koko", "Sakura", "Poko", "Poko Playe..." }, rows.Select(r => r._name.Text));
		Assert.Equal(new[] { "1", "2", "3", "4" }, rows.Where(r => !r.rankEF).Take(4).Select(r => r.textGrade.text));
		Assert.Equal("1,520,300", rows[0].textScore.text);
		Assert.Equal("NO SCORE", rows.Last().textScore.text);
		Assert.True(Play.Find<RankInviteItem>().transform.localPosition.y < rows.Last().transform.localPosition.y);
		Play.Run("tap ItemRank@Kenji BtnProfile", "wait 2");
		Assert.Equal("Kenji", Play.Find<PopupProfile>()._name.Text);
		Assert.Equal("402,900", Play.Find<PopupProfile>()._bestScore.text);
		Play.Run("tap PopupProfile BtnOk", "wait 1", "tap RankInviteItem BtnInvite", "wait 2");
		Assert.Null(Play.Find<PopupProfile>());
		Assert.NotNull(Play.Find<PopupInvite>());
	}

	[Fact]
	public void SendingACloverGivesFriendPointsAndStartsTheRowsHourTimer()
	{
		Play.ToQuietLobby(newMember: true);
		Play.Run("tap ItemRank@Sakura BtnClover", "wait 1");
		Assert.Equal("Send a clover to your friend? You get friend points too.", Play.Find<PopupMessage>()._text.Text);
		Play.Run("tap PopupMessage BtnYes", "wait 2");
		Assert.EndsWith(",100000106,0,0", Request("sendclover.php"));
		Assert.Equal(10, Global._FPoint);
		Assert.Equal("10", ViewRank._instance._fpPoint.text);
		Assert.Contains("refused: its button sends BtnTimer now", Play.Run("tap ItemRank@Sakura BtnClover"));
		Assert.Matches("^(60:00|59:5.)$", Row("Sakura").textTime.text);
		Assert.Contains(HSPStandIn.Sent, s => s.StartsWith("LINE message to Sakura"));
	}

	[Fact]
	public void AFriendSentACloverThisHourKeepsItsTimerOnAnotherDevice()
	{
		Play.ToQuietLobby(newMember: true);
		Play.Run("tap ItemRank@Sakura BtnClover", "tap PopupMessage BtnYes", "wait 2");
		Play.ToQuietLobby();
		Assert.Equal("BtnTimer", Row("Sakura").btnClover.GetComponent<UIButtonPoko>().functionName);
		Assert.Equal("BtnClover", Row("Kenji").btnClover.GetComponent<UIButtonPoko>().functionName);
		Play.Run("tap ItemRank@Sakura BtnTimer");
		Assert.Matches("^59:[0-5][0-9]$", Row("Sakura").textTime.text);
	}

	[Fact]
	public void ASpentCloverComesBackThroughRefillWhenItsTimerRunsOut()
	{
		Play.ToQuietLobby(newMember: true);
		Play.Run("tap ViewRank BtnStart");
		Assert.True(Play.Until(() => Application.loadedLevelName == "Game"), Play.Screen());	// the start answered
		Play.ToQuietLobby(sameDevice: true);
		Assert.True(4 == Global._cloverCount, Play.Screen());
		Assert.Equal(0, Global._allCherryCount);	// the start's 5 cherries as many as the new member had (the phone showed -5)
		Assert.Matches("^1[12]:[0-5][0-9]$", ViewRank._instance._lblCloverInfo.text);
		Assert.False(ViewRank._instance._lifeClover[4].gameObject.activeSelf);
		Assert.True(Play.Until(() => Global._cloverCount == 5, 760f));	// twelve minutes later
		Play.Run("wait 1");	// the lobby's next frames show it
		Assert.EndsWith(",1,0", Request("refill.php"));
		Assert.Equal("+0", ViewRank._instance._lblCloverInfo.text);
	}

	[Fact]
	public void ACompletedMissionOpensTheBonusStage()
	{
		Play.ToLobby(record: Play.MissionDone());
		Play.Quiet("PopupDailyComplete");
		Assert.EndsWith(",-2", Request("setdm.php"));
		Assert.StartsWith("Next mission in ", ViewRank._instance._dailyMission.Text);
		Play.Run("tap PopupDailyComplete BtnBonusStage");
		Assert.True(Global.instanse._bonusStage);
		Assert.True(Play.Until(() => Application.loadedLevelName == "Game"));
	}

	[Fact]
	public void SkippingTheBonusStageAsksFirstAndLeavesTheLobbyFree()
	{
		Play.ToLobby(record: Play.MissionDone());
		Play.Quiet("PopupDailyComplete");
		Play.Run("tap PopupDailyComplete BtnClose", "wait 1");
		Assert.Equal("Skip the bonus stage?", Play.Find<PopupMessage>()._text.Text);
		Play.Run("tap PopupMessage BtnYes", "wait 2");
		Assert.Null(Play.Find<PopupDailyComplete>());
		Assert.False(Global.instanse._bonusStage);
		Assert.Equal("Menu", Application.loadedLevelName);
	}

	// A score mission of 3,000,000 points kept from an earlier day's login (type 0 + target x 1000 past the int range).
	[Fact]
	public void AStoredScoreMissionPastTheIntRangeIsReadAtLogin()
	{
		Play.ToQuietLobby(record: "\"lev\": 2, \"dmtype\": 3000000000, \"dmcount\": 1200000, \"dmts\": " + (Play.Now + 14400));
		Assert.Equal("Score (1,200,000/3,000,000)", ViewRank._instance._dailyMission.Text);
		Assert.False(Play.Sent("setdm.php"));
	}

	[Fact]
	public void LastWeeksRankingShowsOnTheWeeksFirstVisitAndClaimsTheReward()
	{
		Play.ToQuietLobby(newMember: true);
		Play.ToLobby(sameDevice: true);
		Play.Run("tap PopupNotice BtnClose");
		Assert.True(Play.Until(() => PopupLastWeekRanking.instance != null));
		Play.Run("wait 3");
		LastRankItem[] rows = PopupLastWeekRanking.instance._grid.GetComponentsInChildren<LastRankItem>(true).OrderByDescending(r => r.transform.localPosition.y).ToArray();
		Assert.Equal(new[] { "Hanako", "Taro", "Yuki", "Kenji", "Sakura" }, rows.Select(r => r._name.Text));
		Assert.Equal(new[] { "1", "2", "3", "4", "5" }, rows.Select(r => r.textGrade.text));
		Assert.EndsWith(",0," + Global.GetRankResetTimeInt(), Request("getwreward.php"));
		Assert.True(PopupLastWeekRanking.instance._btnClose.collider.enabled);
		Play.Run("tap PopupLastWeekRanking BtnClose", "wait 2");
		Assert.True(PopupLastWeekRanking._end);
		Assert.True(PopupLastWeekRanking.instance == null);
	}

	[Fact]
	public void TheDaysFirstLoginStampsTodayInTheAttendanceBook()
	{
		Play.ToLobby(newMember: true);
		Play.Quiet("PopupMessage@Your LINE name is shown to your friends in the ranking.");	// the book comes next
		Play.Run("tap PopupMessage BtnYes");
		Assert.True(Play.Until(() => PopupAttendance._instance != null, 5f));
		Assert.Contains("refused: its button's collider is off", Play.Run("wait 0.1", "tap PopupAttendance BtnClose"));	// till today's stamp lands
		Play.Run("wait 2");
		AttendItem[] days = PopupAttendance._instance.GetComponentsInChildren<AttendItem>(true).OrderBy(d => d._idx).ToArray();
		Assert.Equal(new[] { "500", "1", "10", "1000", "2", "20", "3" }, days.Select(d => d._price.text));
		Assert.Equal(new[] { true, false, false, false, false, false, false }, days.Select(d => d._day.color.Equals(Grey)));
		Assert.Equal("Login bonus: 1000 Cherry", PopupAttendance._instance._lbltext.Text);
		Assert.True(PopupAttendance._instance._btnClose.enabled);
		Play.Run("tap PopupAttendance BtnClose", "wait 2");
		Assert.False(Global._attendCheckState);
		Assert.True(PopupAttendance._instance == null);
	}

	[Fact]
	public void ASecondLoginTheSameDayOpensTheBookOnlyFromItsButton()
	{
		Play.ToQuietLobby(newMember: true);
		Play.ToQuietLobby(sameDevice: true);
		Assert.False(Global._attendCheckState);
		Play.Run("tap ViewRank BtnAttendance");
		Play.Run("wait 0.1");
		Assert.Equal(Grey, PopupAttendance._instance.GetComponentsInChildren<AttendItem>(true).First(d => d._idx == 0)._day.color);
		Assert.True(PopupAttendance._instance._btnClose.enabled);
		Assert.Equal("2", ViewRank._instance._textMessageCount.text);
	}

	[Fact]
	public void TheFirstLobbyShowsTheNoticeFromTheCdnThenRollsTheDaysMission()
	{
		Play.ToLobby(newMember: true);
		PopupNotice notice = Play.Find<PopupNotice>();
		Assert.Equal("notice01", notice._notice.id);
		Assert.Equal("Don't show again today", notice._description.Text);
		Assert.Equal("Welcome", Play.Find<NoticeItem>()._title.Text);
		Assert.StartsWith("Welcome to POKOPANG!", Play.Find<NoticeItem>()._text.Text);
		Assert.False(Play.Sent("setdm.php"));
		Play.Run("tap PopupNotice BtnClose", "wait 2");
		Assert.True(PopupNotice.instance == null);
		Assert.Matches(",2010,[0-9]+$", Request("setdm.php"));	// a beginner's mission: 2 Bears
		Assert.Equal("Today's mission: defeat Bear 2 times.", Play.Find<PopupMessage>()._text.Text);
		Assert.Equal("Defeat Bear (0/2)", ViewRank._instance._dailyMission.Text);
		Assert.True(Global._dailyMissionTime > Global.GetTime());
	}

	[Fact]
	public void DontShowAgainKeepsTheNoticeAwayOnThatDevice()
	{
		Play.ToLobby(newMember: true);
		Play.Run("tap PopupNotice BtnCheck", "tap PopupNotice BtnClose");
		Play.Quiet();
		Play.ToLobby(sameDevice: true);
		Assert.Null(Play.Find<PopupNotice>());
		Play.ToLobby();
		Assert.NotNull(Play.Find<PopupNotice>());
	}
}
