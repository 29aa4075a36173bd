// Stand-in for NGUI: UIPanel (alpha, depth and the clipping region with its offset).
using UnityEngine;

public class UIPanel : UIRect
{
	public enum Clipping
	{
		None,
		TextureMask,
		SoftClip,
		ConstrainButDontClip
	}

	public Clipping clipping = Clipping.None;
	[SerializeField] float mAlpha = 1f;
	[SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	[SerializeField] Vector2 mClipOffset = Vector2.zero;

	public override float alpha {
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	// Center (x, y) and size (z, w) of the clipping rectangle before the offset.
	public Vector4 baseClipRegion {
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	public Vector2 clipOffset {
		get { return mClipOffset; }
		set { mClipOffset = value; }
	}

	// The visible rectangle in the panel's space: the clip region moved by the offset, or the screen when not clipping.
	internal Vector4 finalClipRegion {
		get {
			Vector2 size = GetViewSize();
			if (clipping == Clipping.None) {
				return new Vector4(mClipOffset.x, mClipOffset.y, size.x, size.y);
			}
			return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, size.x, size.y);
		}
	}

	public Vector2 GetViewSize()
	{
		if (clipping == Clipping.None) {
			return new Vector2(Screen.width, Screen.height);
		}
		return new Vector2(mClipRange.z, mClipRange.w);
	}

	public override Vector3[] worldCorners {
		get {
			Vector4 r = finalClipRegion;
			return CornersOf(r.x, r.y, r.z, r.w);
		}
	}
}
