using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Drives the game through the Player's own loop and commands, in a fresh save folder each time.
public static class Play
{
	public static string Output = "";
	public static string SaveDir;

	// A fresh device (or the same one again); newMember also gives fresh servers (the game server's, the ranking's), so the
	// member joins as on a first start; a record gives them too, the game server's store holding the member already with
	// those login fields (e.g. "\"lev\": 20, \"bosskeycnt\": 5", the rest a new member's), as the real server's database holds
	// a long-time player. The phone's member is the one of stubs/HSP/member.json, or of a member file given (Member).
	public static void Start(bool newMember = false, bool sameDevice = false, string record = null, string member = null)
	{
		if ((newMember || record != null) && PlayerHost.Server != null)
		{
			PlayerHost.Server.Dispose();
			PlayerHost.Server = null;
		}
		if (newMember || record != null)
		{
			PlayerHost.ServerFile = null;
			HSPStandIn.Reported.Clear();
		}
		if (record != null)
		{
			PlayerHost.ServerFile = Path.Combine(Path.GetTempPath(), "poko-server-" + Guid.NewGuid().ToString("N") + ".json");
			File.WriteAllText(PlayerHost.ServerFile, "{ \"members\": { \"100000001\": { \"U\": { " + record + " } } } }");
		}
		if (!sameDevice)
			SaveDir = Path.Combine(Path.GetTempPath(), "poko-test-" + Guid.NewGuid().ToString("N"));
		HSPStandIn.MemberFile = Phone;
		PlayerHost.Start(SaveDir);
		if (member != null)
			Run("member " + member);
		Output = "";
	}

	static readonly string Phone = HSPStandIn.MemberFile;

	// This member's HSP member file (stubs/HSP/member.json) as edit changes its text, e.g. a long-time player's own
	// ranking score ("score" beside "memberNo") or a friend's score.
	public static string Member(Func<string, string> edit)
	{
		string file = Path.Combine(Path.GetTempPath(), "poko-member-" + Guid.NewGuid().ToString("N") + ".json");
		File.WriteAllText(file, edit(File.ReadAllText(Phone)));
		return file;
	}

	public static string Run(params string[] lines)
	{
		StringWriter output = new StringWriter();
		foreach (string line in lines)
			PlayerHost.Execute(line, output);
		Output += output.ToString();
		return output.ToString();
	}

	// A finger on the button that sends method on that very row, the test's own find (as `tap Script#n` names one);
	// what the Player printed.
	public static string Tap(MonoBehaviour row, string method)
	{
		StringWriter output = new StringWriter();
		PlayerHost.Tap(row, row.GetType().Name, method, null, output);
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

	// The game server's clock (the phone's), for a record's times.
	public static long Now { get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds() + (long)Engine.ClockAhead; } }

	// A record's daily mission, done: both Bears of "defeat Bear 2 times" beaten, the mission's day not over (the lobby
	// counts today from the clock 4 hours on, ViewRank's tt, and the mission's day from dmts as it is).
	public static string MissionDone() { return "\"dmtype\": 2010, \"dmcount\": 2, \"dmts\": " + (Now + 14400); }

	// Logs in from the title and reaches the lobby, through the prologue for a new member.
	public static void ToLobby(bool newMember = false, bool sameDevice = false, string record = null, string member = null)
	{
		Start(newMember, sameDevice, record, member);
		Login();
	}

