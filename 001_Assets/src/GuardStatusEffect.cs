using System.Collections.Generic;

/// <summary>
/// ガード時のバフ.
/// 攻撃を受けてダメージが発生するとき、ダメージが発生するより前に処理するもの. 反撃/回復モードを変える等.
/// </summary>
public sealed class GuardStatusEffectContent : StatusEffectContent
{
    public float guardBoostRate;
    public float guardHealRate;
    public int guardHealLimit;
    public float guardReflectRate;
    public int guardReflectLimit;
    public int cutWtValue;
    public int spChargeValue;

    public GuardStatusEffectContent()
        : base()
    {
    }

    public GuardStatusEffectContent(BattleUnit unit, IUnitAbilityEffect ability)
    {
        Unit = unit;
        Name = ability.StatusEffectName;
        IconPath = ability.StatusEffectIconPath;
        ParamMap = ability.ParamMap;
        Initialize(ParamMap);
    }

    protected override void OnInitialize(BattleParamKeyMap param)
    {
        guardBoostRate = param.GuardBoostRate;
        cutWtValue = param.GuardCutWtValue;
        spChargeValue = param.GuardGainSkillptValue;
        // The heal rate and limit are set only when the key is present. Otherwise both stay 0.
        if (param.ContainsKey(BattleParamKey.GuardHealRate))
        {
            guardHealRate = param.GuardHealRate;
            // The heal and reflect limits are both read from the same DmgLimit key.
            guardHealLimit = param.DmgLimit;
        }

        if (param.ContainsKey(BattleParamKey.GuardReflectRate))
        {
            guardReflectRate = param.GuardReflectRate;
            guardReflectLimit = param.DmgLimit;
        }
    }
}

/// <summary>
/// ガード時のバフ集計.
/// </summary>
public sealed class GuardStatusEffect : StatusEffectSummary<GuardStatusEffectContent>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="GuardStatusEffect"/> class.
    /// </summary>
    public GuardStatusEffect()
    {
        Initialize();
    }

    /// <summary>
    /// Gets the guard boost rate.
    /// </summary>
    /// <value>The guard boost rate.</value>
    public float GuardBoostRate { get; private set; }

    /// <summary>
    /// Gets the guard heal rate.
    /// ガードした場合に0以上の数字を設定しておくとガードし続ける限り回復し続ける.
    /// </summary>
    /// <value>The guard heal rate.</value>
    public float GuardHealRate { get; private set; }

    /// <summary>
    /// Gets the guard heal limit.
    /// </summary>
    /// <value>The guard heal limit.</value>
    public int GuardHealLimit { get; private set; }

    /// <summary>
    /// Gets the guard reflect rate.
    /// ガードした場合に受けたダメージ割合を攻撃してきたユニットにお返しし続ける.
    /// </summary>
    /// <value>The guard reflect rate.</value>
    public float GuardReflectRate { get; private set; }

    /// <summary>
    /// Gets the guard reflect limit.
    /// </summary>
    /// <value>The guard reflect limit.</value>
    public int GuardReflectLimit { get; private set; }

    /// <summary>
    /// Gets the cut wt value.
    /// </summary>
    /// <value>The cut wt value.</value>
    public int CutWtValue { get; private set; }

    /// <summary>
    /// SPゲージ増加量を取得.
    /// </summary>
    public int SpChargeValue { get; private set; }

    /// <summary>
    /// 各パラメータをクリア.
    /// </summary>
    public override void Initialize()
    {
        GuardBoostRate = 0.0f;
        GuardHealRate = 0.0f;
        // int.MaxValue marks a limit as not yet set. CompareDmgLimit treats it that way.
        GuardHealLimit = int.MaxValue;
        GuardReflectRate = 0.0f;
        GuardReflectLimit = int.MaxValue;
        CutWtValue = 0;
        SpChargeValue = 0;
    }

    public override void Aggregate(List<GuardStatusEffectContent> statusEffects)
    {
        for (var i = 0; i < statusEffects.Count; i++)
        {
            var se = statusEffects[i];
            // Rates and values add up across all active guard effects.
            GuardBoostRate += se.guardBoostRate;
            CutWtValue += se.cutWtValue;
            SpChargeValue += se.spChargeValue;

            GuardHealRate += se.guardHealRate;
            GuardHealLimit = CompareDmgLimit(GuardHealLimit, se.guardHealLimit);
            GuardReflectRate += se.guardReflectRate;
            GuardReflectLimit = CompareDmgLimit(GuardReflectLimit, se.guardReflectLimit);
        }
    }

    /// <summary>
    /// ガード回復ができるか.
    /// </summary>
    /// <value><c>true</c> if has guard heal; otherwise, <c>false</c>.</value>
    public bool HasGuardHeal
    {
        get
        {
            // True only for a positive total rate, so a zero or negative sum disables guard heal.
            return GuardHealRate > 0.0f;
        }
    }

    /// <summary>
    /// ガード反撃ができるか.
    /// </summary>
    /// <value><c>true</c> if has guard reflect; otherwise, <c>false</c>.</value>
    public bool HasGuardReflect
    {
        get
        {
            return GuardReflectRate > 0.0f;
        }
    }

    /// <summary>
    /// int.MaxValue on either side yields the other value. Otherwise the larger limit wins. For
    /// example, (MaxValue, 300) gives 300, and (300, 500) gives 500.
    /// </summary>
    private static int CompareDmgLimit(int a, int b)
    {
        if (a == int.MaxValue)
        {
            return b;
        }
        if (b == int.MaxValue)
        {
            return a;
        }
        return a >= b ? a : b;
    }
}
