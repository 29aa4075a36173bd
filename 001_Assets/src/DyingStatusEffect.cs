using System.Collections.Generic;
using UniLinq;
using UnityEngine;

/// <summary>
/// 瀕死時のバフ.
/// </summary>
public sealed class DyingStatusEffect : StatusEffectSummary<DyingStatusEffectContent>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="DyingStatusEffect"/> class.
    /// </summary>
    public DyingStatusEffect()
    {
        // Heal and AilmentList must exist before Initialize runs, because Initialize calls Clear
        // on both.
        Heal = HealStruct.Create();
        AilmentList = new List<Ailment>();
        Initialize();
    }

    /// <summary>
    /// Gets the guts count.
    /// なんとか持ちこたえるアレです.
    /// </summary>
    /// <value>The guts count.</value>
    public int GutsCount { get; private set; }

    /// <summary>
    /// Gets the revive count.
    /// 何々回目の死のとき生き返る.
    /// </summary>
    /// <value>The revive count.</value>
    public int ReviveCount { get; private set; }

    /// <summary>
    /// Gets the revive per max.
    /// 復活するときの最大体力割合.
    /// </summary>
    /// <value>The revive per max.</value>
    public float RevivePerMax { get; private set; }

    /// <summary>
    /// Gets the cure bad status count.
    /// 状態異常を単体回復する回数.
    /// </summary>
    /// <value>The cure bad status count.</value>
    public int CureBadStatusCount { get; private set; }

    /// <summary>
    /// Gets the counter damage rate.
    /// 倒されたときに元からダメージをもらったユニットに反射するダメージ割合.
    /// </summary>
    /// <value>The counter damage rate.</value>
    public float CounterDamageRate { get; private set; }

    /// <summary>
    /// Gets the counter damage limit.
    /// 倒されたときに元から受けるダメージの最大値.
    /// </summary>
    /// <value>The counter damage limit.</value>
    public int CounterDamageLimit { get; private set; }

    /// <summary>
    /// Gets the revive ally count.
    /// 死亡時に味方ユニットを復活させる人数.
    /// </summary>
    /// <value>The revive ally count.</value>
    public int ReviveAllyCount { get; private set; }

    /// <summary>
    /// Gets the revive ally per max.
    /// 復活する味方ユニットの最大体力割合.
    /// </summary>
    /// <value>The revive ally per max.</value>
    public float ReviveAllyPerMax { get; private set; }

    /// <summary>
    /// Gets the heal.
    /// 死亡したユニットの味方に対するヒール.
    /// </summary>
    /// <value>The heal.</value>
    public HealStruct Heal { get; private set; }

    /// <summary>
    /// Gets the ailment.
    /// 死亡したユニットの味方に対する状態異常.
    /// </summary>
    /// <value>The ailment list.</value>
    public List<Ailment> AilmentList { get; private set; }

    /// <summary>
    /// parameter clear.
    /// </summary>
    public override void Initialize()
    {
        GutsCount = 0;
        ReviveCount = 0;
        RevivePerMax = 0;
        CureBadStatusCount = 0;
        CounterDamageRate = 0;
        // Starts at int.MaxValue so that the Mathf.Min in Aggregate ends on the smallest limit
        // among active effects, and no effect means no cap.
        CounterDamageLimit = int.MaxValue;
        ReviveAllyCount = 0;
        ReviveAllyPerMax = 0;

        Heal.Clear();

        AilmentList.Clear();
    }

    /// <summary>
    /// 発動中の瀕死時バフを集計する.
    /// </summary>
    /// <param name="statusEffects">Status effects.</param>
    public override void Aggregate(List<DyingStatusEffectContent> statusEffects)
    {
        for (var i = 0; i < statusEffects.Count; i++)
        {
            var se = statusEffects[i];
            // Counts and the counter rate add up, the revive ratios keep the largest value, and
            // the counter limit keeps the smallest. For example, revivePerMax 0.3 and 0.5 give
            // 0.5, while counterDamageRate 0.2 and 0.3 give 0.5.
            GutsCount += se.gutsCount;
            ReviveCount += se.reviveCount;
            RevivePerMax = Mathf.Max(RevivePerMax, se.revivePerMax);
            Heal.Merge(se.ParamMap);
            ReviveAllyCount += se.reviveAllyCount;
            ReviveAllyPerMax = Mathf.Max(ReviveAllyPerMax, se.reviveAllyPerMax);
            CounterDamageRate += se.counterDamageRate;
            CounterDamageLimit = Mathf.Min(CounterDamageLimit, se.counterDamageLimit);
            // Effects without an ailment are skipped, so AilmentList never holds null.
            if (se.ailment != null)
            {
                AilmentList.Add(se.ailment);
            }
        }
    }

    /// <summary>
    /// 倒されたユニットに対する瀕死効果をダメージレコードに加える.
    /// </summary>
    /// <param name="snapshot">Snapshot.</param>
    /// <param name="damageFrame">Damage frame.</param>
    /// <param name="sourceUnit">Source unit.</param>
    public static void ComputeDyingActions(BattleSnapshot snapshot, DamageFrame damageFrame, BattleUnit sourceUnit)
    {
        // ToArray fixes the set of dead units before any pass runs. Units revived in the first or
        // second pass therefore still go through the later passes.
        var targetUnits = Battle.Instance.UnitStore.Units.Where(unit => unit.computeData.isDead).ToArray();

        foreach (var targetUnit in targetUnits)
        {
            targetUnit.RegisterSnapshot(snapshot);
            // DeathCount is raised before the first pass. The revenge, ally-revive, heal and buff
            // steps all test DeathCount > 1, so they fire only when it is 1. ComputeRevive
            // compares ReviveCount against this new value.
            ++targetUnit.Snapshot.DeathCount;
            ComputeDyingActionFirstPass(snapshot, damageFrame, sourceUnit, targetUnit);
        }

        // Runs only after every dead unit's own revive has been tried. A unit that revived itself
        // then no longer has CurrentHp 0 and is not picked as an ally to revive.
        foreach (var targetUnit in targetUnits)
        {
            ComputeDyingActionSecondPass(snapshot, damageFrame, sourceUnit, targetUnit);
        }

        // Runs after ally revives, so allies brought back in the second pass count as live units
        // and receive the heal and ailments.
        foreach (var targetUnit in targetUnits)
        {
            ComputeDyingActionThirdPass(snapshot, damageFrame, sourceUnit, targetUnit);
        }

        foreach (var targetUnit in targetUnits)
        {
            // Only player-side units that are still dead after all three passes are counted.
            if (!(targetUnit.IsPlayerSide && targetUnit.computeData.isDead))
            {
                continue;
            }

            Battle.Instance.MeasurementStore.SetDeadCount(targetUnit);
        }
    }

    /// <summary>
    /// Compute the first dying phase.
    /// </summary>
    private static void ComputeDyingActionFirstPass(BattleSnapshot snapshot, DamageFrame damageFrame, BattleUnit sourceUnit, BattleUnit targetUnit)
    {
        // Revenge uses the unit's damagePerFrame, which is read before ComputeRevive brings the
        // unit back.
        ComputeRevenge(snapshot, damageFrame, sourceUnit, targetUnit);
        ComputeRevive(snapshot, damageFrame, sourceUnit, targetUnit);

        return;
    }

    /// <summary>
    /// Compute the second dying phase.
    /// </summary>
    private static void ComputeDyingActionSecondPass(BattleSnapshot snapshot, DamageFrame damageFrame, BattleUnit sourceUnit, BattleUnit targetUnit)
    {
        ComputeReviveAlly(snapshot, damageFrame, sourceUnit, targetUnit);
        return;
    }

    /// <summary>
    /// Compute the third dying phase.
    /// </summary>
    private static void ComputeDyingActionThirdPass(BattleSnapshot snapshot, DamageFrame damageFrame, BattleUnit sourceUnit, BattleUnit targetUnit)
    {
        ComputeDyingHeal(snapshot, damageFrame, sourceUnit, targetUnit);
        ComputeDyingBuff(snapshot, damageFrame, sourceUnit, targetUnit);
        return;
    }

    /// <summary>
    /// 反撃ダメージを計算する.
    /// </summary>
    private static void ComputeRevenge(BattleSnapshot snapshot, DamageFrame damageFrame, BattleUnit sourceUnit, BattleUnit targetUnit)
    {
        // 復活した場合は発動しない
        if (targetUnit.Snapshot.DeathCount > 1)
        {
            return;
        }
        // 反撃割合がゼロの場合は発動しない
        if (targetUnit.DyingStatusEffect.CounterDamageRate <= 0f)
        {
            return;
        }
        // ダメージを計算
        var damage = Mathf.CeilToInt(targetUnit.computeData.damagePerFrame * (targetUnit.DyingStatusEffect.CounterDamageRate));
        // Rounds up, then clamps to at least 1 and at most the limit. For example, damagePerFrame
        // 150 × rate 0.25 = 37.5, which becomes 38; with CounterDamageLimit 30 the result is 30.
        damage = Mathf.Clamp(damage, 1, targetUnit.DyingStatusEffect.CounterDamageLimit);
        var counterDamage = Damage.NormalDamage(sourceUnit);
        counterDamage.Amount = damage;
        counterDamage.IsDamageMotion = false; // 反撃の場合ダメージモーションは除外
        damageFrame.AddDamage(counterDamage);
        // ダメージを実際に入れる
        sourceUnit.RegisterSnapshot(snapshot);
        sourceUnit.DamageHpInServer(null, counterDamage, false);
        // ダメージがゼロでも表示を出す
        Damage.EffectOnly(targetUnit, EffectType.Revenge).AddTo(damageFrame);
    }

    /// <summary>
    /// 復活を計算する.
    /// </summary>
    private static void ComputeRevive(BattleSnapshot snapshot, DamageFrame damageFrame, BattleUnit sourceUnit, BattleUnit targetUnit)
    {
        // 復活回数オーバー
        if (targetUnit.DyingStatusEffect.ReviveCount < targetUnit.Snapshot.DeathCount)
        {
            // With ReviveCount 2 the unit revives at DeathCount 1 and 2 and stays dead at 3. With
            // 0 it never revives.
            return;
        }

        // 復活させる
        var recoverHp = Mathf.Max(Mathf.CeilToInt(targetUnit.CurrentMaxHp * targetUnit.DyingStatusEffect.RevivePerMax), 1);
        // recoverHp is at least 1 even when RevivePerMax is 0. For example, max HP 1000 × 0.3
        // gives 300.
        targetUnit.RegisterSnapshot(snapshot);
        targetUnit.ReviveInstant(recoverHp);

        // 復活エフェクト
        Damage.Heal(targetUnit, recoverHp, EffectType.Revive).AddTo(damageFrame);
    }

    /// <summary>
    /// 味方ユニット復活を計算する.
    /// </summary>
    private static void ComputeReviveAlly(BattleSnapshot snapshot, DamageFrame damageFrame, BattleUnit sourceUnit, BattleUnit targetUnit)
    {
        // 2回目以上の死亡になった場合は発動しない
        if (targetUnit.Snapshot.DeathCount > 1)
        {
            return;
        }
        // 0の場合は発動しない
        if (targetUnit.DyingStatusEffect.ReviveAllyCount == 0)
        {
            return;
        }

        // 復活対象ユニットを決定する
        var re_li_Units = targetUnit.AllyParty.AssignedUnits;
        // Allies with CurrentHp 0 are shuffled and at most ReviveAllyCount of them are taken.
        // Fewer candidates simply revive fewer.
        var targetUnits = re_li_Units.Where(x => x != targetUnit && x.CurrentHp == 0).Shuffle().Take(targetUnit.DyingStatusEffect.ReviveAllyCount).ToArray();
        foreach (var re_li_Unit in targetUnits)
        {
            // 今回復活させるユニットが復活させる側になってしまわないように。
            // 復活させる
            var recoverHp = Mathf.Max(Mathf.CeilToInt(re_li_Unit.CurrentMaxHp * targetUnit.DyingStatusEffect.ReviveAllyPerMax), 1);
            // HP uses the revived ally's own max HP and the dying unit's ratio. For example, 800 ×
            // 0.25 gives 200, with a minimum of 1.
            re_li_Unit.RegisterSnapshot(snapshot);
            re_li_Unit.ReviveInstant(recoverHp, sourceUnit.WaitTime);

            // 復活エフェクト
            Damage.EffectOnly(re_li_Unit, EffectType.Revive).AddTo(damageFrame);
        }
    }

    /// <summary>
    /// 倒されたユニットの味方に対する回復効果を計算する.
    /// </summary>
    private static void ComputeDyingHeal(BattleSnapshot snapshot, DamageFrame damageFrame, BattleUnit sourceUnit, BattleUnit targetUnit)
    {
        // 復活した場合は発動しない
        if (targetUnit.Snapshot.DeathCount > 1)
        {
            return;
        }

        // ヒールしない場合は発動しない
        if (!targetUnit.DyingStatusEffect.Heal.hasValue)
        {
            return;
        }

        // ヒール対象の生存ユニットに各ヒールを加算する
        var targetUnits = GetAllyLiveUnits(targetUnit);
        foreach (var target in targetUnits)
        {
            // The value is computed for each pair of dying unit and target, so different targets
            // can receive different amounts.
            var value = targetUnit.DyingStatusEffect.Heal.ComputeValue(targetUnit, target);
            // ヒールダメージを加算
            var damage = Damage.Heal(target, value, EffectType.Cure).AddTo(damageFrame);
            // The heal entry returned by AddTo is the one passed to HealHpInServer.
            target.RegisterSnapshot(snapshot);
            target.HealHpInServer(targetUnit, damage);
        }
    }

    /// <summary>
    /// 倒されたユニットの味方に対する追加効果を計算する.
    /// </summary>
    private static void ComputeDyingBuff(BattleSnapshot snapshot, DamageFrame damageFrame, BattleUnit sourceUnit, BattleUnit targetUnit)
    {
        // 復活した場合は発動しない
        if (targetUnit.Snapshot.DeathCount > 1)
        {
            return;
        }

        // 状態異常がない場合は発動しない
        if (targetUnit.DyingStatusEffect.AilmentList.Count == 0)
        {
            return;
        }

        // 対象の生存ユニットに各状態異常を付与する
        var targetUnits = GetAllyLiveUnits(targetUnit);
        foreach (var target in targetUnits)
        {
            target.RegisterSnapshot(snapshot);
            foreach (var ailment in targetUnit.DyingStatusEffect.AilmentList)
            {
                // Each target gets a Clone of every ailment, while the hit record takes the
                // aggregated ailment itself.
                target.computeData.AddAilment(targetUnit, ailment.Clone());
                var damage = Damage.AilmentHit(target, ailment);
                damageFrame.AddDamage(damage);
            }
        }
    }

    /// <summary>
    /// 生きている味方ユニットを取得.
    /// </summary>
    /// <returns>The all ally units.</returns>
    /// <param name="targetUnit">Target unit.</param>
    private static BattleUnit[] GetAllyLiveUnits(BattleUnit targetUnit)
    {
        // Excludes the dying unit and anyone at 0 HP.
        return targetUnit.AllyParty.AssignedUnits.Where(unit => unit.CurrentHp > 0 && unit != targetUnit).ToArray();
    }
}
