/// <summary>
/// Exposes a battle snapshot and the current damage frame as read-only properties.
/// </summary>
public interface IDamageStore
{
	BattleSnapshot Snapshot { get; }
	DamageFrame CurrentFrame { get; }
}
