/// <summary>
/// Describes an ability effect: trigger timing, target type, parameter map and status display data.
/// </summary>
public interface IUnitAbilityEffect
{
	AbilityTiming TimingId { get; }
	UnitTargetType TargetType { get; }

	BattleParamKeyMap ParamMap { get; }

	string StatusEffectName { get; }
	SpritePath StatusEffectIconPath { get; }
}
