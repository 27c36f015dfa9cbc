using UnityEngine;

// One box of the magic seconds game (Box_g): its parts, and a click that opens it and lets Box_g pick its item.
public class Box : MonoBehaviour
{
	public UISprite _up;
	public UISprite _down;
	public UISprite _item;
	public GameObject _light;
	public GameObject _highlight;
	public Transform _light1;
	public Transform _light2;
	public Transform _highlight1;
	public Transform _highlight2;
	public UITexture _rareEffect;
	public UITexture _rare2;

	[System.NonSerialized]
	public int _boxPos;
	[System.NonSerialized]
	public int _itemtype;
	[System.NonSerialized]
	public bool _openState = false;
	[System.NonSerialized]
	public bool _active = false;

	void OnClick()
	{
		if(_openState)
			return;
		_openState = true;
		_active = true;
		PopupMagicSeconds.instance._boxGroup.SendMessage("_SelectBox", _boxPos, SendMessageOptions.DontRequireReceiver);
	}
}
