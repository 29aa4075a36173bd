public enum UnitFilterByRealm
{
	Huma,			// じんる.
	Spare,			// よびしゅ.
	Animal,			// じゅうぞく.
	Blood,			// けつぞく.
	Sky,			// そら.
	Hell,			// じごく.
	Independent,	// 独立勢力.
}
