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

		// The players who scored on the stage, the best first.
		public IEnumerable<Player> ScoreRanking(int stageId) {
			return players.Where(p => p.Stages.Any(s => s.Id == stageId && s.BestScore > 0))
				.OrderByDescending(p => p.Stages.First(s => s.Id == stageId).BestScore);
		}
	}

	public sealed partial class Seed
	{
		public int CureStaminaStones;
		public int FirstMeetingStones;
		public List<Monster> Monsters;
		public List<AilmentMaster> Ailments;
		public List<QuestCampaign> QuestCampaigns = new List<QuestCampaign>();
		public List<QuestBattle> QuestBattles;
		public List<Opening> Openings = new List<Opening>();
		public Dictionary<string, float> GuardThresholds = new Dictionary<string, float>();
		public Dictionary<string, float> GuardDamageCutRates = new Dictionary<string, float>();

		public Monster Monster(int id) {
			return Monsters.First(m => m.Id == id);
		}
	}

	// A quest campaign for the chapters of some types (type 1: the quests cost half their AP, rounded up).
	public sealed class QuestCampaign
	{
		public string Name;
		public int TypeId;
		public List<int> TargetQuestTypes;
		public int BeginAt;
		public int EndAt;

		public bool IsRunning(int now) {
			return BeginAt <= now && now < EndAt;
		}
	}

	// A status effect the battle knows (series: poison 1, attack up 10, attack down 16 ...; type: ailment 1, buff 2, debuff 3).
	public sealed class AilmentMaster
	{
		public int Id;
		public int SeriesId;
		public int TypeId;
		public int Grade;
		public Dictionary<string, object> Parameters;
	}

	// The enemies of a quest wave by wave, and what clearing it gives.
	public sealed class QuestBattle
	{
		public int QuestId;
		public int Coin;
		public int Exp;
		public int UnitExp;
		public float FeverRate;
		public float SuperFeverRate;
		public List<QuestWave> Waves;
	}

	public sealed class QuestWave
	{
		public int Type;
		public List<QuestWaveEnemy> Enemies;
	}

	public sealed class QuestWaveEnemy
	{
		public int MonsterId;
		public int PositionId;
		public int Coin;
		public bool Boss;
		public Drop Drop;
	}

	// An item an enemy drops with the rate (0..1) of its dropping; the type is the player's item type.
	public sealed class Drop
	{
		public string Type;
		public int TypeId;
		public int ItemId;
		public string Name;
		public int Count;
		public float Rate;
		public Dictionary<string, object> Params;
	}

	public sealed class Monster
	{
		public int Id;
		public string Name;
		public string Description;
		public int AttributeId;
		public int SizeTypeId;
		public int Hp;
		public int Atk;
		public int Speed;
		public float DfRate;
		public int MaxSp;
		public Dictionary<string, object> Ai;
		public List<MonsterMotion> Motions;
	}

	public sealed class MonsterMotion
	{
		public int Id;
		public string Name;
		public string MotionId;
		public int TargetId;
		public int AtkRange;
		public int AtkReach;
		public List<float> AtkRates;
		public List<Dictionary<string, object>> BaseParamMap;
	}

	// A chapter with its area and stage that the first clear of a stage opens.
	public sealed class Opening
	{
		public int StageId;
		public Chapter Chapter;
		public Area Area;
		public Stage Stage;
	}

	// What the quest's enemies dropped (decided at the start) and the coins they carry, given at a clear; its fever mode.
	public sealed partial class QuestSession
	{
		public int PartyId;
		public int Fever;
		public int Coin;
		public List<DroppedItem> Drops = new List<DroppedItem>();
	}

	public sealed class DroppedItem
	{
		public int EnemyId;
		public Drop Drop;
	}

	public sealed class Npc
	{
		public int QuestId;
		public Unit Unit;
	}

	public sealed class ScoreBonus
	{
		public int Id;
		public string Rank;
		public int Point;
		public int ItemTypeId;
		public int ItemId;
		public string ItemName;
		public int Count;
	}

	// What an area needs before it can be played: another area cleared, certain days of the week, an unlock key.
	public sealed partial class Area
	{
		public PlayCondition PlayCondition;
		// Given once the area's achievement (its stages cleared, in percent) reaches each bonus's percentage.
		public List<ClearBonus> ClearBonuses = new List<ClearBonus>();
		public List<int> AchievedClearBonusIds = new List<int>();
	}

	public sealed class ClearBonus
	{
		public int Id;
		public int Percentage;
		public int ItemTypeId;
		public int ItemId;
		public string ItemName;
		public int Count;
	}

	public sealed class PlayCondition
	{
		public string Description;
		public int ClearedArea;
		public List<int> DayOfWeek;
		public int UnlockItemId;
		public int UnlockItemCount;
		public string UnlockItemName;
	}

	public sealed partial class Stage
	{
		public Dictionary<string, int> StatusMap = new Dictionary<string, int>();
		public int BestCombo;
		// Stones for carrying on after the party falls (none: the quest cannot be continued).
		public int ContinueStones;
		// A score stage ranks its players by their best score and gives bonuses at the score ranks.
		public List<ScoreBonus> ScoreBonuses = new List<ScoreBonus>();
		public int BestScore;
		// Helpers of the stage's quests that are not players (a trial stage offers only these).
		public List<Npc> Npcs = new List<Npc>();
	}

	public sealed partial class Player
	{
		public List<string> MetPlayerIds = new List<string>();
		// The area last opened with a key, until when (opened at + minutes).
		public int LastUnlockAreaId;
		public int LastQuestUnlockedAt;

		public Unit Leader {
			get { return CurrentParty == null ? null : FindUnit(CurrentParty.LeaderId); }
		}

		// The party that a quest session plays: the one chosen at its start, else the current one.
		public Party PartyOf(QuestSession session) {
			return Parties.FirstOrDefault(p => p.Id == session.PartyId) ?? CurrentParty;
		}

		// A party's units that the player holds, the leader first.
		public List<Unit> UnitsOf(Party party) {
			return new[] { party.LeaderId }.Concat(party.MemberIds).Select(FindUnit).Where(u => u != null).ToList();
		}
	}

	// How a unit attacks in battle: near (1) or far (2), its reach, and the rate of each hit (one full hit when not given).
	public sealed partial class UnitMaster
	{
		public int AtkRange;
		public int AtkReach;
		public List<float> AtkRates;
		public List<Ability> Abilities = new List<Ability>();
	}

	// A passive ability of a unit: at which timing (AbilityTiming) what it does (base_param_map), unlocked at an awake count.
	public sealed class Ability
	{
		public int Id;
		public string Name;
		public string Description;
		public int TargetId;
		public int TimingId;
		public int TypeId;
		public int RequiredAwakeCount;
		public Dictionary<string, object> BaseParamMap = new Dictionary<string, object>();
	}
}
