// Stand-in for NGUI's UIPanel and UIRoot (NGUI is not available here). A panel keeps its alpha,
// depth, clip region and offset, and the widgets registered with it; it hands each widget a draw
// call whose render queue follows the panel's render queue setting. UIRoot keeps the design size.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : UIRect
{
	public enum RenderQueue { Automatic, StartAt, Explicit }

	/// <summary>How the widgets' render queues are chosen: Automatic and StartAt count up from
	/// startingRenderQueue by depth order, Explicit gives every widget startingRenderQueue.</summary>
	public RenderQueue renderQueue = RenderQueue.Automatic;
	public int startingRenderQueue = 3000;

	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth = 0;
	[SerializeField] Vector2 mClipOffset = Vector2.zero;
	[SerializeField] Vector4 mClipRange = Vector4.zero;

	[NonSerialized] List<UIWidget> mWidgets;

	List<UIWidget> widgets
	{
		get
		{
			if (mWidgets == null) mWidgets = new List<UIWidget>();
			return mWidgets;
		}
	}

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public override float finalAlpha
	{
		get
		{
			Transform up = transform.parent;
			UIPanel parentPanel = NGUIShared.FindInParents<UIPanel>(up);
			return (parentPanel != null) ? mAlpha * parentPanel.finalAlpha : mAlpha;
		}
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	/// <summary>Shift of the clip region (a scroll view moves it opposite to its transform).</summary>
	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set { mClipOffset = value; }
	}

	/// <summary>Clip region before the offset: center x, center y, width, height.</summary>
	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	/// <summary>Clip width; a panel without a clip region spans the root's design width (or the screen).</summary>
	public float width { get { return (mClipRange.z > 0f) ? mClipRange.z : ViewSize().x; } }

	public float height { get { return (mClipRange.w > 0f) ? mClipRange.w : ViewSize().y; } }

	/// <summary>Makes the clip region cover (x, y) .. (x + w, y + h) in the panel's space.</summary>
	public void SetRect(float x, float y, float width, float height)
	{
		float w = Mathf.Floor(width + 0.5f);
		float h = Mathf.Floor(height + 0.5f);
		x = Mathf.Floor(x + 0.5f);
		y = Mathf.Floor(y + 0.5f);
		mClipRange = new Vector4(x + w * 0.5f, y + h * 0.5f, w, h);
	}

	/// <summary>Registers the widget and gives it a fresh draw call.</summary>
	public void AddWidget(UIWidget w)
	{
		if (w == null) return;
		if (!widgets.Contains(w)) widgets.Add(w);
		w.panel = this;
		w.mDrawCall = new UIDrawCall(this, w);
	}

	/// <summary>Unregisters the widget; its draw call goes away until it is added again.</summary>
	public void RemoveWidget(UIWidget w)
	{
		if (w == null) return;
		widgets.Remove(w);
		if (w.mDrawCall != null && w.mDrawCall.panel == this) w.mDrawCall = null;
	}

	/// <summary>Drops widgets that were destroyed (also runs every frame).</summary>
	public void Update()
	{
		widgets.RemoveAll(w => w == null);
	}

	internal int QueueFor(UIWidget w)
	{
		if (renderQueue == RenderQueue.Explicit) return startingRenderQueue;
		// One queue per widget in depth order, as if each widget had its own draw call.
		int rank = 0;
		for (int i = 0; i < widgets.Count; ++i)
		{
			UIWidget other = widgets[i];
			if (other == null || other == w) continue;
			if (other.depth < w.depth) ++rank;
		}
		return startingRenderQueue + rank;
	}

	Vector2 ViewSize()
	{
		UIRoot root = NGUIShared.FindInParents<UIRoot>(transform);
		if (root != null) return new Vector2(root.manualWidth, root.manualHeight);
		return new Vector2(Screen.width, Screen.height);
	}

	void OnDisable()
	{
		for (int i = 0; i < widgets.Count; ++i)
		{
			UIWidget w = widgets[i];
			if (w != null && w.mDrawCall != null && w.mDrawCall.panel == this) w.mDrawCall = null;
		}
		widgets.Clear();
	}
}

/// <summary>The root of a UI: the design size the screens are laid out for.</summary>
public class UIRoot : MonoBehaviour
{
	// This game lays its screens out for 640 x 1136 (UIResolution.SetPortrait), so a root that no
	// scene data sets starts at that size.
	public int manualWidth = 640;
	public int manualHeight = 1136;
}