	static void Login()
	{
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

	// The lobby with the visit's popups (notice, daily mission, last week, attendance...) answered.
	public static void ToQuietLobby(bool newMember = false, bool sameDevice = false, string record = null, string member = null)
	{
		ToLobby(newMember, sameDevice, record, member);
		Quiet();
	}

	// Answers the lobby's popups, the top one first (each seen with a show), until the lobby takes input, no request out
	// (or the one to keep is up).
	public static void Quiet(string keep = null)
	{
		Assert.True(Until(() =>
		{
			if (keep != null && PlayerHost.Find(keep) != null)
				return true;
			return !AnswerTop() && ViewRank.startWorkEnd && PopupBase.sDepthCount == 0 && !UICamera.Locked;
		}, 30f), "lobby ready: " + Screen());
	}

	// Answers the top popup on the screen, seen with a show, but one of the type left (Yes to a message, close to the
	// others); false when none is up.
	static bool AnswerTop(Type left = null)
	{
		PopupBase top = Engine.Objects.SelectMany(o => o.GetComponents<PopupBase>()).LastOrDefault(p => p != null && p.gameObject.activeInHierarchy && p.GetType() != left);
		if (top != null)
			Run("show", "tap " + top.GetType().Name + (top is PopupMessage ? " BtnYes" : " BtnClose"), "wait 1");
		return top != null;
	}

	// A coupon typed in the options' coupon box (the server's codes: POKOPANGGEMS 50 gems, POKOPANGCHRY 10000 cherries,
	// POKOPANGMOLE an animal), its message answered.
	public static void Coupon(string code)
	{
		Run("tap ViewRank BtnOption", "wait 2", "tap PopupOption BtnCoupon", "wait 2", "type PopupCoupon _helpCode " + code, "wait 1",
			"tap PopupCoupon BtnCommit", "wait 3", "tap PopupMessage BtnYes", "wait 2", "tap PopupOption BtnClose", "wait 2");
	}

	static Block At(int x, int y) { return BlockManager.instanse._randomBlocks.First(b => b._indexX == x && b._indexY == y); }

	// The screen point of a block (column, row), where `show` prints it.
	public static Vector2 Point(int x, int y)
	{
		string[] p = PlayerHost.ScreenPoint(At(x, y).transform.position).Split(',');
		return new Vector2(int.Parse(p[0]), int.Parse(p[1]));
	}

	// The board as `show` prints it: each block's kind and screen point (the dimmed ones left out).
	public static List<KeyValuePair<string, Vector2>> Board()
	{
		return Regex.Matches(Screen(), @"\[Block\]: (\w+) at (-?\d+),(-?\d+)").Select(m => new KeyValuePair<string, Vector2>(m.Groups[1].Value,
			new Vector2(int.Parse(m.Groups[2].Value), int.Parse(m.Groups[3].Value)))).ToList();
	}

	// Touches the first block (column, row), drags over the others and lets go.
	public static void Chain(params int[] xy)
	{
		Chain(Enumerable.Range(0, xy.Length / 2).Select(i => Point(xy[2 * i], xy[2 * i + 1])).ToArray());
	}

	// Touches the first point, drags over the others and lets go.
	public static void Chain(params Vector2[] points)
	{
		List<string> lines = new List<string> { "touch " + points[0].x + " " + points[0].y };
		for (int i = 1; i < points.Length; i++)
			lines.Add("drag " + points[i - 1].x + " " + points[i - 1].y + " " + points[i].x + " " + points[i].y);
		lines.Add("release");
		Run(lines.ToArray());
	}

	// The longest run (at least length, at most upTo) of blocks of one kind on the screen, as `show` prints them, each next
	// to the one before (a block's neighbours lie within a block and a bit: 100 pixels); given `from`, the one whose points
	// weigh most by it.
	public static Vector2[] FindChain(int length = 3, Func<Vector2, int> from = null, int upTo = 3)
	{
		List<KeyValuePair<string, Vector2>> board = Board().Where(b => Regex.IsMatch(b.Key, "^block[A-E]$") && b.Value.y >= 0 && b.Value.y <= 960).ToList();
		List<Vector2> best = null;
		foreach (KeyValuePair<string, Vector2> start in board)
		{
			List<Vector2> chain = new List<Vector2> { start.Value };
			for (bool more = true; more && chain.Count < upTo; )
			{
				KeyValuePair<string, Vector2> next = board.FirstOrDefault(b => b.Key == start.Key && !chain.Contains(b.Value) && (b.Value - chain[chain.Count - 1]).magnitude < 100f);
				if (more = next.Key != null)
					chain.Add(next.Value);
			}
			if (chain.Count >= length && (best == null || (from == null ? 0 : chain.Sum(from) - best.Sum(from)) * 100 + chain.Count - best.Count > 0))
				best = chain;
		}
		return best == null ? null : best.ToArray();
	}

	// A member of that level (a record; level 1 a new member) in the quiet lobby, where inLobby runs, then through the
	// ready button and the item shop's start to the stage.
	public static void ToStage(int level, Action inLobby = null, string record = null, string member = null)
	{
		ToQuietLobby(newMember: true, record: level > 1 || record != null ? "\"lev\": " + level + (record != null ? ", " + record : "") : null, member: member);
		if (inLobby != null)
			inLobby();
		Run("tap ViewRank BtnReady", "wait 1", "tap PopupItemShopN BtnStart");
		Assert.True(Until(() => Application.loadedLevelName == "Game" && GameManager.instanse != null && BlockManager.instanse._randomBlocks != null));
	}

	// A member at that level with 50 gems and the 5 keys of the first boss (and the record's other fields) picks it from
	// the boss list, starts it from the item shop and closes the support draw.
	public static void ToBossStage(int level, string record = null)
	{
		ToStage(level, () => Run("tap ViewRank BtnBossBattle", "wait 1", "tap BossMonsterItem@5 OnClick", "wait 1"), "\"jewel\": 50, \"bosskeycnt\": 5" + (record != null ? ", " + record : ""));
		Assert.True(Until(() => Find<PopupSupport>() != null));
		Run("wait 1", "tap PopupSupport BtnClose");
	}

	// The gift box's rows on the screen.
	public static MessageItem[] GiftRows()
	{
		return Engine.Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<MessageItem>()).Where(m => m != null).ToArray();
	}

