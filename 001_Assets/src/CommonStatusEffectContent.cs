/*
 * Holds the stat modifiers of one effect. It can be built from a leader skill, a unit ability, a
 * guild ability, an empty parameter map, or a guild's facility bonuses. The parameterized
 * constructors set the unit, name and ParamMap, then initialize from that map. That turns buff and
 * debuff keys into net field values and builds the optional per-type rate objects.
 * CommonStatusEffect.Aggregate later sums these public fields across contents.
 */
using System;

public sealed class CommonStatusEffectContent : StatusEffectContent
{
  public float HpRate;
  public int   HpValue;
  public float AttackRate;
  public int   AttackValue;
  public float DefenseRate;
  public float SpeedRate;
  public int   SpeedValue;
  public float CriticalRate;
  public float CriticalDmgRate;
  public float SkillChargeRate;
  public int   SkillChargeValue;
  public int   HateValue;
  public float HealBoostRate;
  public AilmentTypeRate   ailmentTypeHitRate;
  public AilmentTypeRate   ailmentTypeResistIgnoreRate;
  public AilmentTypeRate   ailmentTypeResistRate;
  public AilmentSeriesRate ailmentSeriesResistRate;
  public AttributeTypeRate attributeTypeAttackRate;
  public AttributeTypeRate attributeTypeDefenseRate;

  public CommonStatusEffectContent()
  {
  }

  /// <summary>
  /// コンストラクタ.
  /// </summary>
  /// <param name="unit">対象.</param>
  /// <param name="leaderSkill">効果.</param>
  public CommonStatusEffectContent(BattleUnit unit, UnitLeaderSkill leaderSkill)
  {
    this.Unit = unit;
    this.Name = leaderSkill.Name;
    this.ParamMap = leaderSkill.ParamMap;

    // Leader skills supply no icon path, so IconPath is left unset here.
    this.Initialize(this.ParamMap);
  }

  /// <summary>
  /// コンストラクタ.
  /// </summary>
  /// <param name="unit">対象.</param>
  /// <param name="ability">効果.</param>
  public CommonStatusEffectContent(BattleUnit unit, IUnitAbilityEffect ability)
  {
    this.Unit = unit;
    this.Name = ability.StatusEffectName;
    this.IconPath = ability.StatusEffectIconPath;
    this.ParamMap = ability.ParamMap;

    this.Initialize(this.ParamMap);
  }

  /// <summary>
  /// コンストラクタ.
  /// </summary>
  /// <param name="unit">対象.</param>
  /// <param name="guildAbility">効果.</param>
  public CommonStatusEffectContent(BattleUnit unit, BattleGuildAbility guildAbility)
  {
    this.Unit = unit;
    // The name is derived from the id: Id 12 gives "GuildAbility12".
    this.Name = string.Format( "GuildAbility{0}", guildAbility.Id );
    this.ParamMap = guildAbility.ParamMap;

    this.Initialize(this.ParamMap);
  }

  public CommonStatusEffectContent(BattleUnit unit)
  {
    this.Unit = unit;
    this.Name = "Unknown";
    // With a new empty map, every field takes whatever the map reports for absent keys.
    this.ParamMap = new BattleParamKeyMap();

    this.Initialize(this.ParamMap);
  }

  protected override void OnInitialize(BattleParamKeyMap param)
  {
    // On a new instance the fields start at their defaults, so after these two blocks each holds
    // buff minus debuff. For example, BuffAttackRate 0.2 and DebuffAttackRate 0.05 give AttackRate
    // 0.15.
    this.HpRate        += param.BuffHpRate;
    this.HpValue       += param.BuffHpValue;
    this.AttackRate    += param.BuffAttackRate;
    this.AttackValue   += param.BuffAttackValue;
    this.DefenseRate   += param.BuffDefenseRate;
    this.SpeedRate     += param.BuffSpeedRate;
    this.SpeedValue    += param.BuffSpeedValue;
    this.CriticalRate  += param.BuffCriticalRate;
    this.SkillChargeRate += param.BuffSkillChargeRate;
    this.SkillChargeValue+= param.BuffSkillChargeValue;
    this.HealBoostRate += param.HealBoostRate;

    this.HpRate        -= param.DebuffHpRate;
    this.HpValue       -= param.DebuffHpValue;
    this.AttackRate    -= param.DebuffAttackRate;
    this.AttackValue   -= param.DebuffAttackValue;
    this.DefenseRate   -= param.DebuffDefenseRate;
    this.SpeedRate     -= param.DebuffSpeedRate;
    this.SpeedValue    -= param.DebuffSpeedValue;
    this.CriticalRate  -= param.DebuffCriticalRate;
    this.SkillChargeRate-= param.DebuffSkillChargeRate;
    this.SkillChargeValue-= param.DebuffSkillChargeValue;
    // HealBoostRate is offset by HealLossRate rather than a Debuff key, and CriticalDmgRate below
    // has no subtracting term.
    this.HealBoostRate -= param.HealLossRate;
    this.CriticalDmgRate += param.CriticalDmgRate;

    // Assigned, not accumulated, unlike the stats above.
    this.HateValue     = param.SelfHateChangeValue;
    this.ailmentTypeHitRate          = AilmentTypeRate.AilmentTypeHitRate(param);
    this.ailmentTypeResistIgnoreRate = AilmentTypeRate.AilmentTypeResistIgnoreRate(param);
    this.ailmentTypeResistRate       = AilmentTypeRate.AilmentTypeResistRate(param);
    this.ailmentSeriesResistRate     = AilmentSeriesRate.AilmentSeriesResistRate(param);

    // Attack and defense rates share TargetAttributeId, so one map targets a single attribute for
    // both; each object stays null when its key is absent.
    if(param.ContainsKey(BattleParamKey.AttributeAttackRate))
    {
        this.attributeTypeAttackRate = new AttributeTypeRate(
            (Unit.Attribute.TypeName)param.TargetAttributeId,
            param.AttributeAttackRate
        );
    }

    if(param.ContainsKey(BattleParamKey.AttributeDefenseRate))
    {
        this.attributeTypeDefenseRate = new AttributeTypeRate(
            (Unit.Attribute.TypeName)param.TargetAttributeId,
            param.AttributeDefenseRate
        );
    }
  }

  public static CommonStatusEffectContent GetGuildFacilityEffect(Guild guild)
  {
    // Built through the parameterless constructor, so Initialize is not run. ParamMap, Unit and
    // every field except Name, HpRate and AttackRate keep their defaults.
    CommonStatusEffectContent content = new CommonStatusEffectContent();
    content.Name = "ギルド施設ボーナス";
    content.HpRate = guild.FacilityHpRateBonus;
    content.AttackRate = guild.FacilityAttackRateBonus;
    return content;
  }
}
