// Stand-in for the HSP SDK's payment and web view services (HSPPayment, HSPUiFactory, HSPUiLauncher, HSPUiUri): a purchase is paid only when HSPStandIn.Paid.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HSPPayment
{
	public interface HSPPurchaseCB { void OnPurchase(HSPResult result); }

	// The paid purchases the game server has not used yet: member number, product, whether its gift was sent.
	class Receipt { public long MemberNo; public string Product; public bool Sent; }
	static readonly List<Receipt> _unused = new List<Receipt>();

	public static void Purchase(string productId, HSPPurchaseCB cb)
	{
		HSPResult result = HSPStandIn.Paid ? HSPResult.Success() : new HSPResult(1, "not paid: " + productId);
		if (result.IsSuccess())
			lock (_unused)
				_unused.Add(new Receipt { MemberNo = HSPStandIn.Member().memberNo, Product = productId });
		Engine.Post(() => cb.OnPurchase(result));
	}

	// The game server's check of a purchase: the product of the member's oldest paid purchase it has not used, or null.
	// Its gift may be sent once (it stays for the buyer's own answer); that answer uses it up.
	internal static string Use(long memberNo, bool gift)
	{
		lock (_unused)
		{
			Receipt receipt = _unused.FirstOrDefault(r => r.MemberNo == memberNo && !(gift && r.Sent));
			if (receipt == null)
				return null;
			if (gift)
				receipt.Sent = true;
			else
				_unused.Remove(receipt);
			return receipt.Product;
		}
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
