/// <summary>
/// Pairs a key (ailment type, ailment series, sphere type or attribute) with a float rate read from
/// a BattleParamKeyMap. The static factories return null when the parameter they check is absent,
/// so callers must test the result. The classes that read the map in their own constructors do so
/// without any key check and set Key and Value after construction.
/// </summary>
public class AilmentTypeRate : KeyRatePair<AilmentType>
{
    protected AilmentTypeRate(AilmentType type, float rate) : base(type, rate)
    {
    }

    public static AilmentTypeRate AilmentTypeHitRate(BattleParamKeyMap param)
    {
        // The type always comes from TargetAilmentType, while the presence check is on the rate
        // key.
        if (param.ContainsKey(BattleParamKey.BuffAilmentRate)) {
            var type = (AilmentType)param.TargetAilmentType;
            float rate = param.BuffAilmentRate;
            return new AilmentTypeRate(type, rate);
        }

        return null;
    }

    public static AilmentTypeRate AilmentTypeResistIgnoreRate(BattleParamKeyMap param)
    {
        if (param.ContainsKey(BattleParamKey.DebuffAilmentResistRate)) {
            var type = (AilmentType)param.TargetAilmentType;
            float rate = param.DebuffAilmentResistRate;
            return new AilmentTypeRate(type, rate);
        }

        return null;
    }

    public static AilmentTypeRate AilmentTypeResistRate(BattleParamKeyMap param)
    {
        // Together with AilmentSeriesResistRate this splits ResistAilmentRate: without
        // TargetAilmentSeries the rate goes to a single ailment type, and with it to the whole
        // series, so at most one of the two returns a value.
        if (param.ContainsKey(BattleParamKey.ResistAilmentRate) && !param.ContainsKey(BattleParamKey.TargetAilmentSeries)) {
            var type = (AilmentType)param.TargetAilmentType;
            float rate = param.ResistAilmentRate;
            return new AilmentTypeRate(type, rate);
        }

        return null;
    }

    public static AilmentTypeRate AilmentTypeDamageBoostRate(BattleParamKeyMap param)
    {
        // Checks for TargetAilmentType and reads AbilityDmgBoost, whereas AilmentTypeDamageBoost
        // below reads DmgRate.
        if (param.ContainsKey(BattleParamKey.TargetAilmentType)) {
            var type = (AilmentType)param.TargetAilmentType;
            float rate = param.AbilityDmgBoost;
            return new AilmentTypeRate(type, rate);
        }

        return null;
    }
}

public class AilmentSeriesRate : KeyRatePair<AilmentSeries>
{
    /// <summary>
    /// The protected constructor means instances come only from the null-returning factory.
    /// </summary>
    protected AilmentSeriesRate(AilmentSeries series, float rate) : base(series, rate)
    {
    }

    public static AilmentSeriesRate AilmentSeriesResistRate(BattleParamKeyMap param)
    {
        if (param.ContainsKey(BattleParamKey.ResistAilmentRate) && param.ContainsKey(BattleParamKey.TargetAilmentSeries)) {
            var series = (AilmentSeries)param.TargetAilmentSeries;
            float rate = param.ResistAilmentRate;
            return new AilmentSeriesRate(series, rate);
        }

        return null;
    }
}

public class SphereIncidenceUpRate : KeyRatePair<SphereType>
{
    public SphereIncidenceUpRate(BattleParamKeyMap param)
    {
        Key = (SphereType)param.TargetSphereType;
        Value = param.SphereIncidenceUpRate;
    }
}

public class AttributeTypeRate : KeyRatePair<Unit.Attribute.TypeName>
{
    public AttributeTypeRate(Unit.Attribute.TypeName attributeType, float rate) : base(attributeType, rate)
    {
    }
}

public class AttributeHealBoostRate : KeyRatePair<Unit.Attribute.TypeName>
{
    public AttributeHealBoostRate(BattleParamKeyMap param)
    {
        Key = (Unit.Attribute.TypeName)param.TargetAttributeId;
        Value = param.HealBoostRate;
    }
}

public class AilmentTypeDamageBoost : KeyRatePair<AilmentType>
{
    public AilmentTypeDamageBoost(BattleParamKeyMap param)
    {
        Key = (AilmentType)param.TargetAilmentType;
        Value = param.DmgRate;
    }
}
