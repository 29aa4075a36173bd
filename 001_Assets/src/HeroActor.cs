/// <summary>
/// Binds the generic unit actor to BattleHeroUnit and adds nothing of its own.
/// </summary>
public class HeroActor : UnitActorGeneric<BattleHeroUnit>
{
}
