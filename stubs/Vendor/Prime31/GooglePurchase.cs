// Stand-in for Prime31's GooglePurchase / GoogleSkuInfo: plain data about a Play purchase and a store
// item, with the fields the game reads.
using System.Globalization;
using System.Text;

namespace Prime31
{
	public class GooglePurchase
	{
		public enum GooglePurchaseState { Purchased, Canceled, Refunded }

		public string orderId;
		public string productId;
		/// <summary>Milliseconds since 1970-01-01 UTC.</summary>
		public long purchaseTime;
		public GooglePurchaseState purchaseState;
		/// <summary>The purchase data as JSON, as Google signs it.</summary>
		public string originalJson;
		public string signature;

		/// <summary>The purchase data as JSON, made from the fields.</summary>
		internal string BuildOriginalJson()
		{
			var sb = new StringBuilder("{");
			sb.Append("\"orderId\":").Append(Quote(orderId));
			sb.Append(",\"productId\":").Append(Quote(productId));
			sb.Append(",\"purchaseTime\":").Append(purchaseTime.ToString(CultureInfo.InvariantCulture));
			sb.Append(",\"purchaseState\":").Append(((int)purchaseState).ToString(CultureInfo.InvariantCulture));
			sb.Append("}");
			return sb.ToString();
		}

		internal static string Quote(string s)
		{
			if (s == null) return "null";
			var sb = new StringBuilder("\"");
			foreach (char c in s)
			{
				switch (c)
				{
				case '"': sb.Append("\\\""); break;
				case '\\': sb.Append("\\\\"); break;
				case '\n': sb.Append("\\n"); break;
				case '\r': sb.Append("\\r"); break;
				case '\t': sb.Append("\\t"); break;
				default:
					if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
					else sb.Append(c);
					break;
				}
			}
			return sb.Append('"').ToString();
		}

		public override string ToString()
		{
			return string.Format("<GooglePurchase> orderId: {0}, productId: {1}, purchaseTime: {2}, purchaseState: {3}",
				orderId, productId, purchaseTime, purchaseState);
		}
	}

	public class GoogleSkuInfo
	{
		public string productId;
		public string title;
		public string description;
		/// <summary>Price as the store formats it; empty when unknown.</summary>
		public string price;

		public override string ToString()
		{
			return string.Format("<GoogleSkuInfo> productId: {0}, title: {1}, price: {2}, description: {3}",
				productId, title, price, description);
		}
	}
}
