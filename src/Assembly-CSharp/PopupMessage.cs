/*
 * A configurable message box: the opener sets the non-serialized fields, then Start picks a layout
 * from _type, sizes the text, chooses the confirm sprite and sets the depth. BtnYes and BtnClose
 * either close the popup or freeze its buttons. They then report to receiveObj through SendMessage
 * with the chosen method name. A receiver that turned off auto-destroy finishes the popup with
 * ResetButtonFreeze or ActionEnd.
 */
using System.Collections;
using UnityEngine;

public class PopupMessage : PopupBase {
	public static PopupMessage instance;
	
	public UISysFontLabel _text;
	public UILabel _textTitle;
	public UITexture _imgInfo;
	[System.NonSerialized]
	public BoxType _type;
	public UITexture _imgPhotoFrame;
	public UITexture _imgGiftBox;
	public UILabel _textPrice;
	
	[System.NonSerialized]
	public string _message = string.Empty;
	[System.NonSerialized]
	public string _title = string.Empty;
	[System.NonSerialized]
	public bool _okToYes = false;
	[System.NonSerialized]
	public string _imgName;
	[System.NonSerialized]
	public GameObject receiveObj;
	[System.NonSerialized]
	public string functionYes;
	[System.NonSerialized]
	public string functionClose;
	[System.NonSerialized]
	public string _imageDir = "Help/";
	[System.NonSerialized]
	public string buttonSptiteName;
	[System.NonSerialized]
	public float _imageScale = 1f;
	public UISprite _buttonYes;
	public UISprite _buttonYesBg;
	
	public UIButtonPoko _btnYes;
	public UIButtonPoko _btnClose;
	public UIButtonPoko _btnPrice;
	[System.NonSerialized]
	public bool _firstDepth = false;
	[System.NonSerialized]
	public bool _autoYesDestroy = true;
	[System.NonSerialized]
	public bool _autoNoDestroy = true;
	[System.NonSerialized]
	public bool _leftAlignment = false;
	public UISprite[] _btnText;
	
	[System.NonSerialized]
	public bool _isLocalImage = false;
	
	void Awake (){
		instance = this;
		
		if(Global.systemLanguage == SystemLanguage.Japanese){
			_btnText[1].spriteName = "yes_j";
			_btnText[1].MakePixelPerfect();
		}
	}
	
	void OnDestroy () {
		instance = null;
	}
	
	// Use this for initialization
	void Start () {
		if (_leftAlignment) {
			_text.Alignment = SysFont.Alignment.Left;
		}
		
		// Buy types keep the price button and drop the yes button, and every other type drops the
		// price button. Image layouts shift the text right and cap its width at 350. Text-only
		// layouts use 512.
		if (_type == BoxType.eImageText_Buy) {
			_imgInfo.mainTexture = Resources.Load(_imageDir + _imgName) as Texture;
			_imgInfo.MakePixelPerfect();
			_text.transform.localPosition = new Vector3(73f,9.5f,-10f);
			_text.MaxWidthPixels = 350;
			_text.MaxHeightPixels = 200;
			Destroy(_btnYes.gameObject);
		} else if (_type == BoxType.eAllText_Buy) {
			_text.transform.localPosition = new Vector3(-3.5f,9.5f,-10f);
			_text.MaxWidthPixels = 512;
			_text.MaxHeightPixels = 200;
			Destroy(_btnYes.gameObject);
		} else {
			Destroy(_btnPrice.gameObject);
			
			if(_type == BoxType.eImageText_OK){
				_text.transform.localPosition = new Vector3(73f,9.5f,-10f);
				_text.MaxWidthPixels = 350;
				_text.MaxHeightPixels = 200;
				// With _isLocalImage, the file is read from Global.localPath through getLocalImage
				// instead of from Resources under _imageDir.
				if (_isLocalImage) {
					StartCoroutine(getLocalImage(_imgName));
				}
				else {
					_imgInfo.mainTexture = Resources.Load(_imageDir + _imgName) as Texture;
				}
				_imgInfo.MakePixelPerfect();
				_imgInfo.cachedTransform.localScale *= _imageScale;
				
			} else if (_type == BoxType.eImageText_OkWithTexture){
				_text.transform.localPosition = new Vector3(73f,9.5f,-10f);
				_text.MaxWidthPixels = 350;
				_text.MaxHeightPixels = 200;
				_imgPhotoFrame.gameObject.SetActive(true);
				_imgGiftBox.gameObject.SetActive(true);
				_imgInfo.MakePixelPerfect();
				_imgInfo.cachedTransform.localScale *= _imageScale;
			} else {
				_text.transform.localPosition = new Vector3(-3.5f,9.5f,-10f);
				_text.MaxWidthPixels = 512;
				_text.MaxHeightPixels = 200;
			}
			
			// Only these types centre the yes button's parent at x 0. A caller-supplied
			// buttonSptiteName overrides the yes/ok choice that _okToYes and the language would
			// make.
			if (_type == BoxType.eYesOrNo || _type == BoxType.eImageText_OK || _type == BoxType.eImageText_OkWithTexture) {
				Vector3 _pos = _buttonYes.transform.parent.localPosition;
				_pos.x = 0f;
				_buttonYes.transform.parent.localPosition = _pos;
				if(buttonSptiteName == null){
					if(Global.systemLanguage == SystemLanguage.Japanese){
						if (_okToYes) _buttonYes.spriteName = "yes_j";else _buttonYes.spriteName = "ok_j";
						_buttonYes.MakePixelPerfect();
					} else {
						if (_okToYes) _buttonYes.spriteName = "yes_e";else _buttonYes.spriteName = "ok_e";
						_buttonYes.MakePixelPerfect();
					}
				} else {
					_buttonYes.spriteName = buttonSptiteName;
					_buttonYes.MakePixelPerfect();
				}
			}
			
		}
		
		if(Global.systemLanguage == SystemLanguage.Japanese){
			this._textTitle.font = Global.instanse._titleFont_j;
			this._textTitle.SpacingX = -4;
		}
		
		_textTitle.text = _title;
		_text.Text = _message;
		
		// _firstDepth places the popup at z -600 and starts it with PopupBaseStart(true). If a
		// PopupMonsterNew is open, the popup moves to z -660 after starting.
		if(_firstDepth){
			transform.localPosition = new Vector3(0f,0f,-600);
			PopupBaseStart(true);
		}else if(PopupMonsterNew.instance != null){
			PopupBaseStart(false);
			transform.localPosition = new Vector3(0f,0f,-660);
		} else {
			PopupBaseStart(false);
		}
	}
	
