using UnityEngine;

public class HunashiItem : MonoBehaviour {

	public UITexture		_imgPhoto;
	public UISysFontLabel	_message;
	public UISprite			_btnSprite;

	[System.NonSerialized]
	public string _url;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Opens _url when the button is pressed.
	/// </summary>
	void BtnAccept()
	{
		Application.OpenURL(_url);
	}
}
