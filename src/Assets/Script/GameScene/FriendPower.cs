/*
 * Shows the selected friend's photo on a badge and, once StartCall runs, slides the badge from
 * where its tween last ended to (-200,320,0) while a light behind it spins.
 */
using UnityEngine;
using System.Collections;

public class FriendPower : MonoBehaviour {
	public UITexture _texturePhoto;
	public UITexture _textureLight;
	public UITexture _textureFrame;

	IEnumerator Start () {
		_textureLight.gameObject.SetActiveRecursively (false);
		
		_texturePhoto.material.renderQueue = 3001;
		_textureFrame.material.renderQueue = 3002;
		
		if (PopupItemShopN._selectFriend != null && PopupItemShopN._selectFriend._user._photoURL != null && PopupItemShopN._selectFriend._user._photoURL.Length > 0) {
			Texture _photoTexture = null;
			
			IEnumerator e = DataManager.WWW_LoadImage(PopupItemShopN._selectFriend._user._photoURL);
			// Steps the loader by hand and forwards each yield, so its final Current value can be
			// read afterwards as the loaded texture.
			while (e.MoveNext ()) {
				yield return e.Current;
			}
			if (e.Current != null) {
				_photoTexture = e.Current as Texture;
			}
			
			if(_photoTexture){
				// The material is cleared before the new texture goes in, and the render queue is
				// then set again on whatever material the texture ends up with.
				_texturePhoto.material = null;
				_texturePhoto.mainTexture = _photoTexture as Texture2D;
				_texturePhoto.material.renderQueue = 3001;
				_texturePhoto.color = Color.white;
			}
		}
	}

	bool _callAnimal = false;
	public void StartCall () {
		_textureLight.gameObject.SetActiveRecursively (true);
		_callAnimal = true;

		TweenPosition _pos = GetComponent <TweenPosition>();
		_pos.from = _pos.to;
		_pos.to = new Vector3 (-200, 320, 0);
		_pos.delay = 0;
		_pos.Reset ();
		_pos.Play (true);
	}

	void Update () {
		if (_callAnimal) {
			_textureLight.transform.Rotate (Vector3.forward * Global._deltaTime * 100);
		}
	}
}
