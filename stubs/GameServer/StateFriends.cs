// Stand-in for the game server: friends (links, applications) and chat rooms (topics and their messages) between players.
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public sealed partial class State
	{
		readonly Dictionary<int, TopicRoom> rooms = new Dictionary<int, TopicRoom>();

		public Player FindPlayer(string id) {
			return players.FirstOrDefault(p => p.Id == id);
		}

		public Player FindByNumber(string number) {
			return string.IsNullOrEmpty(number) ? null : players.FirstOrDefault(p => p.Number == number);
		}

		// A friendship is kept on either side (a new player's seeded friends stand only in its own list).
		public static bool AreFriends(Player a, Player b) {
			return a != b && (a.FriendIds.Contains(b.Id) || b.FriendIds.Contains(a.Id));
		}

		public List<Player> FriendsOf(Player player) {
			return players.Where(p => AreFriends(player, p)).ToList();
		}

		// The applications that the player sent: those kept by their receivers.
		public List<KeyValuePair<Player, FriendApplication>> ApplicationsFrom(Player player) {
			return players.SelectMany(p => p.FriendApplications.Where(a => a.PlayerId == player.Id)
				.Select(a => new KeyValuePair<Player, FriendApplication>(p, a))).ToList();
		}

		public int FollowerCount(int topicId) {
			return players.Count(p => p.Topics.Any(t => t.Id == topicId));
		}

		// The seed's public rooms; a room that a player follows but the seed does not list (a guild's) is made from the player's entry.
		public TopicRoom Room(int id, Topic entry = null) {
			if (rooms.Count == 0) {
				foreach (var room in Seed.TopicRooms) {
					rooms[room.Id] = room;
				}
			}
			TopicRoom found;
			if (!rooms.TryGetValue(id, out found) && entry != null) {
				found = rooms[id] = new TopicRoom {
					Id = id, GenreId = entry.GenreId, DataId = entry.DataId, Name = entry.Name, ShortName = entry.ShortName,
					OrderNum = entry.Index, Messages = new List<TopicMessage>()
				};
			}
			return found;
		}
	}

	public sealed partial class Seed
	{
		public List<TopicRoom> TopicRooms;
	}

	public sealed partial class Player
	{
		public int LoggedAt;
		public List<string> FriendIds = new List<string>();
		public List<FriendApplication> FriendApplications = new List<FriendApplication>();
		public int FriendApplicationCheckedAt;
		// When the player last started a quest with each friend as its helper (friend id -> time).
		public Dictionary<string, int> HelpedAts = new Dictionary<string, int>();
	}

	public sealed class FriendApplication
	{
		public string PlayerId;
		public int AppliedAt;
	}

	public sealed class TopicRoom
	{
		public int Id;
		public int GenreId;
		public int DataId;
		public string Name;
		public string ShortName;
		public int OrderNum;
		public List<TopicMessage> Messages;

		// The messages after the one the client saw last (all when it saw none).
		public IEnumerable<TopicMessage> After(string lastMessageId) {
			int index = Messages.FindIndex(m => m.Id == lastMessageId);
			return Messages.Skip(index + 1);
		}
	}

	public sealed class TopicMessage
	{
		public string Id;
		public string UserId;
		public string UserName;
		public int UnitId;
		public string Message;
		public bool Stamp;
		public int StampId;
		public int CreatedAt;
	}
}
