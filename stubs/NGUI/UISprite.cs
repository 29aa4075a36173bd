// Stand-in for NGUI: sprite widgets (UIBasicSprite, UISprite by atlas sprite name, UI2DSprite by Unity Sprite).
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
	public enum Type
	{
		Simple,
		Sliced,
		Tiled,
		Filled,
		Advanced
	}

	public enum FillDirection
	{
		Horizontal,
		Vertical,
		Radial90,
		Radial180,
		Radial360
	}

	public enum Flip
	{
		Nothing,
		Horizontally,
		Vertically,
		Both
	}

	[SerializeField] protected Type mType = Type.Simple;
	[SerializeField] protected FillDirection mFillDirection = FillDirection.Radial360;
	[SerializeField] protected float mFillAmount = 1f;
	[SerializeField] protected bool mInvert;
	[SerializeField] protected Flip mFlip = Flip.Nothing;

	public Type type {
		get { return mType; }
		set { mType = value; }
	}

	public FillDirection fillDirection {
		get { return mFillDirection; }
		set { mFillDirection = value; }
	}

	public float fillAmount {
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}

	public bool invert {
		get { return mInvert; }
		set { mInvert = value; }
	}

	public Flip flip {
		get { return mFlip; }
		set { mFlip = value; }
	}
}

public class UISprite : UIBasicSprite
{
	[SerializeField] string mSpriteName;

	public string spriteName {
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}
}

public class UI2DSprite : UIBasicSprite
{
	[SerializeField] Sprite mSprite;

	public Sprite sprite2D {
		get { return mSprite; }
		set { mSprite = value; }
	}

	// Takes the size of the sprite's rectangle.
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (mSprite != null && (mType == Type.Simple || mType == Type.Filled)) {
			Rect r = mSprite.rect;
			width = Mathf.RoundToInt(r.width);
			height = Mathf.RoundToInt(r.height);
		}
	}
}
