public enum RegaliaFilterByEquipAttribute
{
	/// <summary>
	/// None takes 0, so Fire is 1 here but 0 in ArtFilterByAttribute.
	/// </summary>
	None,		// つけられない.
	Fire,		// 火属性.
	Water,		// 水属性.
	Wood,		// 木属性.
	Light,		// 光属性.
	Dark,		// 闇属性.
}

public enum RegaliaFilterByEquipRealm
{
	/// <summary>
	/// Huma–Hell are 1–6 as in RealmType; Independent is absent.
	/// </summary>
	None,
	Huma,			// じんる.
	Spare,			// よびしゅ.
	Animal,			// じゅうぞく.
	Blood,			// けつぞく.
	Sky,			// そら.
	Hell,			// じごく.
}

public enum RegaliaFilterByEquipJob
{
	/// <summary>
	/// Hero–Supporter are 1–6, matching JobType.
	/// </summary>
	None,		// つけられない.
	Hero, 		//全体
	Killer,		//剣士
	Attacker,	//攻撃
	Defender,	//防御
	Jammer,		//妨害
	Supporter,	//支援
}

public enum RegaliaFilterByRare
{
	/// <summary>
	/// Only four rarities here; R1 is 0.
	/// </summary>
	R1,		// R1 ☆1 ★
	R2,		// R2 ☆2 ★★
	R3,		// R3 ☆3 ★★★
	R4,		// R4 ☆4 ★★★★
}

public enum RegaliaFilterByEvolution
{
	Enable,	// 進化限界に達している
	Disable,// 進化限界に達していない
}

public enum RegaliaFilterByComposite
{
	Enable,	// 合成限界に達している
	Disable,// 合成限界に達していない
}

public enum RegaliaFilterByType
{
	BuffAttackValue,			// 攻撃力上昇
	BuffHpValue,				// HP上昇
	OtherBuff,					// バフ
	SphereIncidenceUpRate,		// ゲージ量アップ
	DropZeruBoostRate,			// ゼル量アップ
	ResistAilmentRate,			// 状態異常耐性アップ
	DebuffAilmentResistRate,	// 状態異常耐性ダウン
	Ailment,					// 状態異常
	DebuffAilment,				// デバフ
	HealBoostRate,				// 回復量アップ
	BuffSkillChargeRate,		// スキルゲージアップ
	SpecialAbility,				// レガリア固有アビリティ
	BuffSpeedValue,				// スピード上昇
	BuffCriticalRate,			// クリティカル
	CriticalDmgRate,			// クリティカルダメージアップ
	AttributeAttackRateFire,	// 火属性ダメージアップ
	AttributeAttackRateWater,	// 水属性ダメージアップ
	AttributeAttackRateWood,	// 木属性ダメージアップ
	AttributeAttackRateLight,	// 光属性ダメージアップ
	AttributeAttackRateDark,	// 闇属性ダメージアップ
}

// レガリアの並べ替え種類
public enum RegaliaSortBy
{
	Get,			// 入手
	Series,			// 種別
	Level,			// レベル
	Rarity,			// レアリティ
	Quality,		// 質
	Evolution,		// 進化回数
	Equip,			// 装備中
}

// 昇順・降順
public enum RegaliaSortOrder
{
	ASC,
	DESC,
}

public enum RegaliaFilterByRank
{
	C,
	B,
	A,
	S,
}
