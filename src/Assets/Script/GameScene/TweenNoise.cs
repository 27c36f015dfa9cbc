using UnityEngine;

// The screen shake of a hit (a UITweener on the game panels): while it plays the object jumps around
// its place, less and less, and it is back in place at the end.
public class TweenNoise : UITweener
{
	public float _power = 10f;

	Vector3 _origin;
	bool _hasOrigin = false;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if(!_hasOrigin)
		{
			_origin = transform.localPosition;
			_hasOrigin = true;
		}
		float power = isFinished ? 0f : _power * (1f - factor);
		transform.localPosition = _origin + new Vector3(Random.Range(-power, power), Random.Range(-power, power), 0f);
	}
}
