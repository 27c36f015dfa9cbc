// Stand-in for the Unity engine (UnityEngine): built-in components (audio, animation, colliders, physics, camera, renderers) and assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		internal float _length;   // a blank clip is silent and has no length
	}

	public class AudioSource : Behaviour
	{
		double _start, _end;
		bool _playing;
		public AudioClip clip { get; set; }
		public float pitch { get; set; } = 1f;
		public float volume { get; set; } = 1f;
		public int priority { get; set; } = 128;
		public bool isPlaying { get { return _playing && Time._time <= _end; } }
		public void Play() { PlayDelayed(0f); }
		public void Play(ulong delay) { PlayDelayed(delay / 44100f); }
		public void PlayDelayed(float delay)
		{
			_playing = true;
			_start = Time._time + delay;
			_end = _start + (clip != null ? clip._length : 0f) / Math.Max(0.01f, Math.Abs(pitch));
		}
		public void Pause() { _playing = false; }
		public void Stop() { _playing = false; }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
		{
			var go = new GameObject("One shot audio");
			go.transform.position = position;
			AudioSource source = go.AddComponent<AudioSource>();
			source.clip = clip;
			source.Play();
			Destroy(go, clip != null ? clip._length : 0f);
		}
		internal override void Cloned() { _playing = false; }
	}

	public enum QueueMode { PlayNow = 2 }

	public sealed class AnimationState
	{
		internal bool _playing;
		double _start;
		float _speed = 1f;
		public float length { get { return 1f; } }   // a blank clip: one second long
		public float speed { get { return _speed; } set { float t = time; _speed = value; time = t; } }
		public float time { get { return (float)(Time._time - _start) * _speed; } set { _start = Time._time - value / (_speed == 0 ? 1f : _speed); } }
		internal bool running { get { return _playing && time < length; } }
	}

	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();
		public AnimationState this[string name]
		{
			get
			{
				if (!_states.TryGetValue(name, out AnimationState s)) _states[name] = s = new AnimationState();
				return s;
			}
		}
		public bool isPlaying { get { return _states.Values.Any(s => s.running); } }
		public bool Play() { return Play(_states.Keys.FirstOrDefault() ?? ""); }
		public bool Play(string animation)
		{
			Stop();
			return Start(animation) != null;
		}
		AnimationState Start(string animation)
		{
			AnimationState s = this[animation];
			s._playing = true;
			s.time = 0f;
			return s;
		}
		public void CrossFade(string animation, float fadeLength) { Play(animation); }
		public AnimationState PlayQueued(string animation, QueueMode queue) { return Start(animation); }
		public void Rewind(string name) { this[name].time = 0f; }
		public void Stop() { foreach (AnimationState s in _states.Values) s._playing = false; }
	}

	public class ParticleSystem : Component
	{
		// A blank system: plays once on creation for Unity's default 5 s, its particles live 5 s more.
		internal float _duration = 5f, _lifetime = 5f;
		double _start = Time._time, _stop = double.MaxValue;
		bool _played = true;
		public bool loop { get; set; }
		public void Play() { _played = true; _start = Time._time; _stop = double.MaxValue; }
		public void Stop() { _stop = Math.Min(_stop, Time._time); }
		public bool IsAlive()
		{
			double end = Math.Min(_stop, loop ? double.MaxValue : _start + _duration);
			return _played && Time._time < end + _lifetime;
		}
		internal override void Cloned() { Play(); }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale).Abs()); } }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale.Abs();
				return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * radius * Math.Max(s.x, Math.Max(s.y, s.z))));
			}
		}
	}

	// Moves by its velocity each frame; no gravity or contacts (nothing in the stand-in has a floor to land on).
	public class Rigidbody : Component
	{
		Vector3 _angular;
		public Vector3 velocity { get; set; }
		public bool isKinematic { get; set; }
		public void AddForce(Vector3 force) { velocity += force * 0.02f; }
		public void AddTorque(Vector3 torque) { _angular += torque * 0.02f; }
		internal void Move(float dt)
		{
			if (isKinematic) return;
			transform.position += velocity * dt;
			transform.rotation = Quaternion.Euler(_angular * (Mathf.Rad2Deg * dt)) * transform.rotation;
		}
	}

	public class Collision
	{
		public Rigidbody rigidbody { get; internal set; }
		public Transform transform { get; internal set; }
	}

	public static class Physics
	{
		public static RaycastHit[] SphereCastAll(Ray ray, float radius, float distance) { return Cast(ray, radius, distance).ToArray(); }
		public static RaycastHit[] RaycastAll(Ray ray, float distance) { return Cast(ray, 0f, distance).ToArray(); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = Cast(ray, 0f, distance).OrderBy(h => h.distance).FirstOrDefault();
			return hitInfo.collider != null;
		}
		// The colliders whose world box comes within radius of the ray, judged where the ray passes the box's centre.
		static IEnumerable<RaycastHit> Cast(Ray ray, float radius, float distance)
		{
			foreach (GameObject go in Engine.Objects)
				if (go.activeInHierarchy)
					foreach (Collider c in go.GetComponents<Collider>())
						if (c.enabled)
						{
							Bounds b = c.bounds;
							float t = Mathf.Clamp(Vector3.Dot(b.center - ray.origin, ray.direction), 0f, distance);
							Vector3 p = ray.origin + ray.direction * t, q = b.ClosestPoint(p);
							if ((q - p).magnitude <= radius) yield return new RaycastHit { collider = c, point = q, distance = t };
						}
		}
	}

	// An orthographic camera: orthographicSize world units from the centre to the top of the screen; by default one unit
	// is one screen pixel, as the stand-in's UI (no UIRoot scaling) is laid out in NGUI pixels. Its rays start at the near
	// plane, which lies behind it as NGUI's cameras have it (the UI sits at small negative z).
	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = Screen.height / 2f;
		public float nearClipPlane { get; set; } = -10f;
		public static Camera main
		{
			get
			{
				Camera[] all = Engine.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Camera>()).Where(c => c.enabled).ToArray();
				return all.FirstOrDefault(c => c.tag == "MainCamera") ?? all.FirstOrDefault();
			}
		}
		float Unit { get { return orthographicSize / (Screen.height / 2f); } }
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return transform.position + transform.rotation * new Vector3((position.x - Screen.width / 2f) * Unit, (position.y - Screen.height / 2f) * Unit, position.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3(l.x / Unit + Screen.width / 2f, l.y / Unit + Screen.height / 2f, l.z);
		}
		public Ray ScreenPointToRay(Vector3 position) { return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), transform.rotation * Vector3.forward); }
	}

	public class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;
	}

	public class Renderer : Component
	{
		Material _material, _shared = new Material { name = "Default-Material" };
		public Material sharedMaterial { get { return _shared; } set { _shared = value; _material = null; } }
		public Material material
		{
			get { return _material ?? (_material = _shared != null ? (Material)Instantiate(_shared) : new Material()); }
			set { _material = _shared = value; }
		}
	}

	public class LineRenderer : Renderer
	{
		internal Color _startColor = Color.white, _endColor = Color.white;
		internal List<Vector3> _positions = new List<Vector3>();
		public void SetColors(Color start, Color end) { _startColor = start; _endColor = end; }
		public void SetPosition(int index, Vector3 position)
		{
			while (_positions.Count <= index) _positions.Add(Vector3.zero);
			_positions[index] = position;
		}
	}

	public class Material : Object
	{
		Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
		internal override Object Copy()
		{
			var m = (Material)base.Copy();
			m._textures = new Dictionary<string, Texture>(_textures);
			return m;
		}
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get { _textures.TryGetValue("_MainTex", out Texture t); return t; } set { _textures["_MainTex"] = value; } }
		public Vector2 mainTextureOffset { get; set; }
		public Vector2 mainTextureScale { get; set; } = Vector2.one;
		public int renderQueue { get; set; } = 2000;
		public void SetTexture(string propertyName, Texture texture) { _textures[propertyName] = texture; }
	}

	public class Mesh : Object { }

	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
	}

	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

	public class Texture : Object
	{
		public int width { get; set; } = 2;
		public int height { get; set; } = 2;
		public TextureWrapMode wrapMode { get; set; }
	}

	public class Texture2D : Texture
	{
		internal byte[] _png;
		public Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		// A texture from downloaded PNG bytes keeps them; anything else is Unity's 8x8 "missing" image.
		internal static Texture2D FromBytes(byte[] data)
		{
			bool png = data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
			return png ? new Texture2D(BigEndian(data, 16), BigEndian(data, 20)) { _png = data } : new Texture2D(8, 8);
		}
		static int BigEndian(byte[] d, int i) { return d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3]; }

		public byte[] EncodeToPNG()
		{
			if (_png != null) return (byte[])_png.Clone();
			var pixels = new MemoryStream();
			using (var z = new ZLibStream(pixels, CompressionLevel.Fastest, true))
				for (int y = 0; y < height; y++) z.Write(new byte[1 + width * 4], 0, 1 + width * 4);
			var png = new MemoryStream();
			png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
			Chunk(png, "IHDR", new byte[] { (byte)(width >> 24), (byte)(width >> 16), (byte)(width >> 8), (byte)width, (byte)(height >> 24), (byte)(height >> 16), (byte)(height >> 8), (byte)height, 8, 6, 0, 0, 0 });
			Chunk(png, "IDAT", pixels.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}
		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] body = type.Select(c => (byte)c).Concat(data).ToArray();
			uint crc = 0xFFFFFFFF;
			foreach (byte b in body)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			crc = ~crc;
			int n = data.Length;
			s.Write(new byte[] { (byte)(n >> 24), (byte)(n >> 16), (byte)(n >> 8), (byte)n }, 0, 4);
			s.Write(body, 0, body.Length);
			s.Write(new byte[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc }, 0, 4);
		}
	}

	public class GUIElement : Behaviour { }

	public class GUIText : GUIElement
	{
		Material _material;
		public string text { get; set; } = "";
		public Material material { get { return _material ?? (_material = new Material()); } set { _material = value; } }
	}

	public sealed class GUILayoutOption { }

	public static class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static int depth { get; set; }
		// A click: the button released this frame over the rectangle (GUI coordinates run down from the top).
		public static bool Button(Rect position, string text)
		{
			return Input.GetMouseButtonUp(0) && position.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));
		}
		internal static readonly List<KeyValuePair<Rect, Texture>> _drawn = new List<KeyValuePair<Rect, Texture>>();   // this frame's drawings
		public static void DrawTexture(Rect position, Texture image) { _drawn.Add(new KeyValuePair<Rect, Texture>(position, image)); }
	}

	// Places each control below the previous one, or beside it between BeginHorizontal and EndHorizontal.
	public static class GUILayout
	{
		static float _x, _y, _rowHeight;
		static bool _horizontal;
		internal static void Begin() { _x = _y = _rowHeight = 0f; _horizontal = false; GUI._drawn.Clear(); }
		static Rect Next(string text)
		{
			string[] lines = text.Split('\n');
			var r = new Rect(_x, _y, 8f * lines.Max(l => l.Length) + 8f, 20f * lines.Length);
			if (_horizontal) { _x += r.width; _rowHeight = Math.Max(_rowHeight, r.height); }
			else _y += r.height;
			return r;
		}
		public static void Label(string text, params GUILayoutOption[] options) { Next(text); }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Button(Next(text), text); }
		public static void BeginHorizontal(params GUILayoutOption[] options) { _horizontal = true; _x = 0f; _rowHeight = 0f; }
		public static void EndHorizontal() { _horizontal = false; _x = 0f; _y += _rowHeight; }
	}
}
