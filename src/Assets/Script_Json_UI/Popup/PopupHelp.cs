/*
 * Shows a help popup made of an image loaded from Resources, a localized text body and an optional
 * title. Two help topics get their own layout. Awake registers the static instance and applies the
 * Japanese title and button before the base setup. Start loads the texture, lays out the sprite
 * and text, then opens the popup. OnDestroy releases the texture and resumes a running game.
 * _imageData and _textData are not serialized, so they have to be assigned in code before Start
 * runs.
 */
using UnityEngine;

public class PopupHelp : PopupBase
{
	[System.NonSerialized]
	public string 		_imageData 			= string.Empty;
	public UITexture	_sprite;
	public UISysFontLabel _text;
	public UILabel		_title;
	[System.NonSerialized]
	public EString _textData;
	private Texture _textureInfo;
	
	public UISprite _texture;
	public GameObject _textureBg;
	
	/// <summary>
	/// Points at the most recent popup only; it is set in Awake and cleared in OnDestroy.
	/// </summary>
	public static PopupHelp instance = null;
	void Awake()
	{
		instance = this;
		
		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			if(_title != null)
			{
				_title.font = Global.instanse._titleFont_j;
				_title.text = "ヘルプ";
				_title.SpacingX = -5;
			}
			_texture.spriteName = "ok_j";
			if(_text != null)
			{
				_text.MakePixelPerfect();
			}
			
		}
		base.Awake();
	}
	
	// Use this for initialization
	void Start() {
		// The texture is kept in a field so OnDestroy can unload it.
		_textureInfo = Resources.Load(_imageData) as Texture;
		_sprite.mainTexture = _textureInfo;
		if(_title != null)
		{
			// With a title the image is 564x431; the two topic branches below replace this with
			// 564x361.
			_sprite.transform.localScale = new Vector3(564,431,1);
		}
		// The boss-key and museum topics shrink the image, destroy its background and move the
		// text under it, aligned to the top; the museum topic also caps the text height at 230.
		if(_textData == EString.eHelpBossKey)
		{
			_sprite.transform.localPosition = new Vector3(-5, 94, -5);
			_sprite.transform.localScale = new Vector3(564,361,1);
			
			Destroy(_textureBg);
			_text.FontSize = 20;
			_text.Alignment = SysFont.Alignment.TOP;
			_text.transform.localPosition = new Vector3(0,-205,-5);
		}
		if(_textData == EString.eHelp_Museum)
		{
			_sprite.transform.localPosition = new Vector3(-5, 94, -5);
			_sprite.transform.localScale = new Vector3(564,361,1);
			
			Destroy(_textureBg);
			_text.FontSize = 22;
			_text.Alignment = SysFont.Alignment.TOP;
			_text.transform.localPosition = new Vector3(0,-205,-5);
			_text.MaxHeightPixels = 230;
		}
		if(_text != null)
		{
			_text.Text = Global.instanse.GetString(_textData);
		}
		PopupBaseStart(false);
	}
    
    void BtnClose()
    {
        PopupBaseDestroy(false);
    }
	
	void OnDestroy()
	{
		instance = null;
		Resources.UnloadAsset(_textureInfo);
		
		// ゲーム時のヘルプだった場合はゲーム再開
		if(GameManager.instanse != null && GameManager.instanse._state != GameState.eEnd)
		{
			GameManager.instanse.GamePlay();
			if(PopupPause._instance==null)
			{
				TopUIManager.instance.HideAll();
			}
		}
	}
}