	// Closes the item offer a stage may open at its start (at random, or free at some levels).
	public static void CloseOffers()
	{
		foreach (string offer in new[] { "PopupTimeBonus", "PopupRainbowParty", "PopupimaPainter", "PopupDoubleRainbow" })
			if (PlayerHost.Find(offer) != null)
				Run("tap " + offer + " BtnClose");
	}

	// Plays chains of the length (longer ones up to upTo) while the stage runs, closing the offers and help the game shows
	// on the way, until the condition holds.
	public static void PlayUntil(Func<bool> condition, int length = 3, Func<Vector2, int> from = null, int upTo = 3)
	{
		for (int n = 0; n < 400 && !condition(); n++)
		{
			CloseOffers();
			if (PopupHelp.instance != null)
				Run("tap PopupHelp BtnClose");
			Vector2[] chain = GameManager.instanse.State == GameState.ePlay ? FindChain(length, from, upTo) : null;
			if (chain != null)
				Chain(chain);
			Run("wait 0.3");
		}
		Assert.True(condition(), GameManager.instanse.State + "\n" + Screen());
	}

	// Answers the popups the result opens over itself (best record, event messages, new monsters) and waits for its end.
	public static void AnswerResult()
	{
		for (int i = 0; i < 20 && !Until(() => (bool)typeof(PopupResult).GetField("startEnd", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(PopupResult.instanse), 2f); i++)
			AnswerTop(typeof(PopupResult));
		while (Find<PopupMessage>() != null)
			Run("tap PopupMessage BtnYes", "wait 1");
		Run("tap PopupTip BtnClose", "wait 1");
	}

	// Plays on the friend Hanako's phone (100000102), whose one LINE friend is this member (100000001) under that name,
	// from her quiet lobby, then back on this member's phone in the quiet lobby.
	public static void AsHanako(string memberName, Action play)
	{
		string file = Path.Combine(Path.GetTempPath(), "poko-hanako-" + Guid.NewGuid().ToString("N") + ".json");
		File.WriteAllText(file, "{ \"memberNo\": 100000102, \"nickname\": \"Hanako\", \"mid\": \"u1a2b3c4d5e6f708192a3b4c5d6e7f801\", \"friends\": [ { \"memberNo\": 100000001"
			+ ", \"name\": \"" + memberName + "\", \"mid\": \"u4c1d3a0e9b7f2a6c5d8e1f0a3b2c4d5e\", \"score\": 500000, \"plays\": true } ] }");
		try
		{
			Run("member " + file);
			Login();
			Quiet();
			play();
		}
		finally { Run("member"); File.Delete(file); }
		Login();
		Quiet();
	}
}
