/// <summary>
/// Holds the guts, self-revive, cure count, ailment, counter-damage and ally-revive settings of one
/// unit ability. Each group is filled only when its marker key is present, and the rest keep their
/// defaults.
/// </summary>
public sealed class DyingStatusEffectContent : StatusEffectContent
{
  public int        gutsCount;
  public int        reviveCount;
  public float      revivePerMax;
  public int        cureBadStatusCount;
  public float      counterDamageRate;
  public int        counterDamageLimit;
  public Ailment    ailment;
  public int        reviveAllyCount;
  public float      reviveAllyPerMax;

  public DyingStatusEffectContent()
  {
  }

  /// <summary>
  /// コンストラクタ.
  /// </summary>
  /// <param name="unit">ユニット.</param>
  /// <param name="ability">効果.</param>
  public DyingStatusEffectContent(BattleUnit unit, IUnitAbilityEffect ability)
  {
    this.Unit = unit;
    this.Name = ability.StatusEffectName;
    this.IconPath = ability.StatusEffectIconPath;
    this.ParamMap = ability.ParamMap;

    this.Initialize(this.ParamMap);
  }

  /// <summary>
  /// 初期化処理.
  /// </summary>
  /// <param name="param">パラメータ.</param>
  protected override void OnInitialize(BattleParamKeyMap param)
  {
    // gutsCount and reviveCount both read param.Count, so a map with both keys gives them the same
    // number.
    if(param.ContainsKey(BattleParamKey.IsGuts))
    {
      this.gutsCount = param.Count;
    }

    if(param.ContainsKey(BattleParamKey.HealPerCurrent))
    {
      this.revivePerMax     = param.HealPerCurrent;
      this.reviveCount      = param.Count;
    }

    // Read without a key check, unlike the other groups.
    this.cureBadStatusCount = param.CureBadStatusCount;

    if(param.ContainsKey(BattleParamKey.AilmentId))
    {
      this.ailment = Ailment.Create(param.AilmentId, param);
    }

    if(param.ContainsKey(BattleParamKey.DmgRate))
    {
      this.counterDamageRate = param.DmgRate;
      // The limit is read under the DmgRate key, not under a key of its own.
      this.counterDamageLimit = param.DmgLimit;
    }

    if(param.ContainsKey(BattleParamKey.ReviveAllyCount))
    {
      this.reviveAllyCount = param.ReviveAllyCount;
      this.reviveAllyPerMax = param.ReviveAllyPerMax;
    }
  }
}
