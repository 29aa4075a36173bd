public enum RealmType
{
	None			= 0,	//
	Huma			= 1,	// じんる.
	Spare			= 2,	// よびしゅ.
	Animal			= 3,	// じゅうぞく.
	Blood			= 4,	// けつぞく.
	Sky				= 5,	// そら.
	Hell			= 6,	// じごく.
	/// <summary>
	/// Independent (7) has no member in the realm filter enums.
	/// </summary>
	Independent		= 7,	// 独立勢力
}
