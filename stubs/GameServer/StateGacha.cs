// Stand-in for the game server: the seed of the gachas (interfaces, campaigns, lineups, rates), the shop, the boutique and lucky bags, and what a player has drawn and bought.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public sealed partial class Seed
	{
		public List<GachaUi> GachaInterfaces;
		public List<Gacha> TicketGachas;
		public List<LunaStone> LunaStones;
		public UpperLimits UpperLimits;
		public Boutique Boutique;
		public List<Fukubukuro> Fukubukuros;

		public GachaUi GachaUi(int id) {
			return GachaInterfaces.FirstOrDefault(i => i.Id == id);
		}

		public Gacha FindGacha(int id) {
			return Gachas.Concat(TicketGachas).FirstOrDefault(g => g.Id == id);
		}
	}

	public sealed partial class Player
	{
		// Gacha id -> when its free call is released again (absent: released now).
		public Dictionary<int, int> GachaFreeReleasedAt = new Dictionary<int, int>();
		// The day (yyyy-MM-dd, server time) of the last daily free call of a point gacha.
		public string FreeGachaDay;
		// What the player paid in the month (yyyy-MM) of the last purchase, and the store orders already granted.
		public string PurchaseMonth;
		public int AmountOfMonth;
		public List<string> PurchasedOrderIds = new List<string>();
		// Lucky-bag item id -> how many the player has bought.
		public Dictionary<int, int> FukubukuroBought = new Dictionary<int, int>();
	}

	public sealed partial class Gacha
	{
		public string Description;
		public int InterfaceId;
		public int BeginAt;
		public int EndAt;
		public int FreeReleaseHours;
		public List<GachaCampaign> Campaigns = new List<GachaCampaign>();
		public List<int> Lineup = new List<int>();
		public List<GachaRate> Rates = new List<GachaRate>();

		public const int PayStone = 1;
		public const int PayTicket = 3;
	}

	public sealed class GachaUi
	{
		public int Id;
		public string Name;
		public List<string> BalloonText;
		public int BannerId;
		public int PickupId;
		public int TabIndex;
		public string TabTitle;
		public bool DefaultTab;
		public int DefaultPriority;
	}

	public sealed class GachaCampaign
	{
		public int Id;
		public string Name;
		public int TypeId;
		public bool IsFirstLimited;
		public int BeginAt;
		public int EndAt;
		public int OverridedInterfaceId;
	}

	public sealed class GachaRate
	{
		public int RarityId;
		public float Rate;
	}

	public sealed class LunaStone
	{
		public int Id;
		public string Identifier;
		public string Name;
		public string Description;
		public string AssetPath;
		public int Price;
		public int Count;
		public int SortOrder;
		public bool Limited;
		public int BeginAt;
		public int EndAt;
	}

	// The slot expansions of the shop: stones a step costs, slots a step adds, and the most of friends, units and regalias.
	public sealed class UpperLimits
	{
		public int Cost;
		public int Step;
		public List<int> Ceilings;
	}

	// The boutique: dress-up items traded for medals (an item trade page shown with a unit wearing them; its trades are the item trades of its page).
	public sealed class Boutique
	{
		public int PageId;
		public string Name;
		public string BalloonText;
		public string PageDescription;
		public int UnitMasterId;
	}

	// A lucky bag: items sold for stones a limited number of times, each a set of rewards.
	public sealed class Fukubukuro
	{
		public int Id;
		public string Name;
		public string Bgm;
		public int BeginAt;
		public int EndAt;
		public List<FukubukuroItem> Items;
	}

	public sealed class FukubukuroItem
	{
		public int Id;
		public string Name;
		public string Label;
		public string TabName;
		public int Cost;
		public int LimitCount;
		public List<FukubukuroReward> Rewards;
	}

	public sealed class FukubukuroReward
	{
		public int TypeId;
		public int DisplayOrder;
		public Item Item;
	}
}
