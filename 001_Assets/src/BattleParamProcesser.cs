using System.Linq;

/// <summary>
/// アビリティなどの効果パラメータを、対象ユニットへの回復・状態異常回復・バフとして処理する.
/// </summary>
public abstract class BattleParamProcesser : IBattleParamProcesser
{
	protected BattleParamProcesser(BattleParamKeyMap param)
	{
		Param = param;
	}

	protected BattleParamKeyMap Param { get; private set; }

	public abstract void Execute(IDamageStore damageStore, BattleUnit sourceUnit, BattleUnit targetUnit);

	/// <summary>
	/// 最大HPの割合で回復.
	/// </summary>
	public sealed class HealPerMax : BattleParamProcesser
	{
		public HealPerMax(BattleParamKeyMap param) : base(param)
		{
		}

		public override void Execute(IDamageStore damageStore, BattleUnit sourceUnit, BattleUnit targetUnit)
		{
			var heal = BattleUtil.ComputeHealPerMax(targetUnit, Param);
			targetUnit.RegisterSnapshot(damageStore.Snapshot);
			targetUnit.HealHpInServer(sourceUnit, heal);
			damageStore.CurrentFrame.AddDamage(heal);
		}
	}

	/// <summary>
	/// 状態異常をいくつか回復.
	/// </summary>
	public sealed class CureBadStatusCount : BattleParamProcesser
	{
		public CureBadStatusCount(BattleParamKeyMap param) : base(param)
		{
		}

		public override void Execute(IDamageStore damageStore, BattleUnit sourceUnit, BattleUnit targetUnit)
		{
			targetUnit.RegisterSnapshot(damageStore.Snapshot);
			BattleUtil.ComputeCureAilments(damageStore.Snapshot, damageStore.CurrentFrame, sourceUnit, targetUnit, Param);
		}
	}

	/// <summary>
	/// 攻撃力バフ(回数付き)をかける.
	/// </summary>
	public sealed class BuffAttackCount : BattleParamProcesser
	{
		public BuffAttackCount(BattleParamKeyMap param) : base(param)
		{
		}

		public override void Execute(IDamageStore damageStore, BattleUnit sourceUnit, BattleUnit targetUnit)
		{
			AddBuff(damageStore, sourceUnit, targetUnit, AilmentSeries.BuffAttack, Param);
		}
	}

	/// <summary>
	/// 防御力バフ(回数付き)をかける.
	/// </summary>
	public sealed class BuffDefenseCount : BattleParamProcesser
	{
		public BuffDefenseCount(BattleParamKeyMap param) : base(param)
		{
		}

		public override void Execute(IDamageStore damageStore, BattleUnit sourceUnit, BattleUnit targetUnit)
		{
			AddBuff(damageStore, sourceUnit, targetUnit, AilmentSeries.BuffDefense, Param);
		}
	}

	static void AddBuff(IDamageStore damageStore, BattleUnit sourceUnit, BattleUnit targetUnit, AilmentSeries series, BattleParamKeyMap param)
	{
		var master = SingletonMonoBehaviour<UserService>.Instance.AilmentMasterMap.Values.FirstOrDefault(x => x.Series == series);
		if (master == null) {
			return;
		}
		var ailment = Ailment.Create(master.Id, param);
		targetUnit.RegisterSnapshot(damageStore.Snapshot);
		targetUnit.computeData.AddAilment(sourceUnit, ailment);
		damageStore.CurrentFrame.AddDamage(Damage.AilmentHit(targetUnit, ailment));
	}
}
