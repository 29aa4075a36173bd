using System;
using System.Collections.Generic;
using System.Linq;
using Promises;
using UnityEngine;

/// <summary>
/// ログインしたプレイヤーの状態 (プレイヤー情報・ユニット・編成・アイテム・クエスト・ギルド ...)
/// ログインで受け取り、各通信の結果で更新する
/// </summary>
public partial class UserService : SingletonMonoBehaviour<UserService> {
	/// <summary>
	/// ログインボーナスを最後に確認した時刻の保存キー
	/// </summary>
	public static readonly string CHECKED_AT_KEY = "LoginBonusCheckedAt";

	/// <summary>
	/// サーバーのバージョン (共通リクエストで送る)
	/// </summary>
	public string ServerVersion { get; private set; }

	public User Player { get; private set; }

	/// <summary>
	/// ログインの結果で全て作り直す
	/// </summary>
	public void Prepare(API.LoginResponse response) {
		ServerVersion = response.ServerVersion;
		Player = new User(response.User);

		UnitMap = new Dictionary<string, Unit>();
		AddUnitsFromResponses(response.Units);
		Player.LeaderUnit = FindOrCreateUnit(response.User.LeaderUnit);
		Player.HelperUnit = FindOrCreateUnit(response.User.HelperUnit);

		ChapterMap = new Dictionary<int, Chapter>();
		foreach (var chapter in response.Chapters) {
			AddChapter(chapter);
		}
		AreaMap = new Dictionary<int, Area>();
		foreach (var area in response.Areas) {
			AddArea(area);
		}
		StageMap = new Dictionary<int, Stage>();
		QuestMap = new Dictionary<int, API.QuestMasterDataResponse>();
		UpdateStagesFromResponses(response.Stages);

		PartyMap = new Dictionary<int, Party>();
		UpdatePartiesFromResponses(response.Parties);
		GuildBattlePartyMap = null;

		ChallengingQuest = null;
		QuestInfosMap.Clear();
		LoginBonusItemList = new List<LoginBonusItem>();
	}

	#region プレイヤー情報の更新
	/// <summary>
	/// 通信の結果で変わったプレイヤー情報 (キーは UserResponse の項目名をスネークケースにしたもの)
	/// </summary>
	public void UpdateFromResponse(List<API.UpdateInfoResponse> updates) {
		if (updates == null || Player == null) {
			return;
		}
		foreach (var update in updates) {
			UpdatePlayer(update.Key, update.Value);
		}
	}

	public void UpdateFromResponse(API.WalletResponse wallet) {
		if (wallet == null || Player == null) {
			return;
		}
		Player.Wallet = new Wallet(wallet);
	}

	/// <summary>
	/// リーダーとヘルパーのユニット
	/// </summary>
	public void UpdateFromResponse(API.UserUnitResponse leaderUnit, API.UserUnitResponse helperUnit) {
		if (leaderUnit != null) {
			UpdateUnitFromResponse(leaderUnit);
			Player.LeaderUnit = UnitMap[leaderUnit.Id];
		}
		if (helperUnit != null) {
			UpdateUnitFromResponse(helperUnit);
			Player.HelperUnit = UnitMap[helperUnit.Id];
		}
	}

	public void UpdateFromResponse(List<API.PartyResponse> parties) {
		UpdatePartiesFromResponses(parties);
	}

	public void ReplaceConfiguration(Configuration configuration) {
		Player.Configuration = configuration;
	}

	/// <summary>
	/// ホームの BGM を選んだ曲にする
	/// </summary>
	public void ReplaceConfigurationHomeBgmAssetName(int bgMusicItemId) {
		BgMusicItem bgMusicItem;
		if (!BgMusicItemMap.TryGetValue(bgMusicItemId, out bgMusicItem)) {
			return;
		}
		Player.Configuration.HomeBgmId = bgMusicItemId;
		Player.Configuration.HomeBgmAssetName = bgMusicItem.AssetName;
	}

