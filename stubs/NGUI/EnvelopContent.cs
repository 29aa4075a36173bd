// Stand-in for NGUI: EnvelopContent (sizes its widget to cover the widgets of the content, with padding).
using UnityEngine;

public class EnvelopContent : MonoBehaviour
{
	public int padLeft;
	public int padRight;
	public int padBottom;
	public int padTop;
	Transform target;

	// The content to cover: as set, else this object's children.
	public Transform targetRoot {
		get { return target != null ? target : transform; }
		set { target = value; }
	}

	public void Execute()
	{
		UIWidget widget = NGUITools.FindExisting<UIWidget>(gameObject);
		if (widget == null) {
			return;
		}
		Transform root = targetRoot;
		bool wasEnabled = widget.enabled;
		widget.enabled = false;
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform.parent != null ? transform.parent : transform, root);
		widget.enabled = wasEnabled;
		float x0 = b.min.x - padLeft;
		float y0 = b.min.y - padBottom;
		float x1 = b.max.x + padRight;
		float y1 = b.max.y + padTop;
		widget.SetRect(x0, y0, x1 - x0, y1 - y0);
	}
}
