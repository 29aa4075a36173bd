// Stand-in for NGUI: NGUIText (text alignment and the character measures used for wrapping).
public static class NGUIText
{
	public enum Alignment
	{
		Automatic,
		Left,
		Center,
		Right,
		Justified
	}

	// Half-width characters take half the font size, others the full size.
	internal static float GlyphWidth(char c, int fontSize)
	{
		return c < 0x80 || (c >= 0xFF61 && c <= 0xFF9F) ? fontSize / 2f : fontSize;
	}

	// Length of an encoding tag such as [ff0000], [-], [b] or [/b] starting at index, or 0.
	internal static int MarkupLength(string text, int index)
	{
		if (text[index] != '[') {
			return 0;
		}
		int close = text.IndexOf(']', index);
		if (close < 0) {
			return 0;
		}
		string tag = text.Substring(index + 1, close - index - 1);
		switch (tag) {
		case "-": case "b": case "/b": case "i": case "/i": case "u": case "/u": case "s": case "/s": case "sub": case "/sub": case "sup": case "/sup": case "/url": case "c": case "/c":
			return close - index + 1;
		}
		if (tag.StartsWith("url=")) {
			return close - index + 1;
		}
		if (tag.Length == 6 || tag.Length == 8) {
			foreach (char ch in tag) {
				if (!System.Uri.IsHexDigit(ch)) {
					return 0;
				}
			}
			return close - index + 1;
		}
		return 0;
	}
}
