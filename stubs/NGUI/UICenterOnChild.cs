// Stand-in for NGUI: UICenterOnChild (springs the scroll view so that a child sits in the panel's center).
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public float springStrength = 8f;
	public OnCenterCallback onCenter;
	public SpringPanel.OnFinished onFinished;
	GameObject centered;

	public GameObject centeredObject {
		get { return centered; }
	}

	void Start()
	{
		if (centered == null && transform.childCount > 0) {
			Recenter();
		}
	}

	// Centers on the active child nearest to the panel's center.
	void Recenter()
	{
		UIPanel panel = FindPanel();
		if (panel == null) {
			return;
		}
		Vector3 center = PanelCenter(panel);
		Transform best = null;
		float bestDistance = float.MaxValue;
		for (int i = 0; i < transform.childCount; i++) {
			Transform child = transform.GetChild(i);
			if (!child.gameObject.activeInHierarchy) {
				continue;
			}
			float d = (child.position - center).sqrMagnitude;
			if (d < bestDistance) {
				bestDistance = d;
				best = child;
			}
		}
		if (best != null) {
			CenterOn(best);
		}
	}

	public void CenterOn(Transform target)
	{
		UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (target == null || sv == null) {
			return;
		}
		UIPanel panel = sv.panel;
		Transform pt = panel.transform;
		Vector3 offset = pt.InverseTransformPoint(target.position) - pt.InverseTransformPoint(PanelCenter(panel));
		if (!sv.canMoveHorizontally) {
			offset.x = 0f;
		}
		if (!sv.canMoveVertically) {
			offset.y = 0f;
		}
		offset.z = 0f;
		centered = target.gameObject;
		SpringPanel.Begin(pt.gameObject, pt.localPosition - offset, springStrength).onFinished = onFinished;
		if (onCenter != null) {
			onCenter(centered);
		}
	}

	UIPanel FindPanel()
	{
		UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
		return sv == null ? null : sv.panel;
	}

	static Vector3 PanelCenter(UIPanel panel)
	{
		Vector3[] corners = panel.worldCorners;
		return (corners[0] + corners[2]) * 0.5f;
	}
}
