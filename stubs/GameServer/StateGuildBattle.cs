// Stand-in for the game server: the guild battle (one battle between two guilds on the server's clock), its masters and the players' guild-battle fields.
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public sealed partial class Seed
	{
		public GuildBattleMatch GuildBattle;
		public GuildBattleConsts GuildBattleConsts;
		public List<GuildBattleAbilityMaster> GuildBattleAbilityMasters;
		public List<GuildBattleHistoryEntry> GuildBattleHistories;
		public GuildBattleBonusTables GuildBattleBonuses;
		public List<GuildBattleBaseEffect> GuildBattleBaseEffects;
		public List<GuildArt> GuildArts;
		public List<GuildBattleSetting> GuildBattleSettings;

		public GuildBattleSetting GuildBattleSettingOf(int guildId) {
			var setting = GuildBattleSettings.FirstOrDefault(s => s.GuildId == guildId);
			if (setting == null) {
				setting = new GuildBattleSetting { GuildId = guildId, Phases = new List<int>(), WeekDays = new List<int>() };
				GuildBattleSettings.Add(setting);
			}
			return setting;
		}
	}

	public sealed partial class Player
	{
		public int GuildBattleAbilityId;
		public List<GuildBattleAbilityLevel> GuildBattleAbilities = new List<GuildBattleAbilityLevel>();
		public int GuildBattlePartyId = 1;
		public int BattlePoint = 5;
		public int GuildBattleAbilityProgress;
		public GuildBattleSession GuildBattleSession;
		public List<Party> GuildBattleParties = new List<Party>();

		public int GuildBattleAbilityLevel(int id) {
			var ability = GuildBattleAbilities.FirstOrDefault(a => a.Id == id);
			return ability == null ? 1 : ability.Level;
		}
	}

	// The battle's times follow from BeginAt: waiting, then the battle, then totaling; after EndAt it is finished.
	public sealed class GuildBattleMatch
	{
		public int Id;
		public int GuildId;
		public int EnemyGuildId;
		public int BeginAt;
		public int WaitSeconds;
		public int BattleSeconds;
		public int TotalingSeconds;
		// Fever: from this many seconds into the battle, for FeverSeconds.
		public int FeverAfterSeconds;
		public int FeverSeconds;
		// GP on the bases A-C of the guild, then of the enemy guild.
		public List<int> Gp;
		public List<GuildBattleLog> Logs;
		public List<GuildBattleUsedAbility> UsedAbilities = new List<GuildBattleUsedAbility>();

		public int FeverBeginAt {
			get { return BattleBeginAt + FeverAfterSeconds; }
		}

		public int FeverEndAt {
			get { return FeverBeginAt + FeverSeconds; }
		}

		public bool IsBattle(int now) {
			return BattleBeginAt <= now && now < BattleEndAt;
		}

		// The GP on the bases of that guild (the first three or the last three).
		public List<int> GpOf(int guildId) {
			return guildId == GuildId ? Gp.Take(3).ToList() : Gp.Skip(3).ToList();
		}

		public int BattleBeginAt {
			get { return BeginAt + WaitSeconds; }
		}

		public int BattleEndAt {
			get { return BattleBeginAt + BattleSeconds; }
		}

		public int EndAt {
			get { return BattleEndAt + TotalingSeconds; }
		}

		public bool Involves(int guildId) {
			return guildId == GuildId || guildId == EnemyGuildId;
		}
	}

	// A fight at a base, from its start to its result.
	public sealed class GuildBattleSession
	{
		public string Id;
		public int BaseId;
		public int Difficulty;
	}

	public sealed class GuildBattleConsts
	{
		// GP won at a base by difficulty (standard, expert, ultimate) and the ability gauge a win fills.
		public List<int> WinGp;
		// The monster defending a base by difficulty (a unit the enemy guild set on the base lends it its name, HP and attack).
		public List<int> DefenderMonsterIds;
		public int AbilityGaugePerWin;
		public string BattleBg;
		public int PollingInterval;
		public string BgmPath;
		public string FeverBgmPath;
		public int MaxBattlePoint;
		public int NecessityBp;
		public int CureBpAmount;
		public string CureBpMessage;
	}

	// A line of the battle's log: chat of one guild's members, or a system line (GuildId 0) seen by both.
	public sealed class GuildBattleLog
	{
		public int Id;
		public int GuildId;
		public string UserName;
		public string Message;
		public string ColorCode;
		public int CreatedAt;
	}

	public sealed class GuildBattleUsedAbility
	{
		public int GuildId;
		public int AbilityId;
		public int Level;
		public string UserId;
		public int BeginAt;
		public int EndAt;
	}

	public sealed class GuildBattleAbilityMaster
	{
		public int Id;
		public string Name;
		public string Description;
		public int MaxLevel;
		public int TimeCount;
		public int AbilityGauge;
		public float Val;
	}

	public sealed class GuildBattleAbilityLevel
	{
		public int Id;
		public int Level;
	}

	public sealed class GuildBattleHistoryEntry
	{
		public int GuildId;
		public int EnemyGuildId;
		public string Title;
		public int Result;
		public int Gp;
		public int EnemyGp;
	}

	// The reward tables: by rank and result, weekly by rank, by win streak.
	public sealed class GuildBattleBonusTables
	{
		public string Caution;
		public string WeeklyCaution;
		public string SuccessiveCaution;
		public List<GuildBattleBonusGroup> Bonuses;
		public List<GuildBattleBonusGroup> Weekly;
		public List<GuildBattleBonusGroup> Successive;
	}

	public sealed class GuildBattleBonusGroup
	{
		public int RankId;
		public int ResultId;
		public int SuccessiveWinCount;
		public string Title;
		public List<GuildBattleBonusItem> Items;
	}

	public sealed class GuildBattleBonusItem
	{
		public int Id;
		public int ItemId;
		public int ItemTypeId;
		public int Count;
		public string Name;
		public string Type;
	}

	public sealed class GuildBattleBaseEffect
	{
		public int Id;
		public string Name;
		public string SimpleName;
		public string Description;
		public int TypeId;
		public float MinVal;
		public float MaxVal;
	}

	// A unit its owner offers to the guild's shared list; BaseId is the base it defends (0: none).
	public sealed class GuildArt
	{
		public int GuildId;
		public int BaseId;
		public string UserId;
		public string UnitId;
		public int CreatedAt;
	}

	public sealed class GuildBattleSetting
	{
		public int GuildId;
		public List<int> Phases;
		public List<int> WeekDays;
	}
}
