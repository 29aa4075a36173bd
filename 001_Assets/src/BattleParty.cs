/// <summary>
/// Party types that differ only in the unit type they hold.
/// </summary>
public class BattleParty : PartyGeneric<BattleUnit> { }

public class HeroParty : PartyGeneric<BattleHeroUnit> { }

public class MonsterParty : PartyGeneric<BattleMonsterUnit> { }
