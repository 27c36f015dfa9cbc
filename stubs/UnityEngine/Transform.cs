// Stand-in for the Unity engine (UnityEngine): Transform hierarchy with local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }

	public class Transform : Component, IEnumerable
	{
		internal Vector3 _localPosition, _localScale = Vector3.one;
		internal Quaternion _localRotation = Quaternion.identity;
		internal Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();

		public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
		public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
		public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }
		public Vector3 localEulerAngles { get { return _localRotation.eulerAngles; } set { _localRotation = Quaternion.Euler(value); } }
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 position
		{
			get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
			set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
			set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}
		public Vector3 lossyScale { get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); } }
		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p) { return Divide(Quaternion.Inverse(rotation) * (p - position), lossyScale); }
		static Vector3 Divide(Vector3 a, Vector3 b) { return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z); }

		public void Rotate(Vector3 eulerAngles) { Rotate(eulerAngles, Space.Self); }
		public void Rotate(Vector3 eulerAngles, Space relativeTo)
		{
			if (relativeTo == Space.Self) _localRotation = _localRotation * Quaternion.Euler(eulerAngles);
			else rotation = Quaternion.Euler(eulerAngles) * rotation;
		}
		public void LookAt(Vector3 worldPosition) { rotation = Quaternion.LookRotation(worldPosition - position, Vector3.up); }

		// Setting the parent keeps the world position, rotation and scale, as in Unity.
		public Transform parent
		{
			get { return _parent; }
			set
			{
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				SetParentRaw(value);
				position = p;
				rotation = r;
				_localScale = value == null ? s : Divide(s, value.lossyScale);
				Sync();
			}
		}
		public Transform root { get { return _parent == null ? this : _parent.root; } }
		public int childCount { get { return _children.Count; } }
		public int GetChildCount() { return _children.Count; }
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Transform GetChild(int index) { return GetChild(index, Assembly.GetCallingAssembly()); }
		// The game asking a made-up object for a child it lacks gets made-up ones up to it, as the prefab held them.
		internal Transform GetChild(int index, Assembly caller)
		{
			while (index >= _children.Count && gameObject._madeUp && Engine.IsGameAssembly(caller))
				new GameObject("child" + _children.Count) { layer = gameObject.layer, _madeUp = true }.transform.SetParentRaw(this);
			return _children[index];
		}
		public IEnumerator GetEnumerator() { return _children.ToList().GetEnumerator(); }
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Transform FindChild(string name) { return Find(name, Assembly.GetCallingAssembly()); }
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Transform Find(string name) { return Find(name, Assembly.GetCallingAssembly()); }
		// The game asking a made-up object for a child it lacks gets a made-up one, as the prefab held it.
		internal Transform Find(string name, Assembly caller)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform c = t._children.FirstOrDefault(x => x.name == part);
				if (c == null && t.gameObject._madeUp && Engine.IsGameAssembly(caller))
					(c = new GameObject(part) { layer = t.gameObject.layer, _madeUp = true }.transform).SetParentRaw(t);
				if ((t = c) == null) return null;
			}
			return t;
		}

		internal void SetParentRaw(Transform p)
		{
			if (_parent != null) _parent._children.Remove(this);
			_parent = p;
			if (p != null) p._children.Add(this);
		}
		internal void Collect(List<GameObject> all)
		{
			all.Add(gameObject);
			foreach (Transform c in _children) c.Collect(all);
		}
		// Brings every script below here in line with its object's activity: Awake, OnEnable, OnDisable.
		internal void Sync()
		{
			if (Engine._hold > 0) return;
			var all = new List<GameObject>();
			Collect(all);
			foreach (GameObject g in all)
				foreach (MonoBehaviour b in g._components.OfType<MonoBehaviour>().ToArray()) b.Refresh();
		}
	}
}
