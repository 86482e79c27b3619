// Stand-in for Prime31's GoogleIABManager: the static billing events the game listens to. They are
// raised synchronously by the GoogleIAB stand-in (see GoogleIAB.cs for the unpaid behaviour).
using System;
using System.Collections.Generic;

namespace Prime31
{
	/// <summary>
	/// Holds the billing events the game subscribes to; billingNotSupportedEvent,
	/// queryInventoryFailedEvent and purchaseCompleteAwaitingVerificationEvent have no raiser in
	/// this stub and so never fire, unlike the plugin, which raises them in those cases.
	/// </summary>
	public static class GoogleIABManager
	{
		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent;
		public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
		public static event Action<GooglePurchase> purchaseSucceededEvent;
		public static event Action<string, int> purchaseFailedEvent;
		public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;

		internal static void RaiseBillingSupported()
		{
			Action h = billingSupportedEvent;
			if (h != null) h();
		}

		internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
		{
			Action<List<GooglePurchase>, List<GoogleSkuInfo>> h = queryInventorySucceededEvent;
			if (h != null) h(purchases, skus);
		}

		internal static void RaisePurchaseSucceeded(GooglePurchase purchase)
		{
			Action<GooglePurchase> h = purchaseSucceededEvent;
			if (h != null) h(purchase);
		}

		internal static void RaisePurchaseFailed(string error, int response)
		{
			Action<string, int> h = purchaseFailedEvent;
			if (h != null) h(error, response);
		}

		internal static void RaiseConsumePurchaseSucceeded(GooglePurchase purchase)
		{
			Action<GooglePurchase> h = consumePurchaseSucceededEvent;
			if (h != null) h(purchase);
		}

		internal static void RaiseConsumePurchaseFailed(string error)
		{
			Action<string> h = consumePurchaseFailedEvent;
			if (h != null) h(error);
		}
	}
}
