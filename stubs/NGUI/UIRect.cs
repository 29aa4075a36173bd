// Stand-in for NGUI: UIRect (the anchored base of widgets and panels; anchors keep their values).
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	// Where one edge is tied to: a fraction of the target's size plus a pixel offset.
	[Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;

		public AnchorPoint(float relative)
		{
			this.relative = relative;
		}

		internal void Set(Transform target, float relative, int absolute)
		{
			this.target = target;
			this.relative = relative;
			this.absolute = absolute;
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint(0f);
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint(0f);
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	public abstract float alpha { get; set; }

	// Bottom-left, top-left, top-right, bottom-right, in world space.
	public abstract Vector3[] worldCorners { get; }

	// The camera that draws this rect: the first enabled camera whose culling mask holds the object's layer.
	public Camera anchorCamera {
		get { return NGUITools.FindCameraForLayer(gameObject.layer); }
	}

	public void SetAnchor(GameObject go)
	{
		Transform t = go == null ? null : go.transform;
		leftAnchor.target = t;
		rightAnchor.target = t;
		bottomAnchor.target = t;
		topAnchor.target = t;
	}

	// Ties the edges to the target's edges with pixel offsets.
	public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
	{
		SetAnchor(go, 0f, left, 0f, bottom, 1f, right, 1f, top);
	}

	public void SetAnchor(GameObject go, float left, int leftOffset, float bottom, int bottomOffset, float right, int rightOffset, float top, int topOffset)
	{
		Transform t = go == null ? null : go.transform;
		leftAnchor.Set(t, left, leftOffset);
		bottomAnchor.Set(t, bottom, bottomOffset);
		rightAnchor.Set(t, right, rightOffset);
		topAnchor.Set(t, top, topOffset);
	}

	// Nothing is laid out, so anchors need no refresh.
	public void ResetAnchors()
	{
	}

	public void UpdateAnchors()
	{
	}

	// Corners of a w x h rectangle centered on (x, y) of the transform's space, in world space.
	protected Vector3[] CornersOf(float x, float y, float w, float h)
	{
		float x0 = x - w / 2f;
		float y0 = y - h / 2f;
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
