// Stand-in for the game server: the my page's state (presents, missions, start-dash achievements, login bonus, information).
using System.Collections.Generic;

namespace GameServer
{
	public sealed partial class Seed
	{
		public int PoolMaxHours;
		public List<int> PoolLevels;
		public List<MissionMaster> Missions;
		public List<AchievementMaster> StartDashAchievements;
		public List<LoginBonusCampaign> LoginBonusCampaigns;
		public List<Information> Informations;
	}

	public sealed partial class Player
	{
		public List<Present> Presents = new List<Present>();
		public List<Present> PresentHistories = new List<Present>();
		public Dictionary<string, int> MissionCounts = new Dictionary<string, int>();
		public List<int> AppliedMissionIds = new List<int>();
		public List<int> ClearedAchievementIds = new List<int>();
		public List<int> ReceivedAchievementIds = new List<int>();
		public int PoolCollected;
		public int LoginBonusDays;
		public int LoginBonusCheckedAt;
		public bool InformationRead;
	}

	// A present in the box: an item, Mira, LunaStone or a unit (ItemTypeId as the game's ItemType).
	public sealed class Present
	{
		public string Id;
		public int ItemTypeId;
		public int ChildMasterId;
		public string Type;
		public string Name;
		public int Count;
		public string Message;
		public string ReceivedDate;
		public Dictionary<string, object> Params;
	}

	// What a mission, an achievement or a login bonus day gives.
	public class Reward
	{
		public int ItemTypeId;
		public int ChildMasterId;
		public string Type;
		public string ItemName;
		public int ItemCount;
		public Dictionary<string, object> ItemParams;
	}

	public sealed class MissionMaster : Reward
	{
		public int Id;
		public int MissionType;
		public string Description;
		public int Border;
		public int SortOrder;
	}

	public sealed class AchievementMaster : Reward
	{
		public int Id;
		public int StepId;
		public string Description;
		public bool IsCompleteBonus;
	}

	public sealed class LoginBonusCampaign
	{
		public int CampaignId;
		public string CampaignName;
		public int BonusType;
		public List<Reward> Items;
	}

	// A notice of the information pages: its category (whats_new, event) and its link into the game.
	public sealed class Information
	{
		public string Category;
		public string Title;
		public string Body;
		public string Link;
		public string LinkName;
	}
}