	private void UpdatePlayer(string key, object value) {
		var player = Player;
		switch (key) {
		case "name":                  player.Name = (string)value; break;
		case "message":               player.Message = (string)value; break;
		case "rank":                  player.Rank = ToInt(value); break;
		case "exp":                   player.Exp = ToInt(value); break;
		case "next_exp":              player.NextExp = ToInt(value); break;
		case "stamina":               player.Stamina = ToInt(value); break;
		case "stamina_updated_at":    player.StaminaUpdatedAt = TimeTools.TimeAt(ToInt(value)); break;
		case "max_stamina":           player.MaxStamina = ToInt(value); break;
		case "period_point":          player.PeriodPoint = ToInt(value); break;
		case "battle_point":          player.BattlePoint = ToInt(value); break;
		case "max_battle_point":      player.MaxBattlePoint = ToInt(value); break;
		case "max_friend":            player.MaxFriend = ToInt(value); break;
		case "max_unit":              player.MaxUnit = ToInt(value); break;
		case "max_regalia":           player.MaxRegalia = ToInt(value); break;
		case "coin":                  player.Coin = ToInt(value); break;
		case "free_gacha_point":      player.FreeGachaPoint = ToInt(value); break;
		case "party_id":              player.PartyId = ToInt(value); break;
		case "guild_battle_party_id": player.GuildBattlePartyId = ToInt(value); break;
		case "contribution_amount":   player.ContributionAmount = ToInt(value); break;
		case "last_quest_id":         player.LastQuestId = ToInt(value); break;
		case "main_story_area_id":    player.MainStoryAreaId = ToInt(value); break;
		case "realm_id":              player.RealmId = ToInt(value); break;
		case "chat_unit_id":          player.ChatUnitId = ToInt(value); break;
		case "guild_joinable_at":     player.GuildJoinableAt = ToInt(value); break;
		case "name_updatable_at":     player.NameUpdatableAt = ToInt(value); break;
		case "realm_updatable_at":    player.RealmUpdatableAt = ToInt(value); break;
		case "is_complete_start_dash_mission": player.IsCompleteStartDashMission = Convert.ToBoolean(value); break;
		case "wallet":
			var wallet = new API.WalletResponse();
			wallet.FromHash((Dictionary<string, object>)value);
			UpdateFromResponse(wallet);
			break;
		case "items":
			UpdateItemsFromResponses(((List<object>)value).Select(hash => {
				var item = new API.ItemResponse();
				item.FromHash((Dictionary<string, object>)hash);
				return item;
			}).ToList());
			break;
		case "degree":
			var degree = new API.DegreeResponse();
			degree.FromHash((Dictionary<string, object>)value);
			player.Degree = new Degree(degree);
			break;
		case "last_unlock_area_id":
			var unlock = player.UnlockQuestInformation;
			unlock.UpdateFromAPI(ToInt(value), unlock.LastUnlockedAt, unlock.LastUnlockAvailableMinutes);
			break;
		case "last_quest_unlocked_at":
			unlock = player.UnlockQuestInformation;
			unlock.UpdateFromAPI(unlock.LastUnlockAreaId, TimeTools.TimeAt(ToInt(value)), unlock.LastUnlockAvailableMinutes);
			break;
		case "last_unlock_available_minutes":
			unlock = player.UnlockQuestInformation;
			unlock.UpdateFromAPI(unlock.LastUnlockAreaId, unlock.LastUnlockedAt, ToInt(value));
			break;
		default:
			Debug.Log("UserService: unknown update " + key);
			break;
		}
	}

	private static int ToInt(object value) {
		return value == null ? 0 : Convert.ToInt32(value);
	}
	#endregion

	#region ユニット
	/// <summary>
	/// 所持ユニット (ユニットID → ユニット)
	/// </summary>
	public Dictionary<string, Unit> UnitMap { get; private set; } = new Dictionary<string, Unit>();

	/// <summary>
	/// ユニットのマスターデータ (マスターID → マスターデータ)
	/// </summary>
	public Dictionary<int, UnitMasterData> UnitMasterMap { get; private set; } = new Dictionary<int, UnitMasterData>();

	public bool IsUnitListExceeded {
		get { return Player != null && UnitMap.Count > Player.MaxUnit; }
	}

	/// <summary>
	/// まだ持っていないユニットを加える (加えたものを返す)
	/// </summary>
	public List<Unit> AddUnitsFromResponses(List<API.UserUnitResponse> responses) {
		var added = new List<Unit>();
		if (responses == null) {
			return added;
		}
		foreach (var response in responses) {
			if (UnitMap.ContainsKey(response.Id)) {
				continue;
			}
			var unit = Hero.Create(response);
			UnitMap.Add(response.Id, unit);
			added.Add(unit);
		}
		return added;
	}

	public void UpdateUnitsFromResponses(List<API.UserUnitResponse> responses) {
		if (responses == null) {
			return;
		}
		foreach (var response in responses) {
			Unit unit;
			if (UnitMap.TryGetValue(response.Id, out unit)) {
				unit.CopyFrom(Hero.Create(response));
			} else {
				UnitMap[response.Id] = Hero.Create(response);
			}
		}
		RelinkUnits();
	}

	public void UpdateUnitFromResponse(API.UserUnitResponse response) {
		if (response == null) {
			return;
		}
		UpdateUnitsFromResponses(new List<API.UserUnitResponse> { response });
	}

	public void RemoveUnit(string unitId) {
		UnitMap.Remove(unitId);
	}

	public UnitMasterData UpdateUnitMasterData(API.UnitMasterDataResponse response) {
		var master = UnitMasterData.CreateHero(response);
		UnitMasterMap[response.Id] = master;
		return master;
	}

