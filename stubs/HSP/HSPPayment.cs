// Stand-in for the HSP SDK's payment and web view services (HSPPayment, HSPUiFactory, HSPUiLauncher, HSPUiUri): a purchase is paid only when HSPStandIn.Paid.
using System.Collections.Generic;
using UnityEngine;

public class HSPPayment
{
	public interface HSPPurchaseCB { void OnPurchase(HSPResult result); }

	public static void Purchase(string productId, HSPPurchaseCB cb)
	{
		HSPResult result = HSPStandIn.Paid ? HSPResult.Success() : new HSPResult(1, "not paid: " + productId);
		Engine.Post(() => cb.OnPurchase(result));
	}
}

public class HSPUiUri
{
	internal string _name;
	internal Dictionary<string, string> _parameters = new Dictionary<string, string>();

	public void SetParameter(string key, string value) { _parameters[key] = value; }
}

public class HSPUiFactory
{
	public static HSPUiUri GetUiUri(string name) { return new HSPUiUri { _name = name }; }
}

public class HSPUiLauncher
{
	static HSPUiLauncher _instance = new HSPUiLauncher();
	HSPUiUri _shown;

	public static HSPUiLauncher GetInstance() { return _instance; }
	public void Launch(HSPUiUri uri) { _shown = uri; }
	public bool IsShow() { return _shown != null; }
	public void CloseAllView() { _shown = null; }
}
