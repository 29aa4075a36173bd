/// <summary>
/// Pairs the map's Rate with its DelayWtValue as one chance-and-amount entry.
/// </summary>
public class DelayWaitTimeRate : SequenceRateValue<int>
{
  public DelayWaitTimeRate(BattleParamKeyMap param)
  {
    this.Rate = param.Rate;
    this.Value = param.DelayWtValue;
  }
}
