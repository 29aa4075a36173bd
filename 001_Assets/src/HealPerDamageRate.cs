/// <summary>
/// Pairs the map's Rate with its HealPerDmg amount as one chance-and-value entry.
/// </summary>
public class HealPerDamageRate : SequenceRateValue<float>
{
  public HealPerDamageRate(BattleParamKeyMap param)
  {
    this.Rate = param.Rate;
    this.Value = param.HealPerDmg;
  }
}
