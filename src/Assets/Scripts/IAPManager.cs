using UnityEngine;
using System.Collections.Generic;

public class IAPManager : MonoBehaviour {

	public static IAPManager instance;

	public List<GooglePurchase> purchases;
	public List<GoogleSkuInfo> skus;

	void Awake ()
	{
		instance = this;
		
		#if UNITY_ANDROID
		string publicKey = "your public key from the Android developer portal here";
		publicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
		IAP.init(publicKey);

		
		skus = new List<GoogleSkuInfo>();

		#endif
	}

	void Start ()
	{
		if (!Social.localUser.authenticated)
		{
			QueryInventory();
		}
	}

	public void QueryInventory ()
	{
		List<string> skins = new List<string>();
		foreach (ShopItem item in ShopManager.instance.items) 
		{
			skins.Add("com.sybevel.skin" + item.id.ToString());
		}

		Debug.Log("skin count = " + skins.Count);

		GoogleIAB.queryInventory(skins.ToArray());
	}

	public void BuySkin (int id)
	{
		GoogleIAB.purchaseProduct("com.sybevel.skin" + id.ToString());
	}


	void OnEnable()
	{
		// Listen to all billing events
		GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;

	}


	void OnDisable()
	{
		// Remove all event handlers
		GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
	}


	void billingSupportedEvent()
	{
		Debug.Log("billingSupportedEvent");
	}


	void billingNotSupportedEvent( string error )
	{
		Debug.Log("billingNotSupportedEvent: " + error);
	}


	void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
	{
		this.purchases = purchases;
		this.skus = skus;

		Debug.Log(string.Format("queryInventorySucceededEvent. total purchases: {0}, total skus: {1}", purchases.Count, skus.Count));
		Prime31.Utils.logObject(purchases);
		Prime31.Utils.logObject(skus);

		ShopManager.instance.OnGetAndroidSkus();
	}


	void queryInventoryFailedEvent( string error )
	{
		Debug.Log("queryInventoryFailedEvent: " + error);

	}


	void purchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature )
	{
		Debug.Log("purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature);
	}


	void purchaseSucceededEvent( GooglePurchase purchase )
	{
		Debug.Log("purchaseSucceededEvent: " + purchase);
		ShopManager.instance.OnBoughtSkin();
		
	}


	void purchaseFailedEvent( string error, int response )
	{
		Debug.Log("purchaseFailedEvent: " + error + ", response: " + response);
	}


	void consumePurchaseSucceededEvent( GooglePurchase purchase )
	{
		Debug.Log("consumePurchaseSucceededEvent: " + purchase);
	}


	void consumePurchaseFailedEvent( string error )
	{
		Debug.Log("consumePurchaseFailedEvent: " + error);
	}

	
}
