/*
 * Gives access to a list of hero footer navigation entries. A hero is registered into one entry by
 * its position. Prepare, Activate and Deactivate are passed to every entry through Do.
 */
using UnityEngine;
using System.Collections.Generic;

public class FooterNavManager : BattleMonoBehaviour
{

	[SerializeField]
	private List<HeroFooterNavModel> heroNavList = new List<HeroFooterNavModel>();

	public List<HeroFooterNavModel> HeroNavList {
		get {
			return ( heroNavList );
		}
	}

	public void RegisterHero (UnitActor unit, int index)
	{
		// The index is 1-based, so index 1 selects element 0. An index of 0, or one larger than
		// the list count, makes the List indexer throw.
		var nav = heroNavList [index - 1];
		nav.Register (unit);
	}

	public void Prepare ()
	{
		heroNavList.Do (nav => nav.Prepare ());
	}

	public void Activate ()
	{
		heroNavList.Do (nav => nav.Activate ());
	}

	public void Deactivate ()
	{
		heroNavList.Do (nav => nav.Deactivate ());
	}
}
