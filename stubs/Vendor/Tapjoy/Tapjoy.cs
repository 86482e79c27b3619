// Stand-in for the Tapjoy Unity SDK (namespace TapjoyUnity): nothing is sent anywhere; each call
// writes what it is given to the log. No placement content is ever available.
using UnityEngine;

namespace TapjoyUnity
{
	public static class Tapjoy
	{
		public static void SetUserID(string userId)
		{
			Debug.Log("[Tapjoy stand-in] SetUserID " + userId);
		}

		public static void TrackPurchase(string productId, string currencyCode, double productPrice, string campaignId)
		{
			Debug.Log(string.Format("[Tapjoy stand-in] TrackPurchase product: {0}, currency: {1}, price: {2}, campaign: {3}",
				productId, currencyCode, productPrice, campaignId ?? "(none)"));
		}
	}

	public class TJPlacement
	{
		public delegate void OnContentReadyHandler(TJPlacement placement);

		/// <summary>Raised when a placement's content is ready; never raised here, as no content exists.</summary>
		public static event OnContentReadyHandler OnContentReady;

		private readonly string _name;

		private TJPlacement(string name)
		{
			_name = name;
		}

		public static TJPlacement CreatePlacement(string placementName)
		{
			Debug.Log("[Tapjoy stand-in] CreatePlacement " + placementName);
			return new TJPlacement(placementName);
		}

		public void RequestContent()
		{
			Debug.Log("[Tapjoy stand-in] RequestContent " + _name + ": no content available");
		}

		public bool IsContentAvailable()
		{
			return false;
		}

		public bool IsContentReady()
		{
			return false;
		}

		public void ShowContent()
		{
			Debug.Log("[Tapjoy stand-in] ShowContent " + _name + ": nothing to show");
		}
	}
}
