// Stand-in for the Unity engine (UnityEngine): Input fed by Engine.Press/Move/Release/PressKey (mouse button 0, Fire1, one touch, keys).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { None = 0, Escape = 27 }
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
	public enum IMECompositionMode { Auto = 0, On = 1, Off = 2 }

	public struct Touch
	{
		public int fingerId { get; internal set; }
		public Vector2 position { get; internal set; }
		public TouchPhase phase { get; internal set; }
	}

	public static class Input
	{
		internal static readonly List<Tuple<int, Vector2>> _queue = new List<Tuple<int, Vector2>>();   // 0 press, 1 move, 2 release
		internal static readonly List<KeyCode> _pendingKeys = new List<KeyCode>();
		static readonly HashSet<KeyCode> _keys = new HashSet<KeyCode>();
		static Vector2 _position;
		static bool _held, _down, _up, _moved;

		// One frame takes the queued input up to the next press or release, so a tap is down in one frame and up in the next.
		internal static void NextFrame()
		{
			_down = _up = _moved = false;
			_keys.Clear();
			_keys.UnionWith(_pendingKeys);
			_pendingKeys.Clear();
			while (_queue.Count > 0 && !_down && !_up)
			{
				Tuple<int, Vector2> e = _queue[0];
				_queue.RemoveAt(0);
				if (e.Item1 == 0) { _held = _down = true; _position = e.Item2; }
				else if (e.Item1 == 1) { _moved = true; _position = e.Item2; }
				else if (_held) { _held = false; _up = true; }
			}
		}
		internal static void Reset()
		{
			_queue.Clear();
			_pendingKeys.Clear();
			_keys.Clear();
			_held = _down = _up = _moved = false;
			_position = Vector2.zero;
		}

		public static Vector3 mousePosition { get { return _position; } }
		public static bool GetMouseButton(int button) { return button == 0 && _held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && _down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && _up; }
		static int Button(string buttonName)
		{
			if (buttonName != "Fire1") throw new ArgumentException("Input Button " + buttonName + " is not setup.");
			return 0;
		}
		public static bool GetButton(string buttonName) { return GetMouseButton(Button(buttonName)); }
		public static bool GetButtonDown(string buttonName) { return GetMouseButtonDown(Button(buttonName)); }
		public static bool GetButtonUp(string buttonName) { return GetMouseButtonUp(Button(buttonName)); }
		public static bool GetKeyDown(KeyCode key) { return _keys.Contains(key); }
		public static IMECompositionMode imeCompositionMode { get; set; }

		public static int touchCount { get { return _held || _up ? 1 : 0; } }
		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= touchCount) throw new ArgumentException("Index out of bounds.");
			return new Touch { fingerId = 0, position = _position, phase = _down ? TouchPhase.Began : _up ? TouchPhase.Ended : _moved ? TouchPhase.Moved : TouchPhase.Stationary };
		}
		public static Touch[] touches { get { return touchCount == 0 ? new Touch[0] : new[] { GetTouch(0) }; } }
	}
}
