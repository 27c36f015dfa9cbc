// Stand-in for the game's PHP server: the answer to each *.php command the game sends (every AddCommend in src/), with
// the fields its Protocol_* class reads, and the little per-member state those answers come from (kept in memory, and
// in the store file when the Player names one, as the real server's database kept it).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class StandInServer
{
	// The server's own settings: friend points for sending / accepting a fresh clover, the level-up bonus per level,
	// how long a bought free boss key runs (an hour: the boss list counts it down in minutes and seconds),
	// the attendance book (7 days of {reward type, count}, consecutive-login bonuses), coupons {reward type, count},
	// the collection event's 10 steps {balls, reward type, count}. Reward types are the gift-box types (100 gem, 200 cherry,
	// 300 friend points, 400 clover, 600/601 summon tickets).
	const int SendFp = 10, AcceptFp = 5, LevelUpBonus = 100, DayOffset = 14400, FreeBossKeyTime = 3600;
	static readonly int[][] AttendDays = { new[] { 200, 500 }, new[] { 400, 1 }, new[] { 300, 10 }, new[] { 200, 1000 }, new[] { 400, 2 }, new[] { 300, 20 }, new[] { 100, 3 } };
	static readonly int[][] AttendBonus = { new[] { 200, 1000 }, new[] { 200, 2000 }, new[] { 100, 1 }, new[] { 200, 3000 }, new[] { 100, 3 } };
	static readonly Dictionary<string, int[]> Coupons = new Dictionary<string, int[]> { ["POKOPANGGEMS"] = new[] { 10, 50 }, ["POKOPANGCHRY"] = new[] { 20, 10000 }, ["POKOPANGMOLE"] = new[] { 100, 104 } };
	static readonly int[][] CollectionEvent = Enumerable.Range(1, 10).Select(i => new[] { i * 10, i % 2 == 1 ? 200 : 100, i % 2 == 1 ? 1000 * i : i }).ToArray();
	static readonly string[] UserFields = ("coin jewel lev exp blev clover cloverts fp scnt mlev dmtype dmts dmcount f1 f2 f3 f4 f5 f6 f7 f8 f9 f10 wreward djspin mpage mpiece mts mprog spoint freview dreward maxrecordcnt baccount changeweek fscore1 fscore2 fscore3 refresh_vf dplaycnt bossslot bblev bosskeycnt bossnumcnt bossatk freebosskeyts bosshp"
		+ " bossdkeycnt ceventcount attendday attendstart attendcnt continue").Split(' ');

	readonly Dictionary<long, Member> _members = new Dictionary<long, Member>();
	readonly Dictionary<long, List<JObject>> _inbox = new Dictionary<long, List<JObject>>();
	readonly Random _random = new Random();
	Dictionary<string, Func<Call, JObject>> _commands;
	Animal[] _animals;
	int _messageId;
	readonly string _storeFile;
	string _stored;

	class Call
	{
		public readonly string[] F;
		public readonly int Time;
		public readonly long No;
		public readonly int Now = (int)(DateTimeOffset.UtcNow.ToUnixTimeSeconds() + UnityEngine.Engine.ClockAhead);	// the servers' clock goes on with the phone's
		public Member M;
		public Call(string plain) { F = plain.Split(','); Time = int.Parse(F[0]); No = long.Parse(F[2]); }
		public string S(int i) { return i + 3 < F.Length ? F[i + 3] : ""; }	// the caller's data, field i
		public int N(int i) { return int.TryParse(S(i), out int v) ? v : 0; }
		public long L(int i) { return long.Parse(S(i)); }
	}

	class Member
	{
		[JsonIgnore] public long No;
		public JObject U;	// the Protocol_user fields login answers, and the server's own counters
		public Dictionary<int, int[]> Animals = new Dictionary<int, int[]>();	// animal number -> { upgrade, slot }
		public Dictionary<long, int> CloverSent = new Dictionary<long, int>();	// friend -> when a clover was last sent
		public Dictionary<string, int> Invited = new Dictionary<string, int>();	// LINE mid -> when invited
		public HashSet<long> Recommended = new HashSet<long>();
		public HashSet<string> UsedCoupons = new HashSet<string>();
		public int this[string field] { get { return (int)U[field]; } set { U[field] = value; } }
		public void Add(string field, int n) { this[field] += n; }
	}

	class Animal { public int Ano, Cost, Class; }

	Dictionary<string, Func<Call, JObject>> Commands()
	{
		Dictionary<string, Func<Call, JObject>> t = new Dictionary<string, Func<Call, JObject>>
		{
			["gettime.php"] = c => new JObject { ["ts"] = c.Now, ["url"] = BaseAddress },
			["login_20140923.php"] = c => c.M == null ? new JObject { ["ret"] = -10 } : User(c.M),
			["join_20140923.php"] = c => User(c.M ?? (_members[c.No] = NewMember(c.No))),
			["listcloverx.php"] = c => new JObject { ["data"] = new JArray(c.M.CloverSent.Select(s => new JObject { ["fsno"] = s.Key, ["ts"] = s.Value })) },
			["addlog.php"] = c => new JObject(),
			["getwreward.php"] = c => { c.M["wreward"] = c.N(1); return new JObject(); },
			["setvfwin.php"] = c => { for (int i = 0; i < 3; i++) c.M["fscore" + (i + 1)] = c.N(i); c.M["refresh_vf"] = 0; return new JObject(); },
			["getvfwin.php"] = c => { Deliver(c.No, c.N(1), c.N(2), 0, c.Now); return new JObject(); },
			["maxrecordcnt.php"] = c => { c.M["maxrecordcnt"] = 1; Deliver(c.No, 100, c.N(0), 0, c.Now); return new JObject(); },
			["getattendbook.php"] = Attend,
			["getproperty.php"] = c => new JObject { ["jewel"] = 0, ["coin"] = 0, ["fjewel"] = c.M["jewel"], ["fcoin"] = c.M["coin"] },	// nothing is ever bought here
			["refill.php"] = c => { c.M.Add("clover", c.N(0)); c.M["cloverts"] = c.N(1); return new JObject { ["clover"] = c.M["clover"] }; },
			["buyclover.php"] = c => { Spend(c.M, "jewel", 5); c.M.Add("clover", 5); c.M["cloverts"] = 0; return new JObject(); },	// PopupCloverShop: 5 gems, 5 clovers
			["buycoin.php"] = c => { Spend(c.M, "jewel", c.N(0)); c.M.Add("coin", c.N(2)); return new JObject(); },
			["useitem.php"] = c => { Spend(c.M, "jewel", c.N(0)); return new JObject(); },
			["sethelpfp.php"] = c => { Spend(c.M, "jewel", c.N(0)); return new JObject { ["jewel"] = c.M["jewel"] }; },
			["showoff.php"] = c => { c.M.Add("fp", c.N(0)); return new JObject(); },
			["addreview_1120.php"] = c => { c.M["freview"] = 1; c.M.Add("coin", 1500); c.M.Add("clover", 1); return new JObject(); },	// ViewRank.CommandDelegate_Review
			["upatkb.php"] = c => { Spend(c.M, "coin", c.N(0)); c.M.Add("blev", 1); return new JObject(); },
			["upbossatk.php"] = c => { Spend(c.M, "jewel", c.N(0)); c.M.Add("bblev", 1); return new JObject(); },
			["getjewel_20140923.php"] = c => { Paid(c.No, false); return new JObject { ["jewel"] = c.M["jewel"] }; },	// the gems bought are the payment's to count
			["sendjewel_20140923.php"] = c => { Deliver(c.L(1), 1000, Pack(Paid(c.No, true)), c.No, c.Now); return new JObject { ["jewel"] = c.M["jewel"] }; },
			["getsendjewel.php"] = c => { c.M.Add("jewel", (int)Take(c.M, c.L(0))["value"]); return new JObject { ["jewel"] = c.M["jewel"] }; },
			["getgift_20140923.php"] = c => { JObject g = Take(c.M, c.L(0)); Gift(c.M, (int)g["type"], (int)g["value"]); return new JObject(); },
			["sendrequestjewel.php"] = c => { Deliver(c.L(0), 702, 0, c.No, c.Now); return new JObject(); },
			["sendrequestjewelback.php"] = c => { Take(c.M, c.L(0)); return new JObject(); },
			["sendrequestnoback.php"] = c => { Take(c.M, c.L(0)); return new JObject(); },
			["sendrequest.php"] = c => { Deliver(c.L(0), 10, 0, c.No, c.Now); Progress(c.M, c.N(1)); return new JObject(); },
			["sendrequestback.php"] = c => { Take(c.M, c.L(0)); SendClover(c.M, c.L(1), true, c.Now); return Clovers(c.M); },
			["send_recommend.php"] = c =>
			{
				if (!c.M.Recommended.Add(c.L(1)))
					return new JObject { ["result"] = 0 };
				Deliver(c.No, 100, c.N(0), c.L(1), c.Now);
				Deliver(c.L(1), 100, c.N(2), c.No, c.Now);
				return new JObject { ["result"] = 1 };
			},
			["listclover_v205.php"] = c => new JObject { ["data"] = new JArray(Inbox(c.No)) },
			["listinvite_v204.php"] = c => new JObject { ["data"] = new JArray(c.M.Invited.Select(i => new JObject { ["fsno"] = i.Key, ["ts"] = i.Value })) },
			["addinvite_v204.php"] = c => { c.M.Invited[c.S(0)] = c.Now; c.M.Add("coin", 1000); Progress(c.M, c.N(1)); return new JObject { ["cnt"] = c.M.Invited.Count }; },	// InviteItem adds 1000 cherries
			["usecoupon.php"] = Coupon,
			["getGiftEvent.php"] = c =>
			{
				int before = c.M["ceventcount"];
				c.M.Add("ceventcount", c.N(0));
				foreach (int[] step in CollectionEvent.Where(s => s[0] > before && s[0] <= c.M["ceventcount"]))
					Deliver(c.No, step[1], step[2], 0, c.Now);
				return new JObject { ["giftcnt"] = c.M["ceventcount"], ["chk"] = before == 0 ? 1 : 0 };
			},
			["setdm.php"] = c =>
			{
				c.M.U["dmtype"] = long.Parse(c.S(0));	// type + target * 1000, or -2 when the mission is done
				if (c.N(0) != -2)
				{
					c.M["dmcount"] = 0;
					c.M["dmts"] = c.Now + DayOffset;
					c.M["djspin"] = c.N(1);
					c.M["dplaycnt"] = 0;
					c.M["bossdkeycnt"] = 0;
					string[] presents = { "jewel", "coin", "clover", "f1", "f2", "f3", "f4", "f5", "f6" };
					for (int i = 0; i < presents.Length; i++)
						c.M.Add(presents[i], c.N(2 + i));
				}
				return new JObject { ["dmts"] = c.M["dmts"], ["djspin"] = c.M["djspin"], ["bossdkeycnt"] = c.M["bossdkeycnt"], ["dplaycnt"] = c.M["dplaycnt"] };
			},
			["setdmresult.php"] = c =>
			{
				int multi = c.N(1) == 1 ? Pick(0, 10, 1, 40, 2, 30, 3, 15, 5, 5) : 1;	// the bonus wheel: fail, x1, x2, x3, x5
				c.M.Add("coin", c.N(0) * multi);
				c.M["dmtype"] = -1;
				c.M.Add("clover", 1);
				return new JObject { ["coin"] = c.N(0) * multi, ["multi"] = multi, ["jewel"] = c.M["jewel"] };
			},
			["setdmresult2_1120.php"] = c =>
			{
				int multi = Pick(0, 20, 2, 40, 3, 25, 4, 10, 6, 5);	// the gem retry wheel: fail, x2, x3, x4, x6
				Spend(c.M, "jewel", c.N(0) / 400 + 1);	// PopupLuckySpin's gemCost
				c.M.Add("coin", c.N(0) * multi - c.N(0));
				return new JObject { ["coin"] = c.N(0) * multi, ["multi"] = multi, ["jewel"] = c.M["jewel"] };
			},
			["getcoinspin.php"] = c =>
			{
				int multi = Pick(3, 40, 5, 30, 7, 15, 10, 10, 30, 4, 100, 1);
				Spend(c.M, "jewel", c.N(0));
				c.M.Add("coin", 1000 * multi);
				c.M.Add("djspin", -1);
				return new JObject { ["coin"] = c.M["coin"], ["multi"] = multi, ["jewel"] = c.M["jewel"], ["spin"] = c.M["djspin"] };
			},
			["additemspin_v204.php"] = c =>
			{
				Spend(c.M, "jewel", c.N(0));
				if (c.N(0) == 0)
					c.M["spoint"] = 0;
				for (int i = 0; i < 10; i++)
					c.M.Add("f" + (i + 1), c.N(1 + i));
				for (int i = 0; i < c.N(11); i++)
					Deliver(c.No, 600, 1, 0, c.Now);
				return new JObject();
			},
			["startgame_1127.php"] = c =>
			{
				Spend(c.M, "coin", c.N(0));
				c.M["coin"] = Math.Max(0, c.M["coin"] - 5);	// PopupItemShopN.BtnStart's _BuyCherryCount, as many as the member has
				Spend(c.M, "fp", c.N(1));
				c.M.Add("clover", -1);
				if (c.N(2) == 2)
					c.M["cloverts"] = c.Now + Level("cloverReloadDelta", 720);
				Progress(c.M, c.N(3));
				FreeItems(c.M, c.S(4));
				if ((c.S(4) + "|" + c.S(5)).Split('|').Contains("1"))	// the friend-power item (free or paid): PopupFriendPoint uses up the free best-animal use
					c.M["f10"] = 0;
				return new JObject { ["type"] = new JArray() };
			},
			["startgame_boss.php"] = c =>
			{
				bool keys = c.N(5) == 0 && c.M["bosskeycnt"] >= c.N(1);	// the phone's free key (field 5) spares the keys
				if (!keys && c.M["freebosskeyts"] <= c.Now)	// too few keys and no free key running
					return new JObject { ["ret"] = -22, ["ts"] = c.M["freebosskeyts"] };
				Spend(c.M, "coin", c.N(0));
				if (keys)
					c.M.Add("bosskeycnt", -c.N(1));
				FreeItems(c.M, c.S(2));
				return new JObject { ["bosskey"] = c.M["bosskeycnt"] };
			},
			["buyfreebosskey.php"] = c =>
			{
				if (c.M["freebosskeyts"] > c.Now)	// a free key still runs
					return new JObject { ["ret"] = -23, ["ts"] = c.M["freebosskeyts"] };
				Spend(c.M, "jewel", c.N(0));
				c.M["freebosskeyts"] = c.Now + FreeBossKeyTime;
				return new JObject { ["ts"] = c.M["freebosskeyts"] };
			},
			["setresult__20140923.php"] = c =>
			{
				int rew = 0;
				if (c.N(4) == 1)
				{
					c.M.Add("lev", 1);
					c.M["exp"] = 0;
					rew = c.M["lev"] * LevelUpBonus;
					c.M.Add("coin", rew);
					c.M.Add("jewel", 1);	// ViewLevelUp's gem and full clovers
					c.M["clover"] = Math.Max(c.M["clover"], 5);
					c.M["cloverts"] = 0;
				}
				else
					c.M.Add("exp", c.N(0));
				c.M.Add("coin", c.N(1));
				c.M.Add("dmcount", c.N(2));
				c.M.Add("jewel", Math.Max(0, c.N(3) - c.M["mlev"]));	// PopupMonsterNew's gem for each new monster
				c.M["mlev"] = Math.Max(c.M["mlev"], c.N(3));
				Progress(c.M, c.N(7));
				if (c.N(8) == 1 && c.M["bosskeycnt"] < 50)
				{
					c.M.Add("bosskeycnt", 1);
					c.M.Add("bossdkeycnt", 1);
				}
				c.M.Add("dplaycnt", 1);
				c.M.Add("spoint", 1);
				if (c.N(9) > 0)
					Deliver(c.No, c.N(9), c.N(10), 0, c.Now);
				return new JObject { ["rew"] = rew, ["type"] = c.N(9) };
			},
			["setresult_boss.php"] = c =>
			{
				c.M.Add("coin", c.N(0));
				c.M.Add("jewel", c.N(1));
				c.M.Add("bosskeycnt", c.N(2) + 1);	// PopupBossMonster's key after every battle, won or lost
				c.M["bossatk"] = c.N(3);
				for (int i = 0; i < c.N(4); i++)
					Deliver(c.No, 600, 1, 0, c.Now);
				c.M["bosshp"] = c.N(5);
				if (c.N(5) == -1 && c.N(3) >= c.M["bossnumcnt"])	// a boss beaten the first time: one the login's bossdata does not list
				{
					c.M.Add("bossnumcnt", 1);
					c.M.Add("jewel", 2);	// PopupBossMonster's first-kill gems
				}
				return new JObject { ["bossnumcnt"] = c.M["bossnumcnt"], ["bossatk"] = c.M["bossatk"], ["bosskey"] = c.M["bosskeycnt"], ["bosshp"] = c.M["bosshp"] };
			},
			["mpgstart.php"] = c => { Spend(c.M, "coin", c.N(0)); c.M["mpiece"] = 1; c.M["mts"] = c.N(1); c.M["mprog"] = 0; return new JObject(); },
			["mpgcontinue.php"] = c => { Spend(c.M, "jewel", c.N(0)); c.M["mts"] = c.N(1); return new JObject(); },
			["mpcfinish.php"] = c => { c.M["mpiece"] = c.N(0); c.M["mprog"] = 0; c.M.Add("coin", c.N(2)); return new JObject(); },
			["mpcskip.php"] = c => { Spend(c.M, "jewel", c.N(0)); c.M["mpiece"] = c.N(1); c.M["mprog"] = 0; return new JObject(); },
			["mpgfail.php"] = c => { c.M["mpiece"] = 0; c.M["mts"] = 0; c.M["mprog"] = 0; return new JObject(); },
			["mpgreward_v204.php"] = c =>
			{
				for (int i = 0; i < 10; i++)
					c.M.Add("f" + (i + 1), c.N(i));
				c.M.Add("coin", c.N(10));
				c.M.Add("jewel", c.N(11));
				for (int i = 0; i < c.N(12) + c.N(13); i++)
					Deliver(c.No, i < c.N(12) ? 600 : 601, 1, 0, c.Now);
				c.M["mpage"] = c.N(15) + 1;
				c.M["mpiece"] = c.M["mprog"] = c.M["mts"] = 0;
				return new JObject();
			},
			["addslot.php"] = c => { Spend(c.M, "jewel", c.S(1) != "" ? c.N(1) : Level("SlotPrice" + c.M["scnt"], new[] { 30, 45, 50 }[c.M["scnt"] - 1])); c.M.Add("scnt", 1); return new JObject(); },
			["addslotboss.php"] = c => { Spend(c.M, "jewel", c.N(1)); c.M["bossslot"] = 0; return new JObject(); },
			["slotboss.php"] = c => { c.M["bossslot"] = c.N(0); return new JObject(); },
			["slotanib.php"] = c => { Slot(c.M, c.N(0), c.N(1)); return new JObject(); },
			["slotswapanib.php"] = c => { c.M.Animals[c.N(2)][1] = -1; Slot(c.M, c.N(0), c.N(1)); return new JObject(); },
			["buyanib.php"] = c =>
			{
				Spend(c.M, "jewel", Animals().First(a => a.Ano == c.N(1)).Cost);
				return new JObject { ["ano"] = c.N(1), ["upg"] = Upgrade(c.M, c.N(1), -1) };
			},
			["addanib101.php"] = c => { Upgrade(c.M, 101, c.N(0)); return new JObject(); },
			["addanibss.php"] = c => { Spend(c.M, "fp", c.N(1)); Upgrade(c.M, c.N(0), -1); return new JObject(); },
			["getanib.php"] = c => { Spend(c.M, "coin", c.N(1)); Progress(c.M, c.N(2)); return Summon(c.M, false, c.N(0)); },
			["getanib_minimumgold.php"] = c => { Spend(c.M, "jewel", c.N(1)); Progress(c.M, c.N(2)); return Summon(c.M, true, c.N(0)); },
			["setforestsupport.php"] = c =>
			{
				Spend(c.M, c.N(0) == 1 ? "coin" : "jewel", c.N(2));
				Animal[] pool = Pool(c.N(0) == 2);
				return new JObject { ["data"] = new JArray(Enumerable.Range(0, 3).Select(i => new JObject { ["ano"] = pool[_random.Next(pool.Length)].Ano })), ["coin"] = c.M["coin"], ["jewel"] = c.M["jewel"] };
			},
		};
		foreach (string php in new[] { "getanib_coupon.php", "getanib_1year.php" })
			t[php] = c => Summon(c.M, (int)Take(c.M, c.L(0))["type"] == 601, -1);
		foreach (bool fp in new[] { true, false })
		{
			string u = fp ? "" : "_";
			t["sendclover" + u + ".php"] = c =>
			{
				int last = c.M.CloverSent.GetValueOrDefault(c.L(0));
				if (c.Now - last < 3600)
					return new JObject { ["sent"] = last, ["fp"] = c.M["fp"], ["clover"] = c.M["clover"] };
				SendClover(c.M, c.L(0), fp, c.Now);
				Progress(c.M, c.N(2));
				return new JObject { ["sent"] = 0, ["fp"] = c.M["fp"], ["clover"] = c.M["clover"] };
			};
			t["getclover" + u + ".php"] = c => { Accept(c.M, Take(c.M, c.L(0)), fp, c.Now); return Clovers(c.M); };
			t["getsendclover" + u + ".php"] = c =>
			{
				Accept(c.M, Take(c.M, c.L(0)), fp, c.Now);
				if (c.Now - c.M.CloverSent.GetValueOrDefault(c.L(1)) >= 3600)
					SendClover(c.M, c.L(1), fp, c.Now);
				return Clovers(c.M);
			};
		}
		foreach (string php in new[] { "getallclover.php", "getallclover__.php", "getallclover_.php" })
			t[php] = c =>
			{
				foreach (JObject clover in Inbox(c.No).Where(m => (int)m["type"] < 100).ToList())
				{
					Take(c.M, (long)clover["id"]);
					if ((int)clover["type"] != 10)
						Accept(c.M, clover, php != "getallclover_.php", c.Now);
					long from = (long)clover["fsno"];
					if (php == "getallclover.php" && c.Now - (int)clover["ts"] <= 3600 && c.Now - c.M.CloverSent.GetValueOrDefault(from) >= 3600)
						SendClover(c.M, from, true, c.Now);
				}
				return Clovers(c.M);
			};
		return t;
	}

	// The store file: { "members": { "<member number>": { "U": { "lev": 20, ... }, "Animals": ... } }, "inbox": { "<member
	// number>": [ messages ] }, "messageId": n }. A member's record holds what it gives; the rest is a new member's.
	void Load()
	{
		JObject store = JObject.Parse(File.ReadAllText(_storeFile));
		foreach (JProperty record in ((JObject)store["members"] ?? new JObject()).Properties())
		{
			Member m = _members[long.Parse(record.Name)] = NewMember(long.Parse(record.Name));
			JObject given = (JObject)record.Value.DeepClone();
			if (given["U"] is JObject u)
				m.U.Merge(u);
			given.Remove("U");
			JsonConvert.PopulateObject(given.ToString(), m);
		}
		foreach (JProperty inbox in ((JObject)store["inbox"] ?? new JObject()).Properties())
			_inbox[long.Parse(inbox.Name)] = inbox.Value.ToObject<List<JObject>>();
		_messageId = (int?)store["messageId"] ?? 0;
	}

	// Writes the store file when something changed.
	void Store()
	{
		if (_storeFile == null)
			return;
		string store = JsonConvert.SerializeObject(new { members = _members, inbox = _inbox, messageId = _messageId }, Formatting.Indented);
		if (store != _stored)
			File.WriteAllText(_storeFile, _stored = store);
	}

	Member NewMember(long no)
	{
		Member m = new Member { No = no, U = new JObject(UserFields.Select(f => new JProperty(f, 0))) };
		m["lev"] = m["blev"] = m["bblev"] = m["scnt"] = m["refresh_vf"] = 1;
		m["clover"] = 5;
		m["dmtype"] = m["bossslot"] = m["bossatk"] = -1;
		return m;
	}

	JObject User(Member m)
	{
		JObject u = (JObject)m.U.DeepClone();
		u["msgcnt"] = Inbox(m.No).Count;
		u["data"] = new JArray(m.Animals.Select(a => new JObject { ["ano"] = a.Key, ["upg"] = a.Value[0], ["slot"] = a.Value[1] }));
		u["bossdata"] = new JArray(Enumerable.Range(1, m["bossnumcnt"]).Select(b => new JObject { ["bno"] = b, ["upg"] = 1 }));
		u["ceventstatus"] = new JArray(new JObject { ["ceventcount"] = m["ceventcount"], ["iscevent"] = 1, ["ceventitem"] = 0 });
		u["ceventproperty"] = new JArray(CollectionEvent.Select(s => new JObject { ["ceventendpoint"] = s[0], ["ceventrewardtype"] = s[1], ["ceventrewarevalues"] = s[2] }));
		return u;
	}

	// The attendance book: the first call of a day (the game's day starts at 20:00 UTC, ViewRank's tt) stamps the next
	// of its 7 days and puts that day's reward and the consecutive-login bonus in the gift box.
	JObject Attend(Call c)
	{
		Member m = c.M;
		int day = (c.Now + DayOffset) / 86400;
		bool first = m["attendday"] != day;
		if (first)
		{
			if (day >= m["attendstart"] + 7)
			{
				m["attendstart"] = day;
				m["attendcnt"] = 0;
			}
			m["continue"] = m["attendday"] == day - 1 ? m["continue"] % AttendBonus.Length + 1 : 1;
			m["attendday"] = day;
			m.Add("attendcnt", 1);
			Deliver(m.No, AttendDays[m["attendcnt"] - 1][0], AttendDays[m["attendcnt"] - 1][1], 0, c.Now);
			Deliver(m.No, AttendBonus[m["continue"] - 1][0], AttendBonus[m["continue"] - 1][1], 0, c.Now);
		}
		return new JObject
		{
			["todayfirst"] = first ? 1 : 0,
			["continuecount"] = m["continue"],
			["continuelimit"] = AttendBonus.Length,
			["closetime"] = (m["attendstart"] + 7) * 86400 - DayOffset,
			["daydata"] = new JArray(AttendDays.Select((d, i) => new JObject { ["check"] = i < m["attendcnt"] ? 1 : 0, ["continued"] = i < m["attendcnt"] ? 1 : 0, ["rwd"] = d[0], ["rwdcnt"] = d[1] })),
			["rwddata"] = new JArray(new JObject { ["rwd"] = AttendDays[m["attendcnt"] - 1][0], ["rwdcnt"] = AttendDays[m["attendcnt"] - 1][1] }),
			["bonusdata"] = new JArray(AttendBonus.Select(b => new JObject { ["crwd"] = b[0], ["crwdcnt"] = b[1] })),
		};
	}

	// PopupCoupon: type 1 gives {rty, qty}; -1 this member used it already; -2 no such code.
	JObject Coupon(Call c)
	{
		if (!Coupons.TryGetValue(c.S(0), out int[] coupon))
			return new JObject { ["type"] = -2 };
		if (!c.M.UsedCoupons.Add(c.S(0)))
			return new JObject { ["type"] = -1 };
		if (coupon[0] == 10 || coupon[0] == 20)
			c.M.Add(coupon[0] == 10 ? "jewel" : "coin", coupon[1]);
		else
			Upgrade(c.M, coupon[0] == 100 ? coupon[1] : 300, -1);
		return new JObject { ["type"] = 1, ["rty"] = coupon[0], ["qty"] = coupon[1] };
	}

	List<JObject> Inbox(long no)
	{
		if (!_inbox.TryGetValue(no, out List<JObject> inbox))
			_inbox[no] = inbox = new List<JObject>();
		return inbox;
	}

	// A gift-box message (Protocol_CloverList_): type < 100 a clover (10 a request for one), 100-599 a gift of gems,
	// cherries, friend points, clovers or items, 600/601 a summon ticket, 702 a request for gems, 1000 gems from a friend.
	void Deliver(long to, int type, int value, long from, int now)
	{
		Inbox(to).Add(new JObject { ["id"] = ++_messageId, ["type"] = type, ["mtype"] = 1, ["value"] = value, ["fsno"] = from, ["ts"] = now });
	}

	JObject Take(Member m, long id)
	{
		JObject message = Inbox(m.No).First(g => (long)g["id"] == id);
		Inbox(m.No).Remove(message);
		return message;
	}

	void Gift(Member m, int type, int value)
	{
		string[] fields = { "jewel", "coin", "fp", "clover" };
		m.Add(type < 500 ? fields[type / 100 - 1] : type < 600 ? "f" + (type - 500) : "fp", value);
	}

	void SendClover(Member m, long to, bool fp, int now)
	{
		m.CloverSent[to] = now;
		Deliver(to, 0, 1, m.No, now);
		if (fp)
			m.Add("fp", SendFp);
	}

	void Accept(Member m, JObject clover, bool fp, int now)
	{
		m.Add("clover", 1);
		if (fp && now - (int)clover["ts"] <= 3600)
			m.Add("fp", AcceptFp);
	}

	// What the game pays with; more than the member has is refused (ret -1).
	static void Spend(Member m, string field, int price)
	{
		if (m[field] < price)
			throw new InvalidOperationException("not enough " + field);
		m.Add(field, -price);
	}

	static JObject Clovers(Member m)
	{
		return new JObject { ["fp"] = m["fp"], ["clover"] = m["clover"] };
	}

	static void Progress(Member m, int progress)
	{
		if (progress > 0)
			m["mprog"] = progress;
	}

	static void FreeItems(Member m, string items)
	{
		foreach (string item in items.Split('|', StringSplitOptions.RemoveEmptyEntries))
			m.Add("f" + item, -1);
	}

	// Puts the animal in the slot; animal 0 (the list's NONE) leaves the slot empty.
	static void Slot(Member m, int ano, int slot)
	{
		foreach (int[] animal in m.Animals.Values.Where(a => a[1] == slot))
			animal[1] = -1;
		if (ano != 0)
			m.Animals[ano][1] = slot;
	}

	static int Upgrade(Member m, int ano, int slot)
	{
		if (!m.Animals.TryGetValue(ano, out int[] animal))
			m.Animals[ano] = animal = new[] { 0, slot };
		return ++animal[0];
	}

	JObject Summon(Member m, bool premium, int slot)
	{
		Animal[] pool = Pool(premium);
		int ano = pool[_random.Next(pool.Length)].Ano;
		return new JObject { ["ano"] = ano, ["upg"] = Upgrade(m, ano, slot), ["jewel"] = m["jewel"] };
	}

	// The animals one can summon: those data/cdn/data0aa opens, numbered as Global._animalLevelData (data/Global.json)
	// lists them (by the game's BlockType name, as the Player applies it), without the event animals (300 on); the
	// premium summons only the top class.
	Animal[] Pool(bool premium)
	{
		return Animals().Where(a => a.Ano < 300 && (!premium || a.Class >= 3)).ToArray();
	}

	Animal[] Animals()
	{
		if (_animals == null)
		{
			JArray infos = (JArray)JObject.Parse(File.ReadAllText(Path.Combine(_dataDir, "Global.json")))["Global"]["_animalLevelData"];
			XElement[] xml = XDocument.Load(Path.Combine(_dataDir, "cdn", "data0aa")).Root.Elements("animal").ToArray();
			Type blockType = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType("BlockType")).First(t => t != null);
			_animals = Enumerable.Range(0, Math.Min(infos.Count, xml.Length)).Where(i => (int?)xml[i].Attribute("open") == 1)
				.Select(i => new Animal { Ano = Convert.ToInt32(Enum.Parse(blockType, (string)infos[i]["_type"])), Cost = (int?)xml[i].Attribute("cost") ?? 0, Class = (int?)xml[i].Attribute("class") ?? 0 }).ToArray();
		}
		return _animals;
	}

	// The product of a purchase the payment stand-in paid and this server has not used (for its gift, or for the buyer's
	// answer); none is refused.
	static string Paid(long no, bool gift)
	{
		return HSPPayment.Use(no, gift) ?? throw new InvalidOperationException("no paid purchase");
	}

	// The gems of a gem pack sold as "a_10214_g_0002": data/cdn/data0l's GemPrice of that productID.
	int Pack(string product)
	{
		int id = int.Parse(product.Substring(product.LastIndexOf('_') + 1));
		return (int)XDocument.Load(Path.Combine(_dataDir, "cdn", "data0l")).Root.Elements("GemPrice").First(g => (int)g.Attribute("productID") == id).Attribute("gemCount");
	}

	// An attribute of data/cdn/data0l (XML_Level), or the default XML_Level has for it.
	int Level(string attribute, int fallback)
	{
		return (int?)XDocument.Load(Path.Combine(_dataDir, "cdn", "data0l")).Root.Attribute(attribute) ?? fallback;
	}

	// A weighted draw: value, weight, value, weight, ...
	int Pick(params int[] table)
	{
		int roll = _random.Next(Enumerable.Range(0, table.Length / 2).Sum(i => table[2 * i + 1]));
		for (int i = 0; ; i += 2)
			if ((roll -= table[i + 1]) < 0)
				return table[i];
	}
}
