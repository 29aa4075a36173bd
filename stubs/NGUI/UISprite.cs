// Stand-in for NGUI: sprite widgets (UIBasicSprite fill, UISprite by atlas sprite name, UI2DSprite by Unity Sprite).
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
	[SerializeField] protected float mFillAmount = 1f;

	public float fillAmount {
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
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
	[SerializeField] Shader mShader;

	public Shader shader {
		get { return mShader ?? (mShader = Shader.Find("Unlit/Transparent Colored")); }
		set { mShader = value; }
	}

	public Sprite sprite2D {
		get { return mSprite; }
		set { mSprite = value; }
	}

	// Also takes the size of the sprite's rectangle.
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (mSprite != null) {
			width = Mathf.RoundToInt(mSprite.rect.width);
			height = Mathf.RoundToInt(mSprite.rect.height);
		}
	}
}
