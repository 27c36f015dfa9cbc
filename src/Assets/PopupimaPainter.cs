/*
 * Shows the random paint item offer, either as a paid purchase or, when the static _free flag is
 * set before it opens, as a free trial. In free mode Start removes the buy button and event badge,
 * turns the close button into a centred free-trial button and points it at BtnFree. BtnFree and a
 * successful purchase both call BlockManager.instanse.UseItemPaint and close the popup. Each
 * button path clears GameManager.bShowRandomItem. OnDestroy unloads the two loaded textures and
 * resets _free.
 */
using UnityEngine;
using System.Collections;
using JsonFx.Json;

public class PopupimaPainter : PopupBase {
	static public bool _free = false;
	public UILabel _title;
	public UISprite _event;
	public UISysFontLabel _description;
	public UILabel _price;
	public UISprite _btnBackground;
	public UISlicedSprite _btnBg;
	public UITexture[] _textureList;
	Texture _texture1;
	Texture _texture2;
	public UIButtonPoko _closeButton;
	public UIButtonPoko _buyButton;

	void Start () {
		_texture1 = (Texture)Resources.Load("Texture/Public/light");
		_texture2 = (Texture)Resources.Load("Texture/ImaPainter/painterRabbit");
		_textureList[0].mainTexture = _texture1;
		_textureList[1].mainTexture = _texture2;

		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			_btnBackground.spriteName = "close_j";
			_btnBackground.MakePixelPerfect();
		}

		transform.localPosition = new Vector3(0, 0, 600);

		if(_free)
		{
			GameObject.Destroy(_buyButton.gameObject);
			
			if(Global.systemLanguage == SystemLanguage.Japanese)
			{
				_btnBackground.spriteName = "freetrial_j";
				_btnBackground.MakePixelPerfect();
			}
			else
			{
				_btnBackground.spriteName = "freetrial_e";
				if(Global.currLang == CurrLang.eTaiwan) _btnBackground.spriteName = "freetrial_tw";
				_btnBackground.MakePixelPerfect();
			}
			_btnBg.spriteName = "nemo2";
			var closePosition = _closeButton.transform.localPosition;
			closePosition.x = 0;
			_closeButton.transform.localPosition = closePosition;
			_closeButton.functionName = "BtnFree";
			GameObject.Destroy(_event.gameObject);
		}
		else if(Global._randomItemCost >= 5)
		{
			GameObject.Destroy(_event.gameObject);
		}
		
		PopupBaseStart(true);

		_price.text = Global._randomItemCost.ToString();
		_description.Text = Global.instanse.GetString(EString.eRandomItem_IamPainter);
	}

	void OnDestroy()
	{
		TopUIManager.instance.HideAll();
		if(_texture1 != null) Resources.UnloadAsset(_texture1); 
		if(_texture2 != null) Resources.UnloadAsset(_texture2); 
		// Reset here so the next popup opens in paid mode unless _free is set again.
		_free = false;
	}
	
	void BtnFree()
	{
		GameManager.bShowRandomItem = false;
		BlockManager.instanse.UseItemPaint();
		PopupBaseDestroy(false);
	}
	void BtnBuy()
	{
		if(Global._gemCount >= Global._randomItemCost)
		{
			// The request body is a run of comma-led fields: the cost, a platform code (J0 on
			// iPhone, J1 otherwise), and 1. For example, a cost of 3 on iPhone gives ",3,J0,1".
			string param = string.Empty;
			param += "," + Global._randomItemCost;
			if(Application.platform == RuntimePlatform.IPhonePlayer)
			{
				param += ",J0";
			}
			else
			{
				param += ",J1";
			}
			param += ",1";
			
			CommandManager.instanse.AddCommend("useitem.php", param, CommandDelegate_UseItem, true);
		}
		else
		{
			TopUIManager.instance.OpenGemEmpty();
		}
	}
	
	IEnumerator CommandDelegate_UseItem(int in_result, string in_data)
	{
		// Gems are deducted locally only after the server answers 1. Any other result leaves the
		// popup open and the gem count unchanged.
		if(in_result == 1)
		{
			GameManager.bShowRandomItem = false;
			Global._gemCount -= Global._randomItemCost;
			BlockManager.instanse.UseItemPaint();
			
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
