// Stand-in for NGUI's UIGrid and UITable (NGUI is not available here). Reposition lays the active
// children out: a grid in fixed cells (cellWidth x cellHeight, maxPerLine per line, left to right
// and downwards from this object's origin, shifted by the pivot); a table in rows and columns
// sized to the widgets of each child, plus padding.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }
	public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;

	void Start()
	{
		Reposition();
	}

	/// <summary>The children the grid lays out, in layout order.</summary>
	public List<Transform> GetChildList()
	{
		return Sort(NGUIShared.Children(transform, hideInactive), sorting);
	}

	/// <summary>The child at that place in layout order, or null.</summary>
	public Transform GetChild(int index)
	{
		List<Transform> list = GetChildList();
		return (index >= 0 && index < list.Count) ? list[index] : null;
	}

	public void Reposition()
	{
		List<Transform> list = GetChildList();
		int x = 0, y = 0, maxX = 0, maxY = 0;
		Vector3[] spots = new Vector3[list.Count];
		for (int i = 0; i < list.Count; ++i)
		{
			float z = list[i].localPosition.z;
			spots[i] = (arrangement == Arrangement.Horizontal)
				? new Vector3(cellWidth * x, -cellHeight * y, z)
				: new Vector3(cellWidth * y, -cellHeight * x, z);
			maxX = Mathf.Max(maxX, x);
			maxY = Mathf.Max(maxY, y);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
		// Pivot: TopLeft keeps the first cell at the origin; other pivots shift the whole block.
		Vector2 po = NGUIShared.PivotOffset(pivot);
		float width, height;
		if (arrangement == Arrangement.Horizontal)
		{
			width = maxX * cellWidth;
			height = maxY * cellHeight;
		}
		else
		{
			width = maxY * cellWidth;
			height = maxX * cellHeight;
		}
		float fx = Mathf.Lerp(0f, width, po.x);
		float fy = Mathf.Lerp(-height, 0f, po.y);
		for (int i = 0; i < list.Count; ++i)
		{
			Vector3 p = spots[i];
			list[i].localPosition = new Vector3(p.x - fx + 0f, p.y - fy + 0f, p.z); // + 0f turns -0 into 0
		}
	}

	internal static List<Transform> Sort(List<Transform> list, Sorting sorting)
	{
		// Stable sorts, so equal keys keep sibling order.
		if (sorting == Sorting.Alphabetic) return list.OrderBy(t => t.name, System.StringComparer.Ordinal).ToList();
		if (sorting == Sorting.Horizontal) return list.OrderBy(t => t.localPosition.x).ToList();
		if (sorting == Sorting.Vertical) return list.OrderBy(t => -t.localPosition.y).ToList();
		return list;
	}
}

public class UITable : MonoBehaviour
{
	public enum Direction { Down, Up }

	public int columns = 0;
	public Direction direction = Direction.Down;
	public UIGrid.Sorting sorting = UIGrid.Sorting.None;
	public Vector2 padding = Vector2.zero;
	public bool hideInactive = true;

	void Start()
	{
		Reposition();
	}

	public void Reposition()
	{
		List<Transform> list = UIGrid.Sort(NGUIShared.Children(transform, hideInactive), sorting);
		int cols = (columns > 0) ? columns : Mathf.Max(1, list.Count);
		int rows = (list.Count + cols - 1) / cols;
		Vector3[] mins = new Vector3[list.Count];
		Vector3[] maxs = new Vector3[list.Count];
		float[] colWidth = new float[cols];
		float[] rowHeight = new float[Mathf.Max(1, rows)];
		for (int i = 0; i < list.Count; ++i)
		{
			NGUIShared.WidgetBounds(list[i], list[i], out mins[i], out maxs[i]);
			int c = i % cols, r = i / cols;
			colWidth[c] = Mathf.Max(colWidth[c], maxs[i].x - mins[i].x);
			rowHeight[r] = Mathf.Max(rowHeight[r], maxs[i].y - mins[i].y);
		}
		for (int i = 0; i < list.Count; ++i)
		{
			int c = i % cols, r = i / cols;
			float xOff = 0f, yOff = 0f;
			for (int k = 0; k < c; ++k) xOff += colWidth[k] + padding.x * 2f;
			for (int k = 0; k < r; ++k) yOff += rowHeight[k] + padding.y * 2f;
			Vector3 pos = list[i].localPosition;
			pos.x = xOff + padding.x - mins[i].x;
			pos.y = (direction == Direction.Down)
				? -(yOff + padding.y) - maxs[i].y
				: yOff + padding.y - mins[i].y;
			list[i].localPosition = pos;
		}
	}
}
