// Stand-in for the game server: regalias (list, composite, equip, slot unlock, sell, new badges).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	static partial class Handlers
	{
		// API.RegaliaMasterDataResponse: a Description, c ExpMap, d Id, e MainEffects, f MaxLevel, g Name, h RarityId, j SeriesId, k TypeId.
		static Dictionary<string, object> RegaliaMasterShape(RegaliaMaster m) {
			return Map(
				"a", m.Description,
				"c", Enumerable.Range(1, m.NextExps.Count).ToDictionary(l => l.ToString(), l => (object)m.NextExp(l)),
				"d", m.Id,
				"e", List(m.Effects, e => Map("a", e.Format, "b", e.ParamId)),
				"f", m.MaxLevel,
				"g", m.Name,
				"h", m.RarityId,
				"j", m.SeriesId,
				"k", m.TypeId);
		}

		// API.RegaliaResponse: a BelongingId, b BelongingStatus (1 worn, 2 favourite), c CanEvolution, d CompositeCost, e CompositeExp,
		// f DisplayNewBadge, g EvolutionCount, h Exp, i Id, j Level, k MainEffects, m MasterId, n QualityId, o SellingPrice, p TotalExp,
		// q CreatedAt, r CanEvolutionSimulate.
		static Dictionary<string, object> RegaliaShape(Seed seed, Regalia r, Unit wearer) {
			var m = seed.RegaliaMaster(r.MasterId);
			return Map(
				"a", wearer == null ? null : wearer.Id,
				"b", (wearer == null ? 0 : 1) | (r.Favorite ? 2 : 0),
				"c", false,
				"d", m.CompositeCost * r.Level,
				"e", m.CompositeExp * r.Level,
				"f", r.NewBadge,
				"g", r.EvolutionCount,
				"h", r.Exp,
				"i", r.Id,
				"j", r.Level,
				"k", List(m.Effects, e => Map("a", State.Plain(e.Params), "b", 1, "c", 0)),
				"m", r.MasterId,
				"n", r.QualityId,
				"o", m.SellPrice * r.Level,
				"p", r.TotalExp,
				"q", r.CreatedAt,
				"r", false);
		}

		// UserUnitResponse keys of the unit's regalia slots: q MaxRegaliaCount, t RegaliaIds, u Regalias.
		static Dictionary<string, object> UnitRegaliaParts(Seed seed, Unit u, Dictionary<string, object> shape) {
			shape["q"] = u.RegaliaSlots.Count;
			shape["t"] = u.RegaliaSlots.Select(r => r == null ? null : (object)r.Id).ToList();
			shape["u"] = List(u.RegaliaSlots.Where(r => r != null), r => RegaliaShape(seed, r, u));
			return shape;
		}

		static Regalia RegaliaOf(Call call, object id) {
			var regalia = call.Player.AllRegalias.FirstOrDefault(r => r.Id == id as string);
			if (regalia == null) {
				throw new ApiError(404, "レガリアが見つかりません。");
			}
			return regalia;
		}

		// FetchRegaliasResponse: a RegaliaMasters, b Regalias (the player's, worn or not).
		static Dictionary<string, object> FetchRegalias(Call call, Dictionary<string, object> request) {
			var player = call.Player;
			return Map(
				"a", List(call.State.Seed.RegaliaMasters, RegaliaMasterShape),
				"b", List(player.AllRegalias, r => RegaliaShape(call.State.Seed, r, player.Wearer(r))));
		}

		// RegaliaCompositeRequest: a MaterialItems [{id, count}], b MaterialRegaliaIds, c RegaliaId.
		// RegaliaCompositeResponse: a RemoveRegaliaIds, b SuccessType, c UpdateRegalias, d Updates.
		static Dictionary<string, object> RegaliaComposite(Call call, Dictionary<string, object> request) {
			var player = call.Player;
			var seed = call.State.Seed;
			var consts = seed.RegaliaConsts;
			var target = RegaliaOf(call, Str(request, "c"));
			var master = seed.RegaliaMaster(target.MasterId);
			var coef = consts.Rarities.Where(r => r.Id == master.RarityId).Select(r => r.CompositeCostCoef).DefaultIfEmpty(1f).First();
			var materials = RequestList(request, "b").Select(id => RegaliaOf(call, id)).Distinct().ToList();
			var items = RequestList(request, "a").Cast<Dictionary<string, object>>()
				.Select(i => new { Item = player.ItemOf("regalia_composite_material", Int(i, "id")), Count = Int(i, "count") }).ToList();
			if (materials.Count + items.Count == 0 || items.Any(i => i.Item == null || i.Count <= 0 || i.Item.Count < i.Count)) {
				throw new ApiError(400, "素材が足りません。");
			}
			if (materials.Any(r => r == target || r.Favorite || player.Wearer(r) != null)) {
				throw new ApiError(400, "装備中やお気に入りのレガリアは素材にできません。");
			}
			int exp = 0, cost = 0;
			foreach (var material in materials) {
				var m = seed.RegaliaMaster(material.MasterId);
				exp += material.TotalExp + (int)Math.Ceiling(m.CompositeExp * material.Level * (m.SeriesId == master.SeriesId ? consts.CompositeBonusRate : 1f));
				cost += (int)Math.Ceiling(m.CompositeCost * material.Level * coef / 100) * 100;
			}
			foreach (var use in items) {
				var p = State.Plain(use.Item.Params);
				exp += (int)p["base_exp"] * use.Count;
				cost += (int)Math.Ceiling((int)p["cost"] * coef / 100) * 100 * use.Count;
			}
			if (player.Coin < cost) {
				throw new ApiError(400, "ゼルが足りません");
			}
			player.Coin -= cost;
			items.ForEach(i => i.Item.Count -= i.Count);
			player.Regalias.RemoveAll(materials.Contains);
			target.Grow(master, exp);
			return Map(
				"a", materials.Select(r => (object)r.Id).ToList(),
				"b", 1,
				"c", new List<object> { RegaliaShape(seed, target, player.Wearer(target)) },
				"d", new List<object> { UpdateInfoShape("coin", player.Coin), ItemsUpdateShape(items.Select(i => i.Item)) });
		}

		// RegaliaEquipRequest: a RegaliaIds (one per slot, null for none), b UnitId. RegaliaEquipResponse: a UpdateRegalias, b UpdateUnits.
		static Dictionary<string, object> RegaliaEquip(Call call, Dictionary<string, object> request) {
			var player = call.Player;
			var seed = call.State.Seed;
			var unit = UnitOf(call, Str(request, "b"));
			var wanted = RequestList(request, "a").Select(id => id == null ? null : RegaliaOf(call, id)).ToList();
			if (wanted.Count != unit.RegaliaSlots.Count || wanted.Where(r => r != null).Distinct().Count() != wanted.Count(r => r != null)) {
				throw new ApiError(400, "装備枠が合いません。");
			}
			if (seed.UnitMaster(unit.MasterId).SpeciesId != 1) {
				throw new ApiError(400, "このユニットはレガリアを装備できません。");
			}
			var units = new List<Unit> { unit };
			var changed = unit.RegaliaSlots.Where(r => r != null).Concat(wanted.Where(r => r != null)).Distinct().ToList();
			foreach (var regalia in wanted.Where(r => r != null)) {
				var wearer = player.Wearer(regalia);
				if (wearer != null && wearer != unit) {
					wearer.RegaliaSlots[wearer.RegaliaSlots.IndexOf(regalia)] = null;
					units.Add(wearer);
				}
				player.Regalias.Remove(regalia);
			}
			player.Regalias.AddRange(unit.RegaliaSlots.Where(r => r != null && !wanted.Contains(r)));
			unit.RegaliaSlots = wanted;
			return Map(
				"a", List(changed, r => RegaliaShape(seed, r, player.Wearer(r))),
				"b", List(units, u => UnitShape(seed, u)));
		}

		// RegaliaUnlockRequest: a UnitId. RegaliaUnlockResponse: a UpdateUnits, b Updates. One more slot for a release item of the unit's rarity.
		static Dictionary<string, object> RegaliaUnlock(Call call, Dictionary<string, object> request) {
			var unit = UnitOf(call, Str(request, "a"));
			var rarity = call.State.Seed.UnitMaster(unit.MasterId).RarityId;
			if (unit.RegaliaSlots.Count >= 3) {
				throw new ApiError(400, "これ以上装備枠を解放できません。");
			}
			var item = call.Player.Items.FirstOrDefault(i => i.Type == "regalia_unlock_item" && i.Count > 0 && (int)State.Plain(i.Params)["rarity_id"] == rarity);
			if (item == null) {
				throw new ApiError(400, "解放アイテムが足りません。");
			}
			item.Count--;
			unit.RegaliaSlots.Add(null);
			return Map("a", new List<object> { UnitShape(call.State.Seed, unit) }, "b", new List<object> { ItemsUpdateShape(new[] { item }) });
		}

		// RegaliaSellRequest: a RegaliaIds. RegaliaSellResponse: a Coin (gained), b RemoveRegaliaIds, c Updates.
		static Dictionary<string, object> RegaliaSell(Call call, Dictionary<string, object> request) {
			var player = call.Player;
			var regalias = RequestList(request, "a").Select(id => RegaliaOf(call, id)).Distinct().ToList();
			if (regalias.Count == 0 || regalias.Any(r => r.Favorite || player.Wearer(r) != null)) {
				throw new ApiError(400, "装備中やお気に入りのレガリアは売却できません。");
			}
			var coin = regalias.Sum(r => call.State.Seed.RegaliaMaster(r.MasterId).SellPrice * r.Level);
			player.Regalias.RemoveAll(regalias.Contains);
			player.Coin += coin;
			return Map("a", coin, "b", regalias.Select(r => (object)r.Id).ToList(), "c", new List<object> { UpdateInfoShape("coin", player.Coin) });
		}

		// RegaliaExpireNewBadgeRequest: a RegaliaIds. Response: a UpdateRegaliaIds.
		static Dictionary<string, object> RegaliaExpireNewBadge(Call call, Dictionary<string, object> request) {
			var regalias = RequestList(request, "a").Select(id => RegaliaOf(call, id)).ToList();
			regalias.ForEach(r => r.NewBadge = false);
			return Map("a", regalias.Select(r => (object)r.Id).ToList());
		}
	}
}
