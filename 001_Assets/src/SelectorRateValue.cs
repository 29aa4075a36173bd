/// <summary>
/// Plain rate and value pair; both stay at their defaults until set.
/// </summary>
public class SelectorRateValue<TValue>
{
  public SelectorRateValue()
  {
  }

  /// <summary>
  /// 選択率.
  /// </summary>
  public float  Rate  { get; set; }

  /// <summary>
  /// 値.
  /// </summary>
  public TValue Value { get; set; }
}