	/// <summary>
	/// When _autoYesDestroy is false, the popup stays open with frozen buttons until the receiver
	/// calls ResetButtonFreeze or ActionEnd. receiveObj must be set whenever functionYes is.
	/// </summary>
	void BtnYes () {
		if (_autoYesDestroy) {
			PopupBaseDestroy(false);
		}else {
			ButtonFreeze();
		}
		if(functionYes != null)receiveObj.SendMessage(functionYes, gameObject, SendMessageOptions.DontRequireReceiver);
	}
	
	void BtnClose ()
	{
		// If the support popup is open and neither shop popup is, closing first invokes its ticket
		// support.
		if(PopupSupport.instance != null 
		   && PopupCherryShop.instance == null
		   && PopupJewelryShop.instance == null
		   ){
			PopupSupport.instance.InvokeSuppot(SupportType.eTicket);
		}
		if (_autoNoDestroy) {
			PopupBaseDestroy(false);
		}else {
			ButtonFreeze();
		}
		if(functionClose != null)receiveObj.SendMessage(functionClose, gameObject, SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Buy types re-enable price and close, and every other type re-enables yes and close. This
	/// mirrors ButtonFreeze.
	/// </summary>
	public void ResetButtonFreeze() {
		
		if(_type == BoxType.eImageText_Buy || _type == BoxType.eAllText_Buy){
			_btnPrice.collider.enabled = true;
			_btnClose.collider.enabled = true;
		} else if (_type == BoxType.eYesOrNo || _type == BoxType.eImageText_OK || _type == BoxType.eImageText_OkWithTexture) {
			_btnYes.collider.enabled = true;
			_btnClose.collider.enabled = true;
		} else {
			_btnYes.collider.enabled = true;
			_btnClose.collider.enabled = true;
		}
	}
	
	void ButtonFreeze() {
		
		if(_type == BoxType.eImageText_Buy || _type == BoxType.eAllText_Buy){
			_btnPrice.collider.enabled = false;
			_btnClose.collider.enabled = false;
		} else if (_type == BoxType.eYesOrNo || _type == BoxType.eImageText_OK || _type == BoxType.eImageText_OkWithTexture) {
			_btnYes.collider.enabled = false;
			_btnClose.collider.enabled = false;
		} else {
			_btnYes.collider.enabled = false;
			_btnClose.collider.enabled = false;
		}
	}
	
	public void ActionEnd() {
		PopupBaseDestroy(false);
	}
	
	/// <summary>
	/// The file is applied only when the request has no error, yields a texture and returned
	/// non-empty data. Otherwise the image keeps what it had.
	/// </summary>
	IEnumerator getLocalImage(string fileName)
	{
		WWW www = new WWW(Global.localPath + fileName);
		yield return www;
		if (www.error == null && www.texture != null && www.text.Length > 0) {
			_imgInfo.mainTexture = www.texture;
			_imgInfo.MakePixelPerfect();
			_imgInfo.cachedTransform.localScale *= _imageScale;
		}
		yield return null;
	}	

}
