public enum UnitType
{
	Hero,		// 味方ユニット.
	Monster,	// 敵.
	Dummy,		// 空き枠.
}
