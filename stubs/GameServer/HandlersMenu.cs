// Stand-in for the game server: the other menu (profile, titles, configuration, password, realm, items, trades, album, stamps).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	static partial class Handlers
	{
		const int NameLengthLimit = 8;
		const int MessageLengthLimit = 50;
		const int RealmCount = 6;
		const int TutorialDone = 99;

		// UpdatePlayerInformationRequest: a Message, b Name. UpdatePlayerInformationResponse: a NameUpdatableAt (a day after a change past the tutorial).
		static Dictionary<string, object> UpdatePlayerInformation(Call call, Dictionary<string, object> request) {
			var player = call.Player;
			string message = Str(request, "a");
			string name = Str(request, "b");
			if (string.IsNullOrEmpty(name) || name.Length > NameLengthLimit) {
				throw new ApiError(400, "1文字以上" + NameLengthLimit + "文字以内で入力してください。");
			}
			if (string.IsNullOrEmpty(message) || message.Length > MessageLengthLimit) {
				throw new ApiError(400, "1文字以上" + MessageLengthLimit + "文字以内で入力してください。");
			}
			if (name != player.Name) {
				if (State.Now() < player.NameUpdatableAt) {
					throw new ApiError(403, "プレイヤー名はしばらく変更できません。");
				}
				player.Name = name;
				if (player.TutorialStep == TutorialDone) {
					player.NameUpdatableAt = State.Now() + call.State.Seed.NameUpdateSeconds;
				}
			}
			player.Message = message;
			return Map("a", player.NameUpdatableAt);
		}

		// PlayerDegreeListResponse: a DegreeList (the titles the player holds).
		static Dictionary<string, object> PlayerDegreeList(Call call, Dictionary<string, object> request) {
			return Map("a", List(OwnedDegrees(call), DegreeShape));
		}

		// SavePlayerDegreeRequest: a DegreeId. SavePlayerDegreeResponse: a UpdatedDegree.
		static Dictionary<string, object> SavePlayerDegree(Call call, Dictionary<string, object> request) {
			int id = Int(request, "a");
			var degree = OwnedDegrees(call).FirstOrDefault(d => d.Id == id);
			if (degree == null) {
				throw new ApiError(404, "その称号は持っていません。");
			}
			call.Player.Degree = degree;
			return Map("a", DegreeShape(degree));
		}

		static IEnumerable<Degree> OwnedDegrees(Call call) {
			var player = call.Player;
			var ids = player.DegreeIds ?? new List<int> { player.Degree.Id };
			return call.State.Seed.Degrees.Where(d => ids.Contains(d.Id));
		}

		// SystemVoiceListResponse: a Voices (SystemVoiceResponse: a Id, b Name).
		static Dictionary<string, object> SystemVoiceList(Call call, Dictionary<string, object> request) {
			return Map("a", List(call.State.Seed.SystemVoices, v => Map("a", v.Id, "b", v.Name)));
		}

		// UpdateConfigurationRequest (keys as ConfigurationShape, but t MypageBgmId, u BattleBgmId). The response has the same keys.
		static Dictionary<string, object> UpdateConfiguration(Call call, Dictionary<string, object> request) {
			var seed = call.State.Seed;
			var player = call.Player;
			var home = seed.BgMusics.FirstOrDefault(m => m.Id == Int(request, "t") && m.Home && player.BgMusicIds.Contains(m.Id));
			var battle = seed.BgMusics.FirstOrDefault(m => m.Id == Int(request, "u") && m.Battle && player.BgMusicIds.Contains(m.Id));
			if (home == null || battle == null || !seed.SystemVoices.Any(v => v.Id == Int(request, "q"))) {
				throw new ApiError(400, "選択できない項目が含まれています。");
			}
			var c = player.Configuration;
			c.AutoBattle = Bool(request, "a");
			c.AutoSkill = Bool(request, "b");
			c.AutoSphere = Bool(request, "c");
			c.BgmVolume = Float(request, "d");
			c.EnergySaving = Bool(request, "e");
			c.PoolNotification = Bool(request, "f");
			c.ReduceEffect = Bool(request, "g");
			c.SoundVolume = Float(request, "h");
			c.StaminaNotification = Bool(request, "i");
			c.VoiceVolume = Float(request, "j");
			c.AutoSpeedUp = Bool(request, "k");
			c.BattleNotification1 = Bool(request, "l");
			c.BattleNotification2 = Bool(request, "m");
			c.BattleNotification3 = Bool(request, "n");
			c.SkillCutin = Bool(request, "o");
			c.AutoSellZeruArt = Bool(request, "p");
			c.QuestVoiceId = Int(request, "q");
			c.BattleTimeScale = Float(request, "r");
			c.BattleNotificationMinutesAgo = Int(request, "s");
			c.MypageBgmId = home.Id;
			c.MypageBgmAssetName = home.AssetName;
			c.BattleBgmId = battle.Id;
			var response = ConfigurationShape(c);
			response.Remove("v");
			response["t"] = c.MypageBgmId;
			response["u"] = c.BattleBgmId;
			return response;
		}

		// SavePasswordRequest: a Password, b PasswordConfirmation. SavePasswordResponse: a Result. Kept as the MD5 the take-over sends.
		static Dictionary<string, object> SavePassword(Call call, Dictionary<string, object> request) {
			string password = Str(request, "a");
			if (string.IsNullOrEmpty(password) || password != Str(request, "b")) {
				throw new ApiError(400, "入力したパスワードが一致していません");
			}
			call.Player.PasswordMd5 = Crypto.Md5Hex(password);
			return Map("a", true);
		}

		// ChoiceRealmRequest: a RealmId. ChoiceRealmResponse: a Result, b Updates (UpdateInfoResponse: a Key, b Value). A week between changes past the tutorial.
		static Dictionary<string, object> ChoiceRealm(Call call, Dictionary<string, object> request) {
			var player = call.Player;
			int realmId = Int(request, "a");
			if (realmId < 1 || realmId > RealmCount) {
				throw new ApiError(400, "そのレルムには変更できません。");
			}
			if (State.Now() < player.RealmUpdatableAt) {
				throw new ApiError(403, "レルムはしばらく変更できません。");
			}
			player.RealmId = realmId;
			if (player.TutorialStep == TutorialDone) {
				player.RealmUpdatableAt = State.Now() + call.State.Seed.RealmUpdateSeconds;
			}
			return Map("a", true, "b", new List<object> {
				UpdateInfoShape("realm_id", player.RealmId),
				UpdateInfoShape("realm_updatable_at", player.RealmUpdatableAt) });
		}

		// UsePlayerItemRequest: a PlayerItemId. UsePlayerItemResponse: a Updates, b BeforeStamina. AP may go up to twice its maximum.
		static Dictionary<string, object> UsePlayerItem(Call call, Dictionary<string, object> request) {
			var player = call.Player;
			var item = player.Items.FirstOrDefault(i => i.Type == "player_item" && i.Id == Int(request, "a") && i.Count > 0);
			if (item == null) {
				throw new ApiError(404, "アイテムを所持していません。");
			}
			int before = player.Stamina;
			if (before >= player.MaxStamina * 2) {
				throw new ApiError(400, "これ以上APを回復できません。");
			}
			item.Count--;
			player.Stamina = Math.Min(before + Convert.ToInt32(State.Plain(item.Params["effect"])), player.MaxStamina * 2);
			player.StaminaUpdatedAt = State.Now();
			return Map("a", new List<object> {
				UpdateInfoShape("stamina", player.Stamina),
				UpdateInfoShape("stamina_updated_at", player.StaminaUpdatedAt),
				ItemsUpdateShape(new[] { item }) }, "b", before);
		}

		const int UnitItemTypeId = 15;
		const int TradeCountLimit = 99;

		// ItemTradePageInfoRequest: a PageId. ItemTradePageInfoResponse: a ItemTradePage (a Id, b Name, c Tabs: a Id, b Name).
		static Dictionary<string, object> ItemTradePageInfo(Call call, Dictionary<string, object> request) {
			var page = call.State.Seed.ItemTradePages.FirstOrDefault(p => p.Id == Int(request, "a"));
			if (page == null) {
				throw new ApiError(404, "交換所が見つかりません。");
			}
			return Map("a", Map("a", page.Id, "b", page.Name, "c", List(page.Tabs, t => Map("a", t.Id, "b", t.Name))));
		}

		// ItemTradeListRequest: a PageId. ItemTradeListResponse: a ItemTrades.
		static Dictionary<string, object> ItemTradeList(Call call, Dictionary<string, object> request) {
			return Map("a", ItemTradesOf(call, Int(request, "a")));
		}

		// ExecuteItemTradeRequest: a Count, b IsPrimary, c ItemTradeId, d PageId.
		// ExecuteItemTradeResponse: a ItemTrades (the page's), b Items (all the player holds), c Messages.
		static Dictionary<string, object> ExecuteItemTrade(Call call, Dictionary<string, object> request) {
			var player = call.Player;
			int count = Int(request, "a");
			int pageId = Int(request, "d");
			var trade = call.State.Seed.ItemTrades.FirstOrDefault(t => t.Id == Int(request, "c") && t.PageId == pageId);
			if (trade == null || !CanTrade(trade)) {
				throw new ApiError(404, "商品の交換期限が過ぎているため交換できません");
			}
			int left = TradesLeft(player, trade);
			if (count < 1 || count > TradeCountLimit || (left != -1 && count > left)) {
				throw new ApiError(400, "交換できる回数を超えています。");
			}
			bool primary = Bool(request, "b") || trade.Secondary == null;
			var cost = primary ? trade.Primary : trade.Secondary;
			int total = (primary ? trade.PrimaryCount : trade.SecondaryCount) * count;
			var held = player.ItemOf(cost.Type, cost.ChildMasterId);
			if (held == null || held.Count < total) {
				throw new ApiError(400, cost.Name + "が足りません。");
			}
			held.Count -= total;
			Grant(call, trade.Item, trade.ItemCount * count);
			int traded;
			player.TradedCounts.TryGetValue(trade.Id, out traded);
			player.TradedCounts[trade.Id] = traded + count;
			return Map(
				"a", ItemTradesOf(call, pageId),
				"b", List(player.Items.Where(i => i.Count > 0), ItemShape),
				"c", new List<object> { string.Format("{0}×{1}を受け取りました。", TradeName(call, trade), trade.ItemCount * count) });
		}

		static List<object> ItemTradesOf(Call call, int pageId) {
			var seed = call.State.Seed;
			return List(seed.ItemTrades.Where(t => t.PageId == pageId), t => {
				var trade = Map(
					"a", t.BeginAt,
					"b", t.EndAt,
					"c", t.Id,
					"d", ItemMasterShape(t.Item),
					"e", t.ItemCount,
					"f", Map("b", t.Item.Name, "c", State.Plain(t.Item.Params)),
					"g", t.PageId,
					"h", ItemMasterShape(t.Primary),
					"i", t.PrimaryCount,
					"k", t.SecondaryCount,
					"l", t.TabIndex,
					"m", TradesLeft(call.Player, t));
				if (t.Secondary != null) {
					trade["j"] = ItemMasterShape(t.Secondary);
				}
				if (t.Item.TypeId == UnitItemTypeId) {
					trade["n"] = UnitMasterShape(seed.UnitMaster(t.Item.ChildMasterId));
				}
				return trade;
			});
		}

		static bool CanTrade(ItemTrade trade) {
			int now = State.Now();
			return (trade.BeginAt == 0 || trade.BeginAt <= now) && (trade.EndAt == 0 || now < trade.EndAt);
		}

		static int TradesLeft(Player player, ItemTrade trade) {
			if (trade.TradeLimitCount == -1) {
				return -1;
			}
			int traded;
			player.TradedCounts.TryGetValue(trade.Id, out traded);
			return Math.Max(trade.TradeLimitCount - traded, 0);
		}

		static string TradeName(Call call, ItemTrade trade) {
			return trade.Item.TypeId == UnitItemTypeId ? call.State.Seed.UnitMaster(trade.Item.ChildMasterId).Name : trade.Item.Name;
		}

		// Gives count of an item (a unit reward gives that many new units).
		static void Grant(Call call, ItemMaster item, int count) {
			var player = call.Player;
			if (item.TypeId == UnitItemTypeId) {
				var master = call.State.Seed.UnitMaster(item.ChildMasterId);
				for (int i = 0; i < count; i++) {
					player.GiveUnit(master);
				}
				return;
			}
			player.GiveItem(item.Type, item.ChildMasterId, item.Name, item.Params, count);
		}

		// API.ItemMasterResponse: a ChildMasterId, b Id, c Name, d TypeId, e Params.
		static Dictionary<string, object> ItemMasterShape(ItemMaster item) {
			return Map("a", item.ChildMasterId, "b", item.Id, "c", item.Name, "d", item.TypeId, "e", State.Plain(item.Params));
		}

		const int UnitAlbum = 1;
		const int MonsterAlbum = 2;

		// AlbumInfosResponse: a Albums (UserAlbumResponse: b ContentIds, c ContentTypeId, d FilterDatas), units and monsters by id.
		static Dictionary<string, object> AlbumInfos(Call call, Dictionary<string, object> request) {
			var seed = call.State.Seed;
			var player = call.Player;
			return Map("a", new List<object> {
				AlbumShape(UnitAlbum, seed.UnitMasters, player.Units.Select(u => u.MasterId)),
				AlbumShape(MonsterAlbum, seed.MonsterMasters, player.MetMonsterIds) });
		}

		static Dictionary<string, object> AlbumShape(int contentType, List<UnitMaster> masters, IEnumerable<int> unlocked) {
			var ordered = masters.OrderBy(m => m.Id).ToList();
			return Map(
				"b", unlocked.Distinct().Cast<object>().ToList(),
				"c", contentType,
				"d", List(ordered, m => Map(
					"a", ordered.IndexOf(m) + 1,
					"b", m.AttributeId,
					"c", m.Id,
					"d", m.RarityId,
					"e", m.RealmId,
					"f", m.SpeciesId,
					"g", m.TypeId)));
		}

		// FetchAlbumDetailRequest: a ContentType, b MasterId. FetchAlbumDetailResponse: a UnitMasterData.
		static Dictionary<string, object> FetchAlbumDetail(Call call, Dictionary<string, object> request) {
			var masters = Int(request, "a") == MonsterAlbum ? call.State.Seed.MonsterMasters : call.State.Seed.UnitMasters;
			var master = masters.FirstOrDefault(m => m.Id == Int(request, "b"));
			if (master == null) {
				throw new ApiError(404, "図鑑の項目が見つかりません。");
			}
			var shape = UnitMasterShape(master);
			shape["d"] = masters.Count(m => m.Id <= master.Id);
			return Map("a", shape);
		}

		// SetFavoriteStampResponse: a Result. The player has set favourite stamps (a mission's condition); true the first time.
		static Dictionary<string, object> SetFavoriteStamp(Call call, Dictionary<string, object> request) {
			bool first = !call.Player.FavoriteStampSet;
			call.Player.FavoriteStampSet = true;
			return Map("a", first);
		}

		static float Float(Dictionary<string, object> request, string key) {
			object value;
			return request.TryGetValue(key, out value) && value != null && !(value is string) ? Convert.ToSingle(value) : 0f;
		}
	}
}
