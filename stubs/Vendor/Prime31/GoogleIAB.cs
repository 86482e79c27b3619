// Stand-in for Prime31's Google Play In-App Billing plugin (GoogleIAB): there is no Play store here,
// so billing answers "unpaid": init reports billing as supported, the inventory holds no purchases,
// every purchase fails and consuming something not owned fails.
//
// TEST-ONLY hooks: GoogleIAB.TestCompletePurchase(GooglePurchase) is the only way a purchase can
// succeed; it must be called by a test's own code, never by the game or the player. It records the
// purchase as owned (until consumed) and raises GoogleIABManager.purchaseSucceededEvent.
// GoogleIAB.TestReset() forgets owned purchases and the init state.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public static class GoogleIAB
	{
		private static bool _initialized;
		private static readonly List<GooglePurchase> _owned = new List<GooglePurchase>();

		/// <summary>Starts billing with the app's public key; billing is reported as supported.</summary>
		public static void init(string publicKey)
		{
			Debug.Log("[GoogleIAB stand-in] init (key of " + (publicKey == null ? 0 : publicKey.Length) + " chars)");
			_initialized = true;
			GoogleIABManager.RaiseBillingSupported();
		}

		/// <summary>Reports the owned, unconsumed purchases and one SKU entry for each asked sku.
		/// Nothing is known about a sku but its id: title is the id, description and price are empty.</summary>
		public static void queryInventory(string[] skus)
		{
			if (!_initialized)
				Debug.LogWarning("[GoogleIAB stand-in] queryInventory called before init");
			var purchases = new List<GooglePurchase>(_owned);
			var infos = new List<GoogleSkuInfo>();
			if (skus != null)
			{
				foreach (string sku in skus)
				{
					var info = new GoogleSkuInfo();
					info.productId = sku;
					info.title = sku;
					info.description = string.Empty;
					info.price = string.Empty;
					infos.Add(info);
				}
			}
			Debug.Log("[GoogleIAB stand-in] queryInventory: " + infos.Count + " skus asked, " + purchases.Count + " owned purchases");
			GoogleIABManager.RaiseQueryInventorySucceeded(purchases, infos);
		}

		/// <summary>No payment can be made here: the purchase always fails.</summary>
		public static void purchaseProduct(string sku)
		{
			Debug.Log("[GoogleIAB stand-in] purchaseProduct " + sku + ": unpaid, purchase refused");
			GoogleIABManager.RaisePurchaseFailed("unpaid: no store available for " + sku, UnpaidResponseCode);
		}

		/// <summary>Consumes an owned purchase of this sku (only a test can have made one); fails otherwise.</summary>
		public static void consumeProduct(string sku)
		{
			for (int i = 0; i < _owned.Count; i++)
			{
				if (_owned[i].productId == sku)
				{
					GooglePurchase p = _owned[i];
					_owned.RemoveAt(i);
					Debug.Log("[GoogleIAB stand-in] consumeProduct " + sku + ": consumed");
					GoogleIABManager.RaiseConsumePurchaseSucceeded(p);
					return;
				}
			}
			Debug.Log("[GoogleIAB stand-in] consumeProduct " + sku + ": not owned");
			GoogleIABManager.RaiseConsumePurchaseFailed("unpaid: " + sku + " is not owned");
		}

		/// <summary>Billing response code given with refused purchases (Google's generic "error" code).</summary>
		public const int UnpaidResponseCode = 6;

		/// <summary>TEST-ONLY: makes a purchase succeed. Fills originalJson from the fields when it is
		/// empty, records the purchase as owned and raises purchaseSucceededEvent.</summary>
		public static void TestCompletePurchase(GooglePurchase purchase)
		{
			if (string.IsNullOrEmpty(purchase.originalJson))
				purchase.originalJson = purchase.BuildOriginalJson();
			_owned.Add(purchase);
			Debug.Log("[GoogleIAB stand-in] TEST purchase completed: " + purchase);
			GoogleIABManager.RaisePurchaseSucceeded(purchase);
		}

		/// <summary>TEST-ONLY: forgets owned purchases and the init state.</summary>
		public static void TestReset()
		{
			_owned.Clear();
			_initialized = false;
		}
	}
}
