// Stand-in for the Unity engine (UnityEngine): MonoBehaviour life (Awake, OnEnable, OnDisable, OnDestroy), coroutines, Invoke.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool _awoken, _live, _started, _killed;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Engine.FindMethod(GetType(), methodName, value);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine = Engine.Invoke(this, m, value) as IEnumerator;
			return routine == null ? null : Engine.StartCoroutine(this, routine, methodName);
		}
		public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, methodName); }
		public void StopAllCoroutines() { Engine.StopCoroutines(this, null); }
		public void Invoke(string methodName, float time) { Engine._invokes.Add(new Engine.Timed(this, methodName, Time.time + time)); }

		internal void Refresh()
		{
			if (_dead || _killed || Engine._hold > 0) return;
			if (!gameObject.activeInHierarchy) StopAllCoroutines();
			else if (!_awoken)
			{
				_awoken = true;
				Engine.Call(this, "Awake", null, false);
			}
			bool want = !_dead && !_killed && _enabled && gameObject.activeInHierarchy;
			if (want && !_live)
			{
				_live = true;
				Engine.Call(this, "OnEnable", null, false);
			}
			else if (!want) Disable();
		}
		internal void Disable()
		{
			if (!_live) return;
			_live = false;
			Engine.Call(this, "OnDisable", null, false);
		}
		internal void Kill()
		{
			if (_killed) return;
			_killed = true;
			StopAllCoroutines();
			Engine._invokes.RemoveAll(i => i.Owner == this);
			if (_awoken) Engine.Call(this, "OnDestroy", null, false);
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float _seconds;
		public WaitForSeconds(float seconds) { _seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour _owner;
		internal IEnumerator _routine;
		internal string _method;
		internal object _wait;
		internal int _frame;
		internal float _until;
		internal bool _done;
	}

	public class AsyncOperation : YieldInstruction
	{
		internal volatile bool _done;
		public bool isDone { get { return _done; } }
	}
}
