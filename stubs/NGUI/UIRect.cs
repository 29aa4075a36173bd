// Stand-in for NGUI: UIRect (the anchored base of widgets and panels; anchors keep their values).
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	[Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;

		public AnchorPoint()
		{
		}

		public AnchorPoint(float relative)
		{
			this.relative = relative;
		}

		public void Set(float relative, float absolute)
		{
			this.relative = relative;
			this.absolute = Mathf.FloorToInt(absolute + 0.5f);
		}

		public void Set(Transform target, float relative, float absolute)
		{
			this.target = target;
			Set(relative, absolute);
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint(0f);
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint(0f);
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	public abstract float alpha { get; set; }

	public abstract Vector3[] worldCorners { get; }

	public bool isAnchored {
		get { return leftAnchor.target != null || rightAnchor.target != null || bottomAnchor.target != null || topAnchor.target != null; }
	}

	// The camera that draws this rect: the first enabled camera whose culling mask holds the object's layer.
	public Camera anchorCamera {
		get { return NGUITools.FindCameraForLayer(gameObject.layer); }
	}

	public void SetAnchor(GameObject go)
	{
		SetAnchor(go == null ? null : go.transform);
	}

	public void SetAnchor(Transform t)
	{
		leftAnchor.target = t;
		rightAnchor.target = t;
		bottomAnchor.target = t;
		topAnchor.target = t;
	}

	public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
	{
		Transform t = go == null ? null : go.transform;
		leftAnchor.Set(t, 0f, left);
		bottomAnchor.Set(t, 0f, bottom);
		rightAnchor.Set(t, 1f, right);
		topAnchor.Set(t, 1f, top);
	}

	public void SetAnchor(GameObject go, float left, int leftOffset, float bottom, int bottomOffset, float right, int rightOffset, float top, int topOffset)
	{
		SetAnchor(go == null ? null : go.transform, left, leftOffset, bottom, bottomOffset, right, rightOffset, top, topOffset);
	}

	public void SetAnchor(Transform t, float left, int leftOffset, float bottom, int bottomOffset, float right, int rightOffset, float top, int topOffset)
	{
		leftAnchor.Set(t, left, leftOffset);
		bottomAnchor.Set(t, bottom, bottomOffset);
		rightAnchor.Set(t, right, rightOffset);
		topAnchor.Set(t, top, topOffset);
	}

	// Corners of a w x h rectangle placed by pivot around the transform, in world space:
	// bottom-left, top-left, top-right, bottom-right.
	protected Vector3[] CornersOf(float w, float h, Vector2 pivot, Vector2 offset)
	{
		float x0 = offset.x - pivot.x * w;
		float y0 = offset.y - pivot.y * h;
		float x1 = x0 + w;
		float y1 = y0 + h;
		Transform t = transform;
		return new[] {
			t.TransformPoint(x0, y0, 0f),
			t.TransformPoint(x0, y1, 0f),
			t.TransformPoint(x1, y1, 0f),
			t.TransformPoint(x1, y0, 0f)
		};
	}
}
