/*
 * Offers the Double Rainbow item. The static _free flag, read in Start and reset in OnDestroy,
 * picks between a free-trial layout and a paid one. The free path removes the buy button, centers
 * the close button and rewires it to BtnFree. The paid path sends useitem.php, and on success
 * takes the gems locally and turns the item on. Each exit handler clears
 * GameManager.bShowRandomItem.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 팝업 DoubleRainbow
/// </summary>
public class PopupDoubleRainbow : PopupBase {
	
	public UILabel _title;
	public UISprite _event; 

	public UISysFontLabel _description;
	public UILabel _price;
	public UISprite _btnBackground;
	public UISlicedSprite _btnBg;
	public UITexture[] _textureList;
	
	Texture _texture2 = null;
	/// <summary>
	/// Must be set before the popup's Start runs to show the free-trial layout; OnDestroy puts it
	/// back to false.
	/// </summary>
	public static bool _free = false;
	

	public UIButtonPoko _closeButton;
	public UIButtonPoko _buyButton;

	void Start () {
		
		_texture2 = (Resources.Load("Texture/DoubleRainbow/DoubleRainbow") as Texture);
		_textureList[1].mainTexture = _texture2;
		
		if(Global.systemLanguage == SystemLanguage.Japanese )
		{
			_btnBackground.spriteName = "close_j";
			_btnBackground.MakePixelPerfect();
		}

		transform.localPosition = new Vector3( 0, 0, 600f );


		// The _event sprite is removed in free mode and whenever the cost is 5 or more.
		if( _free == true ) {
			Destroy( _buyButton.gameObject );
			if (Global.systemLanguage == SystemLanguage.Japanese)
			{
				_btnBackground.spriteName = "freetrial_j";
				_btnBackground.MakePixelPerfect();
			}
			else
			{
				_btnBackground.spriteName = "freetrial_e";
				if( Global.currLang == CurrLang.eTaiwan ) {
					_btnBackground.spriteName = "freetrial_tw";
				}
				_btnBackground.MakePixelPerfect();
			}
			_btnBg.spriteName = "nemo2";

			Vector3 pos = _closeButton.transform.localPosition;
			pos.x = 0;
			_closeButton.transform.localPosition = pos;
			
			// The close button now calls BtnFree, so the trial is granted instead of just closing.
			_closeButton.functionName = "BtnFree";

			Destroy( _event.gameObject );
		}else if( Global._randomItemCost >= 5 ) {
			Destroy( _event.gameObject );
		}
		PopupBaseStart(true);

		_price.text = Global._randomItemCost.ToString();

		_description.Text = Global.instanse.GetString(EString.eRandomItem_DoubleRainbow);
	}

	void OnDestroy() {
		// Hides TopUIManager's UI whenever this popup goes away, whichever button closed it.
		TopUIManager.instance.HideAll();
		if( _texture2 != null ) {
			Resources.UnloadAsset( _texture2 );
		}

		_free = false;
	}

	void BtnFree() {
		GameManager.bShowRandomItem = false;

		Global._specialDoubleRainbow = true;
		UIManager.instanse._rainbowIcon.spriteName = "rainbowDIcon";
		PopupBaseDestroy(false);
	}

	void BtnBuy() {
		if( Global._gemCount >= Global._randomItemCost ) {
			string data = string.Empty;
			// For a cost of 5 the payload is ",5,J1,3" on device, or ",5,J0,3" in the Windows
			// editor.
			data += "," + Global._randomItemCost;
			if( Application.platform == RuntimePlatform.WindowsEditor ) {
				data += ",J0";
			}else {
				data += ",J1";
			}
			data += ",3";
			CommandManager.instanse.AddCommend( "useitem.php", data, CommandDelegate_UseItem, true );
		} else {
			TopUIManager.instance.OpenGemEmpty();
		}
	}
	/// <summary>
	/// Only a result of 1 takes the gems and turns on the item; otherwise the popup stays open with
	/// nothing changed.
	/// </summary>
	IEnumerator CommandDelegate_UseItem( int in_result, string in_data ) {

		if( in_result == 1 ) {
			GameManager.bShowRandomItem = false;
			Global._gemCount -= Global._randomItemCost;
			
			Global._specialDoubleRainbow = true;
			UIManager.instanse._rainbowIcon.spriteName = "rainbowDIcon";
			PopupBaseDestroy(false);
		}
		yield return null;
	}

	void BtnClose() {
		GameManager.bShowRandomItem = false;
		PopupBaseDestroy(false);
	}
}
