/*
 * Computes battle outcomes between units: damage, critical hits, ailment hits and resistance,
 * heals, guard reduction, skill charge and wait times. ComputeNormalAttackDamage and
 * ComputeSkillDamage both go through ComputeDamages. That method first rolls for a miss, then
 * stacks the formula damage and any fixed or percentage additions onto a single Damage object. For
 * a hit, ComputePostDamageParam then applies HP loss, delay, drain, SP loss and the source's
 * on-damage status effects. Each result is appended to a DamageFrame in the order it is computed,
 * and a unit is typically passed to RegisterSnapshot with the current snapshot just before its
 * state changes. DamageArgs travels by ref so that guard results and hit counts reach the helpers
 * further down the chain.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniLinq;

/// <summary>
/// Per-attack context handed by ref through the damage pipeline. The combo and chain counts select
/// the combo-level, chain and status-effect bonuses; guardResult lets ComputeCriticalRate cancel
/// criticals; hitCount grows by one for each non-missed normal attack.
/// </summary>
public struct DamageArgs 
{
	public int comboCount;
	public int chainCount;
	public bool isChain;
	/// <summary>
	/// Both constructors set this to None. ComputeGuardFrameDamageCore overwrites it on its own
	/// copy before computing damage, so a successful guard reaches the critical roll.
	/// </summary>
	public GuardResult guardResult;
	public int hitCount;
	
	public DamageArgs(int comboCount, int chainCount, bool isChain)
	{
		this.comboCount = comboCount;
		this.chainCount = chainCount;
		this.isChain = isChain;
		this.guardResult = GuardResult.None;
		this.hitCount = 0;
	}
	
	/// <summary>
	/// Copies the store's combo and chain counts at construction. Because they are copied int
	/// fields, later changes to the store do not show up here.
	/// </summary>
	public DamageArgs(ComboStore store, bool isChain)
	{
		this.comboCount = store.ComboCount;
		this.chainCount = store.ChainCount;
		this.isChain = isChain;
		this.guardResult = GuardResult.None;
		this.hitCount = 0;
	}
	
	/// <summary>
	/// A static struct field: assigning it to a local, as ComputeGuardFrameDamageCore does, copies
	/// the value, so edits to that local leave Default untouched.
	/// </summary>
	public static DamageArgs Default = new DamageArgs(0, 0, false);
}

public static class BattleUtil
{
    /// <summary>
    /// Converts speed and Wt values into wait-time units, e.g. a DelayWtValue of 5 adds 500 to
    /// WaitTime and a speed of 50 removes 5000 from the 20000 base.
    /// </summary>
    public const int WAIT_TIME_SCALE =  100;

    #region ダメージ計算
    /// <summary>
    /// Builds a normal Damage from the formula base × DmgRate × combined bonus × coefficient ×
    /// defense factor × random, then applies the critical multiplier. Example: base 1000, rate 1.5,
    /// bonus 1.2, coefficient 1, defense 0.2 (factor 0.8), random 1.0 gives 1440, and a 1.5
    /// critical gives 2160.
    /// </summary>
    public static Damage ComputeDamage(BattleUnit sourceUnit, BattleUnit targetUnit, BattleParamKeyMap param, ref DamageArgs damageArgs)
    {
        Damage d = Damage.NormalDamage(targetUnit);

        //baseDmg
        float baseDamage = (float)ComputeBaseAttack(sourceUnit, damageArgs.chainCount);

        //dmg_Rate
        float dmgRate = param.DmgRate;

        //pct_allDmg
        DamageAppearanceType dat = DamageAppearanceType.Normal;

        // Sets the appearance (advantage, disadvantage or normal) through the ref argument while
        // also returning the rate that includes attribute attack and defense bonuses.
        float attributeRelationRate = GetAttributeRelationRate(sourceUnit, targetUnit, ref dat, ref damageArgs);
        d.AppearanceType = dat;
        // The chain bonus stops growing after five chains: a chainCount of 3 gives 1.3, while 8
        // still gives 1.5.
        float chainRate = 1f + Mathf.Min(damageArgs.chainCount, 5) * 0.1f;

        //ダメージブースト
        float ailmentTypeDamageBoostRate = sourceUnit.DamagingStatusEffect.GetAilmentTypeDamageBoostRate(targetUnit);

        //pct_bAllDmg
        float allRate = 1f + (attributeRelationRate - 1f) + (chainRate - 1f) + (ailmentTypeDamageBoostRate - 1f);

        //dmg_Coef
        float dmgCoef = sourceUnit.DamageCoefficient;

        //attDiff
        float defenseRate = targetUnit.CurrentDefenseRate;
        // A defense rate of 1 or higher makes this factor 0; the final Max on the amount still
        // leaves such a hit at 1 damage.
        float defenseDiff = Mathf.Max(1f - defenseRate, 0f);

        //randDmg
        float randomDamage = UnityEngine.Random.Range(0.9f, 1.1f);
        // A non-critical hit keeps criticalRate at 1, so the critical multiply further down leaves
        // its damage unchanged.
        bool isCritical = false;
        float criticalRate = 1f;

        //critProb
        float criticalProbability = ComputeCriticalRate(sourceUnit, targetUnit, param, ref damageArgs);

        // IsHit treats any probability of 1 or more as a certain critical and 0 or less as none,
        // so summed rates outside 0 to 1 are safe to pass.
        if (IsHit(criticalProbability))
        {
            isCritical = true;
            criticalRate = ComputeCriticalDamageRate(sourceUnit, targetUnit, param, ref damageArgs);
        }

        float damage = baseDamage;
        //ダメージ計算
        damage *= dmgRate;
        // Bonuses combine additively through their excess over 1: attribute 1.5, chain 1.2 and
        // boost 1.0 give 1.7, not the 1.8 that multiplying would give.
        damage *= allRate;
        damage *= dmgCoef;
        damage *= defenseDiff;
        damage *= randomDamage;
        // Rounding up before the critical multiplier means the critical scales a whole number; the
        // product is rounded up again when it is stored.
        damage = Mathf.Ceil(damage);
        damage *= criticalRate;

        // Every formula hit deals at least 1, even with zero base damage or a zero defense factor.
        d.Amount = Mathf.Max(Mathf.CeilToInt(damage), 1);
        d.IsCritical = isCritical;
        d.IsDamageMotion = true;

        return d;
    }

    /// <summary>
    /// Base attack plus a percentage boost plus a flat bonus, floored at 1. Example: attack 800,
    /// summed rates 0.25 and flat 50 give 800 + 200 + 50 = 1050.
    /// </summary>
    public static float ComputeBaseAttack(BattleUnit sourceUnit, int chainCount)
    {
        //atk_1
        float attack = (float)sourceUnit.BaseAttack;
        //ativ
        float damageBoost = attack * ComputeBaseAttackAdditionalRate(sourceUnit, chainCount);
        //atfv
        float attackFixedValue = ComputeBaseAttackAdditionalFixedValue(sourceUnit, chainCount);
        //baseDmg
        return Mathf.Max(attack + damageBoost + attackFixedValue, 1f);
    }

    /// <summary>
    /// Sums the common, buff/debuff and chain-dependent attack rates; a negative total lowers the
    /// base attack below BaseAttack.
    /// </summary>
    public static float ComputeBaseAttackAdditionalRate(BattleUnit sourceUnit, int chainCount)
    {
        float commonRate = sourceUnit.CommonStatusEffect.AttackRate;
        float buffRate = sourceUnit.BuffOrDebuff.AttackRate;
        float chainRate = sourceUnit.ChainStatusEffect.GetAttackRate(chainCount);
        return commonRate + buffRate + chainRate;
    }

    /// <summary>
    /// The chain bonus is an int that is widened to float when added to the common value.
    /// </summary>
    public static float ComputeBaseAttackAdditionalFixedValue(BattleUnit sourceUnit, int chainCount)
    {
        float commonValue = sourceUnit.CommonStatusEffect.AttackValue;
        int chainValue = sourceUnit.ChainStatusEffect.GetAttackValue(chainCount);
        return commonValue + chainValue;
    }

    /// <summary>
    /// Returns a probability for IsHit. A successful guard is checked first, so it outranks even a
    /// forced critical. Otherwise the source's rate, the param's extra rate, the combo level's rate
    /// and the chain bonus are added together.
    /// </summary>
    public static float ComputeCriticalRate(BattleUnit sourceUnit, BattleUnit targetUnit, BattleParamKeyMap param, ref DamageArgs args)
    {
        bool guardSuccess = GuardManager.IsGuardResultSuccess(args.guardResult);

        if (guardSuccess == true)
        {
            // ガードが成功したら、強制クリティカルもクリティカルもなし
            return 0.0f;
        }

        // A target ailment that forces criticals makes every unguarded hit critical, whatever the
        // other rates are.
        if (targetUnit.Ailment.HasForceCritical == true) {
            return 1.0f;
        }

        float commonCritRate = sourceUnit.CurrentCriticalRate;
        float addCritRate    = param.AddCriticalRate;
		// The combo level is looked up from the combo count in DamageArgs, which
		// ComputeGuardFrameDamageCore leaves at 0.
		float comboCritRate  = ComboLevelTemplate.GetComboLevel(args.comboCount).CriticalRate;
        float chainAdd		 = sourceUnit.ChainStatusEffect.GetCriticalRate(args.chainCount);

        return commonCritRate + addCritRate + comboCritRate + chainAdd;
    }

    /// <summary>
    /// Returns the critical multiplier: 1 plus the source, param and chain bonuses, e.g. 0.5 + 0.2
    /// + 0 gives 1.7.
    /// </summary>
    public static float ComputeCriticalDamageRate(BattleUnit sourceUnit, BattleUnit targetUnit, BattleParamKeyMap param, ref DamageArgs args)
    {
        float commonCritDmgRate = sourceUnit.CurrentCriticalDamageRate;
        float paramCritDmgRate  = param.CriticalDmgRate;
        float chainCritDmgRate  = sourceUnit.ChainStatusEffect.GetCriticalDmgRate(args.chainCount);

        return 1f + commonCritDmgRate + paramCritDmgRate + chainCritDmgRate;
    }
	
    /// <summary>
    /// attackIndex selects both the damage frame and the attack param, so DamageFrameList and
    /// AttackParamList have to line up for every index used.
    /// </summary>
    public static DamageFrame ComputeNormalAttackDamage(TurnActionCommand command, BattleUnit targetUnit, int attackIndex, ref DamageArgs damageArgs)
    {
        DamageFrame damageFrame = command.DamageFrameList[attackIndex];

        BattleUnit sourceUnit = command.SourceUnit;
        BattleParamKeyMap param = sourceUnit.AttackParamList[attackIndex];

        // May come back as a Miss Damage when the source's miss ailment triggers; in that case
        // only the entry itself is added to the frame.
        Damage damage = ComputeDamages(sourceUnit, targetUnit, param, ref damageArgs);

		damage.IsUseKeyFrameEffect = true;
        damageFrame.AddDamage(damage);
        // Only a hit applies HP loss and follow-up effects and counts toward hitCount and the
        // target's damageHitCount.
        if (damage.IsMiss == false)
        {
            ComputePostDamageParam(command.Snapshot, sourceUnit, damageFrame, damage, param, ref damageArgs);
            damageArgs.hitCount += 1;
            targetUnit.computeData.damageHitCount++;
        }

        // The param's ailment is rolled only after a hit, with the current chain count feeding the
        // hit-rate bonuses.
        if (param.HasAilment() && damage.IsMiss == false)
        {
            Ailment ailment = JudgeAilment(sourceUnit, targetUnit, param, damageArgs.chainCount);
            if (ailment != null)
            {
                targetUnit.RegisterSnapshot(command.Snapshot);
                targetUnit.computeData.AddAilment(sourceUnit, ailment);
                damageFrame.AddDamage(Damage.AilmentHit(targetUnit, ailment));
            }
        }

        return damageFrame;
    }
    #endregion

    #region ステータス効果のダメージ
    /// <summary>
    /// Applies the source's on-damage effects after the HP change: a wait-time delay on the target,
    /// a drain heal for the source, and any rider ailments. Each one adds its own entry to the
    /// frame.
    /// </summary>
    public static void ComputeDamagingStatusEffects(BattleSnapshot snapshot, BattleUnit sourceUnit, DamageFrame damageFrame, Damage mainDamage, ref DamageArgs damageArgs)
    {
        // Without a main damage there is no target to read, so nothing is applied.
        if (mainDamage == null)
        {
            return;
        }

        BattleUnit targetUnit = mainDamage.TargetUnit.Unit;

        // 与ダメージによる防御ダウン、行動遅延
        int computedDelayWaitTime = sourceUnit.DamagingStatusEffect.ComputeDelayWaitTime();

        Damage delayDamage;
        // A computed delay of zero adds neither wait time nor a Delay entry.
        if (computedDelayWaitTime != 0)
        {
            targetUnit.RegisterSnapshot(snapshot);
            targetUnit.WaitTime += computedDelayWaitTime;
            delayDamage = Damage.EffectOnly(targetUnit, EffectType.Delay);
            damageFrame.AddDamage(delayDamage);
        }

        // 与ダメージによる効果
        float healPerDamageRate = sourceUnit.DamagingStatusEffect.ComputeHealPerDamageRate();
        // Example: 250 damage at rate 0.1 heals 25; 3 damage at 0.1 rounds 0.3 up to 1, and the
        // Max keeps the heal at 1 or more.
        if (mainDamage != null && healPerDamageRate > 0)
        {
            int healAmount = Mathf.CeilToInt(mainDamage.Amount * healPerDamageRate);
            healAmount = Mathf.Max(healAmount, 1);

            Damage healDamage = Damage.Heal(sourceUnit, healAmount, EffectType.Cure);
            damageFrame.AddDamage(healDamage);

            sourceUnit.RegisterSnapshot(snapshot);
            // The heal is both recorded in the frame and applied to the source's HP at once.
            sourceUnit.HealHpInServer(sourceUnit, healDamage);
        }

        // 与ダメージによる状態異常＋防御力ダウンによる状態異常付加
        foreach (AilmentHitRate ailmentHitRate in sourceUnit.DamagingStatusEffect.AilmentHitRateList)
        {
            // Each entry is rolled on its own, so a single hit can add several ailments, each with
            // its own rate.
            Ailment ailment = JudgeAilment(sourceUnit, targetUnit, ailmentHitRate.Ailment, ailmentHitRate.Rate, damageArgs.chainCount);
            if (ailment != null)
            {
                targetUnit.computeData.AddAilment(sourceUnit, ailment);
                damageFrame.AddDamage(Damage.AilmentHit(targetUnit, ailment));
            }
        }
    }
	
	/// <summary>
	/// Skill charge for a normal attack: the chain template's base, plus percentage and flat
	/// bonuses from damaging, common and chain effects. Example: base 10, a damaging rate of 0.5
	/// (+5) and a common flat of 2 give 17.
	/// </summary>
	public static int ComputeNormalAttackSkillChargeValue(BattleUnit sourceUnit, int chainCount)
	{
		// チェイン時に増加するスキルチャージ量
		ChainTemplate chainTemplate =  ComboManager.GetChainTemplate(chainCount);

		int skillCharge = chainTemplate.SkillCharge;

		int sum = skillCharge;
		// Percent rounds each term up on its own, so several small rates can each add 1.
		sum += Percent(skillCharge, sourceUnit.DamagingStatusEffect.SkillChargeRate);
	    sum += sourceUnit.DamagingStatusEffect.SkillChargeValue;
	    sum += Percent(skillCharge, sourceUnit.CommonStatusEffect.SkillChargeRate);
	    sum += sourceUnit.CommonStatusEffect.SkillChargeValue;
		sum += Percent(skillCharge, sourceUnit.ChainStatusEffect.GetSkillChargeRate(chainCount));
		sum += sourceUnit.ChainStatusEffect.GetSkillChargeValue(chainCount);
		
		return sum;
	}
    #endregion

    #region ヘルパー
    /// <summary>
    /// Rolls a preset ailment through IsHitAilment, so it can fail on either the hit roll or the
    /// resist roll. It returns null on failure and otherwise the result of ailment.Clone().
    /// </summary>
    public static Ailment JudgeAilment(BattleUnit sourceUnit, BattleUnit targetUnit, Ailment ailment, float hitRate, int chainCount)
    {
        bool ailmentHitResult = IsHitAilment(sourceUnit, targetUnit, ailment.Master, hitRate, chainCount);

        if (ailmentHitResult == false)
        {
            return null;
        }

        return ailment.Clone();
    }

    /// <summary>
    /// Returns null when AilmentId has no master entry. When the param has no AilmentRate key the
    /// ailment lands with no roll at all, so resistance is never checked in that case.
    /// </summary>
    public static Ailment JudgeAilment(BattleUnit sourceUnit, BattleUnit targetUnit, BattleParamKeyMap param, int chainCount)
    {
        if (!SingletonMonoBehaviour<UserService>.Instance.AilmentMasterMap.ContainsKey(param.AilmentId)) 
        {
            return null;
        }

        AilmentMaster ailmentMaster = SingletonMonoBehaviour<UserService>.Instance.AilmentMasterMap[param.AilmentId];
        bool ailmentHitResult = true;
        if (param.ContainsKey(BattleParamKey.AilmentRate))
        {
            ailmentHitResult = IsHitAilment(sourceUnit, targetUnit, ailmentMaster, param.AilmentRate, chainCount);
        }

        if (ailmentHitResult == false)
        {
            return null;
        }

        // The ailment is built from the param, not the master; the master is used only for the hit
        // and resist checks.
        return Ailment.Create(param);
    }

    /// <summary>
    /// Two rolls in sequence: first the base rate plus the source's type-specific hit bonuses,
    /// then, for resistible ailments, the chance returned by ComputeAilmentResistRate.
    /// </summary>
    public static bool IsHitAilment(BattleUnit sourceUnit, BattleUnit targetUnit, AilmentMaster ailment, float baseHitRate, int chainCount = 0)
    {
        // 状態異常命中上昇固定値を計算
        float commonRate = sourceUnit.CommonStatusEffect.GetAilmentTypeHitRate(ailment.Type);
        float chainRate = sourceUnit.ChainStatusEffect.GetAilmentTypeHitRate(ailment.Type, chainCount);
		float add = commonRate + chainRate;

        // 基礎命中率に、状態異常の命中率上昇固定値を足して乱数判定する。
        float hitRate = baseHitRate + add;

        // 命中判定を判定する（判定方法が特殊なので、本体の式は切り出しています）
        if (IsHit(hitRate) == false)
        {
            return false;
        }

        if (ailment.CanResist == true)
        {
            // 状態異常耐性が判定可能であれば、計算を行う
            float ailmentResistRate = ComputeAilmentResistRate(sourceUnit, targetUnit, ailment, sourceUnit.WaitTime, chainCount);

            if (IsHit(ailmentResistRate) == false)
            {
                return false;
            }
        }

        return true;
    }

    public static float ComputeAilmentResistRate(BattleUnit sourceUnit, BattleUnit targetUnit, AilmentMaster ailment, int currentWaitTime, int chainCount)
    {
        return ComputeAilmentResistRate(sourceUnit, targetUnit, ailment.Type, ailment.Series, currentWaitTime, chainCount);
    }

    /// <summary>
    /// Returns the chance that an ailment gets past resistance: clamp(1 − resist, 0, 1) ÷
    /// 2^hitCount. Example: base 0.2 + type 0.1 + series 0 − penetration 0.1 gives resist 0.2 and a
    /// chance of 0.8; with two earlier hits in the series it becomes 0.2.
    /// </summary>
    public static float ComputeAilmentResistRate(BattleUnit sourceUnit, BattleUnit targetUnit, AilmentType ailmentType, AilmentSeries ailmentSeries, int currentWaitTime, int chainCount)
    {
        // 状態異常無効化貫通率の計算

        float commonIgnoreRate = 0f;
		float chainIgnoreRate = 0f;
        // A null source is allowed and simply gives no resistance penetration.
        if (sourceUnit != null)
        {
            commonIgnoreRate = sourceUnit.CommonStatusEffect.GetAilmentTypeResistIgnoreRate(ailmentType);
			chainIgnoreRate = sourceUnit.ChainStatusEffect.GetAilmentTypeResistIgnoreRate(ailmentType, chainCount);
        }
        float currentResistIgnore = commonIgnoreRate + chainIgnoreRate;

        // 状態異常無効化率の計算
        float currentResistRareRate = targetUnit.GetResistAilmentBaseRate(ailmentSeries);
        float commonRate = targetUnit.CommonStatusEffect.GetAilmentTypeResistRate(ailmentType);
        float series = targetUnit.CommonStatusEffect.GetAilmentSeriesResistRate(ailmentSeries);

        float resistRate = currentResistRareRate + commonRate + series - currentResistIgnore;
        int ailmentHitCount = targetUnit.GetAilmentHitCount(ailmentSeries, currentWaitTime);

        // Each earlier hit of the same series halves the chance, so repeated ailments land less
        // and less often.
        float rate = Mathf.Clamp(1 - resistRate, 0f, 1f) / Mathf.Pow(2f, (float)ailmentHitCount);

        return rate;
    }

    /// <summary>
    /// Cures bad statuses and debuffs and removes buffs, each up to its own count, from the target.
    /// A CureAilment entry is added whenever either cure key is present, even if nothing was
    /// removed, but not if the frame already has an entry for this target.
    /// </summary>
    public static void ComputeCureAilments(BattleSnapshot snapshot, DamageFrame damageFrame, BattleUnit sourceUnit, BattleUnit targetUnit, BattleParamKeyMap param)
    {
        if (param.ContainsKey(BattleParamKey.CureBadStatusCount))
        {
            CureAilmentsCore(snapshot, targetUnit, param.CureBadStatusCount, ailment => ailment.IsAilmentEffect);
        }

        if (param.ContainsKey(BattleParamKey.CureDebuffCount))
        {
            CureAilmentsCore(snapshot, targetUnit, param.CureDebuffCount, ailment => ailment.Type == AilmentType.Debuff);
        }

        if (param.ContainsKey(BattleParamKey.CureBadStatusCount) ||
            param.ContainsKey(BattleParamKey.CureDebuffCount))
        {
            if (damageFrame.FindDamage(targetUnit) == null)
            {
                Damage cureAilmentDamage = Damage.CureAilment(targetUnit);
                damageFrame.AddDamage(cureAilmentDamage);
            }
        }

        // The Dispel entry is added whenever the key is present, even if the count was zero or the
        // target had no buffs.
        if (param.ContainsKey(BattleParamKey.RemoveBuffCount))
        {
            CureAilmentsCore(snapshot, targetUnit, param.RemoveBuffCount, ailment => ailment.Type == AilmentType.Buff);
            Damage debuffDamage = Damage.EffectOnly(targetUnit, EffectType.Dispel);
            damageFrame.AddDamage(debuffDamage);
        }
    }

    /// <summary>
    /// Removes up to cureAilmentCount ailments that match, picked at random; a count of 0 or less
    /// removes nothing.
    /// </summary>
    static void CureAilmentsCore(BattleSnapshot snapshot, BattleUnit targetUnit, int cureAilmentCount, Func<Ailment, bool> ailmentSelector)
    {
        if (cureAilmentCount <= 0)
        {
            return;
        }

        // The candidate list is built once. Each pick is removed from both lists so the next
        // random index only reaches ailments that are still present.
        List<Ailment> canCureAilments = targetUnit.AilmentList.Where(ailmentSelector).ToList();
        for (int i = 0; i < cureAilmentCount; ++i)
        {
            if (canCureAilments.Count == 0)
            {
                break;
            }

            // The int overload of Random.Range excludes its maximum, so the index is always valid.
            int removeIndex = UnityEngine.Random.Range(0, canCureAilments.Count);
            targetUnit.RegisterSnapshot(snapshot);
            targetUnit.AilmentList.Remove(canCureAilments[removeIndex]);
            canCureAilments.RemoveAt(removeIndex);
        }
    }

    /// <summary>
    /// Bernoulli roll at 0.01% resolution. Example: 0.12344 becomes a threshold of 1234, so the hit
    /// occurs when the roll in 0..9999 is below 1234, a 12.34% chance.
    /// </summary>
    public static bool IsHit(float hitRate)
    {
        if (hitRate >= 1f)
        {
            return true;
        }

        if (hitRate <= 0f)
        {
            return false;
        }

        int threhold = Mathf.Clamp(Mathf.RoundToInt(hitRate * 10000), 0, 10000);
        if (UnityEngine.Random.Range(0, 10000) < threhold)
        {
            return true;
        }
        return false;
    }
	
	/// <summary>
	/// Fixed wait plus a random 2000 to 4000 (the max is exclusive). Example: speed 50 gives 15000
	/// fixed, so 17000 to 19000.
	/// </summary>
	public static int ComputeNormalActionWaitTime(BattleUnit unit)
	{
		int fixedValue = ComputeFixedWaitTime(unit);
		// ベースの待機時間を計算する
		int baseWaitTime = fixedValue + UnityEngine.Random.Range(2000, 4001);
		
		return Mathf.Max(baseWaitTime, 1);
	}

	/// <summary>
	/// A quick action uses half the fixed wait with no random part, by integer division: speed 50
	/// gives 7500.
	/// </summary>
	public static int ComputeQuickActionWaitTime(BattleUnit unit)
	{
		int fixedValue = ComputeFixedWaitTime(unit) / 2;
		
		return Mathf.Max(fixedValue, 1);
	}

    /// <summary>
    /// Example: speed 150 gives 20000 − 15000 = 5000. A speed of 200 or more would reach 0 or less
    /// and is floored at 1.
    /// </summary>
    public static int ComputeFixedWaitTime(BattleUnit unit)
    {
        // 待機時間を計算する
        return Mathf.Max(20000 - unit.CurrentSpeed * WAIT_TIME_SCALE, 1);
    }

    /// <summary>
    /// The reduction is applied after the random roll, and the result is floored at 1 again.
    /// </summary>
    public static int ComputeWaitTime(BattleUnit unit, int reduceValue)
    {
        // ベースの待機時間を計算する
        int baseWaitTime = ComputeNormalActionWaitTime(unit) - reduceValue;
        return Mathf.Max(baseWaitTime, 1);
    }

    /// <summary>
    /// true selects the shorter, non-random quick-action wait; false selects the normal randomized
    /// wait.
    /// </summary>
    public static int ComputeWaitTime(BattleUnit unit, bool isWaitAction)
    {
        if (isWaitAction == true)
        {
            return ComputeQuickActionWaitTime(unit);
        }

        return ComputeNormalActionWaitTime(unit);
    }
    #endregion

    #region スキル効果のダメージ
    /// <summary>
    /// Same pipeline as a normal attack, but without the frame handling; the caller gets the raw
    /// Damage, which can be a Miss.
    /// </summary>
    public static Damage ComputeSkillDamage(
        BattleUnit unit,
        BattleUnit targetUnit,
        BattleParamKeyMap param,
        ref DamageArgs damageArgs)
    {
        Damage damage = ComputeDamages(unit, targetUnit, param, ref damageArgs);
		damage.IsUseKeyFrameEffect = true;
        return damage;
    }

    /// <summary>
    /// Adds the flat value onto the damage built so far, or starts a new NormalDamage when none
    /// exists yet, so it stacks with the formula damage.
    /// </summary>
    public static Damage ComputeFixedDamage(BattleUnit sourceUnit, BattleUnit targetUnit, BattleParamKeyMap param, Damage damage)
    {
        damage = damage ?? Damage.NormalDamage(targetUnit);
        damage.Amount += param.DmgFixedValue;
        return damage;
    }

    /// <summary>
    /// Percentage of the target's current HP, rounded up and capped by DmgLimit. Example: 5000 HP
    /// at 0.1 gives 500, and a limit of 300 lowers it to 300.
    /// </summary>
    public static Damage ComputeDamagePerTargetCurrent(BattleUnit sourceUnit, BattleUnit targetUnit, BattleParamKeyMap param, Damage damage)
    {
        float rate = param.DmgPerTargetCurrent;
        int computeValue = Mathf.CeilToInt(targetUnit.CurrentHp * rate);
        computeValue = Mathf.Min(computeValue, param.DmgLimit);
        damage = damage ?? Damage.NormalDamage(targetUnit);
        damage.Amount += computeValue;
        return damage;
    }

    /// <summary>
    /// Same as the current-HP version but based on the target's maximum HP.
    /// </summary>
    public static Damage ComputeDamagePerTargetMax(BattleUnit sourceUnit, BattleUnit targetUnit, BattleParamKeyMap param, Damage damage)
    {
        float rate = param.DmgPerTargetMax;
        int computeValue = Mathf.CeilToInt(targetUnit.CurrentMaxHp * rate);
        computeValue = Mathf.Min(computeValue, param.DmgLimit);
        damage = damage ?? Damage.NormalDamage(targetUnit);
        damage.Amount += computeValue;
        return damage;
    }

    /// <summary>
    /// Based on the source's current HP, while the damage still lands on the target.
    /// </summary>
    public static Damage ComputeDamagePerSelfCurrent(BattleUnit sourceUnit, BattleUnit targetUnit, BattleParamKeyMap param, Damage damage)
    {
        float rate = param.DmgPerSelfCurrent;
        int computeValue = Mathf.CeilToInt(sourceUnit.CurrentHp * rate);
        computeValue = Mathf.Min(computeValue, param.DmgLimit);
        damage = damage ?? Damage.NormalDamage(targetUnit);
        damage.Amount += computeValue;
        return damage;
    }

    /// <summary>
    /// Based on the source's maximum HP, capped by DmgLimit like the other percentage additions.
    /// </summary>
    public static Damage ComputeDamagePerSelfMax(BattleUnit sourceUnit, BattleUnit targetUnit, BattleParamKeyMap param, Damage damage)
    {
        float rate = param.DmgPerSelfMax;
        int computeValue = Mathf.CeilToInt(sourceUnit.CurrentMaxHp * rate);
        computeValue = Mathf.Min(computeValue, param.DmgLimit);
        damage = damage ?? Damage.NormalDamage(targetUnit);
        damage.Amount += computeValue;
        return damage;

    }

    /// <summary>
    /// The heal amount is derived from the source's attack and applied to the target.
    /// </summary>
    public static Damage ComputeHealDamage(BattleUnit sourceUnit, BattleUnit targetUnit, BattleParamKeyMap param)
    {
        int value = ComputeHealAmount(sourceUnit, targetUnit, param.HealRate);
        return Damage.Heal(targetUnit, value, EffectType.Cure);
    }

    /// <summary>
    /// Example: attack 1000, rate 0.5, boost 1.0, coefficient 1 and random 1.0 give 500. The result
    /// is always at least 1.
    /// </summary>
    public static int ComputeHealAmount(BattleUnit sourceUnit, BattleUnit targetUnit, float healRate)
    {
        float attack = sourceUnit.CurrentAttack;
        float randomRate = UnityEngine.Random.Range(0.9f, 1.1f);
        float healBoostRate = ComputeHealBoostRate(targetUnit);
        //回復量 = 攻撃力 × 回復倍率 × スキル固有の攻撃倍率 × スキル固有の回復倍率 × 乱数 (× 回復量UP)
        float healvalue = attack * healRate;
        healvalue *= healBoostRate;
        healvalue *= sourceUnit.DamageCoefficient;
        healvalue *= randomRate;

        return Mathf.Max(Mathf.CeilToInt(healvalue), 1);
    }


    /// <summary>
    /// Caps the heal with the param's DmgLimit.
    /// </summary>
    public static Damage ComputeHealPerMax(BattleUnit targetUnit, BattleParamKeyMap param)
    {
        int healvalue = ComputeHealPerMaxAmount(targetUnit, param.HealPerMax, param.DmgLimit);
        Damage healDamage = Damage.Heal(targetUnit, healvalue, EffectType.Cure);
        return healDamage;
    }
    
    /// <summary>
    /// No cap: the limit falls back to int.MaxValue.
    /// </summary>
    public static Damage ComputeHealPerMax(BattleUnit targetUnit, float healPerMax)
    {
        int healvalue = ComputeHealPerMaxAmount(targetUnit, healPerMax);
        Damage healDamage = Damage.Heal(targetUnit, healvalue, EffectType.Cure);
        return healDamage;
    }
    
    /// <summary>
    /// Example: 8000 max HP × 0.25 × a 1.2 boost gives 2400. Clamp keeps the result between 1 and
    /// the limit.
    /// </summary>
    public static int ComputeHealPerMaxAmount(BattleUnit targetUnit, float healPerMax, int healPerMaxLimit=int.MaxValue)
    {
        float healBoostRate = ComputeHealBoostRate(targetUnit);
        int healvalue = Mathf.CeilToInt(targetUnit.CurrentMaxHp * healPerMax * healBoostRate);
        
        return Mathf.Clamp(healvalue, 1, healPerMaxLimit);
    }

    /// <summary>
    /// Rounds up, caps at DmgLimit, and has no floor of 1, so a very small rate can heal 0.
    /// ComputePostDamageParam passes the attacker here.
    /// </summary>
    public static Damage ComputeHealPerDamage(BattleUnit targetUnit, BattleParamKeyMap param, int damageAmount)
    {
        int healvalue = Mathf.CeilToInt(damageAmount * param.HealPerDmg);
        healvalue = Mathf.Min(healvalue, param.DmgLimit);

        Damage healDamage = Damage.Heal(targetUnit, healvalue, EffectType.Cure);
        return healDamage;
    }

    /// <summary>
    /// The party and common boosts are added to 1 and floored at 0, so a combined boost of −1.5
    /// gives a multiplier of 0.
    /// </summary>
    public static float ComputeHealBoostRate(BattleUnit targetUnit)
    {
        float boostrate = GetHealBoostRate(targetUnit);
        return Mathf.Max(1f + boostrate, 0f); // 現在は1で固定(設計時の要調整ポイント)
    }

    public static float GetHealBoostRate(BattleUnit targetUnit)
    {
        float partyHealBoostRate = GetPartyHealBoostRate(targetUnit);
        float commonHealBoostRate = targetUnit.CommonStatusEffect.HealBoostRate;
        return partyHealBoostRate + commonHealBoostRate;
    }

    /// <summary>
    /// Reads the attribute heal boost from the field effect of the target's own allied party, keyed
    /// by the target's attribute.
    /// </summary>
    public static float GetPartyHealBoostRate(BattleUnit targetUnit)
    {
        Unit.Attribute.TypeName attribute = targetUnit.Attr.Type;
        BattleParty party = targetUnit.GetAllyParty();
        FieldStatusEffect allyFieldEffect = party.FieldStatusEffect;

        float healBoostRate = allyFieldEffect.GetAttributeHealBoostRate(attribute);
        return healBoostRate;
    }


    /// <summary>
    /// Order: a miss roll that returns early, then formula damage, then each flat or percentage
    /// addition stacked onto it. Returns null when the param has none of the damage keys.
    /// </summary>
    public static Damage ComputeDamages(
        BattleUnit sourceUnit,
        BattleUnit targetUnit,
        BattleParamKeyMap param,
        ref DamageArgs damageArgs)
    {
        Damage damage = null;
        float attackMissRate = 0f;
        // The miss chance comes from an ailment on the attacker; when it triggers, no damage key
        // is evaluated.
        if (sourceUnit.Ailment.HasAttackMissRate == true)
        {
            attackMissRate = sourceUnit.Ailment.AttackMissRate;
            if (IsHit(attackMissRate) == true)
            {
                return Damage.Miss(targetUnit);
            }
        }
        // The formula damage comes first so the later additions add to its amount instead of
        // replacing it.
        if (param.ContainsKey(BattleParamKey.DmgRate))
        {
            damage = ComputeDamage(sourceUnit, targetUnit, param, ref damageArgs);
        }
        //----fixed----
        if (param.ContainsKey(BattleParamKey.DmgFixedValue))
        {
            damage = ComputeFixedDamage(sourceUnit, targetUnit, param, damage);
        }
        //----rate----
        if (param.ContainsKey(BattleParamKey.DmgPerSelfCurrent))
        {
            damage = ComputeDamagePerSelfCurrent(sourceUnit, targetUnit, param, damage);
        }
        if (param.ContainsKey(BattleParamKey.DmgPerSelfMax))
        {
            damage = ComputeDamagePerSelfMax(sourceUnit, targetUnit, param, damage);
        }
        if (param.ContainsKey(BattleParamKey.DmgPerTargetCurrent))
        {
            damage = ComputeDamagePerTargetCurrent(sourceUnit, targetUnit, param, damage);
        }
        if (param.ContainsKey(BattleParamKey.DmgPerTargetMax))
        {
            damage = ComputeDamagePerTargetMax(sourceUnit, targetUnit, param, damage);
        }
        return damage;
    }

    #endregion

    #region ガード時のダメージ、状態異常
    /// <summary>
    /// Resolves a hit against a guarding target: reduced damage first, then a HealPerMax heal, the
    /// param's ailment and cures. Each result goes into the frame.
    /// </summary>
    public static void ComputeGuardFrameDamage(
        BattleSnapshot snapshot,
        DamageFrame damageFrame,
        BattleUnit sourceUnit,
        BattleUnit targetUnit,
        BattleParamKeyMap param,
        GuardResult guardResult)
    {
        Damage damage = ComputeGuardFrameDamageCore(snapshot, damageFrame, sourceUnit, targetUnit, param, guardResult);

        if (param.ContainsKey(BattleParamKey.HealPerMax))
        {
            Damage healDamage = ComputeHealPerMax(targetUnit, param);
            damageFrame.AddDamage(healDamage);

            targetUnit.RegisterSnapshot(snapshot);
            targetUnit.HealHpInServer(sourceUnit, healDamage);
        }

        // The ailment still applies when the param has no damage (null), but not after a miss or a
        // guard that cut the damage to 0. It is rolled with a chain count of 0.
        if (param.HasAilment() && CheckAilmentWithDamge(damage))
        {
            Ailment ailment = JudgeAilment(sourceUnit, targetUnit, param, 0);
            if (ailment != null)
            {
                targetUnit.RegisterSnapshot(snapshot);
                targetUnit.computeData.AddAilment(sourceUnit, ailment);
                damageFrame.AddDamage(Damage.AilmentHit(targetUnit, ailment));
            }
        }

        // Cures and dispels run last, after any ailment from this same param was added.
        ComputeCureAilments(snapshot, damageFrame, sourceUnit, targetUnit, param);
    }

    /// <summary>
    /// Computes the guarded damage and its side effects: cut, post-damage effects, guard heal,
    /// reflect, Wt reduction and SP change. Returns null when there is no damage and returns a miss
    /// without applying any of these.
    /// </summary>
    public static Damage ComputeGuardFrameDamageCore(
        BattleSnapshot snapshot,
        DamageFrame damageFrame,
        BattleUnit sourceUnit,
        BattleUnit targetUnit,
        BattleParamKeyMap param,
        GuardResult guardResult)
    {
        if (param.HasDamage() == false)
        {
            return null;
        }

        // The cut rate comes from the regulation for this guard result plus the target's guard
        // boost; it can exceed 1 until it is clamped below.
        float guardDamageCutRate = ComputeGuardDamageCutRate(sourceUnit, targetUnit, guardResult);

        // A fresh context with zero combo and chain, so only the guard result affects the critical
        // roll.
        DamageArgs damageArgs = DamageArgs.Default;
        damageArgs.guardResult = guardResult;
        Damage damage = ComputeDamages(sourceUnit, targetUnit, param, ref damageArgs);
        if (damage == null)
        {
            return null;
        }

        if (damage.IsMiss == true)
        {
            damageFrame.AddDamage(damage);
            return damage;
        }

        int noCutDamage = damage.Amount;
        // Example: 1000 damage with a cut of 0.7 leaves 300, so cutDamage below is 700. Clamping
        // stops a cut above 1 from producing negative damage.
        float rate = Mathf.Clamp(1f - guardDamageCutRate, 0f, 1f);
        damage.Amount = Mathf.CeilToInt(damage.Amount * rate);
        damage.IsGuard = true;
        damageFrame.HasDamage = true;
        damageFrame.AddDamage(damage);
        // Post-damage effects such as drain and SP loss use the reduced amount.
        ComputePostDamageParam(snapshot, sourceUnit, damageFrame, damage, param, ref damageArgs);

        int cutDamage = Mathf.Max(noCutDamage - damage.Amount, 0);

        bool isGuardSuccess = GuardManager.IsGuardResultSuccess(guardResult);

        // The heal is based on the damage that was cut: 700 × 0.2 gives 140, then it is clamped
        // between 1 and the guard heal limit. It only happens if the target survived.
        if (isGuardSuccess && targetUnit.CurrentHp > 0 && targetUnit.GuardStatusEffect.HasGuardHeal)
        {
            int healHp = Mathf.CeilToInt(cutDamage * targetUnit.GuardStatusEffect.GuardHealRate);
            healHp = Mathf.Clamp(healHp, 1, targetUnit.GuardStatusEffect.GuardHealLimit);
            Damage healDamage = Damage.Heal(targetUnit, healHp, EffectType.Cure);
            damageFrame.AddDamage(healDamage);

            targetUnit.RegisterSnapshot(snapshot);
            targetUnit.HealHpInServer(null, healDamage);
        }

        // Reflect does not require the target to survive. It hits the source with an
        // EnduranceDamage of at least 1, capped by the reflect limit.
        if (isGuardSuccess && targetUnit.GuardStatusEffect.HasGuardReflect)
        {
            int reflectHp = Mathf.CeilToInt(cutDamage * targetUnit.GuardStatusEffect.GuardReflectRate);
            reflectHp = Mathf.Clamp(reflectHp, 1, targetUnit.GuardStatusEffect.GuardReflectLimit);
            Damage reflectDamage = Damage.EnduranceDamage(sourceUnit);
            reflectDamage.Amount = reflectHp;

            sourceUnit.RegisterSnapshot(snapshot);
            sourceUnit.DamageHpInServer(null, reflectDamage, false);

            damageFrame.AddDamage(reflectDamage);
        }

        // 受けたWt短縮を最後に処理する
        // もし短縮効果で戦闘不能になると、単BIGなどで敵が行動した時に行動順の処理がおかしくなる可能性があります
        if (isGuardSuccess && targetUnit.CurrentHp > 0)
        {
            // CutWtValue is in Wt units and is scaled by WAIT_TIME_SCALE before being subtracted.
            targetUnit.WaitTime -= targetUnit.GuardStatusEffect.CutWtValue * BattleUtil.WAIT_TIME_SCALE;
        }

        // The SP change depends on the guard result and applies to every non-missed guarded hit,
        // whether the guard succeeded or not.
        int changeValue = GuardRegulation.GetSkillChargeValue(guardResult, targetUnit);
        targetUnit.computeData.IncreaseSp(changeValue);

        return damage;
    }

    /// <summary>
    /// Order per hit: HP loss, a param delay, the attacker's drain heal, SP damage, the attacker's
    /// on-damage effects, then one decrement of the target's defense counter.
    /// </summary>
    public static void ComputePostDamageParam(BattleSnapshot snapshot, BattleUnit sourceUnit, DamageFrame damageFrame, Damage damage, BattleParamKeyMap param, ref DamageArgs damageArgs)
    {
        BattleUnit targetUnit = damage.TargetUnit.Unit;

        targetUnit.RegisterSnapshot(snapshot);
        targetUnit.DamageHpInServer(sourceUnit, damage, false);

        if (param.ContainsKey(BattleParamKey.DelayWtValue))
        {
            targetUnit.RegisterSnapshot(snapshot);
            targetUnit.WaitTime += param.DelayWtValue * BattleUtil.WAIT_TIME_SCALE;
            Damage delayDamage = Damage.EffectOnly(targetUnit, EffectType.Delay);
            damageFrame.AddDamage(delayDamage);
        }

        if (param.ContainsKey(BattleParamKey.HealPerDmg))
        {
            // The drain heal goes to the source and is based on the final amount after any guard
            // cut.
            Damage healDamage = ComputeHealPerDamage(sourceUnit, param, damage.Amount);
            damageFrame.AddDamage(healDamage);

            sourceUnit.RegisterSnapshot(snapshot);
            sourceUnit.HealHpInServer(sourceUnit, healDamage);
        }

        ComputeSpDamages(snapshot, sourceUnit, targetUnit, damageFrame, damage, param);
        ComputeDamagingStatusEffects(snapshot, sourceUnit, damageFrame, damage, ref damageArgs);
        targetUnit.Ailment.DecrementDefenseCount();
    }

    /// <summary>
    /// Adds the flat and max-SP-percentage values together; only a positive total lowers SP and
    /// adds a SkillDown entry.
    /// </summary>
    public static void ComputeSpDamages(BattleSnapshot snapshot, BattleUnit sourceUnit, BattleUnit targetUnit, DamageFrame damageFrame, Damage damage, BattleParamKeyMap param)
    {
        int totalSpDamage = 0;
        if (param.ContainsKey(BattleParamKey.SpDmgFixedValue))
        {
            totalSpDamage += param.SpDmgFixedValue;
        }
        if (param.ContainsKey(BattleParamKey.SpDmgPerTargetMax))
        {
            totalSpDamage += Mathf.CeilToInt(targetUnit.CurrentMaxSp * param.SpDmgPerTargetMax);
        }

        if (totalSpDamage > 0)
        {
            targetUnit.computeData.DecreaseSp(totalSpDamage);

            Damage spDamage = Damage.EffectOnly(targetUnit, EffectType.SkillDown);
            damageFrame.AddDamage(spDamage);
        }
    }

    /// <summary>
    /// Returns the raw cut rate; the caller clamps 1 minus this rate to the range 0 to 1.
    /// </summary>
    public static float ComputeGuardDamageCutRate(BattleUnit sourceUnit, BattleUnit targetUnit, GuardResult guardResult)
    {
        float baseRate = Battle.Instance.Regulation.GetGuardDamageCutRate(guardResult);

        baseRate += targetUnit.GuardStatusEffect.GuardBoostRate;

        return baseRate;
    }

    /// <summary>
    /// Decides whether a param's ailment may follow its damage: no damage part allows it, while a
    /// miss or a guard reduced to 0 damage does not.
    /// </summary>
    public static bool CheckAilmentWithDamge(Damage damage)
    {
        // Miss
        //  状態異常を付加しない（そもそも命中している場合BUG）
        //
        // Guard Damage=0 (Reflect Only)
        //  状態異常を付加しない

        if (damage == null)
        {
            return true;
        }

        if (damage.IsMiss == true)
        {
            return false;
        }

        if (damage.IsGuard == true && damage.Amount == 0)
        {
            return false;
        }

        return true;
    }
    #endregion

    /// <summary>
    /// The appearance type comes only from the base attribute relation, but the returned rate also
    /// includes the source's attack and the target's defense bonuses. It is floored at 0.
    /// </summary>
    public static float GetAttributeRelationRate(BattleUnit sourceUnit, BattleUnit targetUnit,ref DamageAppearanceType appearanceType, ref DamageArgs damageArgs)
    {
        Unit.Attribute sourceAttr = sourceUnit.Attr;
        Unit.Attribute targetAttr = targetUnit.Attr;
        float allRate = sourceUnit.Attr.GetRelationRate(targetAttr, targetUnit.JobType);
        float totalRate = allRate;
        totalRate += sourceUnit.CommonStatusEffect.GetAttributeTypeAttackRate(targetAttr.Type);
		totalRate += sourceUnit.ChainStatusEffect.GetAttributeTypeAttackRate(targetAttr.Type,damageArgs.chainCount);
        totalRate -= targetUnit.CommonStatusEffect.GetAttributeTypeDefenseRate(sourceAttr.Type);

        // Epsilon makes a relation of exactly 1 count as Normal despite float error.
        if (allRate > 1f + Mathf.Epsilon)
        {
            appearanceType = DamageAppearanceType.Advantage;
        }
        else if (allRate < 1f - Mathf.Epsilon)
        {
            appearanceType = DamageAppearanceType.Disadvantage;
        }
        else
        {
            appearanceType = DamageAppearanceType.Normal;
        }

        return Mathf.Max(totalRate, 0f);
    }
	
	/// <summary>
	/// A rate close to zero returns 0. Otherwise the result rounds up, so 10 × 0.05 = 0.5 becomes
	/// 1.
	/// </summary>
	public static int Percent(int amount, float rate)
	{
		if (Mathf.Approximately(rate, 0f) == true)
		{
			return 0;
		}

		return Mathf.CeilToInt(amount * rate);
	}
}
