// Stand-in for the game server: the quest state (friends and guests as helpers, AP cure price).
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public sealed partial class State
	{
		// Helpers offered as guests: the other players, neither the player nor a friend, the highest rank first.
		public IEnumerable<Player> Guests(Player player) {
			return players.Where(p => p != player && !player.FriendIds.Contains(p.Id)).OrderByDescending(p => p.Rank);
		}
	}

	public sealed partial class Seed
	{
		public int CureStaminaStones;
	}

	public sealed partial class Player
	{
		public Unit Leader {
			get { return CurrentParty == null ? null : FindUnit(CurrentParty.LeaderId); }
		}
	}
}
