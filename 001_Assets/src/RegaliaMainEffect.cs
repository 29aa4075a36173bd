/// <summary>
/// Turns one main-effect entry of a regalia response into an ability effect: timing and target are
/// cast from response ids, the parameters are wrapped in a BattleParamKeyMap, and the display name
/// is the regalia's name and level, e.g. "&lt;name&gt; Lv5". It is shown in the status list only
/// for Common timing without a trigger, and it has no icon.
/// </summary>
public class RegaliaMainEffect : IUnitAbilityEffect
{
	public RegaliaMainEffect( Regalia regalia, API.RegaliaEffectResponse response )
	{
		TimingId = ( AbilityTiming )response.TimingId;
		TargetType = ( UnitTargetType )response.TargetId;
		ParamMap = new BattleParamKeyMap( response.ParamMap );

		StatusEffectName = string.Format( "{0} Lv{1}", regalia.Name, regalia.Level );
	}
	public AbilityTiming TimingId { get; private set; }
	public UnitTargetType TargetType { get; private set; }
	public BattleParamKeyMap ParamMap { get; private set; }
	public string StatusEffectName { get; private set; }
	public bool IsShowStatus
	{
		get
		{
			if ( TimingId != AbilityTiming.Common )
				return false;

			if ( ParamMap.HasTrigger() )
				return false;

			return true;
		}
	}
	public SpritePath StatusEffectIconPath => SpritePath.Empty;
}
