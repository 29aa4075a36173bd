// Stand-in for the game server: the unit screens (list, sell, leader and helper, chat icon, awakening, partners, detail, composition, evolution, party, dress-up).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	static partial class Handlers
	{
		static Unit UnitOf(Call call, string id) {
			var unit = call.Player.FindUnit(id);
			if (unit == null) {
				throw new ApiError(404, "ユニットが見つかりません。");
			}
			return unit;
		}

		static List<object> RequestList(Dictionary<string, object> request, string key) {
			object value;
			return request.TryGetValue(key, out value) && value is List<object> list ? list : new List<object>();
		}

		// UserUnitResponse keys beyond UnitShape's basics.
		static Dictionary<string, object> UnitParts(Seed seed, Unit u, Dictionary<string, object> shape) {
			var master = seed.UnitMaster(u.MasterId);
			shape["d"] = u.AwakeCountByItem;
			shape["e"] = u.BelongingIds.Cast<object>().ToList();
			shape["f"] = u.Belonging;
			shape["h"] = u.NewBadge;
			var d = u.Dressup ?? new Dressup();
			shape["i"] = Map("a", d.BackId, "b", d.FaceId, "c", d.HeadId, "d", d.NeckId, "e", d.SkinId, "f", d.TailId);
			shape["j"] = List(master.Evolutions, e => Map(
				"a", e.Cost,
				"b", UnitMasterShape(seed.UnitMaster(e.UnitId)),
				"c", List(e.Items, i => Map("id", i.Id, "count", i.Count))));
			shape["s"] = u.PartnerIds.Cast<object>().ToList();
			shape["w"] = u.SkillExp;
			shape["y"] = Unit.NextExpFor(u.SkillLevel, 0, 0);
			shape["z"] = u.SkillTotalExp;
			shape["ab"] = u.UnlockPartnerCount;
			return UnitRegaliaParts(seed, u, shape);
		}

		// UnitMasterDataResponse keys beyond UnitMasterShape's basics.
		static Dictionary<string, object> UnitMasterParts(UnitMaster m, Dictionary<string, object> shape) {
			if (m.LeaderSkill != null) {
				var s = m.LeaderSkill;
				shape["q"] = Map("a", State.Plain(s.BaseParamMap), "c", s.Id, "d", s.Name, "e", s.TargetId, "f", s.TypeId);
			}
			if (m.BaseEffect != null) {
				shape["k"] = BaseEffectShape(m.BaseEffect);
			}
			shape["m"] = m.EquipableTypes.Cast<object>().ToList();
			shape["u"] = m.MaxPartnerCount;
			shape["ad"] = m.StoryId;
			return shape;
		}

		// FetchAllUnitsResponse: a Units.
		static Dictionary<string, object> FetchAllUnits(Call call, Dictionary<string, object> request) {
			return Map("a", List(call.Player.MarkBelongings().Units, u => UnitShape(call.State.Seed, u)));
		}

		const int RealmMedalId = 2;

		// SellUnitsRequest: a UnitIds. SellUnitsResponse: b SellUnitIds, c SellingPrice, d Updates (coin, and the realm medals:
		// (rarity - 2) × (awakenings + 1) a unit of ★3 and up).
		static Dictionary<string, object> SellUnits(Call call, Dictionary<string, object> request) {
			var player = call.Player;
			var units = RequestList(request, "a").Select(id => UnitOf(call, id as string)).Distinct().ToList();
			if (units.Count == 0) {
				throw new ApiError(400, "売却するユニットを選んでください。");
			}
			foreach (var unit in units) {
				var master = call.State.Seed.UnitMaster(unit.MasterId);
				if (!master.Sellable || unit.Favorite || player.InParty(unit.Id)) {
					throw new ApiError(400, master.Name + "は売却できません。");
				}
			}
			var price = units.Sum(u => {
				var master = call.State.Seed.UnitMaster(u.MasterId);
				return u.Level * master.RarityId * 100 + master.AddSellPrice;
			});
			var medals = units.Sum(u => Math.Max(call.State.Seed.UnitMaster(u.MasterId).RarityId - 2, 0) * (u.AwakeCount + 1));
			player.Units.RemoveAll(units.Contains);
			player.Coin += price;
			var updates = new List<object> { UpdateInfoShape("coin", player.Coin) };
			if (medals > 0) {
				updates.Add(ItemsUpdateShape(new[] { player.GiveItem("exchangeable_item", RealmMedalId, "レルムメダル", new Dictionary<string, object>(), medals) }));
			}
			return Map("b", units.Select(u => (object)u.Id).ToList(), "c", price, "d", updates);
		}

		// UpdatePlayerUnitRequest: a Type (1 leader, 2 helper), b UnitId. UpdatePlayerUnitResponse: a HelperUnit, b LeaderUnit.
		static Dictionary<string, object> UpdatePlayerUnit(Call call, Dictionary<string, object> request) {
			var player = call.Player;
			var unit = UnitOf(call, Str(request, "b"));
			switch (Int(request, "a")) {
			case 1: player.LeaderUnitId = unit.Id; break;
			case 2: player.HelperId = unit.Id; break;
			default: throw new ApiError(400, "設定できない種類です。");
			}
			var response = new Dictionary<string, object>();
			var helper = player.HelperUnit;
			var leader = player.FindUnit(player.LeaderUnitId);
			if (helper != null) {
				response["a"] = UnitShape(call.State.Seed, helper);
			}
			if (leader != null) {
				response["b"] = UnitShape(call.State.Seed, leader);
			}
			return response;
		}

		// UpdateChatUnitRequest: a UnitId (the master id of an owned unit).
		static Dictionary<string, object> UpdateChatUnit(Call call, Dictionary<string, object> request) {
			var masterId = Int(request, "a");
			if (!call.Player.Units.Any(u => u.MasterId == masterId)) {
				throw new ApiError(404, "ユニットが見つかりません。");
			}
			call.Player.ChatUnitId = masterId;
			return Map();
		}

		// UseUnitExceedLimitItemRequest: a UnitId, b ItemId. Response: a Updates, b UpdateUnit (awakened once more).
		static Dictionary<string, object> UseUnitExceedLimitItem(Call call, Dictionary<string, object> request) {
			var unit = UnitOf(call, Str(request, "a"));
			if (!call.Player.SpendItem("unit_exceed_limit_item", Int(request, "b"), 1)) {
				throw new ApiError(400, "覚醒の書が足りません。");
			}
			unit.AwakeCount++;
			unit.AwakeCountByItem++;
			return Map("a", new List<object> { ItemsUpdateShape(new[] { call.Player.ItemOf("unit_exceed_limit_item", Int(request, "b")) }) }, "b", UnitShape(call.State.Seed, unit));
		}

		// WatchedUnitNewBadgeRequest: a UnitIds. Response: a UpdateUnits (badges off).
		static Dictionary<string, object> WatchedUnitNewBadge(Call call, Dictionary<string, object> request) {
			var units = RequestList(request, "a").Select(id => call.Player.FindUnit(id as string)).Where(u => u != null).ToList();
			units.ForEach(u => u.NewBadge = false);
			return Map("a", List(units, u => UnitShape(call.State.Seed, u)));
		}

		// SaveFavoriteUnitsRequest: a [{id, favorite}]. Response: a Result.
		static Dictionary<string, object> SaveFavoriteUnits(Call call, Dictionary<string, object> request) {
			foreach (Dictionary<string, object> info in RequestList(request, "a")) {
				UnitOf(call, Str(info, "id")).Favorite = Bool(info, "favorite");
			}
			return Map("a", true);
		}

		// SavePartnerRequest: a [{id, partner_ids}]. Response: a Updates.
		static Dictionary<string, object> SavePartner(Call call, Dictionary<string, object> request) {
			foreach (Dictionary<string, object> info in RequestList(request, "a")) {
				var unit = UnitOf(call, Str(info, "id"));
				var partners = RequestList(info, "partner_ids").Select(id => UnitOf(call, id as string).Id).ToList();
				if (partners.Count > unit.UnlockPartnerCount || partners.Contains(unit.Id) || partners.Distinct().Count() != partners.Count) {
					throw new ApiError(400, "パートナーに設定できません。");
				}
				unit.PartnerIds = partners;
			}
			return Map("a", new List<object>());
		}

		// CompositeUnitRequest: a CompositeTypeId (1 level, 2 skill), b ItemInfos [{id, count}], c UserUnitId.
		// CompositeUnitResponse: a SuccessType, b Updates, c UpdateUnit.
		static Dictionary<string, object> CompositeUnit(Call call, Dictionary<string, object> request) {
			var player = call.Player;
			var unit = UnitOf(call, Str(request, "c"));
			var master = call.State.Seed.UnitMaster(unit.MasterId);
			var level = Int(request, "a") == 1;
			var type = level ? "unit_composite_material" : "unit_skill_material";
			var uses = RequestList(request, "b").Cast<Dictionary<string, object>>()
				.Select(i => new { Item = player.ItemOf(type, Int(i, "id")), Count = Int(i, "count") }).ToList();
			if (uses.Count == 0 || uses.Any(u => u.Item == null || u.Count <= 0 || u.Item.Count < u.Count)) {
				throw new ApiError(400, "素材が足りません。");
			}
			int exp = 0, cost = 0;
			foreach (var use in uses) {
				var p = State.Plain(use.Item.Params);
				var baseExp = (int)p["base_exp"];
				if (level) {
					exp += (baseExp + ((int)p["attribute_id"] == master.AttributeId ? (int)p["attribute_bonus"] : 0)) * use.Count;
					cost += (int)Math.Ceiling((int)p["cost"] * (1 + Math.Floor(unit.Level / 5f) / 10)) * use.Count;
				} else {
					exp += baseExp * use.Count;
				}
			}
			if (player.Coin < cost) {
				throw new ApiError(400, "ゼルが足りません");
			}
			player.Coin -= cost;
			uses.ForEach(u => u.Item.Count -= u.Count);
			if (level) {
				var grown = Unit.Grow(unit.Level, unit.Exp, unit.NextExp, exp, unit.MaxLevel(master));
				unit.SetLevel(master, grown[0]);
				unit.Exp = grown[1];
				unit.NextExp = grown[2];
				unit.TotalExp += exp;
			} else {
				var grown = Unit.Grow(unit.SkillLevel, unit.SkillExp, Unit.NextExpFor(unit.SkillLevel, 0, 0), exp, master.Skill.MaxLevel);
				unit.SkillLevel = grown[0];
				unit.SkillExp = grown[1];
				unit.SkillTotalExp += exp;
			}
			return Map("a", 1, "b", new List<object> { UpdateInfoShape("coin", player.Coin) }, "c", UnitShape(call.State.Seed, unit));
		}

		// EvolutionUnitRequest: a EvolutionUnitId, b UnitId, c EvolutionAwakeCount.
		// EvolutionUnitResponse: a EvolutionUnit, d Parties, g UpdateRegalias, h Updates. The unit keeps its id and level.
		static Dictionary<string, object> EvolutionUnit(Call call, Dictionary<string, object> request) {
			var player = call.Player;
			var unit = UnitOf(call, Str(request, "b"));
			var evolution = call.State.Seed.UnitMaster(unit.MasterId).Evolutions.FirstOrDefault(e => e.UnitId == Int(request, "a"));
			if (evolution == null) {
				throw new ApiError(400, "このユニットは進化できません。");
			}
			if (player.Coin < evolution.Cost || evolution.Items.Any(i => (player.ItemOf("evolution_material", i.Id)?.Count ?? 0) < i.Count)) {
				throw new ApiError(400, "進化に必要な素材またはゼルが足りません。");
			}
			player.Coin -= evolution.Cost;
			evolution.Items.ForEach(i => player.SpendItem("evolution_material", i.Id, i.Count));
			var master = call.State.Seed.UnitMaster(evolution.UnitId);
			unit.MasterId = master.Id;
			unit.SetLevel(master, Math.Min(unit.Level, master.MaxLevel));
			return Map(
				"a", UnitShape(call.State.Seed, unit),
				"d", List(player.Parties, PartyShape),
				"g", new List<object>(),
				"h", new List<object> { UpdateInfoShape("coin", player.Coin), ItemsUpdateShape(evolution.Items.Select(i => player.ItemOf("evolution_material", i.Id))) });
		}

		// FetchPartiesRequest: a CachedPartyIds. FetchPartiesResponse: a Parties, b Units (their members).
		static Dictionary<string, object> FetchParties(Call call, Dictionary<string, object> request) {
			var player = call.Player.MarkBelongings();
			var ids = player.Parties.SelectMany(p => p.MemberIds.Concat(new[] { p.LeaderId })).ToList();
			return Map("a", List(player.Parties, PartyShape), "b", List(player.Units.Where(u => ids.Contains(u.Id)), u => UnitShape(call.State.Seed, u)));
		}

		// SavePartyRequest: a Parties [{id, leader_id, member_ids}], b PrimaryPartyId. SavePartyResponse: a Updates.
		static Dictionary<string, object> SaveParty(Call call, Dictionary<string, object> request) {
			var player = call.Player;
			var primary = player.Parties.FirstOrDefault(p => p.Id == Int(request, "b"));
			if (primary == null) {
				throw new ApiError(404, "パーティが見つかりません。");
			}
			var saved = new List<Party>();
			foreach (Dictionary<string, object> info in RequestList(request, "a")) {
				var party = player.Parties.FirstOrDefault(p => p.Id == Int(info, "id"));
				var leader = player.FindUnit(Str(info, "leader_id"));
				var members = RequestList(info, "member_ids").Select(id => id as string).ToList();
				if (party == null || leader == null || members.Any(id => id != null && id != "0" && id != "dummy" && player.FindUnit(id) == null)) {
					throw new ApiError(400, "パーティに編成できないユニットがいます。");
				}
				saved.Add(new Party { Id = party.Id, LeaderId = leader.Id, MemberIds = members });
			}
			foreach (var party in saved) {
				player.Parties[player.Parties.FindIndex(p => p.Id == party.Id)] = party;
			}
			player.PartyId = primary.Id;
			return Map("a", new List<object> { UpdateInfoShape("party_id", player.PartyId) });
		}

		// SaveDressupRequest: a BackId, b FaceId, c HeadId, d NeckId, e SkinId, f TailId, g UserUnitId (0: the part taken off).
		// SaveDressupResponse: a UpdatedUnits, b Updates.
		static Dictionary<string, object> SaveDressup(Call call, Dictionary<string, object> request) {
			var unit = UnitOf(call, Str(request, "g"));
			var ids = new[] { "a", "b", "c", "d", "e", "f" }.Select(k => Int(request, k)).ToList();
			if (ids.Any(id => id != 0 && (call.Player.ItemOf("dressup_item", id)?.Count ?? 0) <= 0)) {
				throw new ApiError(400, "持っていないパーツは着せられません。");
			}
			unit.Dressup = new Dressup { BackId = ids[0], FaceId = ids[1], HeadId = ids[2], NeckId = ids[3], SkinId = ids[4], TailId = ids[5] };
			return Map("a", new List<object> { UnitShape(call.State.Seed, unit) }, "b", new List<object>());
		}
	}
}
