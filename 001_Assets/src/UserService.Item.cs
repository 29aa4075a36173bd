using System.Collections.Generic;
using System.Linq;

/// <summary>
/// アイテム・ガチャ・レガリア・スタンプ・BGM・福袋・ルナストーン
/// </summary>
public partial class UserService {
	#region アイテム
	/// <summary>
	/// 所持アイテム (Item.SeqId → アイテム)
	/// </summary>
	public Dictionary<int, Item> ItemMap { get; private set; } = new Dictionary<int, Item>();

	public List<Item> ItemList {
		get { return ItemMap.Values.ToList(); }
	}

	/// <summary>
	/// 所持アイテムを全て入れ替える
	/// </summary>
	public void PrepareItemList(List<API.ItemResponse> responses) {
		ItemMap = new Dictionary<int, Item>();
		UpdateItemsFromResponses(responses);
	}

	/// <summary>
	/// 増減したアイテム (数が 0 になったものも残す。持っているものは数を書き換え、それを持つ画面にも反映される)
	/// </summary>
	public void UpdateItemsFromResponses(List<API.ItemResponse> responses) {
		if (responses == null) {
			return;
		}
		foreach (var response in responses) {
			var item = Item.Create(response);
			Item held;
			if (ItemMap.TryGetValue(item.SeqId, out held)) {
				held.Count = item.Count;
				held.UsedCount = item.UsedCount;
			} else {
				ItemMap[item.SeqId] = item;
			}
		}
	}

	public int GetItemCount(Item item) {
		return GetItemCount(item.ItemType, item.Id);
	}

	public int GetItemCount(ItemType itemType, int childMasterId) {
		switch (itemType) {
		case ItemType.Zeru:
			return Player.Coin;
		case ItemType.LunaStone:
			return Player.Wallet.Count;
		case ItemType.FreeGachaPoint:
			return Player.FreeGachaPoint;
		case ItemType.ContributionPoint:
			return Player.ContributionAmount;
		default:
			Item item;
			return ItemMap.TryGetValue(Item.GetSeqId(itemType, childMasterId), out item) ? item.Count : 0;
		}
	}
	#endregion

	#region ガチャ
	/// <summary>
	/// ガチャ (ガチャID → ガチャ)
	/// </summary>
	public Dictionary<int, Gacha> GachaMap { get; private set; } = new Dictionary<int, Gacha>();

	public void PrepareGachas(API.GachaInfoResponse response) {
		PrepareGachas(response.Gachas);
	}

	public void PrepareGachas(List<API.GachaResponse> responses) {
		GachaMap = new Dictionary<int, Gacha>();
		foreach (var response in responses) {
			GachaMap[response.Id] = new Gacha(Player, response);
		}
	}
	#endregion

	#region レガリア
	/// <summary>
	/// 所持レガリア (レガリアID → レガリア)
	/// </summary>
	public Dictionary<string, Regalia> RegaliaMap { get; private set; } = new Dictionary<string, Regalia>();

	public Dictionary<int, RegaliaMasterData> RegaliaMasterMap { get; private set; } = new Dictionary<int, RegaliaMasterData>();

	public RegaliaConsts RegaliaConsts { get; private set; }

	public bool IsRegaliaListExceeded {
		get { return Player != null && RegaliaMap.Count > Player.MaxRegalia; }
	}

	public void UpdateRegaliaMasterFromResponse(List<API.RegaliaMasterDataResponse> responses) {
		foreach (var response in responses) {
			RegaliaMasterMap[response.Id] = new RegaliaMasterData(response);
		}
	}

	public void UpdateRegaliaFromResponse(List<API.RegaliaResponse> responses) {
		if (responses == null) {
			return;
		}
		foreach (var response in responses) {
			Regalia regalia;
			if (RegaliaMap.TryGetValue(response.Id, out regalia)) {
				regalia.UpdateFromResponse(response);
			} else {
				RegaliaMap[response.Id] = new Regalia(response);
			}
		}
	}

	public void UpdateRegaliaConstsFromResponse(API.FetchRegaliaConstsResponse response) {
		if (RegaliaConsts == null) {
			RegaliaConsts = new RegaliaConsts(response);
		} else {
			RegaliaConsts.UpdateFromResponse(response);
		}
	}

	public void RemoveRegalias(List<object> regaliaIds) {
		foreach (var id in regaliaIds) {
			RegaliaMap.Remove(id.ToString());
		}
	}
	#endregion

	#region ギルドバトルのアート
	/// <summary>
	/// ギルドで共有しているアート (ユニットID → アート)
	/// </summary>
	public Dictionary<string, GuildBattleArt> GuildBattleArtMap { get; private set; } = new Dictionary<string, GuildBattleArt>();

