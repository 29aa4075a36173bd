// Stand-in for the game server: the events (ranking, normal, score ranking, delivery), their bonuses and each player's progress.
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public sealed partial class Seed
	{
		public Event FindEvent(int eventId) {
			return Events.FirstOrDefault(e => e.EventId == eventId);
		}
	}

	public sealed partial class Event
	{
		public List<int> BreakHours = new List<int>();
		public int ItemsPerPage = 10;
		public List<EventBonus> PointBonuses = new List<EventBonus>();
		public List<RankingBonusRange> RankingBonusRanges = new List<RankingBonusRange>();
		public List<PickupBonus> PickupBonuses = new List<PickupBonus>();
		// The points' rate by the quest's fever mode (none, fever, super fever).
		public List<float> FeverRates = new List<float> { 1f, 1f, 1f };
		// Points of the players taking part (player id → points); the seed's rivals start with theirs.
		public Dictionary<string, int> Points = new Dictionary<string, int>();

		// Delivery events: the item delivered, its cost, deliveries per level and the last level, bonuses, the gacha's lineup, navigators and stories.
		public int DeliveryItemId;
		public string DeliveryItemName;
		public string DeliveryItemUnitName;
		public int DeliveryCost;
		public int LevelCount;
		public int MaxLevel;
		public List<EventBonus> DeliveryBonuses = new List<EventBonus>();
		public List<DeliveryLineup> Lineups = new List<DeliveryLineup>();
		public List<Navigator> Navigators = new List<Navigator>();
		public List<EventStory> Stories = new List<EventStory>();

		public int PointOf(Player player) {
			int point;
			return Points.TryGetValue(player.Id, out point) ? point : 0;
		}

		// The players with points, best first: (player id, points, rank).
		public List<KeyValuePair<string, int>> Ranking() {
			return Points.Where(p => p.Value > 0).OrderByDescending(p => p.Value).ThenBy(p => p.Key).ToList();
		}

		public int RankOf(Player player) {
			var index = Ranking().FindIndex(p => p.Key == player.Id);
			return index < 0 ? 0 : index + 1;
		}

		// The bonus range of the rank, or of its percentile for a range of percents (its ranks 0).
		public RankingBonusRange RangeOf(int rank, float percentile) {
			return RankingBonusRanges.FirstOrDefault(r => r.MaxRank > 0 ? r.MinRank <= rank && rank <= r.MaxRank : r.MinPercent <= percentile && percentile <= r.MaxPercent);
		}

		// The extra rate that a unit of the master brings to the points as the event's pickup (its rate less one; none: 0).
		public float PickupRateOf(int masterId) {
			var pickup = PickupBonuses.FirstOrDefault(p => p.UnitMasterId == masterId && p.Rate > 0f);
			return pickup == null ? 0f : pickup.Rate - 1f;
		}
	}

	public sealed partial class Player
	{
		// Delivery events: points for deliveries and the deliveries made (event id → count); the opening stories read.
		public Dictionary<int, int> DeliveryPoints = new Dictionary<int, int>();
		public Dictionary<int, int> DeliveredCounts = new Dictionary<int, int>();
		public List<int> ReadEventStoryIds = new List<int>();
	}

	public sealed class EventBonus : Reward
	{
		public int Id;
		public int NecessaryPoint;
		public int Round = 1;
	}

	public sealed class RankingBonusRange
	{
		public int MinRank;
		public int MaxRank;
		public float MinPercent;
		public float MaxPercent;
		public int TierId;
		public string TierName;
		public List<Reward> Items = new List<Reward>();
	}

	public sealed class PickupBonus
	{
		public int UnitMasterId;
		// The points' rate with the unit in the party (0: a bonus of another kind).
		public float Rate;
		public string Description;
	}

	public sealed class DeliveryLineup : Reward
	{
		public int CategoryId;
		public string CategoryName;
		public int SortOrder;
	}

	public sealed class Navigator
	{
		public int UsePage;
		public int PatternId;
		public int ImageId;
		public string FaceId;
		public string Text;
	}

	public sealed class EventStory
	{
		public int StoryId;
		public int Type;
		public int TriggerBonusId;
	}
}
