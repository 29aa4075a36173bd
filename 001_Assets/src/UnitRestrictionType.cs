public enum UnitRestrictionType
{
	Unit		= 1,	// ユニット指定.
	Realm		= 2,	// レルム.
	Attribute	= 3,	// 属性.
	JobType		= 4,	// タイプ.
	Rarity		= 5,	// レア度.
	Group		= 6,	// グループ.
}
