// Stand-in for NGUI's UIScrollView, UIDragScrollView and UICenterOnChild (NGUI is not available
// here). A scroll view moves its own transform and shifts its panel's clipOffset the opposite way,
// so the content slides under a fixed window. Its bounds enclose the widgets below it. Press and
// Drag raise the drag notifications; there is no pointer, so a drag moves nothing by itself.
// UICenterOnChild moves the scroll view at once (no spring) so the chosen child sits at the centre
// of the panel, then reports it through onCenter.
using System;
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted, Custom }

	public delegate void OnDragNotification();

	public Movement movement = Movement.Horizontal;
	public float scrollWheelFactor = 0.25f;
	public Vector3 currentMomentum = Vector3.zero;

	public OnDragNotification onDragStarted;
	public OnDragNotification onDragFinished;
	public OnDragNotification onMomentumMove;
	public OnDragNotification onStoppedMoving;

	[NonSerialized] UIPanel mPanel;
	[NonSerialized] bool mPressed;
	[NonSerialized] bool mDragStarted;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = GetComponent<UIPanel>();
			return mPanel;
		}
	}

	/// <summary>Box around the widgets below the scroll view, in its local space.</summary>
	public Bounds bounds
	{
		get
		{
			Vector3 min, max;
			if (!NGUIShared.WidgetBounds(transform, transform, out min, out max)) return new Bounds(Vector3.zero, Vector3.zero);
			return new Bounds((min + max) * 0.5f, max - min);
		}
	}

	bool canMoveHorizontally { get { return movement == Movement.Horizontal || movement == Movement.Unrestricted || movement == Movement.Custom; } }
	bool canMoveVertically { get { return movement == Movement.Vertical || movement == Movement.Unrestricted || movement == Movement.Custom; } }

	/// <summary>Back to the start of the content (top-left).</summary>
	public void ResetPosition()
	{
		currentMomentum = Vector3.zero;
		SetDragAmount(0f, 0f, false);
	}

	/// <summary>Moves the content so the window shows the given fraction of it: x 0 left .. 1 right,
	/// y 0 top .. 1 bottom.</summary>
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		UIPanel p = panel;
		if (p == null) return;
		Bounds b = bounds;
		Vector4 clip = p.baseClipRegion;
		Vector2 offset = p.clipOffset;
		float cx = clip.x + offset.x;
		float cy = clip.y + offset.y;
		float hx = clip.z * 0.5f;
		float hy = clip.w * 0.5f;
		float left = b.min.x + hx;
		float right = b.max.x - hx;
		float bottom = b.min.y + hy;
		float top = b.max.y - hy;
		float ox = Mathf.Lerp(left, right, x);
		float oy = Mathf.Lerp(top, bottom, y);
		Vector3 move = Vector3.zero;
		if (canMoveHorizontally) move.x = cx - ox;
		if (canMoveVertically) move.y = cy - oy;
		MoveRelative(move);
	}

	/// <summary>Moves the content by relative, keeping the window where it is.</summary>
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel p = panel;
		if (p != null)
		{
			Vector2 co = p.clipOffset;
			co.x -= relative.x;
			co.y -= relative.y;
			p.clipOffset = co;
		}
	}

	/// <summary>Scrolls by delta (a fraction of the scrollable range; positive goes back towards the
	/// top-left, as a mouse wheel rolled up), then reports that moving stopped.</summary>
	public void Scroll(float delta)
	{
		if (!NGUIShared.IsActive(this) || delta == 0f) return;
		UIPanel p = panel;
		if (p == null) return;
		Bounds b = bounds;
		Vector4 clip = p.baseClipRegion;
		Vector2 offset = p.clipOffset;
		float hx = clip.z * 0.5f;
		float hy = clip.w * 0.5f;
		float x = Mathf.InverseLerp(b.min.x + hx, b.max.x - hx, clip.x + offset.x);
		float y = Mathf.InverseLerp(b.max.y - hy, b.min.y + hy, clip.y + offset.y);
		SetDragAmount(Mathf.Clamp01(x - delta), Mathf.Clamp01(y - delta), false);
		if (onStoppedMoving != null) onStoppedMoving();
	}

	/// <summary>Touch down (true) or up (false) on the scroll view's content.</summary>
	public void Press(bool pressed)
	{
		if (!NGUIShared.IsActive(this)) return;
		if (pressed)
		{
			mPressed = true;
			mDragStarted = false;
			currentMomentum = Vector3.zero;
			return;
		}
		if (!mPressed) return;
		mPressed = false;
		if (mDragStarted)
		{
			mDragStarted = false;
			if (onDragFinished != null) onDragFinished();
			if (onStoppedMoving != null) onStoppedMoving();
		}
	}

	/// <summary>The pressed touch moved; the first move starts a drag.</summary>
	public void Drag()
	{
		if (!mPressed || !NGUIShared.IsActive(this)) return;
		if (!mDragStarted)
		{
			mDragStarted = true;
			if (onDragStarted != null) onDragStarted();
		}
	}
}

/// <summary>Passes presses and drags on a widget to a scroll view.</summary>
public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	void Start()
	{
		if (scrollView == null) scrollView = NGUIShared.FindInParents<UIScrollView>(transform);
	}

	public void OnPress(bool pressed)
	{
		if (scrollView != null && enabled) scrollView.Press(pressed);
	}

	public void OnDrag(Vector2 delta)
	{
		if (scrollView != null && enabled) scrollView.Drag();
	}
}

/// <summary>Centres the scroll view on one of this object's children.</summary>
public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public OnCenterCallback onCenter;

	[NonSerialized] GameObject mCenteredObject;

	public GameObject centeredObject { get { return mCenteredObject; } }

	void Start()
	{
		Recenter();
	}

	/// <summary>Centres on the active child nearest to the centre of the panel.</summary>
	public void Recenter()
	{
		UIScrollView sv = NGUIShared.FindInParents<UIScrollView>(transform);
		UIPanel p = (sv != null) ? sv.panel : null;
		Vector3 center = Vector3.zero;
		if (p != null)
		{
			Vector4 clip = p.baseClipRegion;
			Vector2 off = p.clipOffset;
			center = NGUIShared.FromAncestor(transform, p.transform, new Vector3(clip.x + off.x, clip.y + off.y, 0f));
		}
		Transform closest = null;
		float best = float.MaxValue;
		foreach (Transform child in NGUIShared.Children(transform, true))
		{
			Vector3 d = child.localPosition - center;
			float dist = d.x * d.x + d.y * d.y;
			if (dist < best)
			{
				best = dist;
				closest = child;
			}
		}
		if (closest != null) CenterOn(closest);
	}

	/// <summary>Moves the scroll view so target is at the panel's centre, then raises onCenter.</summary>
	public void CenterOn(Transform target)
	{
		if (target == null) return;
		UIScrollView sv = NGUIShared.FindInParents<UIScrollView>(transform);
		UIPanel p = (sv != null) ? sv.panel : null;
		if (p != null)
		{
			Vector4 clip = p.baseClipRegion;
			Vector2 off = p.clipOffset;
			Vector3 at = NGUIShared.ToAncestor(target, p.transform, Vector3.zero);
			Vector3 move = new Vector3(clip.x + off.x - at.x, clip.y + off.y - at.y, 0f);
			if (sv.movement == UIScrollView.Movement.Horizontal) move.y = 0f;
			else if (sv.movement == UIScrollView.Movement.Vertical) move.x = 0f;
			sv.MoveRelative(move);
		}
		mCenteredObject = target.gameObject;
		if (onCenter != null) onCenter(mCenteredObject);
	}
}
