/*
 * Collects the effects a unit gains when it defeats an enemy. Each content reads a max-HP heal
 * share and an optional ailment from its ability's parameter map. The summary adds up the heal
 * shares and gathers the ailments, counting only the contents that are currently active.
 */
using System.Collections.Generic;

/// <summary>
/// 敵ユニットを倒した時のバフ.
/// </summary>
public sealed class KillingStatusEffectContent : StatusEffectContent
{
    public float healPerMaxHp;
    public Ailment ailment;

    public KillingStatusEffectContent()
        : base()
    {
    }

    public KillingStatusEffectContent(BattleUnit unit, IUnitAbilityEffect ability)
    {
        Unit = unit;
        Name = ability.StatusEffectName;
        IconPath = ability.StatusEffectIconPath;
        ParamMap = ability.ParamMap;
        Initialize(ParamMap);
    }

    /// <summary>
    /// When a key is absent, healPerMaxHp stays 0 and ailment stays null, so the content adds
    /// nothing during aggregation.
    /// </summary>
    protected override void OnInitialize(BattleParamKeyMap param)
    {
        if (param.ContainsKey(BattleParamKey.HealPerMax))
        {
            healPerMaxHp = param.HealPerMax;
        }
        if (param.ContainsKey(BattleParamKey.AilmentId))
        {
            ailment = Ailment.Create(param.AilmentId, param);
        }
    }
}

/// <summary>
/// 敵ユニットを倒した時のバフ集計.
/// </summary>
public sealed class KillingStatusEffect : StatusEffectSummary<KillingStatusEffectContent>
{
    public KillingStatusEffect()
        : base()
    {
        AilmentList = new List<Ailment>();
        Initialize();
    }

    /// <summary>
    /// 撃破時の最大体力割合回復.
    /// </summary>
    public float HealPerMaxHp { get; private set; }

    /// <summary>
    /// 撃破時に与える状態異常.
    /// </summary>
    public List<Ailment> AilmentList { get; private set; }

    public override void Initialize()
    {
        HealPerMaxHp = 0;
        AilmentList.Clear();
    }

    /// <summary>
    /// AggregateCache in the base class calls Initialize just before this, so the totals start from
    /// 0 and an empty list. For example, active contents holding 0.1 and 0.05 give a HealPerMaxHp
    /// of 0.15. Null ailments are skipped, and the list holds each content's own Ailment instance.
    /// </summary>
    public override void Aggregate(List<KillingStatusEffectContent> statusEffects)
    {
        for (var i = 0; i < statusEffects.Count; i++)
        {
            var se = statusEffects[i];
            HealPerMaxHp += se.healPerMaxHp;
            if (se.ailment != null)
            {
                AilmentList.Add(se.ailment);
            }
        }
    }
}
