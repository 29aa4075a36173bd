/// <summary>
/// Builds an ailment from battle parameters and its hit rate, which is 1.0 when AilmentRate is
/// absent.
/// </summary>
public class AilmentHitRate
{
	public Ailment Ailment { get; private set; }
	public float Rate { get; private set; }

	public AilmentHitRate(BattleParamKeyMap param)
	{
		this.Ailment = Ailment.Create(param);
		
		if (param.ContainsKey(BattleParamKey.AilmentRate)) {
			this.Rate = param.AilmentRate;
		} else {
			this.Rate = 1.0f;
		}
	}
}
