/*
 * Shows a story text popup: Awake registers the static instance and applies the Japanese title,
 * font and button sprite, the caller must set _textData before Start copies it into the label, and
 * OnDestroy clears the instance.
 */
using UnityEngine;

public class PopupStory : PopupBase
{
	public UISysFontLabel _text;
	public UILabel _title;

	public UISprite _texture;

	[System.NonSerialized]
	public string _textData;

	public static PopupStory instance = null;

	void Awake()
	{
		instance = this;
		
		if(Global.systemLanguage == SystemLanguage.Japanese) 
		{
			if( _title != null )
			{
				this._title.font = Global.instanse._titleFont_j;
				this._title.text = "ストーリー";
				this._title.SpacingX = -5;
			}
			
			this._texture.spriteName = "ok_j";

			if( _text != null )
				this._text.MakePixelPerfect();
		}

		base.Awake();
	}

	// Use this for initialization
	void Start () 
	{
		this._text.Text = this._textData;
		this.PopupBaseStart(false);
	}

	void BtnClose()
	{
		this.PopupBaseDestroy(false);
	}

	void OnDestroy()
	{
		instance = null;
	}
}
