// Stand-in for the Unity engine (UnityEngine): GameObject, Component, Behaviour, SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _activeSelf = true, _asset, _keep, _madeUp;   // _madeUp: an object the stand-in made for the scene or a prefab
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			Attach(new Transform());
			Engine._objects.Add(this);
		}

		public Transform transform { get { return (Transform)_components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return _activeSelf; } }
		public bool activeInHierarchy
		{
			get { return !_dead && _activeSelf && (transform._parent == null ? !_asset : transform._parent.gameObject.activeInHierarchy); }
		}
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			_activeSelf = value;
			transform.Sync();
		}
		public void SetActiveRecursively(bool state)
		{
			var all = new List<GameObject>();
			transform.Collect(all);
			foreach (GameObject g in all) g._activeSelf = state;
			transform.Sync();
		}

		internal Component Attach(Component c)
		{
			c._gameObject = this;
			_components.Add(c);
			if (c is MonoBehaviour b) Engine._scripts.Add(b);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			Component c = Attach((Component)Activator.CreateInstance(type, true));
			transform.Sync();
			return c;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public T GetComponent<T>() { return (T)(object)Get(typeof(T), Assembly.GetCallingAssembly()); }
		// The game asking a made-up object for a component gets a blank one, as the scene's object would have held it.
		internal Component Get(Type type, Assembly caller) { return GetComponent(type) ?? (_madeUp && Engine.IsGameAssembly(caller) ? Engine.MakeUp(this, type) : null); }
		public Component GetComponent(Type type) { return _components.FirstOrDefault(c => !c._dead && type.IsInstanceOfType(c)); }
		public Component GetComponent(string type) { return _components.FirstOrDefault(c => !c._dead && c.GetType().Name == type); }
		public T[] GetComponents<T>() { return _components.Where(c => !c._dead).OfType<T>().ToArray(); }
		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var all = new List<GameObject>();
			transform.Collect(all);
			return all.Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
		}
		internal T Need<T>() where T : Component { return (T)GetComponent(typeof(T)) ?? AddComponent<T>(); }
		public Animation animation { get { return Need<Animation>(); } }
		public AudioSource audio { get { return Need<AudioSource>(); } }
		public Collider collider { get { return (Collider)GetComponent(typeof(Collider)) ?? AddComponent<BoxCollider>(); } }
		public Renderer renderer { get { return Need<Renderer>(); } }
		public Rigidbody rigidbody { get { return Need<Rigidbody>(); } }
		public ParticleSystem particleSystem { get { return Need<ParticleSystem>(); } }

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (MonoBehaviour b in _components.OfType<MonoBehaviour>().ToArray())
				if (!b._dead) received |= Engine.Call(b, methodName, value, true);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			var all = new List<GameObject>();
			transform.Collect(all);
			bool received = false;
			foreach (GameObject g in all.Where(g => g.activeInHierarchy))
				foreach (MonoBehaviour b in g._components.OfType<MonoBehaviour>().ToArray())
					if (!b._dead) received |= Engine.Call(b, methodName, value, true);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			string[] parts = name.TrimStart('/').Split('/');
			foreach (GameObject go in Engine.Objects)
				if (go.activeInHierarchy && go.name == parts[parts.Length - 1])
				{
					Transform t = go.transform;
					int i = parts.Length - 1;
					while (i > 0 && t._parent != null && t._parent.name == parts[i - 1]) { t = t._parent; i--; }
					if (i == 0 && (!name.StartsWith("/") || t._parent == null)) return go;
				}
			return null;
		}
	}

	public class Component : Object
	{
		internal GameObject _gameObject;
		public override string name { get { return _gameObject?.name ?? ""; } set { if (_gameObject != null) _gameObject.name = value; } }
		public GameObject gameObject { get { return _gameObject; } }
		public Transform transform { get { return _gameObject.transform; } }
		public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }
		public bool active { get { return _gameObject.active; } set { _gameObject.active = value; } }
		internal virtual void Cloned() { }
		[MethodImpl(MethodImplOptions.NoInlining)]
		public T GetComponent<T>() { return (T)(object)_gameObject.Get(typeof(T), Assembly.GetCallingAssembly()); }
		public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
		public Component GetComponent(string type) { return _gameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
		public Animation animation { get { return _gameObject.animation; } }
		public AudioSource audio { get { return _gameObject.audio; } }
		public Collider collider { get { return _gameObject.collider; } }
		public Renderer renderer { get { return _gameObject.renderer; } }
		public Rigidbody rigidbody { get { return _gameObject.rigidbody; } }
		public ParticleSystem particleSystem { get { return _gameObject.particleSystem; } }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { _gameObject.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { _gameObject.BroadcastMessage(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;
		public bool enabled
		{
			get { return _enabled; }
			set { if (_enabled == value) return; _enabled = value; if (_gameObject != null) _gameObject.transform.Sync(); }
		}
	}
}
