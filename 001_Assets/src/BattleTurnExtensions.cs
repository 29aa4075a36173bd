//extension method
public static class BattleTurnExtensions
{
    //ターン情報
    public static BattleUnit GetUnit(this Turn turn)
    {
        // Resolves the turn's source unit through the UnitManager singleton; a null turn yields
        // null instead of throwing.
        return turn.With(t => UnitManager.Instance.GetUnit(t.SourceUnitId));
    }

    public static UnitActor GetActor(this Turn turn)
    {
        return turn.With(t => UnitManager.Instance.GetUnitActor(t.SourceUnitId));
    }

    public static ActionTask GetAction(this Turn turn)
    {
        // Null when either the turn or its actor is missing.
        return turn.GetActor().With(unit => unit.TurnAction);
    }

    public static T GetAction<T>(this Turn turn) where T : UnitActionTask
    {
        return turn.GetAction() as T;
    }
}
