using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 画面に出ているユニット(UnitActor)のパーティ.
/// </summary>
public class ActorParty
{
	public ActorParty()
	{
		Units = new List<UnitActor>(PartyGeneric<BattleUnit>.MEMBERS_MAX);
	}

	public List<UnitActor> Units { get; private set; }

	public List<UnitActor> AssignedUnits
	{
		get { return Units.Where(actor => actor != null && !actor.Unit.IsDummy).ToList(); }
	}

	public List<UnitActor> LiveUnits
	{
		get { return Units.LiveUnits().ToList(); }
	}

	public void Add(UnitActor actor)
	{
		Units.Add(actor);
	}
}
