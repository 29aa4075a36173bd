public enum UnitFilterBySpec
{
	Normal,		// 通常ユニット.
	Art,		// アート.
}
