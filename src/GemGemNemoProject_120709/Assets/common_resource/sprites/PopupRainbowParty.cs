/*
 * Shows a one-off Rainbow Party item offer, in either a paid mode or a free-trial mode chosen by
 * the static _free flag. In paid mode, BtnBuy checks the local gem count and sends a useitem
 * command. Its callback deducts gems and triggers the item. Free mode rewires the close button to
 * BtnFree, which triggers the item directly. Two textures are loaded in Start and unloaded in
 * OnDestroy.
 */
using UnityEngine;
using System.Collections;

public class PopupRainbowParty : PopupBase 
{
	public UILabel _title;
	public UISprite _event;
	public UISysFontLabel _description;
	public UILabel _price;
	public UISprite _btnBackground;
	public UISlicedSprite _btnBg;
	public UITexture[] _texture;
	Texture _texture1;
	Texture _texture2;
	
	public UIButtonPoko _closeButton;
	public UIButtonPoko _buyButton;
	
	/// <summary>
	/// Static, so it must be set before the popup starts. OnDestroy resets it, so the next opening
	/// defaults to the paid offer.
	/// </summary>
	public static bool _free = false;
	
	void Start () 
	{
		_texture1 = Resources.Load("Texture/Public/light") as Texture;
		_texture2 = Resources.Load("Texture/RainbowParty/rainbowRabbit") as Texture;
		
		_texture[0].mainTexture = _texture1;
		_texture[1].mainTexture = _texture2;
		
		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			_btnBackground.spriteName = "close_j";
			_btnBackground.MakePixelPerfect();
		}
		transform.localPosition = new Vector3(0, 0, 600f);
		// Free mode removes the buy button and event sprite, centers the close button at x = 0 and
		// points its handler at BtnFree.
		if(_free)
		{
			Destroy(_buyButton.gameObject);
			if(Global.systemLanguage == SystemLanguage.Japanese)
			{
				_btnBackground.spriteName = "freetrial_j";
				_btnBackground.MakePixelPerfect();
				
			}
			else
			{
				_btnBackground.spriteName = "freetrial_e";
				if(Global.currLang == CurrLang.eTaiwan)
					_btnBackground.spriteName = "freetrial_tw";
				_btnBackground.MakePixelPerfect();
			}
			_btnBg.spriteName = "nemo2";
			Vector3 _pos = _closeButton.transform.localPosition;
			_pos.x = 0;
			_closeButton.transform.localPosition = _pos;
			_closeButton.functionName = "BtnFree";
			Destroy(_event.gameObject);
		}
		else
		{
			// In paid mode the event sprite shows only while the cost is below 5.
			if(Global._randomItemCost >= 5)
			{
				Destroy(_event.gameObject);
			}
		}
		
		
		PopupBaseStart(true);
		_price.text = Global._randomItemCost.ToString();
		string _str = Global.instanse.GetString(EString.eRandomItem_RainbowBlocks);
		// Replaces every "5" in the localized text with "6".
		_description.Text = _str.Replace("5","6");
	}
	
	void OnDestroy()
	{
		TopUIManager.instance.HideAll();
		if(_texture1 != null)
			Resources.UnloadAsset(_texture1);
		if(_texture2 != null)
			Resources.UnloadAsset(_texture2);
		
		_free = false;
	}
	
	void BtnFree()
	{
		GameManager.bShowRandomItem = false;
		BlockManager.instanse.UseItemRainbowParty();
		PopupBaseDestroy(false);
	}
	
	void BtnBuy()
	{
		if(Global._gemCount >= Global._randomItemCost)
		{
			string _str = string.Empty;
	        // Builds a comma-led argument list. For example, a cost of 3 on Android gives
	        // ",3,J0,2", and other platforms send J1 instead.
	        _str += ","+Global._randomItemCost;
	        if(Application.platform == RuntimePlatform.Android)
	            _str += ",J0";
	        else
	            _str += ",J1";
	        _str += ",2";// 消費タイプ
	        CommandManager.instanse.AddCommend("useitem.php", _str, CommandDelegate_UseItem, true);
		}
		else 
		{
			TopUIManager.instance.OpenGemEmpty();
		}
	}
	
	
	 IEnumerator CommandDelegate_UseItem(int in_result, string in_data)
	{
		if(in_result == 1)
		{
			GameManager.bShowRandomItem = false;
			// Gems are deducted locally only after the server reports result 1. Any other result
			// leaves the popup open and unchanged.
			Global._gemCount -= Global._randomItemCost;
			
			BlockManager.instanse.UseItemRainbowParty();
			
			PopupBaseDestroy(false);
		}
		yield return null;
	}
	
	void BtnClose()
	{
		GameManager.bShowRandomItem = false;
		PopupBaseDestroy(false);
	}
}
