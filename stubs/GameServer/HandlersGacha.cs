// Stand-in for the game server: the gachas (top, detail, tickets, drawing from a lineup with its rates), the luna-stone shop, slot expansion, the boutique and lucky bags.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	static partial class Handlers
	{
		static readonly Random GachaRandom = new Random();

		// GachaInfoRequest: a IsLogin. GachaInfoResponse: a Gachas, c ShowLimitedBadge, d GachaBadgeInfos (GachaBadgeInfoResponse: a EndAt, b Id).
		static Dictionary<string, object> GachaInfo(Call call, Dictionary<string, object> request) {
			var seed = call.State.Seed;
			var limited = seed.Gachas.Where(g => g.Campaigns.Any(c => CampaignRunning(c)));
			return Map(
				"a", List(seed.Gachas, g => GachaShape(seed, call.Player, g)),
				"c", limited.Any(),
				"d", List(limited, g => Map("a", g.Campaigns.Where(c => CampaignRunning(c)).Max(c => c.EndAt), "b", g.Id)));
		}

		// GachaTicketInfoResponse: a Gachas (the gachas that tickets call).
		static Dictionary<string, object> GachaTicketInfo(Call call, Dictionary<string, object> request) {
			var seed = call.State.Seed;
			return Map("a", List(seed.TicketGachas, g => GachaShape(seed, call.Player, g)));
		}

		// GachaDetailRequest: a Id. GachaDetailResponse: a GachaRates (a RarityId, b Rate, a fraction of the seed's percent), b Lineups (BallLineupResponse).
		static Dictionary<string, object> GachaDetail(Call call, Dictionary<string, object> request) {
			var seed = call.State.Seed;
			var gacha = FindGachaOrFail(seed, Int(request, "a"));
			return Map(
				"a", List(gacha.Rates, r => Map("a", r.RarityId, "b", r.Rate / 100f)),
				"b", List(gacha.Lineup.Select(seed.UnitMaster), m => Map(
					"a", m.Name,
					"b", m.RarityId,
					"c", m.AttributeId,
					"d", m.Id.ToString(),
					"e", m.RealmId,
					"f", m.TypeId,
					"g", m.MaxAtk,
					"h", m.MaxHp,
					"i", m.Speed)));
		}

		// ExecuteGachaRequest: a Count, b Id, c IsFreeGacha, d IsFreeReleasedExecute.
		// ExecuteGachaResponse: b NewItems, c NewUnits, d PlayGradeUpAnimation, e Results, f UpdatedUnits, g Updates, h Wallet.
		static Dictionary<string, object> ExecuteGacha(Call call, Dictionary<string, object> request) {
			var seed = call.State.Seed;
			var player = call.Player;
			var gacha = FindGachaOrFail(seed, Int(request, "b"));
			int count = Math.Max(1, Math.Min(Int(request, "a"), 10));
			int now = State.Now();
			var newItems = new List<object>();
			var updates = new List<object>();
			int draws = gacha.DropNum;

			if (Bool(request, "c")) {
				if (!gacha.Free || !CanGachaFree(seed, player)) {
					throw new ApiError(400, "本日の無料コールは終了しました。");
				}
				player.FreeGachaDay = GachaDay(now);
			} else if (Bool(request, "d")) {
				if (gacha.FreeReleaseHours == 0 || FreeReleasedAt(player, gacha) > now) {
					throw new ApiError(400, "無料コールはまだご利用いただけません。");
				}
				player.GachaFreeReleasedAt[gacha.Id] = now + gacha.FreeReleaseHours * 3600;
			} else if (gacha.Free) {
				if (player.FreeGachaPoint < gacha.Cost * count) {
					throw new ApiError(400, "コールPtが足りません。");
				}
				player.FreeGachaPoint -= gacha.Cost * count;
				updates.Add(UpdateInfoShape("free_gacha_point", player.FreeGachaPoint));
				draws = count;
			} else if (gacha.PayType == Gacha.PayTicket) {
				var ticket = player.Items.FirstOrDefault(i => i.Type == "gacha_ticket" && Convert.ToInt32(State.Plain(i.Params)["gacha_id"]) == gacha.Id);
				if (ticket == null || ticket.Count < gacha.Cost) {
					throw new ApiError(400, "コールチケットが足りません。");
				}
				ticket.Count -= gacha.Cost;
				newItems.Add(ItemShape(ticket));
			} else if (gacha.PayType == Gacha.PayStone) {
				SpendStones(player, gacha.Cost);
			} else {
				throw new ApiError(400, "このコールは実行できません。");
			}

			var results = new List<object>();
			var newUnits = new List<object>();
			for (int i = 0; i < draws; i++) {
				var master = DrawGachaUnit(seed, gacha);
				bool isNew = !player.Units.Any(u => u.MasterId == master.Id);
				var unit = player.GiveUnit(master);
				newUnits.Add(UnitShape(seed, unit));
				results.Add(Map("a", 1, "c", Map("b", unit.Id, "c", master.Id, "d", master.RarityId, "e", isNew ? 1 : 0)));
			}
			return Map(
				"b", newItems,
				"c", newUnits,
				"d", false,
				"e", results,
				"f", new List<object>(),
				"g", updates,
				"h", WalletShape(player));
		}

		// Luna stones: the bought ones go first; too few answer 1001 (the client offers the shop).
		static void SpendStones(Player player, int cost) {
			if (player.FreeStone + player.PayStone < cost) {
				throw new ApiError(1001, "ルナストーンが足りません。");
			}
			int paid = Math.Min(player.PayStone, cost);
			player.PayStone -= paid;
			player.FreeStone -= cost - paid;
		}

		static Gacha FindGachaOrFail(Seed seed, int id) {
			var gacha = seed.FindGacha(id);
			if (gacha == null || (gacha.BeginAt > 0 && gacha.BeginAt > State.Now()) || (gacha.EndAt > 0 && gacha.EndAt <= State.Now())) {
				throw new ApiError(404, "このコールは終了しました。");
			}
			return gacha;
		}

		// A rarity by the gacha's rates, then one unit of that rarity from its lineup.
		static UnitMaster DrawGachaUnit(Seed seed, Gacha gacha) {
			var lineup = gacha.Lineup.Select(seed.UnitMaster).ToList();
			var rates = gacha.Rates.Where(r => lineup.Any(m => m.RarityId == r.RarityId)).ToList();
			double roll = GachaRandom.NextDouble() * rates.Sum(r => r.Rate);
			var rate = rates.Last();
			foreach (var r in rates) {
				if (roll < r.Rate) {
					rate = r;
					break;
				}
				roll -= r.Rate;
			}
			var candidates = lineup.Where(m => m.RarityId == rate.RarityId).ToList();
			return candidates[GachaRandom.Next(candidates.Count)];
		}

		// The daily free call of the point gachas.
		static bool CanGachaFree(Seed seed, Player player) {
			return seed.Gachas.Any(g => g.Free) && player.FreeGachaDay != GachaDay(State.Now());
		}

		static string GachaDay(int now) {
			return DateTimeOffset.FromUnixTimeSeconds(now).ToOffset(TimeSpan.FromHours(9)).ToString("yyyy-MM-dd");
		}

		static int FreeReleasedAt(Player player, Gacha gacha) {
			int at;
			return player.GachaFreeReleasedAt.TryGetValue(gacha.Id, out at) ? at : 1;
		}

		static bool CampaignRunning(GachaCampaign c) {
			int now = State.Now();
			return c.BeginAt <= now && now <= c.EndAt;
		}

		// GachaResponse: a Campaigns, b Cost, c CostName, e DropNum, f Free, g Id, h Interface, i Name, j PayType,
		// k PositionTypeId, l Spotlight, m BeginAt, n EndAt, o ButtonPopup, p FreeReleasedAt.
		static Dictionary<string, object> GachaShape(Seed seed, Player player, Gacha g) {
			var shape = Map(
				"a", List(g.Campaigns, c => {
					var campaign = Map("a", c.BeginAt, "b", c.EndAt, "c", g.Id, "d", c.Id, "e", c.IsFirstLimited, "f", c.Name, "h", c.TypeId);
					if (c.OverridedInterfaceId != 0) {
						campaign["g"] = GachaUiShape(seed.GachaUi(c.OverridedInterfaceId));
					}
					return campaign;
				}),
				"b", g.Cost,
				"c", g.CostName,
				"e", g.DropNum,
				"f", g.Free,
				"g", g.Id,
				"h", GachaUiShape(seed.GachaUi(g.InterfaceId)),
				"i", g.Name,
				"j", g.PayType,
				"k", g.PositionTypeId,
				"l", g.Spotlight,
				"m", g.BeginAt,
				"n", g.EndAt,
				"o", g.ButtonPopup);
			if (g.FreeReleaseHours > 0) {
				shape["p"] = FreeReleasedAt(player, g);
			}
			return shape;
		}

		// GachaInterfaceResponse: a BalloonText, b BannerId, c DefaultTab, d Id, e Name, f PickupId, g TabIndex, h TabTitle, i DefaultPriority.
		static Dictionary<string, object> GachaUiShape(GachaUi ui) {
			return Map(
				"a", ui.BalloonText.Cast<object>().ToList(),
				"b", ui.BannerId,
				"c", ui.DefaultTab,
				"d", ui.Id,
				"e", ui.Name,
				"f", ui.PickupId,
				"g", ui.TabIndex,
				"h", ui.TabTitle,
				"i", ui.DefaultPriority);
		}

		// The luna-stone shop: the products on sale, the store receipt checked and the stones granted once per order.

		// PurchaseInfoRequest: a DeviceTypeId. PurchaseInfoResponse: a AmountOfMonth, b LunaStones.
		static Dictionary<string, object> PurchaseInfo(Call call, Dictionary<string, object> request) {
			return Map("a", AmountOfMonth(call.Player), "b", LunaStonesShape(call.State.Seed));
		}

		// PurchaseValidateRequest: a DeviceTypeId, b Id, c Identifier. PurchaseValidateResponse: a Result.
		static Dictionary<string, object> PurchaseValidate(Call call, Dictionary<string, object> request) {
			var stone = call.State.Seed.LunaStones.FirstOrDefault(s => s.Id == Int(request, "b") && s.Identifier == Str(request, "c"));
			int now = State.Now();
			if (stone == null || now < stone.BeginAt || stone.EndAt < now) {
				throw new ApiError(404, "この商品は販売されていません。");
			}
			return Map("a", true);
		}

		// The store's public key: the store signs the purchase data of each receipt with the private key that only it holds.
		static readonly string StorePublicKey = "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAp9ltQ4F6qbF6wx7WfzBlZErTFf9H0Lb8dbWQ0aFKZaSNvMkIh3LFXiFs0u7OwFuNs2WlYjvc2B00eWRSAhHu6WEmr9ZmrxULpKtYEt4nH+aybeb14sVh8BlnsOzraAmOBDuQD0YuNXcGt9cnhWnUnXoek/PUxD6tKKzr4n07gabqUZc2PblNE6iRxCSDIEK7C4wkst+BCYLt7Al3FAePrV8tHGDNbikFO8jIqfR/56Sd0PvHuQwCFbbEqKofv9ytAq6KGZS3LCBzfYfiiQWwKu71lkpk+s+kQqx+ruHpVOCRs/zy4pdEEMMl3j/N4/VgDOl/JL0h+fbaM9695dhevQIDAQAB";

		// PurchaseRequest: a DeviceTypeId, b Receipt (url-safe base64 of the store's receipt: receipt, the purchase data with orderId,
		// productId, developerPayload; signature, the store's SHA256withRSA signature of it).
		// PurchaseResponse: a AmountOfMonth, b Count, c Wallet, d LunaStones, e BuyableLoginBonusItem. A bad, unsigned or used receipt answers 402.
		static Dictionary<string, object> Purchase(Call call, Dictionary<string, object> request) {
			var player = call.Player;
			string orderId, productId, payload;
			try {
				var base64 = (Str(request, "b") ?? string.Empty).Replace('-', '+').Replace('_', '/');
				var receipt = System.Text.Json.JsonDocument.Parse(Convert.FromBase64String(base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '='))).RootElement;
				var data = System.Text.Encoding.UTF8.GetBytes(receipt.GetProperty("receipt").GetString());
				using (var rsa = System.Security.Cryptography.RSA.Create()) {
					rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(StorePublicKey), out _);
					if (!rsa.VerifyData(data, Convert.FromBase64String(receipt.GetProperty("signature").GetString()),
							System.Security.Cryptography.HashAlgorithmName.SHA256, System.Security.Cryptography.RSASignaturePadding.Pkcs1)) {
						throw new FormatException();
					}
				}
				var json = System.Text.Json.JsonDocument.Parse(data).RootElement;
				orderId = json.GetProperty("orderId").GetString();
				productId = json.GetProperty("productId").GetString();
				payload = json.GetProperty("developerPayload").GetString();
			} catch (Exception) {
				throw new ApiError(402, "レシートが正しくありません。");
			}
			var stone = call.State.Seed.LunaStones.FirstOrDefault(s => s.Identifier == productId);
			string key = call.Client.Secret + "&" + Crypto.Md5Hex(call.Client.Id);
			if (stone == null || payload != Crypto.Sign(key, System.Text.Encoding.UTF8.GetBytes(productId))) {
				throw new ApiError(402, "レシートが正しくありません。");
			}
			if (player.PurchasedOrderIds.Contains(orderId)) {
				throw new ApiError(402, "このレシートは使用済みです。");
			}
			player.PurchasedOrderIds.Add(orderId);
			player.AmountOfMonth = AmountOfMonth(player) + stone.Price;
			player.PayStone += stone.Count;
			return Map(
				"a", player.AmountOfMonth,
				"b", stone.Count,
				"c", WalletShape(player),
				"d", LunaStonesShape(call.State.Seed),
				"e", false);
		}

		// RaiseUpperLimitRequest: a Type (0 friends, 1 units, 2 regalias). RaiseUpperLimitResponse: a Result, b Updates, c Wallet.
		// Each step costs stones and adds slots, up to the seed's ceiling.
		static Dictionary<string, object> RaiseUpperLimit(Call call, Dictionary<string, object> request) {
			var player = call.Player;
			var limits = call.State.Seed.UpperLimits;
			int type = Int(request, "a");
			if (type < 0 || type > 2) {
				throw new ApiError(400, "拡張できない枠です。");
			}
			int current = type == 0 ? player.MaxFriend : type == 1 ? player.MaxUnit : player.MaxRegalia;
			if (current + limits.Step > limits.Ceilings[type]) {
				throw new ApiError(400, "これ以上拡張できません。");
			}
			SpendStones(player, limits.Cost);
			current += limits.Step;
			if (type == 0) {
				player.MaxFriend = current;
			} else if (type == 1) {
				player.MaxUnit = current;
			} else {
				player.MaxRegalia = current;
			}
			return Map(
				"a", true,
				"b", new List<object> { Map("a", new[] { "max_friend", "max_unit", "max_regalia" }[type], "b", current) },
				"c", WalletShape(player));
		}

		// The amount paid this month (a new month starts from nothing).
		static int AmountOfMonth(Player player) {
			string month = GachaDay(State.Now()).Substring(0, 7);
			if (player.PurchaseMonth != month) {
				player.PurchaseMonth = month;
				player.AmountOfMonth = 0;
			}
			return player.AmountOfMonth;
		}

		// LunaStoneResponse: a Id, b Identifier, c Name, d Price, e SortOrder, f BeginAt, g EndAt, h Limited, i Description, j AssetPath.
		static List<object> LunaStonesShape(Seed seed) {
			return List(seed.LunaStones, s => Map(
				"a", s.Id, "b", s.Identifier, "c", s.Name, "d", s.Price, "e", s.SortOrder,
				"f", s.BeginAt, "g", s.EndAt, "h", s.Limited, "i", s.Description, "j", s.AssetPath));
		}

		// The boutique page: its dress-up trades, the player's items and the unit that tries the items on.

		// BoutiquePageRequest: a PageId. BoutiquePageResponse: a ItemTrades, b Items, c UnitMasterData, d ItemTradePage.
		static Dictionary<string, object> BoutiquePage(Call call, Dictionary<string, object> request) {
			var seed = call.State.Seed;
			var boutique = seed.Boutique;
			if (Int(request, "a") != boutique.PageId) {
				throw new ApiError(404, "このページはありません。");
			}
			return Map(
				"a", ItemTradesOf(call, boutique.PageId),
				"b", List(call.Player.Items.Where(i => i.Count > 0), ItemShape),
				"c", UnitMasterShape(seed.UnitMaster(boutique.UnitMasterId)),
				"d", Map("a", boutique.PageId, "b", boutique.Name, "c", new List<object>(), "d", boutique.BalloonText, "e", boutique.PageDescription));
		}

		// Lucky bags: bought with stones up to their limit; the rewards go to the present box.

		// FetchFukubukurosResponse: a FukubukuroItems, b Fukubukuros (FukubukuroResponse: a BeginAt, b Bgm, c EndAt, d Id, e Name).
		static Dictionary<string, object> FetchFukubukuros(Call call, Dictionary<string, object> request) {
			int now = State.Now();
			var open = call.State.Seed.Fukubukuros.Where(f => f.BeginAt <= now && now <= f.EndAt).ToList();
			return Map(
				"a", List(open.SelectMany(f => f.Items.Select(i => FukubukuroItemShape(call.Player, f, i))), i => i),
				"b", List(open, f => Map("a", f.BeginAt, "b", f.Bgm, "c", f.EndAt, "d", f.Id, "e", f.Name)));
		}

		// ExecuteFukubukuroRequest: a FukubukuroId, b FukubukuroItemId. ExecuteFukubukuroResponse: a FukubukuroItems, b Wallet.
		static Dictionary<string, object> ExecuteFukubukuro(Call call, Dictionary<string, object> request) {
			var player = call.Player;
			int now = State.Now();
			var bag = call.State.Seed.Fukubukuros.FirstOrDefault(f => f.Id == Int(request, "a") && f.BeginAt <= now && now <= f.EndAt);
			var item = bag == null ? null : bag.Items.FirstOrDefault(i => i.Id == Int(request, "b"));
			if (item == null) {
				throw new ApiError(404, "この福袋は販売されていません。");
			}
			int bought;
			player.FukubukuroBought.TryGetValue(item.Id, out bought);
			if (bought >= item.LimitCount) {
				throw new ApiError(400, "購入できる上限に達しています。");
			}
			SpendStones(player, item.Cost);
			player.FukubukuroBought[item.Id] = bought + 1;
			foreach (var reward in item.Rewards) {
				player.Presents.Add(PresentOf(new Reward {
					ItemTypeId = reward.TypeId, ChildMasterId = reward.Item.Id, Type = reward.Item.Type, ItemName = reward.Item.Name,
					ItemCount = reward.Item.Count, ItemParams = reward.Item.Params }, bag.Name + "の" + item.Name + "です。"));
			}
			return Map("a", List(bag.Items, i => FukubukuroItemShape(player, bag, i)), "b", WalletShape(player));
		}

		// FukubukuroItemResponse: a Buyable, b Cost, c FukubukuroId, d Id, e Label, f LimitCount, g Name, h Rewards, i TabName.
		// FukubukuroItemRewardResponse: a Count, b DisplayOrder, c ItemId, d ItemMaster.
		static Dictionary<string, object> FukubukuroItemShape(Player player, Fukubukuro bag, FukubukuroItem item) {
			int bought;
			player.FukubukuroBought.TryGetValue(item.Id, out bought);
			return Map(
				"a", bought < item.LimitCount,
				"b", item.Cost,
				"c", bag.Id,
				"d", item.Id,
				"e", item.Label,
				"f", item.LimitCount,
				"g", item.Name,
				"h", List(item.Rewards, r => Map(
					"a", r.Item.Count, "b", r.DisplayOrder, "c", r.Item.Id,
					"d", Map("a", r.Item.Id, "b", r.Item.Id, "c", r.Item.Name, "d", r.TypeId, "e", State.Plain(r.Item.Params)))),
				"i", item.TabName);
		}
	}
}
