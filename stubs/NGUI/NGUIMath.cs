// Stand-in for NGUI: NGUIMath (the bounds of the widgets under a transform).
using UnityEngine;

public static class NGUIMath
{
	// The bounds, in relativeTo's space, of the enabled active widgets in content and under it (skipping the subtree of skip).
	internal static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content, Transform skip = null)
	{
		bool any = false;
		Vector3 min = Vector3.zero;
		Vector3 max = Vector3.zero;
		foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>()) {
			if (!w.enabled || (skip != null && w.transform.IsChildOf(skip))) {
				continue;
			}
			foreach (Vector3 corner in w.worldCorners) {
				Vector3 p = relativeTo.InverseTransformPoint(corner);
				if (!any) {
					min = p;
					max = p;
					any = true;
				} else {
					min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
					max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
				}
			}
		}
		if (!any) {
			return new Bounds(relativeTo.InverseTransformPoint(content.position), Vector3.zero);
		}
		return new Bounds((min + max) * 0.5f, max - min);
	}
}
