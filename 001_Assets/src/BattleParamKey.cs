public enum BattleParamKey
{
	// 共通
	Turn					= 1,		// 持続ターン数
	Count					= 2,		// 回数
	Rate					= 3,		// 発動確率
	TargetId				= 4,		// ターゲット 特定キャラID
	TargetRealmId			= 5,		// ターゲット 特定レルムID
	TargetAttributeId		= 6,		// ターゲット 特定属性ID
	TargetUnittypeId		= 7,		// ターゲット 特定ロールID

	// ダメージ
	DmgRate					= 8,		// ダメージ 攻撃力の%計算部分
	DmgFixedValue			= 9,		// ダメージ 固定値
	DmgPerTargetCurrent		= 10,		// ダメージ 相手の現在HP依存部分
	DmgPerTargetMax			= 11,		// ダメージ 相手のHP最大値依存部分
	DmgPerSelfCurrent		= 12,		// ダメージ 自身の現在HP依存部分
	DmgPerSelfMax			= 13,		// ダメージ 自身のHP最大値依存部分
	DmgRandomRangeMin		= 14,		// ダメージ ランダム幅
	DmgRandomRangeMax		= 15,		// ダメージ ランダム幅
	DmgcutIgnoreRate		= 16,		// ダメージ カット無視率

	// 回復
	HealRate				= 17,		// 回復 回復力の%計算部分
	HealFixedValue			= 18,		// 回復 固定値
	HealPerCurrent			= 19,		// 回復 自身の現在HP依存部分
	HealPerMax				= 20,		// 回復 自身のHP最大値依存部分
	HealPerDmg				= 21,		// 回復 自身の与ダメージ依存部分

	// 状態異常
	AilmentId				= 22,		// 状態異常ID
	AilmentRate				= 23,		// 状態異常付与確率

	// 状態異常回復
	CureAilmentId			= 24,		// 状態異常回復ID
	CureAilmentRate			= 25,		// 状態異常回復確率
	CureBadStatusCount		= 26,		// 状態異常回復数（ランダム）
	CureAllBadStatusRate	= 27,		// 全状態異常回復確率
	CureDebuffCount			= 28,		// デバフ回復個数
	CureAllDebuffRate		= 29,		// 全デバフ回復確率

	// 特殊
	AttackMissRate			= 30,		// 攻撃ミス確率
	HealLossRate			= 31,		// 回復ロス確率
	BackDamageRate			= 32,		// 反射ダメージ確率

	// バフ
	BuffHpRate				= 33,		// バフ(HP) 効果率
	BuffHpValue				= 34,		// バフ(HP) 上昇量
	BuffAttackRate			= 35,		// バフ(攻撃力) 効果率
	BuffAttackValue			= 36,		// バフ(攻撃力) 上昇量
	BuffSpeedRate			= 37,		// バフ(スピード) 効果率
	BuffSpeedValue			= 38,		// バフ(スピード) 上昇量
	/// <summary>
	/// The defense buff has a rate key only; its count key is BuffDefenseCount at 65.
	/// </summary>
	BuffDefenseRate			= 39,		// バフ(防御力) 効果率
	BuffAilmentRate			= 40,		// バフ(状態異常付与)
	BuffAilmentValue		= 41,		// バフ(状態異常付与) 回数
	BuffCriticalRate		= 42,		// バフ(クリティカル) 効果率

	// デバフ
	DebuffHpRate			= 43,		// デバフ(HP) 効果率
	DebuffHpValue			= 44,		// デバフ(HP) 下経過率
	DebuffAttackRate		= 45,		// デバフ(攻撃力) 効果率
	DebuffAttackValue		= 46,		// デバフ(攻撃力) 下経過率
	DebuffSpeedRate			= 47,		// デバフ(スピード) 効果率
	DebuffSpeedValue		= 48,		// デバフ(スピード) 下経過率
	DebuffDefenseRate		= 49,		// デバフ(防御力) 効果率
	DebuffAilmentRate		= 50,		// デバフ(状態異常被ダメージ) 効果率
	DebuffAilmentResistRate	= 51,		// デバフ(状態異常耐性ダウン) 効果率
	DebuffCriticalRate		= 52,		// デバフ(クリティカル) 効果率

	// ヘイト
	SelfHateChangeValue		= 53,		// 自身のヘイト増減
	AllyHateChangeValue		= 54,		// 仲間のヘイト増減

	// 発動条件
	TriggerHpMax			= 55,		// HP閾値 最大
	TriggerHpMin			= 56,		// HP閾値 最小

	// WT
	CutWtValue				= 57,		// 自身のウェイトカット
	DelayWtValue			= 58,		// 相手のウェイトディレイ

	// 状態異常に関係するパラメータ
	TargetAilmentType		= 59,		// ターゲット発動対象状態異常タイプ
	/// <summary>
	/// If this holds an AilmentSeries value, it is one lower than the same-named AilmentId from
	/// Paralyze on.
	/// </summary>
	TargetAilmentSeries		= 60,		// ターゲット発動対象状態異常シリーズ
	ResistAilmentRate		= 61,		// 状態異常発動抵抗確率

	// 回復関係
	HealBoostRate			= 62,		// 他キャラ回復力補正%
	DropZeruBoostRate		= 63,		// ゼル補正%

	// バフ・デバフ
	BuffAttackCount			= 64,		// バフ(攻撃力) 回数
	BuffDefenseCount		= 65,		// バフ(防御力) 回数

	// クリティカル
	AddCriticalRate			= 66,		// カーソル補正による追加クリティカル率

	// ガード
	GuardBoostRate			= 67,		// ガード成功補正
	GuardHealRate			= 68,		// ガード成功時回復
	GuardReflectRate		= 69,		// ガード成功時反射
	GuardCutWtValue			= 70,		// ガード成功時ウェイトカット
	GuardGainSkillptValue	= 71,		// ガード成功時スキルチャージ
	BuffSkillChargeRate		= 72,		// 被デバフ 攻撃スキルチャージ
	BuffSkillChargeValue	= 73,		// 被デバフ 支援スキルチャージ
	DebuffSkillChargeRate	= 74,		// 被バフ 攻撃スキルチャージ
	DebuffSkillChargeValue	= 75,		// 被バフ 支援スキルチャージ

	// スフィア量
	TargetSphereType		= 76,		// 適用対象ゲージ
	SphereIncidenceUpRate	= 77,		// ゲージ増減倍率
	SkillChargePerMax		= 78,		// スキルゲージ回復

	// 高みの見物
	TargetGroupId			= 79,		// グループID指定
	ZeruBoostRatePerGroup	= 80,		// 自分のグループの人数分の加算倍率
	ZeruBoostRatePerRealm	= 81,		// 自分のレルム人数分の加算倍率

	// AIモードモンスター
	IsSuicide				= 82,		// モンスター自爆判断用
	IsGuts					= 83,		// モンスター根性判断用

	// 滅殺
	AllAttackRate			= 84,		//全体攻撃を受けた時の与ダメージ倍率

	// ボス手動抽出パラメータ
	AbilityDmgBoost			= 85,		//自分のアビリティのダメージ補正
	DmgLimit				= 86,		//ダメージ上限
	CriticalDmgRate			= 87,		//クリティカルダメージ補正

	// 属性ごとの補正
	AttributeAttackRate		= 88,		//自属性攻撃時の攻撃補正
	AttributeDefenseRate	= 89,		//相手の属性攻撃時の防御補正

	// マスタ手動抽出パラメータ
	SpDmgFixedValue			= 90,		//スキルダメージ固定値
	SpDmgPerTargetMax		= 91,		//スキルダメージ相手の最大HP依存部分

	ReviveAllyCount			= 92,		// 復活させるキャラの数
	ReviveAllyPerMax		= 93,		// 復活させるキャラのHP最大値割合

	TriggerTurnCountGreater = 94,       // ターン数以上で発動
	TriggerTurnCountLess    = 95,       // ターン数以下で発動

	RemoveBuffCount         = 96,       // バフ除去回数
}
