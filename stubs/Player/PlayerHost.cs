// The Unity player's part (a stand-in, not game code): starts the servers, hands the Unity stand-in the game's scenes
// and prefabs, applies the inspector values of data/Global.json, and carries out the typed player commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using HarmonyLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class PlayerHost
{
	// Scene name -> root objects, each the scripts it holds (what the scenes held in the editor).
	public static readonly Dictionary<string, List<Type[]>> Scenes = new Dictionary<string, List<Type[]>>
	{
		{ "Load", new List<Type[]> { new[] { typeof(Global) }, new[] { typeof(DataManager), typeof(CommandManager) }, new[] { typeof(ViewLoad) } } },
		{ "Prologue", new List<Type[]> { new[] { typeof(PrologueUIManager) }, new[] { typeof(Prologue) } } },
		{ "Menu", new List<Type[]> { new[] { typeof(M_Script) }, new[] { typeof(M_UIManager) }, new[] { typeof(ViewRank), typeof(UIRoot) } } },
		{ "Game", new List<Type[]> { new[] { typeof(M_Script) }, new[] { typeof(GameManager), typeof(UIRoot) }, new[] { typeof(LevelManager) }, new[] { typeof(BlockManager), typeof(UIRoot) }, new[] { typeof(AnimalManager), typeof(UIRoot) }, new[] { typeof(EnemyManager), typeof(UIRoot) }, new[] { typeof(UIManager), typeof(UIRoot) } } },
		{ "LevelUp", new List<Type[]> { new[] { typeof(ViewLevelUp) } } },
		{ "RankUp", new List<Type[]> { new[] { typeof(ViewRankUp) } } },
		{ "Empty", new List<Type[]>() },
	};

	// Prefabs whose name is not the name of their script.
	public static readonly Dictionary<string, Type[]> Prefabs = new Dictionary<string, Type[]>
	{
		{ "Prefab/UIRootError", new[] { typeof(PopupError) } },
		{ "Prefab/UIRootLoading", new[] { typeof(PopupLoading) } },
		{ "Prefab/UIRootExit", new[] { typeof(PopupExit) } },
		{ "Prefab/SceneLoading4", new[] { typeof(Loading) } },
		{ "Prefab/MenuUIRoot", new[] { typeof(TopUIManager), typeof(TopUI), typeof(UIRoot) } },
		{ "Prefab/PopupLastRan", new[] { typeof(PopupLastWeekRanking) } },
		{ "Prefab/PopupLastRank", new[] { typeof(PopupLastWeekRanking) } },
		{ "Prefab/PopupImaPainter", new[] { typeof(PopupimaPainter) } },
		{ "Prefab/TimesUP", new[] { typeof(TimesUp) } },
		{ "Prefab/PopupCredit", new[] { typeof(PopupHelp) } },
		{ "Prefab/PopupMonsterDetail2", new[] { typeof(PopupMonsterDetail) } },
		{ "Prefab/PopupUpgradeShop", new[] { typeof(PopupUpgradeShopN) } },
		{ "Prefab/AnimalListItem", new Type[0] },		// rows of list items, found by FindChild("Line1")
		{ "Prefab/AnimalListMiniItem", new Type[0] },
		{ "TutorialSupportFree", new[] { typeof(TutorialSupport) } },
		{ "Prefab/PopupItemSpin", new[] { typeof(PopupItemSpin), typeof(ItemSpinWind) } },
	};

	// The animation clips the scenes held that call back their script at their end: script, field of the animated
	// objects, the event of each one's clip.
	static readonly Dictionary<Type, KeyValuePair<string, string[]>> ClipEvents = new Dictionary<Type, KeyValuePair<string, string[]>>
	{
		{ typeof(Prologue), new KeyValuePair<string, string[]>("_cut", new[] { "Cut1End", "Cut2End", "Cut3End", "Cut4End", "Cut5End" }) },
		{ typeof(PopupAniSumm), new KeyValuePair<string, string[]>("_s", new[] { "EndNoise" }) },
		{ typeof(PopupFriendPoint), new KeyValuePair<string, string[]>("_noise", new[] { "EndNoise" }) },
	};

	// Sprites a field's object held that the game finds by name (Global.FindChildName): script, field, their names.
	static readonly Dictionary<Type, KeyValuePair<string, string[]>> NamedSprites = new Dictionary<Type, KeyValuePair<string, string[]>>
	{
		{ typeof(PopupMuseum), new KeyValuePair<string, string[]>("_skipButton", new[] { "Background", "event", "Sprite (gemIcon)" }) },
		{ typeof(PopupMessage), new KeyValuePair<string, string[]>("_btnYes", new[] { "Sprite (yes_e)" }) },	// MessageItem's NO, cloned from the YES, labels it
	};

	// Prefabs the scenes' scripts held in a field: script, field, the prefab.
	static readonly Dictionary<Type, KeyValuePair<string, string>> PrefabFields = new Dictionary<Type, KeyValuePair<string, string>>
	{
		{ typeof(TopUIManager), new KeyValuePair<string, string>("objPopupAniSumm", "Prefab/PopupAniSumm") },
		{ typeof(ViewRank), new KeyValuePair<string, string>("_inviteItemPrefab", "RankInviteItem") },
		{ typeof(PopupSupport), new KeyValuePair<string, string>("_animalanimation", "Prefab/SupportAnimation") },
	};

	// The tweens the prefabs held that call back their script when they end: script, each tween's type and message;
	// they wait disabled until the script plays them.
	static readonly Dictionary<Type, KeyValuePair<Type, string>[]> TweenEvents = new Dictionary<Type, KeyValuePair<Type, string>[]>
	{
		{ typeof(FlyItem), new[] { new KeyValuePair<Type, string>(typeof(TweenPosition), "EndMove"), new KeyValuePair<Type, string>(typeof(TweenColor), "End") } },
	};

	// Fields of a prefab's script that held the prefab's own object (or its component of the field's type): script, field.
	static readonly Dictionary<Type, string> SelfFields = new Dictionary<Type, string>
	{
		{ typeof(SupportAnimation), "parents" },
		{ typeof(TopUIManager), "_menuUIRoot" },
	};

	// Parts of a prefab held under the object of one of its script's fields: script, field, the part's prefab.
	static readonly Dictionary<Type, KeyValuePair<string, string>> Parts = new Dictionary<Type, KeyValuePair<string, string>>
	{
		{ typeof(Loading), new KeyValuePair<string, string>("_uiAnchorTip", "Prefab/PopupTipLoad") },
	};

	// The colliders the prefabs held to be touched: script, the collider's size.
	static readonly Dictionary<Type, Vector3> Colliders = new Dictionary<Type, Vector3>
	{
		{ typeof(Block), new Vector3(Global._blockOffsetX, Global._blockOffsetY, 1f) },
	};

	// The cameras the scenes held that deliver touches (NGUI's UICamera, whose camera sees the UIRoot's 2 units high screen):
	// script, field of the camera (or the name of its UIRoot's camera, which the script does not hold).
	static readonly Dictionary<Type, string> TouchCameras = new Dictionary<Type, string>
	{
		{ typeof(BlockManager), "_blockCamera" },
		{ typeof(ViewRank), "Camera" },
	};

	// The lists a finger drags (NGUI's UIDraggablePanel, moving up and down over a clip area of 600x650 pixels): script,
	// the field of the panel, the field of the grid of rows inside it.
	static readonly Dictionary<Type, KeyValuePair<string, string>> Lists = new Dictionary<Type, KeyValuePair<string, string>>
	{
		{ typeof(ViewRank), new KeyValuePair<string, string>("_gridTransform", "_grid") },
	};

	// Where the scenes held a script's part (NGUI pixels from its UIRoot's centre): script, field, local position. The board's
	// blocks lie from the screen's bottom edge up (the Tutorial's finger points at them 604 pixels down, its tip 124 above
	// the finger's centre), the HUD above them.
	static readonly Dictionary<Type, KeyValuePair<string, Vector3>> Places = new Dictionary<Type, KeyValuePair<string, Vector3>>
	{
		{ typeof(BlockManager), new KeyValuePair<string, Vector3>("_panelBlock", new Vector3(0f, -480f, 0f)) },
		{ typeof(ViewRank), new KeyValuePair<string, Vector3>("_grid", new Vector3(0f, 260f, 0f)) },	// the lobby's five rows on the list's area
	};

	// The widget arrays whose length the game reads, as many as the prefab held: script, fields, count.
	static readonly Dictionary<Type, KeyValuePair<string[], int>> ArrayLengths = new Dictionary<Type, KeyValuePair<string[], int>>
	{
		{ typeof(PopupCherryShop), new KeyValuePair<string[], int>(new[] { "_cherryCount", "_price", "_bonus" }, 4) },
		{ typeof(Box_g), new KeyValuePair<string[], int>(new[] { "_box" }, 3) },
		{ typeof(Prologue), new KeyValuePair<string[], int>(new[] { "_cut5" }, 24) },
	};

	// Components a prefab's object held beside its script (tweens idle until played); the script's fields of their
	// types held them.
	static readonly Dictionary<Type, Type[]> OwnParts = new Dictionary<Type, Type[]>
	{
		{ typeof(Block), new[] { typeof(TweenPosition) } },
		{ typeof(EffectSprite), new[] { typeof(UISprite) } },
		{ typeof(PopupFriendPoint), new[] { typeof(TweenNoise) } },
	};

	// The buttons the prefabs held that the game switches off or hides: script, each button's message and the field
	// holding it (null: the script's own object). A script's other buttons send its Btn* handlers (a row's OnClick); a
	// button the game gives another message (functionName) sends that.
	static readonly Dictionary<Type, string[][]> Buttons = new Dictionary<Type, string[][]>
	{
		{ typeof(InviteItem), new[] { new[] { "BtnInvite", "_button" } } },
		{ typeof(FreeGiftItem), new[] { new[] { "BtnSendGift", "_button" } } },
		{ typeof(MuseumItem), new[] { new[] { "BtnStart", "_button" }, new[] { "BtnRetryYes", "btnRetryContinue" }, new[] { "BtnRetryNo", "btnRetryClose" } } },
		{ typeof(PopupMuseum), new[] { new[] { "BtnSkip", "_skipButton" }, new[] { "BtnClose", "_closeButton" }, new[] { "BtnZoom", "_helpButton" }, new[] { "BtnHelp", "_helpButton" } } },
		{ typeof(ItemRank), new[] { new[] { "BtnClover", "btnClover" }, new[] { "BtnTimer", "btnClover" } } },
		{ typeof(PopupLastWeekRanking), new[] { new[] { "BtnClose", "_btnClose" } } },
		{ typeof(TopUIManager), new[] { new[] { "BtnCherryShop", "_btnCherryShopCollider" }, new[] { "BtnJewelryShop", "_btnJewelShopCollider" } } },
		{ typeof(PopupMessage), new[] { new[] { "BtnYes", "_btnYes" }, new[] { "BtnClose", "_btnClose" }, new[] { "BtnYes", "_btnPrice" } } },	// a price box's YES shows its price
		{ typeof(PopupBuyInfo), new[] { new[] { "BtnYes", "_btnYes" }, new[] { "BtnClose", "_btnClose" } } },
		{ typeof(PopupItemShopN), new[] { new[] { "BtnStart", "_btnStart" }, new[] { "BtnUpgrade", "_btnBlockUpgrade" } } },
		{ typeof(PopupBossBattle), new[] { new[] { "BtnFreeKey", "_btnFreeKey" } } },
		{ typeof(PopupMagicSeconds), new[] { new[] { "BtnBuy", "btnbuy" }, new[] { "BtnClose", "btnclose" }, new[] { "BtnOneMore", "btnOneMore" } } },
		{ typeof(PopupFriendPoint), new[] { new[] { "BtnRetry", "_btnRetry" }, new[] { "BtnYes", null } } },	// OK's collider: _btnBackground's grandparent, the popup's object
		{ typeof(TutorialFpFree), new[] { new[] { "BtnOk", "_buttonOk" } } },
		{ typeof(PopupLuckySpin), new[] { new[] { "BtnRetry", "_buttonDiamond" } } },
		{ typeof(ItemSelect), new[] { new[] { "BtnSelect", null } } },
		{ typeof(UIManager), new[] { new[] { "OnPause", null } } },
		{ typeof(PopupPause), new[] { new[] { "OnContinue", null }, new[] { "OnExit", null } } },
		{ typeof(MonsterItem), new[] { new[] { "OnBtn", null } } },
		{ typeof(Prologue), new[] { new[] { "BtnNext", "_btnNext" } } },
		{ typeof(PopupAttendance), new[] { new[] { "BtnClose", "_btnClose" } } },
		{ typeof(ViewRankUp), new[] { new[] { "BtnShowOff", "_btnShowOff" } } },
	};

	// The lists that show one row, in their middle (a panel clipped to a row that NGUI's UICenterOnChild, on the grid in it,
	// centres): script, the fields of the panel, of the grid of rows and of the centring, and the panel's wheel factor (the
	// museum's arrows scroll 60 x the frame's time, 2 at 30 frames a second: a page of 200); a row
	// away from the middle is not on the screen.
	static readonly Dictionary<Type, KeyValuePair<string[], float>> OneRowLists = new Dictionary<Type, KeyValuePair<string[], float>>
	{
		{ typeof(PopupMuseum), new KeyValuePair<string[], float>(new[] { "_dragPanel", "_grid", "_centerOnChild" }, 100f) },
	};

	const BindingFlags AnyField = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

	public static StandInServer Server;
	static JObject _inspector;

	// The repo's data/ folder, as the build wrote it into this assembly.
	public static string DataDir
	{
		get { return typeof(PlayerHost).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "DataDir").Value; }
	}

	public static string ServerFile;	// --server: where the game server keeps its members (none: in memory)
	static string _phone, _phoneMember;	// the first phone's folder and HSP member file

	// Sets the player up as the device would be: servers on loopback, the member's save folder, the first scene.
	public static void Start(string saveDir)
	{
		_phone = saveDir;
		_phoneMember = HSPStandIn.MemberFile;
		Boot(saveDir);
	}

	static void Boot(string saveDir)
	{
		if (_clock == null)
			(_clock = new Harmony("player.clock")).Patch(AccessTools.PropertyGetter(typeof(DateTime), "Now"), postfix: new HarmonyMethod(typeof(PlayerHost), nameof(PhoneNow)));
		Engine.Reset();
		FreshStatics();
		UICamera.ResetLockInput();
		Directory.CreateDirectory(saveDir);
		Application.persistentDataPath = saveDir;
		if (Server == null)
			Server = new StandInServer(DataDir, ServerFile);
		HSPStandIn.ServerAddress = Server.GameAddress;
		Global.cdnAddress = Server.CdnAddress;
		_inspector = JObject.Parse(File.ReadAllText(Path.Combine(DataDir, "Global.json")));
		Engine.Scenes = Scenes;
		Engine.Prefabs = Prefabs;
		Engine.ScriptCreated = ApplyInspector;
		Application.LoadLevel("Load");
		Engine.Step();
	}

	// The phone's clock, which the game reads as DateTime.Now: the wall clock and the time the frames have run (Engine.ClockAhead).
	static Harmony _clock;

	static void PhoneNow(ref DateTime __result)
	{
		__result = __result.AddSeconds(Engine.ClockAhead);
	}

	// The game's static fields as a new start of the app finds them (a restart runs in this process): taken at the first
	// start, put back at each; arrays, lists and tables as copies.
	static List<KeyValuePair<FieldInfo, object>> _freshStatics;

	static void FreshStatics()
	{
		if (_freshStatics == null)
			_freshStatics = typeof(Global).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
				.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				.Where(f => !f.IsLiteral && !f.IsInitOnly).Select(f => new KeyValuePair<FieldInfo, object>(f, Copy(f.GetValue(null)))).ToList();
		foreach (KeyValuePair<FieldInfo, object> s in _freshStatics)
			s.Key.SetValue(null, Copy(s.Value));
	}

	static object Copy(object value)
	{
		if (value is Array)
			return ((Array)value).Clone();
		if (value is System.Collections.ICollection && value.GetType().IsGenericType)
			return Activator.CreateInstance(value.GetType(), value);
		return value;
	}

	static void ApplyInspector(MonoBehaviour script)
	{
		JToken values = _inspector[script.GetType().Name];
		if (values != null)
			JsonConvert.PopulateObject(values.ToString(), script);
		KeyValuePair<Type, string>[] tweens;
		if (TweenEvents.TryGetValue(script.GetType(), out tweens))
			foreach (KeyValuePair<Type, string> tween in tweens)
			{
				UITweener t = (UITweener)script.gameObject.AddComponent(tween.Key);
				t.callWhenFinished = tween.Value;
				t.enabled = false;
			}
		Vector3 size;
		if (Colliders.TryGetValue(script.GetType(), out size))
			script.gameObject.AddComponent<BoxCollider>().size = size;
		KeyValuePair<string[], int> lengths;
		if (ArrayLengths.TryGetValue(script.GetType(), out lengths))
			foreach (string name in lengths.Key)
			{
				FieldInfo field = script.GetType().GetField(name);
				Array held = (Array)field.GetValue(script), kept = Array.CreateInstance(held.GetType().GetElementType(), lengths.Value);
				Type element = kept.GetType().GetElementType();
				Array.Copy(held, kept, Math.Min(held.Length, lengths.Value));
				for (int i = 0; i < kept.Length; i++)
					if (element.Assembly != typeof(Engine).Assembly)	// game scripts: the prefab's own child objects, not templates
						kept.SetValue(NGUITools.AddChild(script.gameObject, ((Component)kept.GetValue(i)).gameObject).GetComponent(element), i);
					else if (kept.GetValue(i) == null)	// more than the placeholders: beside them
					{
						GameObject more = new GameObject(name + i);
						more.transform.parent = ((Component)held.GetValue(0)).transform.parent;
						kept.SetValue(more.AddComponent(element), i);
					}
				field.SetValue(script, kept);
			}
		// The game's buttons (UIButtonPoko) a script holds are its prefab's own, sending to it; one made up on a scene's
		// object sends to the script it sits in.
		UIButtonPoko made = script as UIButtonPoko;
		Transform blank = made != null ? made.target.transform : null;
		while (blank != null && blank != made.transform)
			blank = blank.parent;
		for (Transform t = blank != null ? made.transform.parent : null; t != null; t = t.parent)
			if (t.GetComponents<MonoBehaviour>().Any(c => c != null && !(c is UIButtonPoko) && c.GetType().Assembly == script.GetType().Assembly))
			{
				made.target = t.gameObject;
				break;
			}
		foreach (FieldInfo f in script.GetType().GetFields(AnyField).Where(f => f.FieldType == typeof(UIButtonPoko) || f.FieldType == typeof(UIButtonPoko[])))
		{
			UIButtonPoko[] held = f.GetValue(script) as UIButtonPoko[] ?? new[] { (UIButtonPoko)f.GetValue(script) };
			for (int i = 0; i < held.Length; i++)
				if (held[i] != null && held[i].transform.root != script.transform.root)
				{
					held[i] = NGUITools.AddChild(script.gameObject, held[i].gameObject).GetComponent<UIButtonPoko>();
					held[i].target = script.gameObject;
				}
			f.SetValue(script, f.FieldType.IsArray ? (object)held : held[0]);
		}
		string[][] buttons;
		if (Buttons.TryGetValue(script.GetType(), out buttons))
			foreach (string[] button in buttons.Where(b => b[1] != null && script.GetType().GetField(b[1], AnyField).FieldType == typeof(UIButtonPoko)))
				((UIButtonPoko)script.GetType().GetField(button[1], AnyField).GetValue(script)).functionName = button[0];
		Type[] own;
		if (OwnParts.TryGetValue(script.GetType(), out own))
			foreach (Type type in own)
			{
				Component c = script.gameObject.AddComponent(type);
				if (c is UITweener) ((UITweener)c).enabled = false;
				foreach (FieldInfo f in script.GetType().GetFields().Where(f => f.FieldType == type))
					f.SetValue(script, c);
			}
		string camera;
		if (TouchCameras.TryGetValue(script.GetType(), out camera))
		{
			FieldInfo field = script.GetType().GetField(camera);
			Camera c = field != null ? (Camera)field.GetValue(script) : new GameObject(camera).AddComponent<Camera>();
			c.transform.parent = script.transform;
			c.orthographicSize = 1f;
			c.gameObject.AddComponent<UICamera>();
		}
		KeyValuePair<string, Vector3> place;
		if (Places.TryGetValue(script.GetType(), out place))
			((Component)script.GetType().GetField(place.Key).GetValue(script)).transform.localPosition = place.Value;
		KeyValuePair<string, string> list;
		if (Lists.TryGetValue(script.GetType(), out list))
		{
			Transform panel = ((Component)script.GetType().GetField(list.Key).GetValue(script)).transform;
			panel.gameObject.AddComponent<UIDraggablePanel>().scale = new Vector3(0f, 1f, 0f);
			panel.gameObject.AddComponent<BoxCollider>().size = new Vector3(600f, 650f, 1f);
			((Component)script.GetType().GetField(list.Value).GetValue(script)).transform.parent = panel;
		}
		KeyValuePair<string[], float> oneRow;
		if (OneRowLists.TryGetValue(script.GetType(), out oneRow))
		{
			UIDraggablePanel panel = (UIDraggablePanel)script.GetType().GetField(oneRow.Key[0]).GetValue(script);
			Transform grid = ((Component)script.GetType().GetField(oneRow.Key[1]).GetValue(script)).transform;
			grid.parent = panel.transform;
			script.GetType().GetField(oneRow.Key[2]).SetValue(script, grid.gameObject.AddComponent<UICenterOnChild>());
			panel.scrollWheelFactor = oneRow.Value;
		}
		KeyValuePair<string, string> part;
		if (Parts.TryGetValue(script.GetType(), out part))
		{
			Component holder = (Component)script.GetType().GetField(part.Key, AnyField).GetValue(script);
			((GameObject)UnityEngine.Object.Instantiate(Resources.Load(part.Value))).transform.parent = holder.transform;
		}
		string self;
		if (SelfFields.TryGetValue(script.GetType(), out self))
		{
			FieldInfo field = script.GetType().GetField(self);
			field.SetValue(script, field.FieldType == typeof(GameObject) ? (object)script.gameObject : script.GetComponent(field.FieldType));
		}
		KeyValuePair<string, string[]> sprites;
		if (NamedSprites.TryGetValue(script.GetType(), out sprites))
			foreach (string name in sprites.Value)
			{
				GameObject sprite = new GameObject(name);
				sprite.AddComponent<UISprite>();
				sprite.transform.parent = ((Component)script.GetType().GetField(sprites.Key).GetValue(script)).transform;
			}
		KeyValuePair<string, string> prefab;
		if (PrefabFields.TryGetValue(script.GetType(), out prefab))
			script.GetType().GetField(prefab.Key).SetValue(script, Resources.Load(prefab.Value));
		KeyValuePair<string, string[]> clips;
		if (ClipEvents.TryGetValue(script.GetType(), out clips))
		{
			object held = script.GetType().GetField(clips.Key, AnyField).GetValue(script);
			GameObject[] animated = held as GameObject[] ?? new[] { ((Component)held).gameObject };
			for (int i = 0; i < clips.Value.Length; i++)
			{
				ClipEvent clip = animated[i].AddComponent<ClipEvent>();
				clip.receiver = script.gameObject;
				clip.message = clips.Value[i];
			}
		}
	}

	// The live script named so: Script, the active one created last; Script@text, the one whose object shows that text
	// (e.g. a list row); Script#n, the n-th of its scripts on the screen as show numbers them.
	public static MonoBehaviour Find(string script)
	{
		string[] part = script.Split(new[] { '@' }, 2);
		string[] nth = part.Length == 1 ? script.Split('#') : new string[0];
		int n;
		if (nth.Length == 2 && int.TryParse(nth[1], out n))
			return Shown().Where(s => s.GetType().Name == nth[0]).ElementAtOrDefault(n - 1);
		MonoBehaviour found = null;
		foreach (GameObject go in Engine.Objects)
			foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
				if (mb != null && mb.GetType().Name == part[0] && (part.Length == 1 || Shows(go.transform, part[1])) && (found == null || go.activeInHierarchy))
					found = mb;
		return found;
	}

	static bool Shows(Transform t, string text)
	{
		if (Text(t.gameObject) == text)
			return true;
		for (int i = 0; i < t.childCount; i++)
			if (Shows(t.GetChild(i), text))
				return true;
		return false;
	}

	// Carries out one command line; false on quit.
	public static bool Execute(string line, TextWriter output)
	{
		// words apart by spaces; one in quotes may hold them (tap MuseumItem@"MISSION FAIL" BtnRetryNo)
		string[] word = Regex.Matches(line, "(?:\"[^\"]*\"|[^\\s\"])+").Select(m => m.Value.Replace("\"", "")).ToArray();
		if (word.Length == 0 || word[0].StartsWith("#"))
			return true;
		switch (word[0])
		{
		case "tap":
		{
			MonoBehaviour target = Find(word[1]);
			if (target == null) { output.WriteLine("tap: no " + word[1] + " on the screen"); break; }
			Tap(target, word[1], word[2], word.Length > 3 ? word[3] : null, output);
			break;
		}
		case "type":
		{
			MonoBehaviour target = Find(word[1]);
			string text = string.Join(" ", word.Skip(3));
			FieldInfo field = target == null ? null : target.GetType().GetField(word[2], AnyField);
			if (field == null) { output.WriteLine("type: no " + word[1] + "." + word[2]); break; }
			object input = field.GetValue(target);
			if (input is UIInputSysFont) ((UIInputSysFont)input).text = text;
			else if (input is UILabel) ((UILabel)input).text = text;
			else field.SetValue(target, text);
			output.WriteLine("typed " + word[1] + "." + word[2] + " = " + text);
			break;
		}
		case "touch":
			Engine.Press(new Vector2(float.Parse(word[1]), float.Parse(word[2])));
			Engine.Step();
			output.WriteLine("touch " + word[1] + " " + word[2]);
			break;
		case "drag":
		{
			Vector2 from = new Vector2(float.Parse(word[1]), float.Parse(word[2]));
			Vector2 to = new Vector2(float.Parse(word[3]), float.Parse(word[4]));
			Engine.Press(from);
			Engine.Step();
			for (int i = 1; i <= 10; i++)
			{
				Engine.Move(from + (to - from) * (i / 10f));
				Engine.Step();
			}
			output.WriteLine("drag to " + word[3] + " " + word[4]);
			break;
		}
		case "release":
			Engine.Release();
			Engine.Step();
			output.WriteLine("release");
			break;
		case "wait":
			Engine.Run(float.Parse(word[1], System.Globalization.CultureInfo.InvariantCulture));
			output.WriteLine("waited " + word[1] + " s, scene " + Application.loadedLevelName);
			break;
		case "key":
			Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), word[1]));
			Engine.Step();
			output.WriteLine("key " + word[1]);
			break;
		case "show":
			Show(output);
			break;
		case "restart":
			Boot(Application.persistentDataPath);
			output.WriteLine("restarted: scene Load, the same device and game server");
			break;
		case "member":
		{
			string file = word.Length > 1 ? Path.GetFullPath(word[1]) : _phoneMember;
			if (!File.Exists(file)) { output.WriteLine("member: no file " + file); break; }
			long no = (long)JObject.Parse(File.ReadAllText(file))["memberNo"];
			HSPStandIn.MemberFile = file;
			Boot(no == (long)JObject.Parse(File.ReadAllText(_phoneMember))["memberNo"] ? _phone : _phone.TrimEnd('/', '\\') + "-" + no);
			output.WriteLine("member " + no + "'s phone: scene Load, folder " + Application.persistentDataPath + ", the same game server");
			break;
		}
		case "quit":
			return false;
		default:
			output.WriteLine("unknown command: " + word[0]);
			break;
		}
		if (Engine.DeviceCalls.Contains("Quit"))
		{
			output.WriteLine("the game quit (Application.Quit)");
			return false;
		}
		return true;
	}

	// A finger on the button that sends method to the script (shown as name), when one can press it now.
	public static void Tap(MonoBehaviour target, string name, string method, string text, TextWriter output)
	{
		string refused = Refusal(target, method);
		if (refused != null) { output.WriteLine("tap " + name + "." + method + " refused: " + refused); return; }
		// the button's message is sent within a frame, as NGUI's click is (a scene load it asks for waits for the frame's end)
		object arg = text != null ? Argument(target, method, text) : null;
		Engine.Post(() => target.gameObject.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver));
		output.WriteLine("tap " + name + "." + method);
		Engine.Step();
	}

	// Why a finger cannot press the button that sends method to the script now (null: it can).
	static string Refusal(MonoBehaviour target, string method)
	{
		if (!target.gameObject.activeInHierarchy)
			return target.GetType().Name + " is not shown";
		if (AwayFromTheMiddle(target))
			return target.GetType().Name + " is not on the screen";
		if (UICamera.Locked)
			return "input is locked (a request is out)";
		UIButtonPoko[] sending = Engine.Objects.SelectMany(o => o.GetComponents<UIButtonPoko>()).Where(b => b.target == target.gameObject && b.functionName == method).ToArray();
		string[] held = Buttons.ContainsKey(target.GetType()) ? Buttons[target.GetType()].FirstOrDefault(b => b[0] == method) : null;
		GameObject button = sending.Length > 0 ? sending.OrderBy(b => !b.gameObject.activeInHierarchy).First().gameObject : null;
		if (button == null && held != null && held[1] != null)
		{
			object c = target.GetType().GetField(held[1], AnyField).GetValue(target);
			if ((UnityEngine.Object)c == null)
				return "its button is not there";
			button = c is Component ? ((Component)c).gameObject : (GameObject)c;
			UIButtonPoko poko = button.GetComponent<UIButtonPoko>();
			if (poko != null && button.activeInHierarchy)
				return "its button sends " + poko.functionName + " now";
		}
		if (button == null && held == null && !method.StartsWith("Btn") && method != "OnClick")
			return method + " is not a button's message";
		if (button == null && held == null)
			return null;
		if (button == null)
			button = target.gameObject;
		if (!button.activeInHierarchy)
			return "its button is not shown";
		Collider collider = (Collider)button.GetComponent(typeof(Collider));
		return collider != null && !collider.enabled ? "its button's collider is off" : null;
	}

	// A row of a one-row list farther than half a cell from the list's middle (its panel moved as far).
	static bool AwayFromTheMiddle(MonoBehaviour row)
	{
		UIGrid grid = row.transform.parent == null ? null : row.transform.parent.GetComponent<UIGrid>();
		float x = row.transform.localPosition.x + (grid == null ? 0f : grid.transform.localPosition.x);
		for (Transform t = grid == null ? null : grid.transform.parent; t != null; t = t.parent)
		{
			MonoBehaviour list = t.GetComponents<MonoBehaviour>().FirstOrDefault(c => c != null && OneRowLists.ContainsKey(c.GetType()));
			if (list != null)
				return (UIGrid)list.GetType().GetField(OneRowLists[list.GetType()].Key[1]).GetValue(list) == grid && Mathf.Abs(x) >= grid.cellWidth / 2f;
			x += t.localPosition.x;
		}
		return false;
	}

	static object Argument(MonoBehaviour target, string method, string text)
	{
		MethodInfo m = target.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
		Type type = m != null && m.GetParameters().Length == 1 ? m.GetParameters()[0].ParameterType : typeof(string);
		if (type == typeof(GameObject)) { MonoBehaviour other = Find(text); return other == null ? null : other.gameObject; }
		return type == typeof(string) ? text : Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
	}

	// The screen: every active object holding a script or a label with text, by depth in its tree; a script with several
	// on the screen has its number beside it (Script#n), but not a button (a tap names the script it sends to) nor a block
	// (touched at its point).
	public static void Show(TextWriter output)
	{
		output.WriteLine("scene " + Application.loadedLevelName);
		Dictionary<MonoBehaviour, string> names = new Dictionary<MonoBehaviour, string>();
		foreach (List<MonoBehaviour> same in Shown().GroupBy(s => s.GetType()).Select(g => g.ToList()))
			for (int i = 0; i < same.Count; i++)
				names[same[i]] = same[i].GetType().Name + (same.Count > 1 && !(same[i] is UIButtonPoko) && !(same[i] is Block) ? "#" + (i + 1) : "");
		foreach (GameObject go in Roots())
			Show(go.transform, 1, names, output);
	}

	static void Show(Transform t, int depth, Dictionary<MonoBehaviour, string> names, TextWriter output)
	{
		if (!t.gameObject.activeInHierarchy)
			return;
		string text = Text(t.gameObject);
		string scripts = string.Join(",", Scripts(t).Select(c => names[c]));
		if (text.Length > 0 || scripts.Length > 0)
			output.WriteLine(new string(' ', depth * 2) + t.name + (scripts.Length > 0 ? " [" + scripts + "]" : "") + (text.Length > 0 ? ": " + text : ""));
		for (int i = 0; i < t.childCount; i++)
			Show(t.GetChild(i), depth + 1, names, output);
	}

	static List<GameObject> Roots() { return Engine.Objects.Where(o => o.transform.parent == null && o.activeInHierarchy).ToList(); }

	// The game's scripts an object shows (not its widgets and tweens).
	static IEnumerable<MonoBehaviour> Scripts(Transform t)
	{
		return t.GetComponents<MonoBehaviour>().Where(c => c != null && c.GetType().Assembly.GetName().Name == "Game" && !(c is UIWidget) && !(c is UITweener));
	}

	// The game's scripts on the screen, in the order show prints them.
	static IEnumerable<MonoBehaviour> Shown()
	{
		return Roots().SelectMany(go => Shown(go.transform));
	}

	static IEnumerable<MonoBehaviour> Shown(Transform t)
	{
		if (!t.gameObject.activeInHierarchy)
			return Enumerable.Empty<MonoBehaviour>();
		return Scripts(t).Concat(Enumerable.Range(0, t.childCount).SelectMany(i => Shown(t.GetChild(i))));
	}

	public static string Text(GameObject go)
	{
		Block block = go.GetComponent<Block>();
		if (block != null) return block.Type + (block._spriteBody.color.r < 0.6f ? " (dimmed)" : "") + " at " + ScreenPoint(block.transform.position);
		UILabel label = go.GetComponent<UILabel>();
		if (label != null && !string.IsNullOrEmpty(label.text)) return label.text;
		UISysFontLabel sys = go.GetComponent<UISysFontLabel>();
		if (sys != null && !string.IsNullOrEmpty(sys.Text)) return sys.Text;
		return "";
	}

	// Where a world point shows on the screen, as the camera that takes the touches (NGUI's UICamera) sees it: "x,y".
	public static string ScreenPoint(Vector3 world)
	{
		Vector3 p = ((UICamera)UnityEngine.Object.FindObjectOfType(typeof(UICamera))).GetComponent<Camera>().WorldToScreenPoint(world);
		return Mathf.RoundToInt(p.x) + "," + Mathf.RoundToInt(p.y);
	}
}

// An animation clip playing when its object is shown, sending its event to the script at its end (Unity's Animation).
public class ClipEvent : MonoBehaviour
{
	public GameObject receiver;
	public string message;
	public float length = 2f;
	float _left;

	void OnEnable() { _left = length; }

	void Update()
	{
		if (_left > 0f && (_left -= Time.deltaTime) <= 0f)
			receiver.SendMessage(message, SendMessageOptions.DontRequireReceiver);
	}
}
