// Stand-in for NGUI: UIGrid (lays its children out in cells of cellWidth x cellHeight, by name when sorted, else in sibling order).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
	public delegate void OnReposition();

	public enum Arrangement
	{
		Horizontal,
		Vertical
	}

	public enum Sorting
	{
		None,
		Alphabetic
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;
	public OnReposition onReposition;
	bool repositionPending;

	// Set to lay the children out at the next Update.
	public bool repositionNow {
		get { return repositionPending; }
		set {
			if (value) {
				repositionPending = true;
				enabled = true;
			}
		}
	}

	// The children to lay out, in order.
	public virtual List<Transform> GetChildList()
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
			SortByName(list);
		}
		return list;
	}

	public void AddChild(Transform child)
	{
		AddChild(child, true);
	}

	public void AddChild(Transform child, bool sort)
	{
		if (child == null) {
			return;
		}
		child.SetParent(transform, false);
		if (sort) {
			Reposition();
		}
	}

	public bool RemoveChild(Transform child)
	{
		if (child == null || child.parent != transform) {
			return false;
		}
		child.SetParent(null, true);
		Reposition();
		return true;
	}

	public virtual void Reposition()
	{
		repositionPending = false;
		List<Transform> list = GetChildList();
		for (int i = 0; i < list.Count; i++) {
			int line = maxPerLine > 0 ? i / maxPerLine : 0;
			int cell = maxPerLine > 0 ? i % maxPerLine : i;
			float x;
			float y;
			if (arrangement == Arrangement.Horizontal) {
				x = cell * cellWidth;
				y = -line * cellHeight;
			} else {
				x = line * cellWidth;
				y = -cell * cellHeight;
			}
			Transform t = list[i];
			t.localPosition = new Vector3(x, y, t.localPosition.z);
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

	internal static void SortByName(List<Transform> list)
	{
		List<Transform> sorted = list.OrderBy(t => t.name, StringComparer.Ordinal).ToList();
		list.Clear();
		list.AddRange(sorted);
	}
}
