// Stand-in for NGUI: UIWidget (size, color, alpha, depth and pivot of a drawable element).
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight
	}

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth;

	public Color color {
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha {
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public int depth {
		get { return mDepth; }
		set { mDepth = value; }
	}

	public virtual int minWidth {
		get { return 2; }
	}

	public virtual int minHeight {
		get { return 2; }
	}

	public int width {
		get { return mWidth; }
		set { mWidth = Mathf.Max(value, minWidth); }
	}

	public int height {
		get { return mHeight; }
		set { mHeight = Mathf.Max(value, minHeight); }
	}

	public Pivot pivot {
		get { return mPivot; }
		set { mPivot = value; }
	}

	// The pivot as a fraction of the size, measured from the bottom-left corner.
	public Vector2 pivotOffset {
		get { return NGUIMath.GetPivotOffset(mPivot); }
	}

	public Vector2 localSize {
		get { return new Vector2(mWidth, mHeight); }
	}

	public Vector3[] localCorners {
		get {
			Vector2 po = pivotOffset;
			float x0 = -po.x * mWidth;
			float y0 = -po.y * mHeight;
			return new[] {
				new Vector3(x0, y0, 0f),
				new Vector3(x0, y0 + mHeight, 0f),
				new Vector3(x0 + mWidth, y0 + mHeight, 0f),
				new Vector3(x0 + mWidth, y0, 0f)
			};
		}
	}

	public override Vector3[] worldCorners {
		get { return CornersOf(mWidth, mHeight, pivotOffset, Vector2.zero); }
	}

	public void SetDimensions(int w, int h)
	{
		width = w;
		height = h;
	}

	// Places the widget so that it covers the rectangle (x, y, w, h) of its parent's space.
	public void SetRect(float x, float y, float w, float h)
	{
		Vector2 po = pivotOffset;
		width = Mathf.RoundToInt(w);
		height = Mathf.RoundToInt(h);
		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3(x + po.x * w, y + po.y * h, pos.z);
	}

	public virtual void MakePixelPerfect()
	{
		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
	}
}
