// Stand-in for the MAT (Mobile App Tracking / TUNE) SDK in namespace MATSDK: nothing is measured or
// sent; each call writes what it is given to the log. MATAdGender and MATBannerPosition are declared
// by the game itself (src/MATSDK/MATEnums.cs) and are not repeated here.
using System;
using System.Text;
using UnityEngine;

namespace MATSDK
{
	public static class MATBinding
	{
		public static void Init(string advertiserId, string conversionKey)
		{
			Debug.Log("[MAT stand-in] Init advertiser: " + advertiserId + ", conversion key: " + conversionKey);
		}

		public static void AutomateIapEventMeasurement(bool automate)
		{
			Debug.Log("[MAT stand-in] AutomateIapEventMeasurement " + automate);
		}

		public static void SetDebugMode(bool debug)
		{
			Debug.Log("[MAT stand-in] SetDebugMode " + debug);
		}

		public static void SetDelegate(bool enable)
		{
			Debug.Log("[MAT stand-in] SetDelegate " + enable);
		}

		public static void MeasureSession()
		{
			Debug.Log("[MAT stand-in] MeasureSession");
		}

		public static void MeasureEvent(MATEvent matEvent)
		{
			Debug.Log("[MAT stand-in] MeasureEvent " + matEvent);
		}
	}

	public class MATItem
	{
		public string name;
		public double? revenue;
		public string attribute1;

		public MATItem(string name)
		{
			this.name = name;
		}

		public override string ToString()
		{
			return string.Format("MATItem(name: {0}, revenue: {1}, attribute1: {2})",
				name, revenue.HasValue ? revenue.Value.ToString() : "-", attribute1);
		}
	}

	public class MATEvent
	{
		public string name;
		public string currencyCode;
		public MATItem[] eventItems;
		public DateTime? date1;

		public MATEvent(string name)
		{
			this.name = name;
		}

		public override string ToString()
		{
			var sb = new StringBuilder();
			sb.Append("MATEvent(name: ").Append(name).Append(", currency: ").Append(currencyCode);
			if (date1.HasValue) sb.Append(", date1: ").Append(date1.Value.ToString("o"));
			sb.Append(", items: [");
			if (eventItems != null)
			{
				for (int i = 0; i < eventItems.Length; i++)
				{
					if (i > 0) sb.Append(", ");
					sb.Append(eventItems[i] == null ? "null" : eventItems[i].ToString());
				}
			}
			return sb.Append("])").ToString();
		}
	}

	/// <summary>Receives the tracker's answers; the base methods log them. No answers arrive here,
	/// as nothing is sent.</summary>
	[Serializable]
	public class MATDelegate : MonoBehaviour
	{
		public virtual void trackerDidSucceed(string data)
		{
			Debug.Log("[MAT stand-in] trackerDidSucceed " + data);
		}

		public virtual void trackerDidFail(string error)
		{
			Debug.Log("[MAT stand-in] trackerDidFail " + error);
		}
	}
}
