/// <summary>
/// Takes a damage store plus source and target units to process battle parameters.
/// </summary>
public interface IBattleParamProcesser
{
	void Execute(IDamageStore damageStore, BattleUnit sourceUnit, BattleUnit targetUnit);
}
