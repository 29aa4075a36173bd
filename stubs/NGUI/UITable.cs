// Stand-in for NGUI: UITable (stacks its children by the size of their widgets, in columns when asked).
using System.Collections.Generic;
using UnityEngine;

public class UITable : UIWidgetContainer
{
	public delegate void OnReposition();

	public enum Sorting
	{
		None,
		Alphabetic
	}

	public int columns;
	public Vector2 padding = Vector2.zero;
	public Sorting sorting = Sorting.None;
	public bool hideInactive = true;
	public bool keepWithinPanel;
	public OnReposition onReposition;
	bool repositionPending;

	public bool repositionNow {
		get { return repositionPending; }
		set {
			if (value) {
				repositionPending = true;
				enabled = true;
			}
		}
	}

	public List<Transform> GetChildList()
	{
		var list = new List<Transform>();
		Transform t = transform;
		for (int i = 0; i < t.childCount; i++) {
			Transform child = t.GetChild(i);
			if (!hideInactive || child.gameObject.activeSelf) {
				list.Add(child);
			}
		}
		if (sorting == Sorting.Alphabetic) {
			UIGrid.SortByName(list);
		}
		return list;
	}

	// Places each child below the previous one (or in a row of columns), spaced by its widgets' bounds and the padding.
	public void Reposition()
	{
		repositionPending = false;
		List<Transform> list = GetChildList();
		float x = 0f;
		float y = 0f;
		float rowHeight = 0f;
		int col = 0;
		foreach (Transform child in list) {
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(child, child);
			Vector3 pos = child.localPosition;
			child.localPosition = new Vector3(x - b.min.x + padding.x, y - b.max.y - padding.y, pos.z);
			float w = b.size.x + padding.x * 2f;
			float h = b.size.y + padding.y * 2f;
			rowHeight = Mathf.Max(rowHeight, h);
			col++;
			if (columns > 0 && col < columns) {
				x += w;
				continue;
			}
			col = 0;
			x = 0f;
			y -= rowHeight;
			rowHeight = 0f;
		}
		if (keepWithinPanel) {
			UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
			if (sv != null) {
				sv.RestrictWithinBounds(true);
			}
		}
		if (onReposition != null) {
			onReposition();
		}
	}

	protected virtual void Start()
	{
		Reposition();
	}

	protected virtual void Update()
	{
		if (repositionPending) {
			Reposition();
		}
	}
}
