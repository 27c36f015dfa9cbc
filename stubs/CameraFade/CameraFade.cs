// Stand-in for the CameraFade script of the Unity wiki: one screen overlay whose alpha fades over a duration after a
// delay (fade in: from the colour to clear; fade out: from clear to the colour), then the given Action is called.
using UnityEngine;

public class CameraFade : MonoBehaviour
{
	static CameraFade mInstance;

	Color mFrom, mTo, mColor;
	float mDuration, mDelay, mTime;
	bool mFading;
	System.Action mOnFinish;
	Texture2D mTexture = new Texture2D(1, 1);

	public static void StartAlphaFade(Color newScreenOverlayColor, bool isFadeIn, float fadeDuration)
	{
		StartAlphaFade(newScreenOverlayColor, isFadeIn, fadeDuration, 0f, null);
	}

	public static void StartAlphaFade(Color newScreenOverlayColor, bool isFadeIn, float fadeDuration, float fadeDelay)
	{
		StartAlphaFade(newScreenOverlayColor, isFadeIn, fadeDuration, fadeDelay, null);
	}

	// A new fade replaces the one running (and its Action).
	public static void StartAlphaFade(Color newScreenOverlayColor, bool isFadeIn, float fadeDuration, float fadeDelay, System.Action OnFadeFinish)
	{
		if (mInstance == null)
			mInstance = new GameObject("CameraFade").AddComponent<CameraFade>();
		Color clear = newScreenOverlayColor;
		clear.a = 0f;
		mInstance.mFrom = isFadeIn ? newScreenOverlayColor : clear;
		mInstance.mTo = isFadeIn ? clear : newScreenOverlayColor;
		mInstance.mColor = mInstance.mFrom;
		mInstance.mDuration = fadeDuration;
		mInstance.mDelay = fadeDelay;
		mInstance.mTime = 0f;
		mInstance.mOnFinish = OnFadeFinish;
		mInstance.mFading = true;
	}

	void Update()
	{
		if (!mFading)
			return;
		mTime += Time.deltaTime;
		if (mTime < mDelay)
			return;
		float t = mDuration > 0f ? Mathf.Clamp01((mTime - mDelay) / mDuration) : 1f;
		mColor = mFrom;
		mColor.a = Mathf.Lerp(mFrom.a, mTo.a, t);
		if (t < 1f)
			return;
		mFading = false;
		if (mOnFinish != null)
			mOnFinish();
	}

	// The overlay over everything else.
	void OnGUI()
	{
		if (mColor.a <= 0f)
			return;
		GUI.depth = -1000;
		GUI.color = mColor;
		GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), mTexture);
	}
}
