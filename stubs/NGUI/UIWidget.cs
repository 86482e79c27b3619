// Stand-in for NGUI's UIWidget and UIDrawCall (NGUI is not available here): a widget keeps its size,
// depth, pivot and color (alpha is color.a), knows its panel, and gets a draw call (with a render
// queue the game may read or set) while it is registered with that panel. Nothing is drawn.
using System;
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;

	/// <summary>When set, size changes resize the BoxCollider on this object.</summary>
	public bool autoResizeBoxCollider = false;

	[NonSerialized] UIPanel mPanel;
	[NonSerialized] internal UIDrawCall mDrawCall;
	[NonSerialized] protected bool mChanged = true;

	const int MinSize = 2;

	public Color color
	{
		get { return mColor; }
		set
		{
			if (mColor != value)
			{
				mColor = value;
				mChanged = true;
			}
		}
	}

	public override float alpha
	{
		get { return mColor.a; }
		set
		{
			Color c = mColor;
			c.a = value;
			color = c;
		}
	}

	public override float finalAlpha
	{
		get
		{
			UIPanel p = panel;
			return (p != null) ? mColor.a * p.finalAlpha : mColor.a;
		}
	}

	public virtual int width
	{
		get { return mWidth; }
		set { SetSize(value, mHeight); }
	}

	public virtual int height
	{
		get { return mHeight; }
		set { SetSize(mWidth, value); }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; mChanged = true; }
	}

	/// <summary>Changing the pivot keeps the widget where it is on screen by moving its transform.</summary>
	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			if (mPivot == value) return;
			Vector3 before = localCorners[0];
			mPivot = value;
			Vector3 after = localCorners[0];
			Transform t = transform;
			Vector3 s = t.localScale;
			t.localPosition += new Vector3((before.x - after.x) * s.x, (before.y - after.y) * s.y, 0f);
			mChanged = true;
		}
	}

	/// <summary>Pivot as fractions of the size (x 0 left .. 1 right, y 0 bottom .. 1 top).</summary>
	public Vector2 pivotOffset { get { return NGUIShared.PivotOffset(mPivot); } }

	/// <summary>Corners in local space: bottom-left, top-left, top-right, bottom-right.</summary>
	public Vector3[] localCorners
	{
		get
		{
			Vector2 po = pivotOffset;
			float x0 = -po.x * mWidth;
			float y0 = -po.y * mHeight;
			float x1 = x0 + mWidth;
			float y1 = y0 + mHeight;
			return new Vector3[] { new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f) };
		}
	}

	/// <summary>Enabled, active, with some alpha left after the panels' alpha.</summary>
	public bool isVisible { get { return NGUIShared.IsActive(this) && finalAlpha > 0.001f; } }

	/// <summary>The panel above this widget (this object or a parent). It is kept, and looked up
	/// again once it is gone or no longer above the widget (after a move or a copy).</summary>
	public UIPanel panel
	{
		get
		{
			if (mPanel == null || !NGUIShared.IsAncestorOrSelf(mPanel.transform, transform))
				mPanel = NGUIShared.FindInParents<UIPanel>(transform);
			return mPanel;
		}
		set { mPanel = value; }
	}

	/// <summary>The draw call of this widget while it is registered with an active panel; null otherwise.</summary>
	public UIDrawCall drawCall
	{
		get
		{
			if (mDrawCall == null || mDrawCall.panel == null || mDrawCall.widget != this || mDrawCall.panel != panel)
			{
				mDrawCall = null;
				UIPanel p = panel;
				if (p != null && NGUIShared.IsActive(this)) p.AddWidget(this);
			}
			return mDrawCall;
		}
	}

	public virtual void MarkAsChanged() { mChanged = true; }

	/// <summary>Snaps the position to whole units.</summary>
	public virtual void MakePixelPerfect()
	{
		Transform t = transform;
		Vector3 pos = t.localPosition;
		t.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), pos.z);
	}

	/// <summary>Places the widget so that its rectangle covers (x, y) .. (x + w, y + h) in the parent's space.</summary>
	public void SetRect(float x, float y, float width, float height)
	{
		Vector2 po = pivotOffset;
		float fx = Mathf.Lerp(x, x + width, po.x);
		float fy = Mathf.Lerp(y, y + height, po.y);
		Transform t = transform;
		Vector3 pos = t.localPosition;
		t.localPosition = new Vector3(Mathf.Floor(fx + 0.5f), Mathf.Floor(fy + 0.5f), pos.z);
		SetSize(Mathf.FloorToInt(width + 0.5f), Mathf.FloorToInt(height + 0.5f));
	}

	/// <summary>Fits the BoxCollider on this object to the widget's rectangle.</summary>
	public void ResizeCollider()
	{
		BoxCollider box = NGUIShared.Own<BoxCollider>(gameObject);
		if (box == null) return;
		Vector3[] c = localCorners;
		Vector3 center = box.center;
		Vector3 size = box.size;
		box.center = new Vector3((c[0].x + c[2].x) * 0.5f, (c[0].y + c[2].y) * 0.5f, center.z);
		box.size = new Vector3(c[2].x - c[0].x, c[2].y - c[0].y, size.z);
	}

	protected void SetSize(int w, int h)
	{
		if (w < MinSize) w = MinSize;
		if (h < MinSize) h = MinSize;
		if (w == mWidth && h == mHeight) return;
		mWidth = w;
		mHeight = h;
		mChanged = true;
		if (autoResizeBoxCollider) ResizeCollider();
	}

	protected virtual void OnEnable()
	{
		UIPanel p = panel;
		if (p != null) p.AddWidget(this);
	}

	protected virtual void OnDisable()
	{
		if (mPanel != null) mPanel.RemoveWidget(this);
		mDrawCall = null;
	}
}

/// <summary>A widget's draw call: only its render queue is kept, from the panel unless set.</summary>
public class UIDrawCall
{
	internal UIPanel panel;
	internal UIWidget widget;
	int mQueue;
	bool mQueueSet;

	internal UIDrawCall(UIPanel panel, UIWidget widget)
	{
		this.panel = panel;
		this.widget = widget;
	}

	public int renderQueue
	{
		get
		{
			if (mQueueSet) return mQueue;
			return (panel != null) ? panel.QueueFor(widget) : 3000;
		}
		set
		{
			mQueue = value;
			mQueueSet = true;
		}
	}
}
