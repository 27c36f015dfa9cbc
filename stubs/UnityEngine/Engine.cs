// Stand-in for the Unity engine (UnityEngine): the player loop (not a Unity API), scenes, prefabs, placeholders, Time, Application, Resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public static class Engine
	{
		public static float FrameTime = 1f / 30f;
		public static Dictionary<string, List<Type[]>> Scenes = new Dictionary<string, List<Type[]>>();
		public static Dictionary<string, Type[]> Prefabs = new Dictionary<string, Type[]>();
		public static Action<MonoBehaviour> ScriptCreated;
		public static bool Verbose;                                      // Debug.Log lines and script exceptions to stderr (the player log)
		public static List<string> Errors = new List<string>();          // exceptions thrown by scripts and Debug.LogError lines
		public static List<string> DeviceCalls = new List<string>();     // "OpenURL <url>", "Quit", "Vibrate"
		public static double ClockAhead;                                 // seconds the phone's clock (DateTime.Now, the servers' time) is past the wall clock: each frame run adds its time, nothing sets it back

		internal const int BlankCount = 10;
		internal static readonly List<GameObject> _objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> _scripts = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> _coroutines = new List<Coroutine>();
		internal static readonly List<Timed> _invokes = new List<Timed>();
		internal static readonly List<Tuple<Object, float>> _destroyQueue = new List<Tuple<Object, float>>();
		internal static readonly List<WWW> _downloads = new List<WWW>();
		internal static readonly Dictionary<string, Object> _resources = new Dictionary<string, Object>();
		static readonly Dictionary<Tuple<FieldInfo, int>, Component> _templates = new Dictionary<Tuple<FieldInfo, int>, Component>();
		static readonly List<Action> _posted = new List<Action>();
		static readonly List<Tuple<string, AsyncOperation>> _loads = new List<Tuple<string, AsyncOperation>>();
		static readonly Dictionary<(Type, string), (MethodInfo, Type)[]> _methods = new Dictionary<(Type, string), (MethodInfo, Type)[]>();
		internal static int _hold;
		static int _busy;

		internal sealed class Timed
		{
			public MonoBehaviour Owner; public string Name; public double Due; public int Frame;
			public Timed(MonoBehaviour owner, string name, double due) { Owner = owner; Name = name; Due = due; Frame = Time.frameCount; }
		}

		public static IEnumerable<GameObject> Objects { get { return _objects.Where(g => !g._dead && !g.transform.root.gameObject._asset).ToArray(); } }

		public static void Run(float seconds)
		{
			for (int n = (int)Math.Ceiling(seconds / FrameTime - 1e-3); n > 0; n--) Step();
		}

		public static void Post(Action action) { lock (_posted) _posted.Add(action); }

		public static void Step()
		{
			_busy++;
			try
			{
				Time._frames++;
				Time._delta = FrameTime * Time.timeScale;
				Time._time += Time._delta;
				Time._real += FrameTime;
				ClockAhead += FrameTime;
				Time._smooth += (Time._delta - Time._smooth) * 0.2f;
				DateTime deadline = DateTime.UtcNow.AddSeconds(15);
				foreach (WWW w in _downloads.ToArray()) w._task.Wait(TimeSpan.FromTicks(Math.Max(0, (deadline - DateTime.UtcNow).Ticks)));
				_downloads.RemoveAll(w => w.isDone);
				Input.NextFrame();
				foreach (var load in _loads.ToArray()) { _loads.Remove(load); LoadScene(load.Item1); load.Item2._done = true; }
				foreach (GameObject g in _objects.ToArray()) if (g.activeInHierarchy) (g.GetComponent(typeof(Rigidbody)) as Rigidbody)?.Move(Time._delta);
				MonoBehaviour[] scripts = _scripts.ToArray();
				foreach (MonoBehaviour b in scripts)
					if (b._live && !b._started) { b._started = true; Call(b, "Start", null, false); }
				foreach (MonoBehaviour b in scripts) if (b._live && b._started) Call(b, "Update", null, false);
				foreach (Timed t in _invokes.ToArray())
					if (t.Due <= Time._time + 1e-6 && t.Frame < Time.frameCount && _invokes.Remove(t) && Object.Alive(t.Owner) && !Call(t.Owner, t.Name, null, false))
						Debug.LogError("Trying to Invoke method: " + t.Owner.GetType().Name + "." + t.Name + " couldn't be called.");
				foreach (Coroutine co in _coroutines.ToArray()) if (Ready(co)) Advance(co);
				_coroutines.RemoveAll(co => co._done);
				foreach (MonoBehaviour b in scripts) if (b._live && b._started) Call(b, "LateUpdate", null, false);
				GUILayout.Begin();
				foreach (MonoBehaviour b in scripts) if (b._live && b._started) Call(b, "OnGUI", null, false);
				Action[] posted;	// callbacks and the Player's touches, the frame's last work (a scene they load comes at its end)
				lock (_posted) { posted = _posted.ToArray(); _posted.Clear(); }
				foreach (Action a in posted) Guard(a);
				foreach (var d in _destroyQueue.ToArray())
					if (d.Item2 <= Time._time + 1e-6) { _destroyQueue.Remove(d); Object.DestroyNow(d.Item1); }
				_objects.RemoveAll(g => g._dead);
				_scripts.RemoveAll(b => b._dead);
				string level = _pendingLevel;
				_pendingLevel = null;
				if (level != null) LoadScene(level);
			}
			finally { _busy--; }
		}

		public static void Reset()
		{
			_busy++;
			try { foreach (GameObject g in _objects.ToArray()) if (g.transform._parent == null) Object.DestroyNow(g); }
			finally { _busy--; }
			foreach (Object o in _resources.Values) o._dead = true;
			_objects.Clear(); _scripts.Clear(); _coroutines.Clear(); _invokes.Clear(); _destroyQueue.Clear(); _downloads.Clear();
			_resources.Clear(); _templates.Clear(); _loads.Clear();
			lock (_posted) _posted.Clear();
			_pendingLevel = null;
			_hold = 0;
			Input.Reset();
			Time._time = Time._real = 0; Time._frames = 0; Time._smooth = Time._delta = FrameTime = 1f / 30f; Time.timeScale = 1f;
			Application._frameRate = -1;
			Application.loadedLevelName = "";
			PlayerPrefs._prefs = null;
			Errors.Clear(); DeviceCalls.Clear();
		}

		public static void Press(Vector2 screen) { Input._queue.Add(Tuple.Create(0, screen)); }
		public static void Move(Vector2 screen) { Input._queue.Add(Tuple.Create(1, screen)); }
		public static void Release() { Input._queue.Add(Tuple.Create(2, Vector2.zero)); }
		public static void PressKey(KeyCode key) { Input._pendingKeys.Add(key); }

		// ---- messages and coroutines ----
		internal static void Report(Exception e)
		{
			Errors.Add(e.ToString());
			if (Verbose) Console.Error.WriteLine("Exception: " + e);
		}
		static void Guard(Action a) { try { a(); } catch (Exception e) { Report(e); } }

		// A script's methods of that name taking no argument or one (with its type), most derived first.
		static (MethodInfo, Type)[] Methods(Type type, string name)
		{
			if (!_methods.TryGetValue((type, name), out (MethodInfo, Type)[] found))
			{
				var list = new List<(MethodInfo, Type)>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
							list.Add((m, m.GetParameters().Length == 1 ? m.GetParameters()[0].ParameterType : null));
				_methods[(type, name)] = found = list.ToArray();
			}
			return found;
		}
		internal static MethodInfo FindMethod(Type type, string name, object arg)
		{
			(MethodInfo, Type)[] ms = Methods(type, name);
			if (ms.Length == 0) return null;
			foreach (var m in ms) if (arg != null && m.Item2 != null && m.Item2.IsInstanceOfType(arg)) return m.Item1;
			foreach (var m in ms) if (m.Item2 == null) return m.Item1;
			return arg == null ? ms[0].Item1 : null;
		}
		internal static object Invoke(MonoBehaviour b, MethodInfo m, object arg)
		{
			ParameterInfo[] ps = m.GetParameters();
			if (ps.Length == 1 && arg == null && ps[0].ParameterType.IsValueType) arg = Activator.CreateInstance(ps[0].ParameterType);
			try { return m.Invoke(b, ps.Length == 0 ? null : new[] { arg }); }
			catch (TargetInvocationException e) { Report(e.InnerException); return null; }
		}
		// Calls a message on a script (private methods too); a message returning IEnumerator starts as a coroutine.
		internal static bool Call(MonoBehaviour b, string name, object arg, bool withArg)
		{
			MethodInfo m = FindMethod(b.GetType(), name, withArg ? arg : null);
			if (m == null) return false;
			if (Invoke(b, m, withArg ? arg : null) is IEnumerator e && !b._dead) StartCoroutine(b, e, name);
			return true;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (!owner.gameObject.activeInHierarchy || owner._killed)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { _owner = owner, _routine = routine, _method = method };
			_coroutines.Add(co);
			Advance(co);
			return co;
		}
		internal static void StopCoroutines(MonoBehaviour owner, string method)
		{
			foreach (Coroutine co in _coroutines) if (co._owner == (object)owner && (method == null || co._method == method)) co._done = true;
		}
		static bool Ready(Coroutine co)
		{
			if (co._done || co._owner._dead || co._owner._killed) { co._done = true; return false; }
			if (Time.frameCount <= co._frame) return false;
			if (co._wait is WaitForSeconds) return Time._time + 1e-6 >= co._until;
			if (co._wait is Coroutine c) return c._done;
			if (co._wait is WWW w) return w.isDone;
			if (co._wait is AsyncOperation a) return a.isDone;
			return true;
		}
		static void Advance(Coroutine co)
		{
			bool more;
			try { more = co._routine.MoveNext(); }
			catch (Exception e) { Report(e); more = false; }
			if (!more || co._done) { co._done = true; return; }
			co._wait = co._routine.Current;
			co._frame = Time.frameCount;
			if (co._wait is WaitForSeconds s) co._until = (float)Time._time + s._seconds;
			else if (co._wait is IEnumerator nested) co._wait = StartCoroutine(co._owner, nested, null);
		}

		// ---- scenes ----
		static string _pendingLevel;
		internal static void LoadLevel(string name)
		{
			if (_busy > 0) _pendingLevel = name;
			else LoadScene(name);
		}
		internal static AsyncOperation LoadLevelAsync(string name)
		{
			var op = new AsyncOperation();
			_loads.Add(Tuple.Create(name, op));
			return op;
		}
		static void LoadScene(string name)
		{
			if (!Scenes.TryGetValue(name, out List<Type[]> roots))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			_busy++;
			try
			{
				foreach (GameObject g in _objects.ToArray())
					if (!g._dead && g._keep && g.transform._parent != null) g.transform.parent = null;	// kept, though put under a scene object since
				foreach (GameObject g in _objects.ToArray())
					if (!g._dead && g.transform._parent == null && !g._asset && !g._keep) Object.DestroyNow(g);
				MonoBehaviour[] survivors = _scripts.Where(b => !b._dead && b._awoken).ToArray();
				Application.loadedLevelName = name;
				int level = Scenes.Keys.ToList().IndexOf(name);
				var created = new List<GameObject>();
				var batch = new List<Component>();
				_hold++;
				try
				{
					foreach (Type[] types in roots)
					{
						var go = new GameObject(types[0].Name) { _madeUp = true };
						created.Add(go);
						foreach (Type t in types) batch.Add(go.AddComponent(t));
					}
					Created(batch);
				}
				finally { _hold--; }
				foreach (GameObject go in created) go.transform.Sync();
				foreach (MonoBehaviour b in survivors) if (!b._dead) Call(b, "OnLevelWasLoaded", level, true);
			}
			finally { _busy--; }
		}

		// ---- prefabs, templates and placeholders ----
		internal static bool IsGameType(Type t) { return t.Assembly != typeof(Engine).Assembly; }
		internal static bool IsSerializableClass(Type t)
		{
			return !t.IsAbstract && !t.IsValueType && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly
				&& !typeof(Object).IsAssignableFrom(t) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
		}
		static bool IsSerializableType(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| (t.IsValueType && t.Assembly == typeof(Engine).Assembly) || IsSerializableClass(t);
		}
		internal static bool IsSerialized(FieldInfo f)
		{
			return !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializableType(f.FieldType);
		}

		static void Created(List<Component> batch)
		{
			foreach (MonoBehaviour b in batch.OfType<MonoBehaviour>())
				foreach (FieldInfo f in Object.Fields(b.GetType(), false))
				{
					object held = f.GetValue(b);
					if (held == null && Blank(b, f, f.FieldType, -1, batch) is object v) f.SetValue(b, v);
					else if (held is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))	// an array the script made, whose elements the prefab held
						for (int i = 0; i < a.Length; i++) if (a.GetValue(i) == null) a.SetValue(Blank(b, f, a.GetType().GetElementType(), i, batch), i);
				}
			foreach (MonoBehaviour b in batch.OfType<MonoBehaviour>()) if (ScriptCreated != null) Guard(() => ScriptCreated(b));
		}

		// What a scene would have held in a serialized field the Player left empty.
		static object Blank(MonoBehaviour owner, FieldInfo f, Type t, int index, List<Component> batch)
		{
			string name = index < 0 ? f.Name : f.Name + index;
			if (t == typeof(string)) return "";
			if (t.IsArray)
			{
				Type e = t.GetElementType();
				Array a = Array.CreateInstance(e, typeof(Object).IsAssignableFrom(e) || HoldsWidgets(e) ? BlankCount : 0);
				for (int i = 0; i < a.Length; i++) a.SetValue(Blank(owner, f, e, i, batch), i);
				return a;
			}
			if (t.IsGenericType) return Activator.CreateInstance(t);
			if (t == typeof(GameObject)) return Child(owner, f.Name, name).gameObject;
			if (t == typeof(Transform)) return Child(owner, f.Name, name);
			if (typeof(Component).IsAssignableFrom(t))
			{
				if (t.IsAbstract || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) return null;
				if (!IsGameType(t) || !IsGameType(t.BaseType) && t.BaseType != typeof(MonoBehaviour))	// the game's own widgets too (UIBlockSprite)
					return Child(owner, f.Name, name).gameObject.AddComponent(t);
				return batch.FirstOrDefault(c => c != owner && t.IsInstanceOfType(c)) ?? Template(t, f, index);
			}
			if (typeof(Object).IsAssignableFrom(t))
			{
				if (t.IsAbstract || t == typeof(Object)) return null;
				var o = (Object)Activator.CreateInstance(t, true);
				o.name = name;
				return o;
			}
			if (!IsSerializableClass(t)) return null;
			object n = Activator.CreateInstance(t, true);
			if (HoldsWidgets(t))
				foreach (FieldInfo g in Object.Fields(t, false))
					if (g.GetValue(n) == null && typeof(Object).IsAssignableFrom(g.FieldType)) g.SetValue(n, Blank(owner, g, g.FieldType, index, batch));
			return n;
		}
		// A serializable class holding scene objects (a row's labels), which the scene filled for each element.
		static bool HoldsWidgets(Type t)
		{
			return IsSerializableClass(t) && Object.Fields(t, false).Any(g => typeof(Object).IsAssignableFrom(g.FieldType));
		}
		static HashSet<Assembly> _gameAssemblies;
		static Tuple<object, object, int> _tables;
		// The game's assemblies: those of the scripts in the scene and prefab tables.
		internal static bool IsGameAssembly(Assembly a)
		{
			var tables = Tuple.Create((object)Scenes, (object)Prefabs, Scenes.Count + Prefabs.Count);
			if (!tables.Equals(_tables))
			{
				_tables = tables;
				_gameAssemblies = new HashSet<Assembly>(Scenes.Values.SelectMany(s => s).SelectMany(t => t).Concat(Prefabs.Values.SelectMany(t => t))
					.Where(IsGameType).Select(t => t.Assembly));
			}
			return _gameAssemblies.Contains(a);
		}
		internal static Component MakeUp(GameObject go, Type type)
		{
			if (type == typeof(Collider)) type = typeof(BoxCollider);
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)) return null;
			if (!IsGameType(type)) return go.AddComponent(type);
			if (go._components.Any(c => IsGameType(c.GetType()))) return null;
			Component made;
			_hold++;
			try { made = go.AddComponent(type); Created(new List<Component> { made }); }
			finally { _hold--; }
			go.transform.Sync();
			return made;
		}
		// A placeholder sits in a holder named after the field (one holder for an array's elements), as widgets sit in containers.
		static Transform Child(MonoBehaviour owner, string field, string name)
		{
			Transform holder = owner.transform.Find(field);
			if (holder == null || !holder.gameObject._madeUp) holder = Made(field, owner.transform);
			return Made(name, holder);
		}
		static Transform Made(string name, Transform parent)
		{
			var go = new GameObject(name) { layer = parent.gameObject.layer, _madeUp = true };
			go.transform.SetParentRaw(parent);
			return go.transform;
		}
		// A game script in a field stands for a prefab: an object outside the scene that Instantiate clones.
		static Component Template(Type t, FieldInfo f, int index)
		{
			var key = Tuple.Create(f, index);
			if (_templates.TryGetValue(key, out Component c) && Object.Alive(c)) return c;
			_hold++;
			try
			{
				var go = new GameObject(t.Name) { _asset = true, _madeUp = true };
				_templates[key] = c = go.AddComponent(t);
				Created(new List<Component> { c });
			}
			finally { _hold--; }
			return c;
		}
		static Type FindScript(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.IsDynamic ? null : a.GetType(name, false);
				if (t != null && typeof(Component).IsAssignableFrom(t)) return t;
			}
			return null;
		}
		internal static Object Load(string path)
		{
			if (_resources.TryGetValue(path, out Object o) && Object.Alive(o)) return o;
			string name = path.Substring(path.LastIndexOf('/') + 1);
			Type script = path.StartsWith("Prefab/") || name == path ? FindScript(name) : null;
			if (Prefabs.TryGetValue(path, out Type[] types) || path.StartsWith("Prefab/") || script != null)
			{
				var go = new GameObject(name) { _asset = true, _madeUp = true };
				_hold++;
				try { Created((types ?? (script != null ? new[] { script } : new Type[0])).Select(t => go.AddComponent(t)).ToList()); }
				finally { _hold--; }
				o = go;
			}
			else if (path.StartsWith("Audio/")) o = new AudioClip();
			else o = new Texture2D(2, 2);
			o.name = name;
			return _resources[path] = o;
		}
	}

	public static class Time
	{
		internal static double _time, _real;
		internal static int _frames;
		internal static float _delta = 1f / 30f, _smooth = 1f / 30f;
		public static float deltaTime { get { return _delta; } }
		public static float smoothDeltaTime { get { return _smooth; } }
		public static float time { get { return (float)_time; } }
		public static int frameCount { get { return _frames; } }
		public static float realtimeSinceStartup { get { return (float)_real; } }
		public static float timeScale { get; set; } = 1f;
	}

	public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }
	public enum SystemLanguage { English = 10, Japanese = 22 }

	public static class Application
	{
		static string _dataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "unity-standin-" + Environment.ProcessId);
		internal static int _frameRate = -1;
		public static string loadedLevelName { get; internal set; } = "";
		public static void LoadLevel(string name) { Engine.LoadLevel(name); }
		public static AsyncOperation LoadLevelAsync(string levelName) { return Engine.LoadLevelAsync(levelName); }
		public static string persistentDataPath { get { return _dataPath; } set { _dataPath = value; PlayerPrefs._prefs = null; } }
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static SystemLanguage systemLanguage { get; set; } = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ja" ? SystemLanguage.Japanese : SystemLanguage.English;
		public static int targetFrameRate
		{
			get { return _frameRate; }
			set { _frameRate = value; if (value > 0) Engine.FrameTime = 1f / value; }
		}
		public static void OpenURL(string url) { Engine.DeviceCalls.Add("OpenURL " + url); }
		public static void Quit() { Engine.DeviceCalls.Add("Quit"); }
	}

	public static class Resources
	{
		public static Object Load(string path) { return Engine.Load(path); }
		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (var pair in Engine._resources.Where(p => p.Value == (object)assetToUnload).ToArray()) Engine._resources.Remove(pair.Key);
		}
	}

	public static class Screen
	{
		public static int width { get; set; } = 640;
		public static int height { get; set; } = 960;
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return RuntimeInformation.OSDescription; } }
	}

	public static class Handheld
	{
		public static void Vibrate() { Engine.DeviceCalls.Add("Vibrate"); }
	}
}
