// Stand-in for the game server: guilds (members, facilities, join applications, scouts) and the players' guild fields.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace GameServer
{
	public sealed partial class Seed
	{
		public List<Guild> Guilds;
		public List<GuildFacilityMaster> GuildFacilityMasters;
		public int GuildCreateRank;
		public int GuildRejoinSeconds;
		public int GuildNameUpdateSeconds;

		// The players that guild requests have met (seed accounts are found in Accounts).
		[JsonIgnore]
		public Dictionary<string, Player> GuildPlayers = new Dictionary<string, Player>();

		public Player FindGuildPlayer(string id) {
			Player player;
			if (id != null && GuildPlayers.TryGetValue(id, out player)) {
				return player;
			}
			var account = Accounts.FirstOrDefault(a => a.Player.Id == id);
			return account == null ? null : account.Player;
		}

		public IEnumerable<Player> KnownPlayers {
			get { return Accounts.Select(a => a.Player).Concat(GuildPlayers.Values).Distinct(); }
		}

		public Guild GuildOf(Player player) {
			return Guilds.FirstOrDefault(g => g.Member(player.Id) != null);
		}
	}

	public sealed partial class Player
	{
		public int GuildJoinableAt;
		public int ContributionAmount;
		public int PlayStyle;
		public bool WaitingScout;
		// When the player last listed the invitations, the guild's members and its join applications (the badges count what came after).
		public int GuildInvitationCheckedAt;
		public int GuildMemberCheckedAt;
		public int GuildSubscriptionCheckedAt;
	}

	public sealed class Guild
	{
		public const int Capacity = 20;
		public const int SubMasterCapacity = 4;

		public int Id;
		public string Name;
		public string Memo;
		public int RealmId;
		public int PlayStyle;
		public bool NeedAuth;
		public bool Recruiting;
		public int Rank;
		public string RankName;
		public int Rating;
		public int NameUpdatableAt;
		public List<GuildMember> Members;
		public List<GuildFacilityPoint> Facilities;
		// Join applications (players asking the guild) and scouts (the guild inviting players).
		public List<GuildRequest> Subscriptions;
		public List<GuildRequest> Scouts;

		public GuildMember Member(string userId) {
			return Members.FirstOrDefault(m => m.UserId == userId);
		}

		public GuildMember Master {
			get { return Members.First(m => m.Role == GuildRole.Master); }
		}

		public bool IsFull {
			get { return Members.Count >= Capacity; }
		}
	}

	public static class GuildRole
	{
		public const int Normal = 0;
		public const int SubMaster = 1;
		public const int Master = 2;
	}

	public sealed class GuildMember
	{
		public string UserId;
		public int Role;
		public int JoinedAt;
		public long InvestmentAmount;
		public int ContributionAmount;
	}

	public sealed class GuildFacilityPoint
	{
		public int Id;
		public long Point;
	}

	public sealed class GuildRequest
	{
		public int Id;
		public string UserId;
		public int RequestedAt;
	}

	public sealed class GuildFacilityMaster
	{
		public int Id;
		public List<GuildFacilityLevel> Levels;
	}

	public sealed class GuildFacilityLevel
	{
		public int Level;
		public long TillNextLevel;
		public float EnhanceRate;
		public int IconId;
	}
}
