// Stand-in for the Google Play in-app billing plugin (the store behind CPaymentManager), which
// can't be had here. It answers unpaid: it lists the products it is asked for, but every purchase
// fails, unless a test has handed in, through TestPayNextPurchase, the purchase the store should
// report. Events are raised at once, inside the call that causes them.

using System;
using System.Collections.Generic;
using UnityEngine;

public class GoogleSkuInfo
{
	public string productId;
	public string title;
	public string price;
}

public class GooglePurchase
{
	public string orderId;
	public string productId;
	public string developerPayload;
	public string originalJson;
	public string signature;
}

public static class GoogleIABManager
{
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	/// <summary>
	/// Error text and the store's response code (1 = cancelled by the user, 6 = error).
	/// </summary>
	public static event Action<string, int> purchaseFailedEvent;

	internal static void QueryInventorySucceeded(List<GooglePurchase> _purchases, List<GoogleSkuInfo> _skus)
	{
		if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(_purchases, _skus);
	}

	internal static void QueryInventoryFailed(string _error)
	{
		if (queryInventoryFailedEvent != null) queryInventoryFailedEvent(_error);
	}

	internal static void PurchaseSucceeded(GooglePurchase _purchase)
	{
		if (purchaseSucceededEvent != null) purchaseSucceededEvent(_purchase);
	}

	internal static void PurchaseFailed(string _error, int _response)
	{
		if (purchaseFailedEvent != null) purchaseFailedEvent(_error, _response);
	}
}

public static class GoogleIAB
{
	public const int BILLING_RESPONSE_RESULT_USER_CANCELED = 1;
	public const int BILLING_RESPONSE_RESULT_ERROR = 6;

	private static string s_PublicKey;
	private static GooglePurchase s_PaidByTest;
	// Bought and not yet consumed, as the store keeps them.
	private static List<GooglePurchase> s_Owned = new List<GooglePurchase>();

	public static void init(string _publicKey)
	{
		s_PublicKey = _publicKey;
	}

	/// <summary>
	/// Lists every asked product (price "0.99 EUR") and the owned, unconsumed purchases; fails
	/// before init.
	/// </summary>
	public static void queryInventory(string[] _skus)
	{
		if (s_PublicKey == null)
		{
			GoogleIABManager.QueryInventoryFailed("billing not initialised");
			return;
		}
		List<GoogleSkuInfo> skus = new List<GoogleSkuInfo>();
		foreach (string sku in _skus)
		{
			GoogleSkuInfo info = new GoogleSkuInfo();
			info.productId = sku;
			info.title = sku;
			info.price = "0.99 EUR";
			skus.Add(info);
		}
		GoogleIABManager.QueryInventorySucceeded(new List<GooglePurchase>(s_Owned), skus);
	}

	public static void purchaseProduct(string _sku, string _developerPayload)
	{
		GooglePurchase purchase = s_PaidByTest;
		s_PaidByTest = null;
		if (purchase == null || purchase.productId != _sku)
		{
			Debug.Log("Billing stand-in: purchase of " + _sku + " not paid");
			GoogleIABManager.PurchaseFailed("not paid", BILLING_RESPONSE_RESULT_ERROR);
			return;
		}
		purchase.developerPayload = _developerPayload;
		s_Owned.Add(purchase);
		GoogleIABManager.PurchaseSucceeded(purchase);
	}

	public static void consumeProduct(string _sku)
	{
		s_Owned.RemoveAll(p => p.productId == _sku);
	}

	/// <summary>
	/// For tests only: the next purchase of this purchase's product completes with it.
	/// </summary>
	public static void TestPayNextPurchase(GooglePurchase _purchase)
	{
		s_PaidByTest = _purchase;
	}
}
