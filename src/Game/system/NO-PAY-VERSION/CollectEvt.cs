/*
 * Shows Global._blockBallImage on a UI texture at its native pixel size.
 */
using UnityEngine;

public class CollectEvt : MonoBehaviour {

	public UITexture	_texture;

	void Awake () {
	}

	void Start () {
		_texture.mainTexture = Global._blockBallImage as Texture;
		_texture.MakePixelPerfect();
	}
	
	void Update()
	{
	}
}
