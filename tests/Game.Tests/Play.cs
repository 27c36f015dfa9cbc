using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Drives the game through the Player's own loop and commands, in a fresh save folder each time.
public static class Play
{
	public static string Output = "";
	public static string SaveDir;

	// A fresh device (or the same one again); newMember also gives a fresh game server, so the member joins as on a
	// first start.
	public static void Start(bool newMember = false, bool sameDevice = false)
	{
		if (newMember && PlayerHost.Server != null)
		{
			PlayerHost.Server.Dispose();
			PlayerHost.Server = null;
		}
		if (!sameDevice)
			SaveDir = Path.Combine(Path.GetTempPath(), "poko-test-" + Guid.NewGuid().ToString("N"));
		PlayerHost.Start(SaveDir);
		UICamera.ResetLockInput();
		PopupBase.sDepthCount = 0;	// no popup is open on a fresh start
		Output = "";
	}

	public static string Run(params string[] lines)
	{
		StringWriter output = new StringWriter();
		foreach (string line in lines)
			PlayerHost.Execute(line, output);
		Output += output.ToString();
		return output.ToString();
	}

	// Runs frames until the condition holds (at most the given game seconds).
	public static bool Until(Func<bool> condition, float seconds = 60f)
	{
		for (float t = 0f; t < seconds; t += 0.5f)
		{
			if (condition())
				return true;
			Engine.Run(0.5f);
		}
		return condition();
	}

	// Logs in from the title and reaches the lobby, through the prologue for a new member.
	public static void ToLobby(bool newMember = false, bool sameDevice = false)
	{
		Start(newMember, sameDevice);
		Run("wait 1", "tap ViewLoad BtnStart");
		Assert.True(Until(() => Application.loadedLevelName != "Load"), "left the title");
		while (Application.loadedLevelName == "Prologue")
			Run("tap Prologue BtnNext", "wait 3");
		Assert.True(Until(() => ViewRank._instance != null && Application.loadedLevelName == "Menu"), "reached the lobby");
		Run("wait 3");
	}

	public static T Find<T>() where T : MonoBehaviour
	{
		return (T)PlayerHost.Find(typeof(T).Name);
	}

	public static string Screen()
	{
		StringWriter output = new StringWriter();
		PlayerHost.Show(output);
		return output.ToString();
	}

	public static bool Sent(string command)
	{
		return PlayerHost.Server.Requests.Any(r => r.Key == command);
	}
}
