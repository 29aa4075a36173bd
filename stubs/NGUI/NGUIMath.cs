// Stand-in for NGUI: NGUIMath (pivot offsets and the bounds of widgets under a transform).
using UnityEngine;

public static class NGUIMath
{
	// The pivot as a fraction of the size, measured from the bottom-left corner.
	public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
	{
		Vector2 v = Vector2.zero;
		if (pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Bottom) {
			v.x = 0.5f;
		} else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight) {
			v.x = 1f;
		}
		if (pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Right) {
			v.y = 0.5f;
		} else if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight) {
			v.y = 1f;
		}
		return v;
	}

	// The bounds, in relativeTo's space, of the active widgets in content and under it (skipping the subtrees in skip).
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content, params Transform[] skip)
	{
		bool any = false;
		Vector3 min = Vector3.zero;
		Vector3 max = Vector3.zero;
		foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>()) {
			if (!w.enabled || Skipped(w.transform, skip)) {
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
			return new Bounds(content == relativeTo ? Vector3.zero : relativeTo.InverseTransformPoint(content.position), Vector3.zero);
		}
		return new Bounds((min + max) * 0.5f, max - min);
	}

	static bool Skipped(Transform t, Transform[] skip)
	{
		foreach (Transform s in skip) {
			if (s != null && t.IsChildOf(s)) {
				return true;
			}
		}
		return false;
	}
}
