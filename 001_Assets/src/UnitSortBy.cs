public enum UnitSortBy
{
	Get,		// 入手.
	Realm,		// レルム.
	Rare,		// レア.
	Type,		// タイプ.
	Attribute,	// 属性.
	Level,		// レベル.
	Evolution,	// 覚醒数.
	Favolite,	// お気に入り.
	HP,
	Attack,		// 攻撃力.
	Speed,		// スピード.
	Name,		// 名前.
}
