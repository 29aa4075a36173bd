// Stand-in for NGUI: UIWrapContent (keeps a row of items looping around the panel's view as it scrolls).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIWrapContent : MonoBehaviour
{
	const int itemSize = 100;

	bool Horizontal {
		get {
			UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
			return sv == null || sv.movement != UIScrollView.Movement.Vertical;
		}
	}

	List<Transform> Children()
	{
		var list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++) {
			list.Add(transform.GetChild(i));
		}
		return list;
	}

	// Orders the children along the scroll axis and places them itemSize apart from the start.
	public void SortBasedOnScrollMovement()
	{
		bool horizontal = Horizontal;
		List<Transform> list = horizontal
			? Children().OrderBy(t => t.localPosition.x).ToList()
			: Children().OrderByDescending(t => t.localPosition.y).ToList();
		for (int i = 0; i < list.Count; i++) {
			Transform t = list[i];
			t.SetAsLastSibling();
			Vector3 p = t.localPosition;
			t.localPosition = horizontal ? new Vector3(i * itemSize, p.y, p.z) : new Vector3(p.x, -i * itemSize, p.z);
		}
	}

	// Moves each item that fell more than half the row's length away from the view's center to the other end.
	public void WrapContent()
	{
		UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
		List<Transform> list = Children();
		if (panel == null || list.Count == 0) {
			return;
		}
		bool horizontal = Horizontal;
		float extents = itemSize * list.Count * 0.5f;
		Vector3[] corners = panel.worldCorners;
		Vector3 center = transform.InverseTransformPoint((corners[0] + corners[2]) * 0.5f);
		foreach (Transform t in list) {
			Vector3 p = t.localPosition;
			float distance = horizontal ? p.x - center.x : p.y - center.y;
			float shift = 0f;
			if (distance < -extents) {
				shift = extents * 2f;
			} else if (distance > extents) {
				shift = -extents * 2f;
			}
			if (horizontal) {
				p.x += shift;
			} else {
				p.y += shift;
			}
			t.localPosition = p;
		}
	}
}
