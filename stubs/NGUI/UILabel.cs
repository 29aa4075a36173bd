// Stand-in for NGUI: UILabel (a text widget; the text, font size, colors and alignment are kept, wrapping is measured by character).
using System.Text;
using UnityEngine;

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;
	[SerializeField] bool mApplyGradient;
	[SerializeField] Color mGradientTop = Color.white;
	[SerializeField] Color mGradientBottom = new Color(0.7f, 0.7f, 0.7f);

	public string text {
		get { return mText; }
		set { mText = value ?? ""; }
	}

	public int fontSize {
		get { return mFontSize; }
		set { mFontSize = Mathf.Clamp(value, 0, 256); }
	}

	public NGUIText.Alignment alignment {
		get { return mAlignment; }
		set { mAlignment = value; }
	}

	public bool applyGradient {
		get { return mApplyGradient; }
		set { mApplyGradient = value; }
	}

	public Color gradientTop {
		get { return mGradientTop; }
		set { mGradientTop = value; }
	}

	public Color gradientBottom {
		get { return mGradientBottom; }
		set { mGradientBottom = value; }
	}

	// Breaks text into lines that fit the label's width; false when the lines do not fit its height.
	public bool Wrap(string text, out string final)
	{
		if (string.IsNullOrEmpty(text)) {
			final = "";
			return true;
		}
		var sb = new StringBuilder();
		int lines = 1;
		float lineWidth = 0f;
		for (int i = 0; i < text.Length; i++) {
			char c = text[i];
			if (c == '\n') {
				sb.Append(c);
				lines++;
				lineWidth = 0f;
				continue;
			}
			int skip = NGUIText.MarkupLength(text, i);
			if (skip > 0) {
				sb.Append(text, i, skip);
				i += skip - 1;
				continue;
			}
			float w = NGUIText.GlyphWidth(c, mFontSize);
			if (lineWidth > 0f && lineWidth + w > mWidth) {
				sb.Append('\n');
				lines++;
				lineWidth = 0f;
				if (c == ' ') {
					continue;
				}
			}
			sb.Append(c);
			lineWidth += w;
		}
		final = sb.ToString();
		return lines * mFontSize <= mHeight;
	}
}
