using System.Collections.Generic;
using static Unit.Attribute;

/// <summary>
/// フィールド効果の個別コンテンツを保存するクラス.
/// </summary>
public sealed class FieldStatusEffectContent : StatusEffectContent
{
    public SphereIncidenceUpRate sphereIncidenceUpRate;
    public AttributeHealBoostRate attributeHealBoostRate;

    public FieldStatusEffectContent()
        : base()
    {
    }

    public FieldStatusEffectContent(BattleUnit unit, IUnitAbilityEffect ability)
    {
        Unit = unit;
        Name = ability.StatusEffectName;
        IconPath = SpritePath.Empty;
        TargetType = ability.TargetType;
        ParamMap = ability.ParamMap;
        Initialize(ParamMap);
    }

    protected override void OnInitialize(BattleParamKeyMap param)
    {
        // 生存していない場合はフィールド効果無し
        AddCondition(IsUnitAlive);

        if (param.ContainsKey(BattleParamKey.SphereIncidenceUpRate))
        {
            sphereIncidenceUpRate = new SphereIncidenceUpRate(param);
        }

        if (param.ContainsKey(BattleParamKey.TargetAttributeId))
        {
            attributeHealBoostRate = new AttributeHealBoostRate(param);
        }
    }

    //  生存しているか
    public bool IsUnitAlive()
    {
        return Unit.IsLive;
    }
}

/// <summary>
/// フィールド効果.
/// </summary>
public sealed class FieldStatusEffect : StatusEffectSummary<FieldStatusEffectContent>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="FieldStatusEffect"/> class.
    /// </summary>
    public FieldStatusEffect()
    {
        SphereIncidenceUpRateMap = new Dictionary<SphereType, float>();
        AttributeHealBoostRateMap = new Dictionary<TypeName, float>();
        Initialize();
    }

    /// <summary>
    /// Gets the type of the sphere incidence up rate map.
    /// </summary>
    /// <value>The type of the sphere incidence up rate map.</value>
    public Dictionary<SphereType, float> SphereIncidenceUpRateMap { get; private set; }

    /// <summary>
    /// Gets the attribute heal boost rate map.
    /// </summary>
    /// <value>The attribute heal boost rate map.</value>
    public Dictionary<TypeName, float> AttributeHealBoostRateMap { get; private set; }

    public override void Initialize()
    {
        SphereIncidenceUpRateMap.Clear();
        AttributeHealBoostRateMap.Clear();
    }

    public override void Aggregate(List<FieldStatusEffectContent> statusEffects)
    {
        for (var i = 0; i < statusEffects.Count; i++)
        {
            var se = statusEffects[i];
            MergeTypeRateMap(SphereIncidenceUpRateMap, se.sphereIncidenceUpRate);
            MergeTypeRateMap(AttributeHealBoostRateMap, se.attributeHealBoostRate);
        }
    }

    /// <summary>
    /// 指定のスフィア発生率up倍率取得.
    /// </summary>
    /// <returns>The sphere incidence up rate.</returns>
    /// <param name="type">Type.</param>
    public float GetSphereIncidenceUpRate(SphereType type)
    {
        if (SphereIncidenceUpRateMap.ContainsKey(type))
        {
            return SphereIncidenceUpRateMap[type];
        }
        return 0.0f;
    }

    /// <summary>
    /// 指定の回復属性効果きかせ倍率取得.
    /// </summary>
    /// <returns>The attribute heal boost rate.</returns>
    /// <param name="type">Type.</param>
    public float GetAttributeHealBoostRate(TypeName type)
    {
        if (AttributeHealBoostRateMap.ContainsKey(type))
        {
            return AttributeHealBoostRateMap[type];
        }
        return 0.0f;
    }
}
