// Stand-in for the Unity engine (UnityEngine): Object (names, Instantiate, Destroy, null after destroy), attributes, Debug.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool _dead;
		string _name;

		public virtual string name { get { return _name ?? ""; } set { _name = value; } }

		internal virtual Object Copy() { return (Object)MemberwiseClone(); }
		internal static bool Alive(Object o) { return (object)o != null && !o._dead; }
		public static implicit operator bool(Object o) { return Alive(o); }
		public static bool operator ==(Object a, Object b)
		{
			bool an = !Alive(a), bn = !Alive(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static Object Instantiate(Object original) { return Clone(original, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, Tuple.Create(position, rotation)); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (Alive(obj)) Engine._destroyQueue.Add(Tuple.Create(obj, Time.time + t)); }
		public static void DestroyObject(Object obj) { Destroy(obj, 0f); }
		public static void DestroyImmediate(Object obj) { DestroyNow(obj); }
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (Alive(go)) go.transform.root.gameObject._keep = true;
		}
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in Engine.Objects)
				if (go.activeInHierarchy)
					found.AddRange(type == typeof(GameObject) ? new Object[] { go } : go._components.Where(c => type.IsInstanceOfType(c) && !c._dead && (!(c is Behaviour b) || b.enabled)));
			return found.ToArray();
		}

		internal static void DestroyNow(Object obj)
		{
			if (!Alive(obj)) return;
			if (obj is GameObject go)
			{
				var all = new List<GameObject>();
				go.transform.Collect(all);
				foreach (GameObject g in all) foreach (MonoBehaviour b in g._components.OfType<MonoBehaviour>().ToArray()) b.Disable();
				foreach (GameObject g in all) foreach (MonoBehaviour b in g._components.OfType<MonoBehaviour>().ToArray()) b.Kill();
				go.transform.SetParentRaw(null);
				foreach (GameObject g in all) { foreach (Component c in g._components) c._dead = true; g._dead = true; }
			}
			else if (obj is Transform) Debug.LogError("Can't destroy Transform component of " + obj.name);
			else if (obj is Component c)
			{
				if (c is MonoBehaviour b) { b.Disable(); b.Kill(); }
				c._dead = true;
				c.gameObject._components.Remove(c);
			}
			else obj._dead = true;
		}

		static Object Clone(Object original, Tuple<Vector3, Quaternion> at)
		{
			if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null)
			{
				Object copy = original.Copy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			GameObject root;
			Engine._hold++;
			try
			{
				root = CloneTree(src, null, map);
				root.name = src.name + "(Clone)";
				foreach (var pair in map.ToArray())
					if (pair.Key is Component c && !(c is Transform)) { CopyFields(c, (Component)pair.Value, map); ((Component)pair.Value).Cloned(); }
				if (at != null) { root.transform.position = at.Item1; root.transform.rotation = at.Item2; }
			}
			finally { Engine._hold--; }
			root.transform.Sync();
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name) { _activeSelf = src._activeSelf, _madeUp = src._madeUp, layer = src.layer, tag = src.tag };
			map[src] = go;
			map[src.transform] = go.transform;
			Transform t = go.transform, s = src.transform;
			t._localPosition = s._localPosition; t._localRotation = s._localRotation; t._localScale = s._localScale;
			t.SetParentRaw(parent);
			foreach (Component c in src._components)
				if (!(c is Transform) && !c._dead) map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
			foreach (Transform child in s._children.ToArray()) CloneTree(child.gameObject, t, map);
			return go;
		}

		// Unity copies a script's serialized fields; the stand-ins' own components (NGUI...) keep all their state.
		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			if (from is Behaviour b) ((Behaviour)to)._enabled = b._enabled;
			foreach (FieldInfo f in Fields(from.GetType(), !Engine.IsGameType(from.GetType())))
				f.SetValue(to, Map(f.GetValue(from), map, 0));
		}

		static object Map(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
			if (v is Array a)
			{
				Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(Map(a.GetValue(i), map, depth), i);
				return n;
			}
			Type t = v.GetType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var n = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) n.Add(Map(e, map, depth));
				return n;
			}
			if (depth < 5 && Engine.IsSerializableClass(t))
			{
				object n = Activator.CreateInstance(t, true);
				foreach (FieldInfo f in Fields(t, false)) f.SetValue(n, Map(f.GetValue(v), map, depth + 1));
				return n;
			}
			return v;
		}

		// The instance fields of a script up to the engine's base classes: all of them, or those Unity serializes.
		internal static IEnumerable<FieldInfo> Fields(Type type, bool all)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (all ? !f.IsInitOnly : Engine.IsSerialized(f)) yield return f;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	public static class Debug
	{
		static void Print(string kind, object message)
		{
			if (kind == "Error") Engine.Errors.Add(message?.ToString());
			if (Engine.Verbose) Console.Error.WriteLine(kind + ": " + message);
		}
		public static void Log(object message) { Print("Log", message); }
		public static void LogWarning(object message) { Print("Warning", message); }
		public static void LogError(object message) { Print("Error", message); }
	}
}
