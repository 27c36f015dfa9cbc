// Stand-in for iTween (Bob Berkebile's tweening script, with its path helpers made public as in the game's copy):
// each call adds an iTween to the object that moves, rotates or scales it over frames, then sends oncomplete.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { easeOutExpo, easeInOutExpo, easeInBack, easeOutBack, easeInOutBack, easeOutBounce }

	enum Kind { MoveTo, MoveBy, RotateBy, ScaleTo }

	Kind mKind;
	Hashtable mArgs;
	float mTime, mDelay, mRun;
	EaseType mEase;
	string mLoop;
	bool mLocal, mStarted, mForward = true;
	Vector3 mFrom, mTo;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
			hash[args[i]] = args[i + 1];
		return hash;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveTo); }
	public static void MoveTo(GameObject target, Vector3 position, float time) { MoveTo(target, Hash("position", position, "time", time)); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveBy); }
	public static void RotateBy(GameObject target, Hashtable args) { Launch(target, args, Kind.RotateBy); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.ScaleTo); }

	// Puts the object at position now and moves it back to where it was.
	public static void MoveFrom(GameObject target, Vector3 position, float time)
	{
		Vector3 to = target.transform.position;
		target.transform.position = position;
		MoveTo(target, to, time);
	}

	static void Launch(GameObject target, Hashtable args, Kind kind)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.mKind = kind;
		tween.mArgs = new Hashtable();
		foreach (DictionaryEntry e in args)
			tween.mArgs[((string)e.Key).ToLowerInvariant()] = e.Value;
		tween.mTime = tween.Number("time", 1f);
		tween.mDelay = tween.Number("delay", 0f);
		tween.mLocal = tween.mArgs["islocal"] is bool && (bool)tween.mArgs["islocal"];
		object ease = tween.mArgs["easetype"];
		if (ease is EaseType) tween.mEase = (EaseType)ease;
		else if (ease is string) System.Enum.TryParse((string)ease, true, out tween.mEase);
		tween.mLoop = ((tween.mArgs["looptype"] as string) ?? "none").ToLowerInvariant();
	}

	float Number(string key, float otherwise) { return mArgs.Contains(key) ? System.Convert.ToSingle(mArgs[key]) : otherwise; }

	Vector3 Axes(Vector3 v) { return new Vector3(Number("x", v.x), Number("y", v.y), Number("z", v.z)); }

	Vector3 Value
	{
		get
		{
			if (mKind == Kind.MoveTo && !mLocal) return transform.position;
			if (mKind == Kind.RotateBy) return transform.localEulerAngles;
			return mKind == Kind.ScaleTo ? transform.localScale : transform.localPosition;
		}
		set
		{
			if (mKind == Kind.MoveTo && !mLocal) transform.position = value;
			else if (mKind == Kind.RotateBy) transform.localEulerAngles = value;
			else if (mKind == Kind.ScaleTo) transform.localScale = value;
			else transform.localPosition = value;
		}
	}

	Kind Group { get { return mKind == Kind.MoveBy ? Kind.MoveTo : mKind; } }

	// Takes the start value once the delay is over; a newer move stops the older moves of the object.
	void Begin()
	{
		mStarted = true;
		mFrom = Value;
		if (mKind == Kind.MoveTo) mTo = mArgs["position"] is Vector3 ? (Vector3)mArgs["position"] : Axes(mFrom);
		else if (mKind == Kind.ScaleTo) mTo = mArgs["scale"] is Vector3 ? (Vector3)mArgs["scale"] : Axes(mFrom);
		else if (mKind == Kind.MoveBy) mTo = mFrom + Axes(Vector3.zero);
		else mTo = mFrom + Axes(Vector3.zero) * 360f;
		foreach (iTween other in GetComponents<iTween>())
			if (other != this && other.mStarted && other.Group == Group)
				Destroy(other);
	}

	void Update()
	{
		if (!mStarted)
		{
			mDelay -= Time.deltaTime;
			if (mDelay > 0f)
				return;
			Begin();
		}
		mRun += Time.deltaTime;
		float t = mTime > 0f ? Mathf.Clamp01(mRun / mTime) : 1f;
		float e = Ease(mEase, mForward ? t : 1f - t);
		Value = mFrom + (mTo - mFrom) * e;
		if (t < 1f)
			return;
		if (mLoop == "loop" || mLoop == "pingpong")
		{
			mRun = 0f;
			if (mLoop == "pingpong")
				mForward = !mForward;
			return;
		}
		Destroy(this);
		object complete = mArgs["oncomplete"];
		if (complete is string)
		{
			GameObject target = mArgs["oncompletetarget"] as GameObject;
			(target != null ? target : gameObject).SendMessage((string)complete, mArgs["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
		}
	}

	// Robert Penner's easing equations, t from 0 to 1.
	static float Ease(EaseType type, float t)
	{
		const float s = 1.70158f, s2 = s * 1.525f;
		switch (type)
		{
		case EaseType.easeInOutExpo:
			if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
			return t < 0.5f ? 0.5f * (float)System.Math.Pow(2, 20 * t - 10) : 1f - 0.5f * (float)System.Math.Pow(2, 10 - 20 * t);
		case EaseType.easeInBack:
			return t * t * ((s + 1f) * t - s);
		case EaseType.easeOutBack:
			t -= 1f;
			return t * t * ((s + 1f) * t + s) + 1f;
		case EaseType.easeInOutBack:
			t *= 2f;
			if (t < 1f) return 0.5f * t * t * ((s2 + 1f) * t - s2);
			t -= 2f;
			return 0.5f * (t * t * ((s2 + 1f) * t + s2) + 2f);
		case EaseType.easeOutBounce:
			if (t < 1f / 2.75f) return 7.5625f * t * t;
			if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
			if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
			t -= 2.625f / 2.75f;
			return 7.5625f * t * t + 0.984375f;
		default:
			return t >= 1f ? 1f : 1f - (float)System.Math.Pow(2, -10 * t);
		}
	}

	// A Catmull-Rom path: the points with one more at each end, continuing the first and last segments.
	public static Vector3[] PathControlPointGenerator(Vector3[] path)
	{
		Vector3[] pts = new Vector3[path.Length + 2];
		System.Array.Copy(path, 0, pts, 1, path.Length);
		pts[0] = path[0] + (path[0] - path[1]);
		pts[pts.Length - 1] = path[path.Length - 1] + (path[path.Length - 1] - path[path.Length - 2]);
		return pts;
	}

	// The point at t (0 to 1) along a Catmull-Rom path made by PathControlPointGenerator.
	public static Vector3 Interp(Vector3[] pts, float t)
	{
		int sections = pts.Length - 3;
		int i = Mathf.Min(Mathf.FloorToInt(t * sections), sections - 1);
		float u = t * sections - i;
		Vector3 a = pts[i], b = pts[i + 1], c = pts[i + 2], d = pts[i + 3];
		return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
	}
}
