/// <summary>
/// Turns a unit ability's parameter map into a turn effect whose only payload is an optional
/// CutWaitTime, built only when the map carries a cut wait value.
/// </summary>
public sealed class AttackTurnStatusEffectContent : StatusEffectContent
{
  public CutWaitTime cutWaitTime;

  public AttackTurnStatusEffectContent()
  {
  }

  /// <summary>
  /// コンストラクタ.
  /// </summary>
  /// <param name="unit">ユニット.</param>
  /// <param name="ability">効果.</param>
  public AttackTurnStatusEffectContent(BattleUnit unit, IUnitAbilityEffect ability)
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
    // Without the CutWtValue key, cutWaitTime stays null, so readers must check it before use.
    if (param.ContainsKey(BattleParamKey.CutWtValue))
    {
      this.cutWaitTime = new CutWaitTime(param);
    }
  }
}

public class CutWaitTime
{
  public float Rate { get; set; }

  public int Value { get; set; }

  /// <summary>
  /// Both numbers come from the same map; Rate is the generic Rate key that the other rate-value
  /// classes also read.
  /// </summary>
  public CutWaitTime(BattleParamKeyMap param)
  {
    this.Value = param.CutWtValue;
    this.Rate = param.Rate;
  }
}
