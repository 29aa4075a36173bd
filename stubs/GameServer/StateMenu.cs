// Stand-in for the game server: the state of the other menu (profile, titles, configuration, items, trades, album, stamps).
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public sealed partial class Seed
	{
		public int NameUpdateSeconds;
		public List<Degree> Degrees;
	}

	public sealed partial class Player
	{
		public string HelperId;
		public int NameUpdatableAt;
		public List<int> DegreeIds;

		public Unit HelperUnit {
			get {
				var party = CurrentParty;
				return FindUnit(HelperId) ?? (party == null ? null : FindUnit(party.LeaderId));
			}
		}
	}
}
