// Stand-in for NGUI's UIRect (NGUI is not available here): the common base of widgets and panels,
// with their alpha and the four anchor points (kept as set; this stand-in does no anchoring).
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	[Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative = 0f;
		public int absolute = 0;

		public AnchorPoint() { }
		public AnchorPoint(float relative) { this.relative = relative; }
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	/// <summary>The rect's own alpha (a widget's color.a, a panel's alpha).</summary>
	public abstract float alpha { get; set; }

	/// <summary>Own alpha times the alpha of the panels above.</summary>
	public abstract float finalAlpha { get; }
}
