/*
 * Shows a one-item gem purchase popup and carries the purchase through. Start loads two textures,
 * sets the Japanese sprites and a fixed price label, and OnDestroy unloads those textures. BtnBuy
 * starts CoPurchase, which waits for login and calls HSPPayment.Purchase with a platform-specific
 * product; OnPurchase, the HSPPurchaseCB callback, queues a command on success, and
 * CommandDelegate_Buy sets the gem total from the reply and closes the popup.
 */
using UnityEngine;
using System.Collections;

public class PopupSpecialGem : PopupBase, HSPPayment.HSPPurchaseCB
{
	public UILabel _title;
	public UISysFontLabel _description;

	public UILabel _price;

	public UISprite _btnBackground;
	public UISlicedSprite _btnBg;
	public UITexture[] _textureList;

	Texture _texture1 = null;
	Texture _texture2 = null;

	public UISprite _coinType;
	public UISprite _buyText;

	public UIButtonPoko _closeButton;
	public UIButtonPoko _buyButton;

	void Start()
	{
		this._texture1 = (Texture)Resources.Load("Texture/Public/light");
		this._texture2 = (Texture)Resources.Load("Texture/specialGem");
		
		this._textureList[0].mainTexture = this._texture1;
		this._textureList[1].mainTexture = this._texture2;

		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			this._btnBackground.spriteName = "quit_j";
			this._btnBackground.MakePixelPerfect();

			this._buyText.spriteName = "sBuy_j";
			this._buyText.MakePixelPerfect();
		}

		transform.localPosition = new Vector3(0.0f, 0.0f, -103.0f);
		this.PopupBaseStart(true);

		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			this._coinType.spriteName = "currSwaps_ja";
			this._coinType.MakePixelPerfect();

			// The price text is fixed per language and is not read from the store.
			this._price.text = "400";
		}
		else
		{
			this._price.text = "3.99";
		}

		this._description.Text = Global.instanse.GetString(EString.eSpecialGemShop);
	}

	void OnDestroy()
	{
		if(this._texture1 != null)
			Resources.UnloadAsset(this._texture1);

		if(this._texture2 != null)
			Resources.UnloadAsset(this._texture2);
	}

	void BtnBuy()
	{
		base.StartCoroutine(this.CoPurchase());
	}

	IEnumerator CoPurchase()
	{
		// Waits each frame until DataManager reports a completed login before starting the
		// purchase.
		DataManager._instance.StartLogin();
		
		while(true)
		{
			if(DataManager._instance._isMyLogin == true)
				break;
			
			yield return null;
		}

		if(Application.platform == RuntimePlatform.IPhonePlayer)
			HSPPayment.Purchase("i_GAME_ID_g_0016", this);
		else
			HSPPayment.Purchase("a_GAME_ID_g_0016", this);
	
		yield return null;
	}
	
	public void OnPurchase(HSPResult result)
	{
		// A failed result does nothing and leaves the popup open.
		if(result.IsSuccess())
		{
			string retParam = string.Empty;
			if(Application.platform == RuntimePlatform.IPhonePlayer)
				retParam += ",J0";
			else
				retParam += ",J1";
			
			CommandManager.instanse.AddCommend("getjewel_20140923.php", retParam, CommandDelegate_Buy, true);
		}
	}

	IEnumerator CommandDelegate_Buy(int in_result, string in_data)
	{
		if(in_result == 1)
		{
			Protocol_Jewelry reqMsg = JsonFx.Json.JsonReader.Deserialize<Protocol_Jewelry>(in_data);

			// The reply's jewel value replaces the local gem count rather than adding to it.
			Global._gemCount = reqMsg.jewel;
			
			this.PopupBaseDestroy(false);
		}
		
		yield return null;
	}

	void BtnClose()
	{
		this.PopupBaseDestroy(false);
	}
}
