/*
 * Builds the notice popup from an XML_Notice. It adds an optional title-image item for the current
 * language, then either an image item or a text item, depending on whether that language has
 * non-empty text. The check box records "don't show again": on close, a future time is saved under
 * "notice_" plus the notice id. A static instance is set in Awake and cleared in OnDestroy.
 */
using UnityEngine;
using System.Collections;

public class PopupNotice : PopupBase {
	public static PopupNotice instance=null;
	
	public UISysFontLabel _description;
	
	public UIGrid _grid;
	public GameObject _textureItem;
	public GameObject _textItem;
	
	public UILabel _loading;
	public UISprite _checkSprite;
	
	public XML_Notice _notice;
	
	private bool _isCheck;
	
	/// <summary>
	/// Hides PopupBase.Awake with new, so base.Awake must be called explicitly before the static
	/// instance is set.
	/// </summary>
	new void Awake(){
		base.Awake();
		instance = this;
	}
	
	/// <summary>
	/// パネルの表示
	/// </summary>
	IEnumerator Start () {
		PopupBaseStart(false);
		_description.Text = Global.instanse.GetString(EString.eNotice_DontShow);
		
		_loading.gameObject.SetActiveRecursively(false);
		// The items are built one frame later, after the base start and the labels are set up.
		yield return null;
		
		// Starts from the default title image and overrides it for the four languages that have
		// their own field. Other languages keep the default.
		string titleImage = _notice.titleImage;
		if(Global.currLang == CurrLang.eJapan)
		{
			titleImage = _notice.titleImageJ;
		}
		else if(Global.currLang == CurrLang.eTaiwan)
		{
			titleImage = _notice.titleImageTa;
		}
		else if(Global.currLang == CurrLang.eThailand)
		{
			titleImage = _notice.titleImageTh;
		}
		else if(Global.currLang == CurrLang.eIndonesian)
		{
			titleImage = _notice.titleImageIn;
		}
		
		//titileイメージ追加
		if(titleImage != "00")
		{
			NoticeItem ni = NGUITools.AddChild(_grid.gameObject , _textureItem).GetComponent<NoticeItem>();
			ni.imagePath = "Texture/Notice/"+titleImage;
			ni.titleImage = true;
			
			//LINEリンクタイプ。
			ni.wType = _notice.wType;
			//カテゴリー
			if (Application.platform == RuntimePlatform.Android) {
				ni.categoryId = _notice.categoryIdAos;
			} else {
				ni.categoryId = _notice.categoryIdIos;
			}
		}
		
		//画像だして表示するか。
		bool itemImage = true;
		if(Global.currLang == CurrLang.eJapan)
		{
			if(_notice.textJ != null && _notice.textJ.Length > 0)
			{
				itemImage = false;
			}
		}
		else if(Global.currLang == CurrLang.eTaiwan)
		{
			if(_notice.textTa != null && _notice.textTa.Length > 0)
			{
				itemImage = false;
			}
		}
		else if(Global.currLang == CurrLang.eThailand)
		{
			if(_notice.textTh != null && _notice.textTh.Length > 0)
			{
				itemImage = false;
			}
		}
		else if(Global.currLang == CurrLang.eIndonesian)
		{
			if(_notice.textIn != null && _notice.textIn.Length > 0)
			{
				itemImage = false;
			}
		}
		else if(_notice.text != null && _notice.text.Length > 0)
		{
			itemImage = false;
		}
		
		if(itemImage)
		{	
			NoticeItem ni = NGUITools.AddChild(_grid.gameObject , _textureItem).GetComponent<NoticeItem>();
			
			//タイトル画像があれば少しオフセット。
			if(titleImage != "00")
			{
				// Moves the body 195 units down, below the title image item.
				ni.transform.localPosition += Vector3.down * 195.0f;
			}
			
			ni.imagePath = _notice.image;		
			
				//LINEリンクタイプ。
				ni.wType = _notice.wType;
				//カテゴリー
				if (Application.platform == RuntimePlatform.Android) {
					ni.categoryId = _notice.categoryIdAos;
				} else {
					ni.categoryId = _notice.categoryIdIos;
				}
		}
		else
		{
			NoticeItem ni = NGUITools.AddChild(_grid.gameObject , _textItem).GetComponent<NoticeItem>();
			
			//タイトル画像があれば少しオフセット。
			if(titleImage != "00")
			{
				ni.transform.localPosition += Vector3.down * 195.0f;
			}
			
			if(Global.currLang == CurrLang.eJapan)
			{
				// Each string goes into two labels (_text and _text_, _title and _title_), so both
				// are set together.
				ni._text.Text = _notice.textJ;
				ni._text_.Text = _notice.textJ;
				ni._title.Text = _notice.titleJ;
				ni._title_.Text = _notice.titleJ;
			}
			else if(Global.currLang == CurrLang.eTaiwan)
			{
				ni._text.Text = _notice.textTa;
				ni._text_.Text = _notice.textTa;
				ni._title.Text = _notice.titleTa;
				ni._title_.Text = _notice.titleTa;
			}
			else if(Global.currLang == CurrLang.eThailand)
			{
				ni._text.Text = _notice.textTh;
				ni._text_.Text = _notice.textTh;
				ni._title.Text = _notice.titleTh;
				ni._title_.Text = _notice.titleTh;
			}
			else if(Global.currLang == CurrLang.eIndonesian)
			{
				ni._text.Text = _notice.textIn;
				ni._text_.Text = _notice.textIn;
				ni._title.Text = _notice.titleIn;
				ni._title_.Text = _notice.titleIn;
			}
			else
			{
				ni._text.Text = _notice.text;
				ni._text_.Text = _notice.text;
				ni._title.Text = _notice.title;
				ni._title_.Text = _notice.title;
			}	
		}
	}
	
	void OnDestroy()
	{
		instance=null;
	}
	
	void BtnCheck()
	{
		// Flips the flag and the check sprite together, so they always agree.
		if(_isCheck == false)
		{
			_checkSprite.spriteName = "btnChkSel";
			_isCheck = true;
		}
		else
		{
			_checkSprite.spriteName = "btnChkNor";
			_isCheck = false;
		}
	}
	
	void BtnClose()
	{
		//チェックしていたら本日の内は出ないように時刻を記録
		if(_isCheck == true)
		{
			//本日の内　更新されたら出る。9時更新
			int time = Global.GetTime9();
			
			// Subtracting time%86400 rounds down to a whole-day boundary. For time = 100000:
			// 100000 − 13600 = 86400, and 86400 + 259200 + 18000 = 363600.
			int setTime = ((time - (time%86400)) + 3600*24*3 + 3600 * 5);//日付が変わる時間+3日+5時間（GMT9 ->-4になるための時差の集約 +24-9 = +15hになるはず）
			
			SaveManager.SetInt("notice_"+_notice.id, setTime);
		}
		
		PopupBaseDestroy(false);
	}
}
