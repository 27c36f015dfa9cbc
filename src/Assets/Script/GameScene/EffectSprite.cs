/*
 * Pooled flipbook animation. Play shows frame _prefix+"0" at a random spin, Update steps one frame
 * every _frameDelta unscaled seconds, and after _frameCount frames End returns the object to the
 * pool.
 */
using UnityEngine;

public class EffectSprite : MonoBehaviour {
	[System.NonSerialized]
	public CGameObjectPool<EffectSprite> pool = null;

	public int _frameCount;
	public string _prefix = string.Empty;
	public float _frameDelta = 0.1f;
	float _timer;


	int count;

	UISprite _sprite;
	Transform _transform;

	bool isPlay = false;

	float scale = 1.3f;

	void Awake () {
		_transform = transform;
	}

	void Start () {
		_sprite = GetComponent<UISprite> ();
		gameObject.SetActive (false);
	}

	void Update () {
		if (! isPlay) {
			return;
		}

		_timer += Global._deltaTimeNoScale;
		if (_timer > _frameDelta) {
			_timer -= _frameDelta;
			count ++;
			// Frames 0 through _frameCount-1 are shown; leftover time carries over, but at most
			// one frame advances per Update.
			if (count >= _frameCount) {
				End ();
			} else {
				_sprite.spriteName = _prefix + count.ToString();
				_sprite.MakePixelPerfect ();
				// Applied after MakePixelPerfect, so each frame shows at 1.3 times its native
				// size.
				_transform.localScale = _transform.localScale * scale;
			}
		}
	}

	public void Play () {
		_timer = 0;
		count = 0;
		_sprite.spriteName = _prefix + "0";
		_transform.Rotate (Vector3.forward * 360 * Random.value);
		_sprite.MakePixelPerfect ();
		_transform.localScale = _transform.localScale * scale;
		isPlay = true;
		gameObject.SetActive (true);
	}

	public void End () {
		isPlay = false;
		pool.push(this);
		gameObject.SetActive (false);
	}
}
