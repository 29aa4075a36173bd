// Stand-in for the game server: the state of the other menu (profile, titles, configuration, items, trades, album, stamps).
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public sealed partial class Seed
	{
		public int NameUpdateSeconds;
		public int RealmUpdateSeconds;
		public List<Degree> Degrees;
		public List<SystemVoice> SystemVoices;
		public List<ItemTradePage> ItemTradePages;
		public List<ItemTrade> ItemTrades;
		public List<UnitMaster> MonsterMasters;
	}

	public sealed partial class Player
	{
		public string HelperId;
		public int NameUpdatableAt;
		public int RealmUpdatableAt;
		public List<int> DegreeIds;
		public Dictionary<int, int> TradedCounts = new Dictionary<int, int>();
		public List<int> MetMonsterIds = new List<int>();
		public bool FavoriteStampSet;

		public Unit HelperUnit {
			get {
				var party = CurrentParty;
				return FindUnit(HelperId) ?? (party == null ? null : FindUnit(party.LeaderId));
			}
		}
	}

	public sealed partial class Configuration
	{
		public bool AutoSpeedUp;
		public bool SkillCutin;
		public bool AutoSellZeruArt;
		public bool BattleNotification1;
		public bool BattleNotification2;
		public bool BattleNotification3;
		public int BattleNotificationMinutesAgo;
		public float BattleTimeScale;
		public int QuestVoiceId = 1;
		public int MypageBgmId = 1;
		public string MypageBgmAssetName;
		public int BattleBgmId = 2;
	}

	public sealed class SystemVoice
	{
		public int Id;
		public string Name;
	}

	public sealed class ItemTradePage
	{
		public int Id;
		public string Name;
		public List<ItemTradeTab> Tabs;
	}

	public sealed class ItemTradeTab
	{
		public int Id;
		public string Name;
	}

	// A trade of a page: Count of Item for PrimaryCount of Primary (or SecondaryCount of Secondary); TradeLimitCount -1 is unlimited.
	public sealed class ItemTrade
	{
		public int Id;
		public int PageId;
		public int TabIndex;
		public ItemMaster Item;
		public int ItemCount;
		public ItemMaster Primary;
		public int PrimaryCount;
		public ItemMaster Secondary;
		public int SecondaryCount;
		public int TradeLimitCount;
		public int BeginAt;
		public int EndAt;
	}

	// An item of the master data: Id is the item's own id, TypeId and ChildMasterId say what it is (Type as the items' wire name).
	public sealed class ItemMaster
	{
		public int Id;
		public int TypeId;
		public int ChildMasterId;
		public string Type;
		public string Name;
		public Dictionary<string, object> Params;
	}
}
