/// <summary>
/// バトルの状態を分けて持つストアの基底.
/// </summary>
public abstract class BattleStoreBase
{
    protected BattleStoreBase(Battle battle)
    {
        Battle = battle;
    }

    public Battle Battle { get; private set; }
}
