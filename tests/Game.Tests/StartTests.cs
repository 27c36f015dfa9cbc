using System.Linq;
using UnityEngine;
using Xunit;

// Jobs 1 and 2: title, login, data download, prologue, lobby.
public class StartTests
{
	[Fact]
	public void NewMemberLogsInWatchesThePrologueAndReachesTheLobby()
	{
		Play.Start(newMember: true);
		Play.Run("wait 1", "tap ViewLoad BtnStart");
		Assert.True(Play.Until(() => Application.loadedLevelName == "Prologue"));
		Assert.True(Play.Sent("gettime.php"));
		Assert.True(Play.Sent("join_20140923.php"));
		Assert.True(Play.Sent("getattendbook.php"));
		Assert.True(DataManager._instance._friendsProfileList.Count > 0);
		Assert.True(Global.instanse._monsterData.Count > 0);
		Assert.Contains("refused: its button is not shown", Play.Run("wait 0.5", "tap Prologue BtnNext"));	// the first cut plays
		for (int cut = 0; cut < 5; cut++)
			Play.Run("wait 3", "tap Prologue BtnNext");
		Assert.True(Play.Until(() => Application.loadedLevelName == "Menu"));
		Assert.True(Play.Until(() => ViewRank._instance != null));
		Play.Quiet();
		// the lobby and each of its popups show words, no key of the strings file (an EString name, or "eBossName00+3")
		Assert.DoesNotContain(Play.Output.Split('\n'), l => System.Enum.IsDefined(typeof(EString), l.Split(": ").Last().Split('+')[0]));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ASecondStartReusesTheSavedDataAndGoesStraightToTheLobby()
	{
		Play.ToLobby();
		Assert.True(System.IO.File.Exists(System.IO.Path.Combine(Play.SaveDir, "data0aa")));
		PlayerHost.Server.Requests.Clear();
		Play.ToLobby(sameDevice: true);
		Assert.True(Play.Sent("login_20140923.php"));
		Assert.False(Play.Sent("join_20140923.php"));
		Assert.Contains("Koko", Play.Screen());
	}
}
