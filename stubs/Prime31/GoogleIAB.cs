// Stand-in for Prime31's Google In-App Billing plugin. The store answers unpaid: it holds no purchase and
// no sku, and a purchase fails, unless a test's own call puts them there or sets purchasesSucceed.
// Its events are raised at once.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GooglePurchase {
	public string productId;

	public override string ToString(){ return "GooglePurchase " + productId; }
}

public class GoogleSkuInfo {
	public string productId;
	public string price;
	public string priceCurrencyCode;
}

public static class IAP {
	/// <summary>
	/// Does nothing in this stub; Prime31's init starts Google billing.
	/// </summary>
	public static void init(string androidPublicKey){}
}

public static class GoogleIAB {
	public static List<GooglePurchase> purchases = new List<GooglePurchase>();
	public static List<GoogleSkuInfo> skus = new List<GoogleSkuInfo>();
	public static bool purchasesSucceed;

	/// <summary>
	/// Answers inside the call from the purchases and skus lists, where the plugin asks the store
	/// and raises the event later.
	/// </summary>
	public static void queryInventory(string[] skus){
		if(GoogleIABManager.queryInventorySucceededEvent == null) return;
		GoogleIABManager.queryInventorySucceededEvent(purchases.FindAll(p => Array.IndexOf(skus, p.productId) >= 0),
			GoogleIAB.skus.FindAll(s => Array.IndexOf(skus, s.productId) >= 0));
	}

	public static void purchaseProduct(string sku){
		if(!purchasesSucceed){
			if(GoogleIABManager.purchaseFailedEvent != null) GoogleIABManager.purchaseFailedEvent("Billing service unavailable", 3);
			return;
		}
		GooglePurchase purchase = new GooglePurchase { productId = sku };
		purchases.Add(purchase);
		if(GoogleIABManager.purchaseSucceededEvent != null) GoogleIABManager.purchaseSucceededEvent(purchase);
	}
}

public static class GoogleIABManager {
	public static Action billingSupportedEvent;
	public static Action<string> billingNotSupportedEvent;
	public static Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static Action<string> queryInventoryFailedEvent;
	public static Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static Action<GooglePurchase> purchaseSucceededEvent;
	public static Action<string, int> purchaseFailedEvent;
	public static Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static Action<string> consumePurchaseFailedEvent;
}

namespace Prime31 {
	public static class Utils {
		public static void logObject(object obj){
			foreach(object o in (System.Collections.IEnumerable)obj) Debug.Log(o);
		}
	}
}
