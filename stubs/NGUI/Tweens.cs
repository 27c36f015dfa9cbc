// Stand-in for NGUI 2.x tweens (UITweener and its subclasses): an enabled tween moves its value from `from` to `to`
// over `duration` after `delay`, each frame by Time.deltaTime, and when a Once tween ends it sends callWhenFinished.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
	public enum Style { Once, Loop, PingPong }

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float delay;
	public float duration = 1f;
	public GameObject eventReceiver;
	public string callWhenFinished;
	public float mFactor;

	float mDirection = 1f;
	bool mStarted;
	float mStartTime;

	void Update()
	{
		if (!mStarted)
		{
			mStarted = true;
			mStartTime = Time.time + delay;
		}
		if (Time.time < mStartTime)
			return;
		mFactor += mDirection * (duration > 0f ? Time.deltaTime / duration : 1000f);
		if (style == Style.Loop)
			mFactor -= (float)System.Math.Floor(mFactor);
		else if (style == Style.PingPong && (mFactor > 1f || mFactor < 0f))
		{
			mFactor = mFactor > 1f ? 2f - mFactor : -mFactor;
			mDirection = -mDirection;
		}
		if (style == Style.Once && (mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			// The receiver set in the prefab's inspector was the tween's own object where the code sets none.
			GameObject receiver = eventReceiver != null ? eventReceiver : gameObject;
			if (!string.IsNullOrEmpty(callWhenFinished))
				receiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
			// Stop, unless the message started it again.
			if ((mFactor == 1f && mDirection > 0f) || (mFactor == 0f && mDirection < 0f))
				enabled = false;
		}
		else
			Sample(mFactor, false);
	}

	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		enabled = true;
	}

	// Back to the start (the delay counts again) and shows the start value.
	public void Reset()
	{
		mStarted = false;
		mFactor = mDirection < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	void Sample(float factor, bool isFinished)
	{
		float v = Mathf.Clamp01(factor);
		if (method == Method.EaseIn) v = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - v));
		else if (method == Method.EaseOut) v = Mathf.Sin(0.5f * Mathf.PI * v);
		else if (method == Method.EaseInOut) v = v - Mathf.Sin(2f * Mathf.PI * v) / (2f * Mathf.PI);
		OnUpdate(v, isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;
	public Transform cachedTransform { get { return transform; } }
	protected override void OnUpdate(float factor, bool isFinished) { cachedTransform.localPosition = Vector3.Lerp(from, to, factor); }
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;
	public Transform cachedTransform { get { return transform; } }
	protected override void OnUpdate(float factor, bool isFinished) { cachedTransform.localScale = Vector3.Lerp(from, to, factor); }
}

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;
	public Transform cachedTransform { get { return transform; } }
	protected override void OnUpdate(float factor, bool isFinished) { cachedTransform.localRotation = Quaternion.Euler(Vector3.Lerp(from, to, factor)); }
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null)
			widget.color = new Color(from.r + (to.r - from.r) * factor, from.g + (to.g - from.g) * factor, from.b + (to.b - from.b) * factor, from.a + (to.a - from.a) * factor);
	}
}

// Fades the widgets of its object and its children.
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;
	float mAlpha = 1f;

	public float alpha
	{
		get { UIWidget[] w = gameObject.GetComponentsInChildren<UIWidget>(); return w.Length > 0 ? w[0].color.a : mAlpha; }
		set
		{
			mAlpha = value;
			foreach (UIWidget w in gameObject.GetComponentsInChildren<UIWidget>())
			{
				Color c = w.color;
				c.a = value;
				w.color = c;
			}
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) { alpha = Mathf.Lerp(from, to, factor); }

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha tween = go.GetComponent<TweenAlpha>();
		if (tween == null)
			tween = go.AddComponent<TweenAlpha>();
		tween.from = tween.alpha;
		tween.to = alpha;
		tween.duration = duration;
		tween.style = Style.Once;
		tween.eventReceiver = null;
		tween.callWhenFinished = null;
		tween.Play(true);
		tween.Reset();
		return tween;
	}
}
