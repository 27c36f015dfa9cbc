/*
 * Animated sprite that plays frames call01 to call11 once at 15 frames per second, then loops back
 * and forth between frames 8 and 12; ReCallEffect restarts it.
 */
using UnityEngine;

public class EffectCall : MonoBehaviour {
	public UISprite _sprite;
	float timer = 1;
	int frame = 1;
	int tempFrame = 1;

	void Start () {
	
	}

	public void ReCallEffect () {
		timer = 1;
		frame = 1;

		gameObject.SetActiveRecursively(true);
	}

	void Update () {
		timer += Global._deltaTime * 15;
		frame = (int)timer;
		if (frame < 12) {
		} else {
			// PingPong(timer, 4) runs 0 to 4 and back, giving frames 8 to 12.
			frame = 8 + (int)Mathf.PingPong(timer, 4);
		}

		if (tempFrame != frame) {
			tempFrame = frame;
			_sprite.spriteName = "call" + string.Format("{0:D2}", tempFrame);
			_sprite.MakePixelPerfect ();
			_sprite.cachedTransform.localScale *= 2.5f;
		}
	}
}
