// Stand-in for NGUI: UIScrollView (moves its content inside the panel's clip region; no dragging happens here).
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public delegate void OnDragNotification();

	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted,
		Custom
	}

	public Movement movement = Movement.Horizontal;
	public UIProgressBar verticalScrollBar;
	public OnDragNotification onDragStarted;

	public UIPanel panel {
		get { return GetComponent<UIPanel>(); }
	}

	internal bool canMoveHorizontally {
		get { return movement == Movement.Horizontal || movement == Movement.Unrestricted; }
	}

	internal bool canMoveVertically {
		get { return movement == Movement.Vertical || movement == Movement.Unrestricted; }
	}

	// The bounds of the content's widgets in the scroll view's space.
	internal Bounds bounds {
		get {
			Transform bar = verticalScrollBar == null ? null : verticalScrollBar.transform;
			return NGUIMath.CalculateRelativeWidgetBounds(transform, transform, bar);
		}
	}

	public bool shouldMoveVertically {
		get { return canMoveVertically && bounds.size.y > panel.GetViewSize().y; }
	}

	// Bounds are measured on each use.
	public void InvalidateBounds()
	{
	}

	public void ResetPosition()
	{
		SetDragAmount(0f, 0f, false);
		UpdateScrollbars();
	}

	// Shows the part of the content at x (0 left .. 1 right) and y (0 top .. 1 bottom).
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		UIPanel p = panel;
		Bounds b = bounds;
		Vector4 clip = p.finalClipRegion;
		Vector3 offset = Vector3.zero;
		if (canMoveHorizontally) {
			float left = b.min.x + x * (b.size.x - clip.z);
			offset.x = clip.x - (left + clip.z / 2f);
		}
		if (canMoveVertically) {
			float top = b.max.y - y * (b.size.y - clip.w);
			offset.y = clip.y - (top - clip.w / 2f);
		}
		MoveRelative(offset);
		if (updateScrollbars) {
			UpdateScrollbars();
		}
	}

	// The present drag amounts (see SetDragAmount); 0 on an axis whose content fits the view.
	Vector2 DragAmount()
	{
		Bounds b = bounds;
		Vector4 clip = panel.finalClipRegion;
		float x = 0f;
		float y = 0f;
		float spanX = b.size.x - clip.z;
		float spanY = b.size.y - clip.w;
		if (spanX > 0f) {
			x = (clip.x - clip.z / 2f - b.min.x) / spanX;
		}
		if (spanY > 0f) {
			y = (b.max.y - (clip.y + clip.w / 2f)) / spanY;
		}
		return new Vector2(x, y);
	}

	public void UpdateScrollbars()
	{
		if (verticalScrollBar != null) {
			verticalScrollBar.value = Mathf.Clamp01(DragAmount().y);
		}
	}

	// Moves the content back to the place that the vertical scroll bar shows, or into the view.
	public void UpdatePosition()
	{
		if (verticalScrollBar != null && canMoveVertically) {
			SetDragAmount(Mathf.Clamp01(DragAmount().x), verticalScrollBar.value, false);
			return;
		}
		RestrictWithinBounds(true);
	}

	// Brings content that was moved past its edges back into the view; true when it moved.
	public bool RestrictWithinBounds(bool instant)
	{
		Vector2 now = DragAmount();
		Vector2 clamped = new Vector2(Mathf.Clamp01(now.x), Mathf.Clamp01(now.y));
		Vector3 before = transform.localPosition;
		SetDragAmount(clamped.x, clamped.y, false);
		return transform.localPosition != before;
	}

	// A turn of the wheel: moves the content by 25 pixels a step along its axis.
	public void Scroll(float delta)
	{
		float step = delta * 25f;
		Vector3 offset = Vector3.zero;
		if (canMoveVertically) {
			offset.y = -step;
		} else if (canMoveHorizontally) {
			offset.x = step;
		}
		MoveRelative(offset);
		RestrictWithinBounds(true);
		UpdateScrollbars();
	}

	// Moves the content and shifts the clip region back by the same amount.
	internal void MoveRelative(Vector3 relative)
	{
		transform.localPosition = transform.localPosition + relative;
		UIPanel p = panel;
		Vector2 co = p.clipOffset;
		co.x -= relative.x;
		co.y -= relative.y;
		p.clipOffset = co;
	}
}

public class UIDragScrollView : MonoBehaviour
{
}
