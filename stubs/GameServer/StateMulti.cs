// Stand-in for the game server: multi rooms (the hosts' settings, found by the room list; the battle the host started, for its guests)
// and who played a multi quest together; the seed's players hold the multi quests.
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public sealed partial class State
	{
		List<MultiRoom> multiRooms;
		public int LastMultiRoomNumber;

		// The multi chapters that new players hold (type 5), with their areas and stages, for a seed player who lacks them.
		void GiveMultiQuests(Player player) {
			foreach (var chapter in Seed.NewPlayer.Chapters.Where(c => c.Type == 5 && !player.Chapters.Any(held => held.Id == c.Id))) {
				var areas = Seed.NewPlayer.Areas.Where(a => a.ChapterId == chapter.Id).ToList();
				player.Chapters.Add(Copy(chapter));
				player.Areas.AddRange(areas.Select(Copy));
				player.Stages.AddRange(Seed.NewPlayer.Stages.Where(s => areas.Any(a => a.Id == s.AreaId)).Select(Copy));
			}
		}

		// The rooms open now, from the seed's rooms on first use.
		public List<MultiRoom> MultiRooms {
			get { return multiRooms ?? (multiRooms = new List<MultiRoom>(Seed.MultiRooms ?? new List<MultiRoom>())); }
		}
	}

	public sealed partial class Seed
	{
		public List<MultiRoom> MultiRooms;
	}

	public sealed class MultiRoom
	{
		public string Id;
		public string HostId;
		public int QuestId;
		public int MaxPlayerCount;
		public int PlayStyle;
		public int PartyRecruit;
		public int BattleSpeed;
		public bool FriendOnly;
		public bool GuildOnly;
		public bool IsPrivate;
		public string Password;
		public string Version;
		public bool Started;
		public List<string> GuestIds = new List<string>();
		public Dictionary<string, object> Start;
		public QuestSession Session;
	}

	public sealed partial class Stage
	{
		public int MultiCondition;
	}

	public sealed partial class QuestSession
	{
		public List<string> MemberIds = new List<string>();
		public int SecretCode;
	}
}
