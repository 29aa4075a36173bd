public enum UnitTargetType
{
	None			= 0,
	EnemySingle		= 1,	// 敵単体.
	EnemyAll		= 2,	// 敵全体.
	AllySingle		= 3,	// 味方単体.
	AllyAll			= 4,	// 味方全体.
	Oneself			= 5,	// 自分.
	EnemyAttribute	= 6,	// 敵(属性指定).
	AllyAttribute	= 7,	// 味方(属性指定).
	EnemyRealm		= 8,	// 敵(レルム指定).
	AllyRealm		= 9,	// 味方(レルム指定).
	EnemyJobType	= 10,	// 敵(タイプ指定).
	AllyJobType		= 11,	// 味方(タイプ指定).
	EnemyGroup		= 12,	// 敵(グループ指定).
	AllyGroup		= 13,	// 味方(グループ指定).
}
