// Stand-in for NGUI: UIWidget (size, color, alpha and depth of a drawable element centered on its transform).
using UnityEngine;

public class UIWidget : UIRect
{
	const int MinSize = 2;

	[SerializeField] protected Color mColor = Color.white;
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

	public int width {
		get { return mWidth; }
		set { mWidth = Mathf.Max(value, MinSize); }
	}

	public int height {
		get { return mHeight; }
		set { mHeight = Mathf.Max(value, MinSize); }
	}

	public Vector2 localSize {
		get { return new Vector2(mWidth, mHeight); }
	}

	public override Vector3[] worldCorners {
		get { return CornersOf(0f, 0f, mWidth, mHeight); }
	}

	public void SetDimensions(int w, int h)
	{
		width = w;
		height = h;
	}

	// Places the widget so that it covers the rectangle from (x, y) of size w x h in its parent's space.
	public void SetRect(float x, float y, float w, float h)
	{
		width = Mathf.RoundToInt(w);
		height = Mathf.RoundToInt(h);
		transform.localPosition = new Vector3(x + w / 2f, y + h / 2f, transform.localPosition.z);
	}

	// Snaps the position to whole pixels.
	public virtual void MakePixelPerfect()
	{
		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
	}
}