	/// <summary>
	/// アートのユニット (ユニットID → ユニット)
	/// </summary>
	public Dictionary<string, Unit> ArtUnitMap { get; private set; } = new Dictionary<string, Unit>();

	/// <summary>
	/// アートの持ち主 (ユニットID → ユーザーID)
	/// </summary>
	public Dictionary<string, string> ArtOwnerMap { get; private set; } = new Dictionary<string, string>();

	public void PrepareGuildBattleArtCore(List<API.GuildArtResponse> responses) {
		GuildBattleArtMap = new Dictionary<string, GuildBattleArt>();
		ArtOwnerMap = new Dictionary<string, string>();
		foreach (var response in responses) {
			GuildBattleArtMap[response.UnitId] = new GuildBattleArt(response);
			ArtOwnerMap[response.UnitId] = response.UserId;
		}
	}

	public void PrepareArtUnitsFromResponses(List<API.GuildArtResponse> responses) {
		ArtUnitMap = new Dictionary<string, Unit>();
		foreach (var response in responses.Where(response => response.UserUnit != null)) {
			ArtUnitMap[response.UnitId] = Hero.Create(response.UserUnit);
		}
	}
	#endregion

	#region スタンプ・BGM
	/// <summary>
	/// スタンプ (スタンプID → スタンプ)
	/// </summary>
	public Dictionary<int, Stamp> StampMap { get; private set; } = new Dictionary<int, Stamp>();

	/// <summary>
	/// 使えるスタンプ
	/// </summary>
	public List<Stamp> AvailableStamps { get; private set; } = new List<Stamp>();

	/// <summary>
	/// お気に入りに並べるスタンプ (保存した並び、無ければ使えるスタンプの順)
	/// </summary>
	public List<int> AvailableStampIds {
		get {
			var favorites = Singleton<PrefsUtil>.Instance.GetFavoriteStampData();
			if (favorites != null) {
				return favorites.Where(id => AvailableStamps.Any(stamp => stamp.Id == id)).ToList();
			}
			return AvailableStamps.Select(stamp => stamp.Id).ToList();
		}
	}

	/// <summary>
	/// BGM (アイテムID → BGM)
	/// </summary>
	public Dictionary<int, BgMusicItem> BgMusicItemMap { get; private set; } = new Dictionary<int, BgMusicItem>();

	/// <summary>
	/// 選べる BGM
	/// </summary>
	public List<BgMusicItem> AvailableBgMusicItems { get; private set; } = new List<BgMusicItem>();

	/// <summary>
	/// スタンプの取得を requester に加える
	/// </summary>
	public void RegisterPrepareStampsRequest(API.Requester requester) {
		requester.Add(new API.AvailableStampsRequest()).Done(res => {
			var response = (API.AvailableStampsResponse)res;
			StampMap = response.Stamps.ToDictionary(stamp => stamp.Id, stamp => new Stamp(stamp));
			AvailableStamps = response.Stamps.Where(stamp => stamp.Available).Select(stamp => StampMap[stamp.Id]).ToList();
		});
	}

	/// <summary>
	/// BGM の取得を requester に加える
	/// </summary>
	public void RegisterPrepareBgMusicItemRequest(API.Requester requester) {
		requester.Add(new API.AvailableBgMusicItemsRequest()).Done(res => {
			var response = (API.AvailableBgMusicItemsResponse)res;
			BgMusicItemMap = response.BgmList.ToDictionary(bgm => bgm.Id, bgm => new BgMusicItem(bgm));
			AvailableBgMusicItems = response.BgmList
				.Where(bgm => bgm.Available)
				.OrderBy(bgm => bgm.SortOrder)
				.Select(bgm => BgMusicItemMap[bgm.Id])
				.ToList();
		});
	}
	#endregion

	#region 福袋・ルナストーン
	/// <summary>
	/// 福袋 (福袋ID → 福袋)
	/// </summary>
	public Dictionary<int, Fukubukuro> FukubukuroMap { get; private set; } = new Dictionary<int, Fukubukuro>();

	/// <summary>
	/// ショップで買えるルナストーン
	/// </summary>
	public List<API.LunaStoneResponse> LunaStones { get; private set; } = new List<API.LunaStoneResponse>();

	public void UpdateFukubukuroFromResponse(API.FetchFukubukurosResponse response) {
		FukubukuroMap = new Dictionary<int, Fukubukuro>();
		foreach (var fukubukuro in response.Fukubukuros) {
			FukubukuroMap[fukubukuro.Id] = new Fukubukuro(fukubukuro, response.FukubukuroItems);
		}
	}

	public void PrepareLunaStones(List<API.LunaStoneResponse> lunaStones) {
		LunaStones = lunaStones ?? new List<API.LunaStoneResponse>();
	}
	#endregion
}
