/// <summary>
/// Holds the values of an ally-dying status effect built from a battle unit and an ability effect.
/// The constructor copies the unit, status name, icon path and parameter map, then calls the base
/// Initialize with that map. The OnInitialize override reads the heal-per-max-HP value only when
/// its key is present, so it otherwise stays 0, and it always copies the attack, defense and speed
/// buff values.
/// </summary>
public sealed class AllyDyingStatusEffectContent : StatusEffectContent
{
    #region Constructors

    public AllyDyingStatusEffectContent()
    {
    }

    public AllyDyingStatusEffectContent(BattleUnit unit, IUnitAbilityEffect ability)
    {
        this.Unit = unit;
        this.Name = ability.StatusEffectName;
        this.IconPath = ability.StatusEffectIconPath;
        this.ParamMap = ability.ParamMap;

        this.Initialize(this.ParamMap);
    }

    #endregion

    protected override void OnInitialize(BattleParamKeyMap param)
    {
        if (param.ContainsKey(BattleParamKey.HealPerMax))
        {
            this.healPerMaxHp = param.HealPerMax;
        }
        this.buffAttackRate = param.BuffAttackRate;
        this.buffDefenseRate = param.BuffDefenseRate;
        this.buffSpeedValue = param.BuffSpeedValue;
    }

    public float healPerMaxHp;
    public float buffAttackRate;
    public float buffDefenseRate;
    public float buffSpeedValue;
}
