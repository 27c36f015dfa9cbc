using UnityEngine;
using System.Collections;

using JsonFx.Json;

// buyfreebosskey.php's answer: when the free boss key ends (on -23, when the one still running ends).
public class Protocol_BuyFreeBossKey
{
	public int ts;
}

// The free boss key (PopupBossBattle.BtnFreeKey): bought for gems, boss battles start without keys until it ends.
public class PopupFreeBossKey : PopupBase
{
	public UISysFontLabel	_lblDescription;
	public UILabel			_price;

	IEnumerator Start()
	{
		_lblDescription.Text	= Global.instanse.GetString(EString.eMessageFreeBossKeyDesc);
		_price.text				= Global._freeBossKeyPrice.ToString();

		PopupBaseStart();

		yield return null;
	}

	public void BtnClose()
	{
		PopupBaseDestroy(false);
	}

	void BtnBuy()
	{
		if(Global._gemCount >= Global._freeBossKeyPrice)
		{
			PopupMessage p_popup = TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eMessageBox_BuyFreeBossKey), BoxType.eImageText_OK, "Key", false, false);
			p_popup.receiveObj	= this.gameObject;
			p_popup.functionYes	= "StartBuy";
		}else
		{
			TopUIManager.instance.OpenGemEmpty();
		}
	}

	private void StartBuy()
	{
		string commandParam = "," + Global._freeBossKeyPrice;
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			commandParam += ",J0";
		}else
		{
			commandParam += ",J1";
		}

		CommandManager.instanse.AddCommend("buyfreebosskey.php", commandParam, CommandDelegate_Buy, true);
	}

	IEnumerator CommandDelegate_Buy(int in_result, string in_data)
	{
		Protocol_BuyFreeBossKey data = JsonReader.Deserialize<Protocol_BuyFreeBossKey>(in_data);
		Global._freeBossKeyTimer = data.ts;

		if(in_result == 1)
		{
			Global._gemCount -= Global._freeBossKeyPrice;
			TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eMessageBox_BuyEnd), BoxType.eImageText_OK, "Ok", false, false);
		}else if(in_result == -23)
		{
			// a free key still runs
			TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eMessageBox_remainedFreeBossKey), BoxType.eImageText_OK, "Key", false, false);
		}

		yield return null;
	}
}
