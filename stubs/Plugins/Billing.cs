// Stands in for the Google Play billing plug-in (GoogleIAB, GoogleIABManager, GooglePurchase):
// it answers unpaid (a purchase fails, the inventory is empty) unless a test sets
// GoogleIAB.testPurchase.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GooglePurchase
{
	public string productId;
	public string purchaseToken;
}

public class GoogleSkuInfo { }

public static class GoogleIABManager
{
	public static event Action billingSupportedEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string, int> purchaseFailedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;

	internal static void RaiseBillingSupported() { billingSupportedEvent?.Invoke(); }
	internal static void RaiseInventory() { queryInventorySucceededEvent?.Invoke(new List<GooglePurchase>(), new List<GoogleSkuInfo>()); }
	internal static void RaisePurchase(string productId)
	{
		if (GoogleIAB.testPurchase)
			purchaseSucceededEvent?.Invoke(new GooglePurchase { productId = productId, purchaseToken = "test-token-" + productId });
		else
			purchaseFailedEvent?.Invoke("Purchase not paid", 1);
	}
}

public static class GoogleIAB
{
	// Set only by a test: purchases then succeed. The start never sets it.
	public static bool testPurchase;

	public static void init(string publicKey) { PluginCallbacks.Later(GoogleIABManager.RaiseBillingSupported); }
	public static void queryInventory(string[] skus) { GoogleIABManager.RaiseInventory(); }
	public static void purchaseProduct(string sku) { Debug.Log("IAB: purchase " + sku); GoogleIABManager.RaisePurchase(sku); }
	public static void consumeProduct(string sku) { Debug.Log("IAB: consumed " + sku); }
}
