using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ユニットにかかっている状態異常の判定と付与.
/// </summary>
public class AilmentHelper
{
	static readonly float POISON_DAMAGE_RATE = 0.05f;
	static readonly float REGENERATION_HEAL_RATE = 0.05f;

	public AilmentHelper(BattleUnit unit)
	{
		Unit = unit;
	}

	protected BattleUnit Unit { get; private set; }

	protected List<Ailment> AilmentList
	{
		get { return Unit.AilmentList; }
	}

	bool Has(AilmentSeries series)
	{
		return AilmentList.Find(series) != null;
	}

	/// <summary>
	/// 耐性判定をしてから付与する.
	/// </summary>
	public bool AddAilment(Ailment ailment, int currentWaitTime)
	{
		if (ailment == null) {
			return false;
		}
		if (ailment.Master != null && ailment.Master.CanResist) {
			float rate = BattleUtil.ComputeAilmentResistRate(null, Unit, ailment.Type, ailment.Series, currentWaitTime, 0);
			if (Random.value >= rate) {
				return false;
			}
			RegistAilment.UpdateRegist(currentWaitTime, Unit, ailment);
		}
		AddAilmentWithoutResist(ailment, currentWaitTime);
		return true;
	}

	public void AddAilmentWithoutResist(Ailment ailment, int currentWaitTime)
	{
		if (ailment == null) {
			return;
		}
		AilmentList.Merge(ailment);
		Unit.RaiseUpdateAilmentsEvent();
	}

	/// <summary>
	/// 手番ごとに持続ターンを減らし、切れたものを外す.
	/// </summary>
	public void ProgressTurn()
	{
		foreach (var ailment in AilmentList) {
			ailment.ProgressTurn();
		}
		if (AilmentList.RemoveAll(ailment => ailment.IsOver) > 0) {
			Unit.RaiseUpdateAilmentsEvent();
		}
	}

	/// <summary>
	/// 被弾ごとに回数指定の防御バフを減らす.
	/// </summary>
	public void DecrementDefenseCount()
	{
		foreach (var ailment in AilmentList) {
			if (ailment.Series == AilmentSeries.BuffDefense && ailment.ParamMap.ContainsKey(BattleParamKey.BuffDefenseCount)) {
				ailment.DecrementCount();
			}
		}
		if (AilmentList.RemoveAll(ailment => ailment.IsOver) > 0) {
			Unit.RaiseUpdateAilmentsEvent();
		}
	}

	/// <summary>
	/// 睡眠・麻痺で手番を飛ばす時はその状態異常を返す.
	/// </summary>
	public Ailment CheckTurnSkip()
	{
		foreach (var ailment in AilmentList) {
			if (ailment.Series != AilmentSeries.Sleep && ailment.Series != AilmentSeries.Paralyze) {
				continue;
			}
			float rate = ailment.ParamMap.ContainsKey(BattleParamKey.Rate) ? ailment.ParamMap.Rate : 1f;
			if (BattleUtil.IsHit(rate)) {
				return ailment;
			}
		}
		return null;
	}

	/// <summary>
	/// 行動の後に起こる毒のダメージと再生の回復を計算してコマンドに積む.
	/// </summary>
	public void CreatePostDamage(TurnActionCommand command)
	{
		if (Unit.CurrentHp <= 0) {
			return;
		}

		foreach (var ailment in AilmentList.ToArray()) {
			if (ailment.Series == AilmentSeries.Poison) {
				float rate = ailment.ParamMap.ContainsKey(BattleParamKey.DmgPerTargetMax) ? ailment.ParamMap.DmgPerTargetMax : POISON_DAMAGE_RATE;
				var damage = Damage.EnduranceDamage(Unit);
				damage.Amount = Mathf.Min(Mathf.Max(Mathf.CeilToInt(Unit.CurrentMaxHp * rate), 1), ailment.ParamMap.DmgLimit);
				damage.AppearanceType = DamageAppearanceType.Poison;
				damage.EffectType = EffectType.Poison;
				Unit.RegisterSnapshot(command.Snapshot);
				Unit.DamageHpInServer(Unit, damage);
				command.PostDamageList.Add(damage);
			} else if (ailment.Series == AilmentSeries.Regeneration) {
				float rate = ailment.ParamMap.ContainsKey(BattleParamKey.HealPerMax) ? ailment.ParamMap.HealPerMax : REGENERATION_HEAL_RATE;
				var heal = Damage.Heal(Unit, BattleUtil.ComputeHealPerMaxAmount(Unit, rate));
				Unit.RegisterSnapshot(command.Snapshot);
				Unit.HealHpInServer(Unit, heal);
				command.PostDamageList.Add(heal);
			}
		}
	}

	public bool HasAilmentType(AilmentType type)
	{
		return AilmentList.Exists(ailment => ailment.Type == type);
	}

	/// <summary>暗闇: 攻撃が外れることがある.</summary>
	public bool HasAttackMissRate
	{
		get { return Has(AilmentSeries.Blind); }
	}

	public float AttackMissRate
	{
		get
		{
			var blind = AilmentList.Find(AilmentSeries.Blind);
			return blind != null ? blind.ParamMap.GetFloat(BattleParamKey.AttackMissRate) : 0f;
		}
	}

	/// <summary>ブレイク: 受ける攻撃が必ずクリティカルになる.</summary>
	public bool HasForceCritical
	{
		get { return Has(AilmentSeries.Break); }
	}

	/// <summary>麻痺: ガードできない.</summary>
	public bool HasGuardDisable
	{
		get { return Has(AilmentSeries.Paralyze); }
	}

	/// <summary>封印・睡眠・麻痺中はスキルを使えない.</summary>
	public bool CanExecuteSkill
	{
		get { return !Has(AilmentSeries.Seal) && !Has(AilmentSeries.Sleep) && !Has(AilmentSeries.Paralyze); }
	}

	/// <summary>呪い中はスキルゲージが溜まらない.</summary>
	public bool CanChargeSkill
	{
		get { return !Has(AilmentSeries.Curse); }
	}
}
