/*
 * Shows a general message box whose layout comes from _type and whose content and callbacks the
 * caller sets through the public non-serialized fields before Start runs. Start loads any image
 * from _imageDir plus _imgName, adjusts the Yes button and opens the popup at a depth set by
 * _firstDepth. BtnYes and BtnClose either destroy the popup or freeze its buttons, then forward
 * the press by name to receiveObj. A frozen box stays until ResetButtonFreeze or ActionEnd is
 * called.
 */
using UnityEngine;

/// <summary>
/// 共通ポップアップ画面
/// type毎に表示方法が異なる。
/// NoButton, ImageText, ImageText_Buy, ImageButton, ButtonText
/// </summary>
public class PopupBuyInfo : PopupBase 
{
	public static	PopupBuyInfo	instance;
	public UISysFontLabel		_textCount;
	public UISysFontLabel		_textCountFree;
	public UILabel			_textTitle;
	public UITexture		_imgInfo;
	/// <summary>
	/// Read by Start and by the freeze methods; types other than the three image types leave both
	/// buttons in place.
	/// </summary>
	[System.NonSerialized]
	public BoxType			_type;
	public UILabel 			_textPrice;
	[System.NonSerialized]
	public string			_imgName;

	public UISprite			_buttonYes;
	public UISprite			_buttonYesBg;
	public UIButtonPoko		_btnYes; 
	public UIButtonPoko		_btnClose;
	
	public UISprite[] _btnText;

	[System.NonSerialized]
	public string	_message	= string.Empty;
	[System.NonSerialized]
	public string	_title		= string.Empty;

	/// <summary>
	/// Receives functionYes or functionClose by SendMessage with this popup's GameObject as the
	/// argument, so it must be set whenever either name is set.
	/// </summary>
	[System.NonSerialized]
	public GameObject		receiveObj		= null;
	[System.NonSerialized]
	public string			functionYes		= null;
	[System.NonSerialized]
	public string			functionClose	= null;
	/// <summary>
	/// Sprite for the centred Yes button; null selects ok_j or ok_e by language.
	/// </summary>
	[System.NonSerialized]
	public string			buttonSptiteName= null;
	/// <summary>
	/// When true Start puts the popup at z -600 and calls PopupBaseStart with its default argument
	/// instead of false.
	/// </summary>
	[System.NonSerialized]
	public	bool			_firstDepth		= false;
	[System.NonSerialized]
	public	bool			_leftAlignment	= false;
	/// <summary>
	/// When false a press freezes the buttons instead of destroying the popup, leaving the caller
	/// to finish with ResetButtonFreeze or ActionEnd.
	/// </summary>
	[System.NonSerialized]
	public bool				_autoYesDestroy	= true;
	[System.NonSerialized]
	public bool				_autoNoDestroy	= true;

	[System.NonSerialized]
	public string			_imageDir		= "Help/"; //画像ファイルのディレクトリ

	//////////////
	// function //
	//////////////
	// Awake
	// Start
	// BtnYes
	// BtnClose
	// ResetButtonFreeze
	// ButtonFreeze
	// ActionEnd

	/* 静的インスタンス */
	void Awake()
	{
		instance = this;

		// 日本語の場合、フォントと文字を入れ替える
		if(Global.systemLanguage == SystemLanguage.Japanese)
		{		
			// Only element 1 of _btnText is changed, so the array needs at least two entries.
			_btnText[1].spriteName = "yes_j";
			_btnText[1].MakePixelPerfect();
		}
	}
	
	void OnDestroy()
	{
		instance = null;
	}

	void Start() 
	{
		/* 種類毎に表示 */
		if(_type == BoxType.eImageText_Buy)
		{
			_imgInfo.mainTexture = Resources.Load(_imageDir+_imgName) as Texture;
			_imgInfo.MakePixelPerfect();
			// The Buy type has no Yes button; after this deferred Destroy the reference compares
			// equal to null, so the freeze methods touch only the close button for this type.
			Destroy(_btnYes.gameObject);
		}else if(_type == BoxType.eImageText || _type == BoxType.eImageText_OK)
		{
			if(_type == BoxType.eImageText_OK)
			{
				// 画像表示
				_imgInfo.mainTexture = Resources.Load(_imageDir+_imgName) as Texture;
				_imgInfo.MakePixelPerfect();
			}
			
			if(_type == BoxType.eImageText || _type == BoxType.eImageText_OK)
			{
				// 中央に移動
				Vector3 pos			= _buttonYes.transform.parent.localPosition;
				pos.x					= 0;
				_buttonYes.transform.parent.localPosition	= pos;

				if(buttonSptiteName == null)
				{
					if(Global.systemLanguage == SystemLanguage.Japanese)
					{
						_buttonYes.spriteName	= "ok_j";
						_buttonYes.MakePixelPerfect();
					}else
					{
						_buttonYes.spriteName	= "ok_e";
						_buttonYes.MakePixelPerfect();
					}
				}else
				{
					_buttonYes.spriteName	= buttonSptiteName;
					_buttonYes.MakePixelPerfect();
				}
			}
		}

		// 日本語の場合、フォントと文字を入れ替える
		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			_textTitle.font			= Global.instanse._titleFont_j;
			_textTitle.SpacingX		= -4;
		}

		// 名前	
		_textTitle.text		= _title;

		if(_firstDepth)
		{
			transform.localPosition = new Vector3(0, 0, -600);
			PopupBaseStart();
		}else
		{
			PopupBaseStart(false);
		}
	}

	/* 購入ボタン */	
	void BtnYes()
	{
		// 破棄
		if(_autoYesDestroy)
		{
			PopupBaseDestroy(false);
		}else
		{
			ButtonFreeze();
		}

		// 次のpopupfunctionを呼ぶ
		if(functionYes != null)
		{
			// DontRequireReceiver means a method missing on receiveObj is ignored instead of
			// logging an error.
			receiveObj.SendMessage(functionYes,gameObject,SendMessageOptions.DontRequireReceiver);
		}
	}

	/* 閉じる */
	void BtnClose()
	{
		// 破棄
		if(_autoNoDestroy)
		{
			PopupBaseDestroy(false);
		}else
		{
			ButtonFreeze();		
		}

		// 次のpopupfunctionを呼ぶ
		if(functionClose != null)
		{
			receiveObj.SendMessage(functionClose,gameObject,SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/* ボタンのフリーズを解除する 一括で解除 */
	public void ResetButtonFreeze()
	{
		// Mirrors ButtonFreeze type by type, so calling it after a frozen press re-enables the
		// same colliders.
		if(_type == BoxType.eImageText_Buy)
		{
			_btnClose.collider.enabled	= true;
		}else if(_type == BoxType.eImageText || _type == BoxType.eImageText_OK)
		{
			_btnYes.collider.enabled	= true;
			_btnClose.collider.enabled	= true;
		}else 
		{
			_btnYes.collider.enabled	= true;
			_btnClose.collider.enabled	= true;
		}
	}
	
	/* ボタンのフリーズ */
	void ButtonFreeze()
	{
		if(_type == BoxType.eImageText_Buy)
		{
			_btnClose.collider.enabled	= false;
		}else if(_type == BoxType.eImageText || _type == BoxType.eImageText_OK)
		{
			_btnYes.collider.enabled	= false;
			_btnClose.collider.enabled	= false;
		}else 
		{
			_btnYes.collider.enabled	= false;
			_btnClose.collider.enabled	= false;
		}
	}
	
	/* アクション終了 */
	public void ActionEnd()
	{
		// Lets a caller that kept the popup open after a frozen press destroy it once its own work
		// is done.
		PopupBaseDestroy(false);
	}
}
