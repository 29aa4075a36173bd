// Stand-in for NGUI: EnvelopContent (sizes its widget to cover the widgets of its children).
using UnityEngine;

public class EnvelopContent : MonoBehaviour
{
	public void Execute()
	{
		UIWidget widget = NGUITools.FindExisting<UIWidget>(gameObject);
		if (widget == null) {
			return;
		}
		Transform space = transform.parent != null ? transform.parent : transform;
		bool wasEnabled = widget.enabled;
		widget.enabled = false;
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(space, transform);
		widget.enabled = wasEnabled;
		widget.SetRect(b.min.x, b.min.y, b.size.x, b.size.y);
	}
}
