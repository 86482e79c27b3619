// Stand-in for NGUI's NGUITools (NGUI is not available here): AddChild, plus the small shared
// helpers the other NGUI stand-ins use (activity, panel lookup, pivots, widget bounds).
// The layout maths here works in local units and ignores rotation (NGUI screens do not rotate).
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
	/// <summary>Clones prefab under parent with a zeroed local transform and the parent's layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}
}

/// <summary>Helpers shared by the NGUI stand-ins (not part of NGUI's surface).</summary>
static class NGUIShared
{
	/// <summary>True when the object and all its parents are active (and the behaviour enabled).</summary>
	public static bool IsActive(Behaviour b)
	{
		return b != null && b.enabled && IsActive(b.gameObject);
	}

	public static bool IsActive(GameObject go)
	{
		if (go == null) return false;
		for (Transform t = go.transform; t != null; t = t.parent)
			if (!t.gameObject.activeSelf) return false;
		return true;
	}

	/// <summary>True when a is t or one of t's parents.</summary>
	public static bool IsAncestorOrSelf(Transform a, Transform t)
	{
		if (a == null) return false;
		for (; t != null; t = t.parent)
			if (t == a) return true;
		return false;
	}

	/// <summary>The first component of type T on t or its parents, active or not. Never adds one.</summary>
	public static T FindInParents<T>(Transform t) where T : Component
	{
		for (; t != null; t = t.parent)
		{
			T[] found = t.GetComponents<T>();
			for (int i = 0; i < found.Length; ++i)
				if (found[i] != null) return found[i];
		}
		return null;
	}

	/// <summary>The first component of type T on go itself. Never adds one (unlike a placeholder's GetComponent).</summary>
	public static T Own<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		T[] found = go.GetComponents<T>();
		for (int i = 0; i < found.Length; ++i)
			if (found[i] != null) return found[i];
		return null;
	}

	/// <summary>Pivot as fractions of the size: x 0 left .. 1 right, y 0 bottom .. 1 top.</summary>
	public static Vector2 PivotOffset(UIWidget.Pivot pv)
	{
		float x = 0.5f, y = 0.5f;
		if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.BottomLeft) x = 0f;
		else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight) x = 1f;
		if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight) y = 1f;
		else if (pv == UIWidget.Pivot.BottomLeft || pv == UIWidget.Pivot.Bottom || pv == UIWidget.Pivot.BottomRight) y = 0f;
		return new Vector2(x, y);
	}

	/// <summary>Point p given in t's local space, expressed in ancestor's local space (scale and position only).</summary>
	public static Vector3 ToAncestor(Transform t, Transform ancestor, Vector3 p)
	{
		for (; t != null && t != ancestor; t = t.parent)
		{
			Vector3 s = t.localScale;
			p = new Vector3(p.x * s.x, p.y * s.y, p.z * s.z) + t.localPosition;
		}
		return p;
	}

	/// <summary>Inverse of ToAncestor: point p in ancestor's space, expressed in t's local space.</summary>
	public static Vector3 FromAncestor(Transform t, Transform ancestor, Vector3 p)
	{
		List<Transform> chain = new List<Transform>();
		for (; t != null && t != ancestor; t = t.parent) chain.Add(t);
		for (int i = chain.Count - 1; i >= 0; --i)
		{
			Vector3 s = chain[i].localScale;
			p -= chain[i].localPosition;
			p = new Vector3(s.x != 0f ? p.x / s.x : 0f, s.y != 0f ? p.y / s.y : 0f, s.z != 0f ? p.z / s.z : 0f);
		}
		return p;
	}

	/// <summary>Box around the active widgets under root, in relativeTo's local space. False when there are none.</summary>
	public static bool WidgetBounds(Transform root, Transform relativeTo, out Vector3 min, out Vector3 max)
	{
		min = Vector3.zero;
		max = Vector3.zero;
		bool any = false;
		if (root == null) return false;
		UIWidget[] widgets = root.GetComponentsInChildren<UIWidget>();
		for (int i = 0; i < widgets.Length; ++i)
		{
			UIWidget w = widgets[i];
			if (w == null || !w.enabled) continue;
			Vector3[] corners = w.localCorners;
			for (int c = 0; c < 4; ++c)
			{
				Vector3 p = ToAncestor(w.transform, relativeTo, corners[c]);
				if (!any)
				{
					min = p;
					max = p;
					any = true;
				}
				else
				{
					min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
					max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
				}
			}
		}
		return any;
	}

	/// <summary>Children of t in sibling order, skipping inactive ones when asked.</summary>
	public static List<Transform> Children(Transform t, bool activeOnly)
	{
		List<Transform> list = new List<Transform>();
		if (t == null) return list;
		for (int i = 0; i < t.childCount; ++i)
		{
			Transform c = t.GetChild(i);
			if (c == null) continue;
			if (activeOnly && !c.gameObject.activeSelf) continue;
			list.Add(c);
		}
		return list;
	}
}