	/// <summary>
	/// 全ての所持ユニットを取り直す
	/// </summary>
	public Deferred FetchAllUnits() {
		var deferred = new Deferred();
		API.Requester.StartWith(new API.FetchAllUnitsRequest())
			.Done(res => {
				var response = (API.FetchAllUnitsResponse)res;
				var ids = new HashSet<string>(response.Units.Select(unit => unit.Id));
				foreach (var id in UnitMap.Keys.Where(id => !ids.Contains(id)).ToList()) {
					UnitMap.Remove(id);
				}
				UpdateUnitsFromResponses(response.Units);
				deferred.Resolve();
			})
			.Fail(() => deferred.Reject());
		return deferred;
	}

	private Unit FindOrCreateUnit(API.UserUnitResponse response) {
		if (response == null) {
			return null;
		}
		Unit unit;
		return UnitMap.TryGetValue(response.Id, out unit) ? unit : Hero.Create(response);
	}

	/// <summary>
	/// 作り直したユニットを編成などにも入れ直す
	/// </summary>
	private void RelinkUnits() {
		foreach (var party in AllParties()) {
			for (int i = 0; i < party.Units.Count; i++) {
				Unit unit;
				if (UnitMap.TryGetValue(party.Units[i].Id, out unit) && unit != party.Units[i]) {
					if (party.Leader == party.Units[i]) {
						party.SetLeader(unit);
					}
					party.Units[i] = unit;
				}
			}
		}
		if (Player != null) {
			Unit unit;
			if (Player.LeaderUnit != null && UnitMap.TryGetValue(Player.LeaderUnit.Id, out unit)) {
				Player.LeaderUnit = unit;
			}
			if (Player.HelperUnit != null && UnitMap.TryGetValue(Player.HelperUnit.Id, out unit)) {
				Player.HelperUnit = unit;
			}
		}
	}
	#endregion

	#region 編成
	/// <summary>
	/// 編成 (編成ID → 編成)
	/// </summary>
	public Dictionary<int, Party> PartyMap { get; private set; } = new Dictionary<int, Party>();

	/// <summary>
	/// ギルドバトルの編成 (取得するまで null)
	/// </summary>
	public Dictionary<int, Party> GuildBattlePartyMap { get; private set; }

	/// <summary>
	/// 使っている編成
	/// </summary>
	public Party PrimaryParty {
		get {
			Party party;
			return Player != null && PartyMap.TryGetValue(Player.PartyId, out party) ? party : null;
		}
	}

	public void UpdatePartiesFromResponses(List<API.PartyResponse> responses) {
		if (responses == null) {
			return;
		}
		foreach (var response in responses) {
			PartyMap[response.Id] = CreateParty(response);
		}
	}

	public void ReplacePartyMap(Dictionary<int, Party> partyMap) {
		PartyMap = new Dictionary<int, Party>(partyMap);
	}

	public void PrepareGuildBattlePartyCore(List<API.PartyResponse> responses) {
		GuildBattlePartyMap = new Dictionary<int, Party>();
		foreach (var response in responses) {
			GuildBattlePartyMap[response.Id] = CreateParty(response);
		}
	}

	public void UpdateGuildBattleParty(API.PartyResponse response) {
		if (response == null) {
			return;
		}
		if (GuildBattlePartyMap == null) {
			GuildBattlePartyMap = new Dictionary<int, Party>();
		}
		GuildBattlePartyMap[response.Id] = CreateParty(response);
	}

	public void ReplaceGuildBattlePartyMap(Dictionary<int, Party> partyMap) {
		GuildBattlePartyMap = new Dictionary<int, Party>(partyMap);
	}

	/// <summary>
	/// リーダーを先頭に、メンバー (空きは dummy) を並べる
	/// </summary>
	private Party CreateParty(API.PartyResponse response) {
		var party = new Party();
		Unit leader;
		party.AddLeader(UnitMap.TryGetValue(response.LeaderId ?? string.Empty, out leader) ? leader : DummyUnit.SharedUnit);
		foreach (var memberId in response.MemberIds.Select(id => id == null ? DummyUnit.ID : id.ToString())) {
			Unit unit;
			party.Add(UnitMap.TryGetValue(memberId, out unit) ? unit : DummyUnit.SharedUnit);
		}
		return party;
	}

	private IEnumerable<Party> AllParties() {
		var parties = PartyMap.Values.AsEnumerable();
		return GuildBattlePartyMap == null ? parties : parties.Concat(GuildBattlePartyMap.Values);
	}
	#endregion

	#region バトル
	/// <summary>
	/// 状態異常のマスターデータ (状態異常ID → マスターデータ)
	/// </summary>
	public Dictionary<int, AilmentMaster> AilmentMasterMap { get; private set; } = new Dictionary<int, AilmentMaster>();

	public void UpdateAilments(List<API.AilmentResponse> responses) {
		if (responses == null) {
			return;
		}
		foreach (var response in responses) {
			AilmentMasterMap[response.Id] = new AilmentMaster(response);
		}
	}
	#endregion
}
