// Stand-in for the game server: the my page (pool bonus, login bonus, present box, missions, start-dash achievements, information).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace GameServer
{
	static partial class Handlers
	{
		const int JapanOffset = 9 * 3600;

		// ReceivePoolBonusResponse: a CollectZeruByLevel, b Items, c Level, d Medal, e MotionType, f Rankup, g ReceivedAt,
		// h TillNextLevel, i Updates, j Zeru. The pool fills with PoolZeruPerLevel × level Mira an hour, up to PoolMaxHours;
		// the Mira received counts towards the next pool level (PoolLevels: the Mira each level needs).
		static Dictionary<string, object> ReceivePoolBonus(Call call, Dictionary<string, object> request) {
			var player = call.Player;
			var seed = call.State.Seed;
			int now = State.Now();
			int seconds = Math.Min(now - player.PoolReceivedAt, seed.PoolMaxHours * 3600);
			if (seconds < 2 * 3600) {
				throw new ApiError(400, "おこづかいはまだ貯まっていません。");
			}
			int zeru = seconds * player.PoolLevel * seed.PoolZeruPerLevel / 3600;
			player.Coin += zeru;
			player.PoolReceivedAt = now;
			player.PoolCollected += zeru;
			int level = player.PoolLevel;
			while (player.PoolLevel <= seed.PoolLevels.Count && player.PoolCollected >= seed.PoolLevels[player.PoolLevel - 1]) {
				player.PoolCollected -= seed.PoolLevels[player.PoolLevel - 1];
				player.PoolLevel++;
			}
			return Map(
				"a", PoolCollected(seed, player),
				"b", new List<object>(),
				"c", player.PoolLevel,
				"d", 0,
				"e", 0,
				"f", player.PoolLevel > level,
				"g", now,
				"h", PoolTillNextLevel(seed, player),
				"i", UpdatesShape(player),
				"j", zeru);
		}

		// At the last level the pool shows full.
		static int PoolCollected(Seed seed, Player player) {
			return player.PoolLevel > seed.PoolLevels.Count ? seed.PoolLevels.Last() : player.PoolCollected;
		}

		static int PoolTillNextLevel(Seed seed, Player player) {
			return seed.PoolLevels[Math.Min(player.PoolLevel, seed.PoolLevels.Count) - 1];
		}

		// LoginBonusResponse: a CheckedAt, b LoginBonuses, c BuyableLoginBonusItem. The first call of a day (Japan time)
		// counts one more login and sends each campaign's bonus of that day to the present box.
		static Dictionary<string, object> LoginBonus(Call call, Dictionary<string, object> request) {
			var player = call.Player;
			int now = State.Now();
			var bonuses = new List<object>();
			if (player.LoginBonusCheckedAt == 0 || (player.LoginBonusCheckedAt + JapanOffset) / 86400 < (now + JapanOffset) / 86400) {
				player.LoginBonusDays++;
				player.LoginBonusCheckedAt = now;
				foreach (var campaign in call.State.Seed.LoginBonusCampaigns) {
					int index = (player.LoginBonusDays - 1) % campaign.Items.Count + 1;
					var reward = campaign.Items[index - 1];
					player.Presents.Add(PresentOf(reward, string.Format("{0} {1}日目のボーナスです。", campaign.CampaignName, player.LoginBonusDays)));
					bonuses.Add(Map(
						"a", player.LoginBonusDays,
						"b", index,
						"c", Map(
							"b", campaign.BonusType,
							"c", campaign.CampaignId,
							"d", campaign.CampaignName,
							"f", campaign.Items.Select((item, i) => (object)Map("a", i + 1, "b", item.ItemCount, "c", ItemMasterShape(item))).ToList(),
							"g", campaign.CampaignId),
						"d", new List<object>()));
				}
			}
			return Map("a", player.LoginBonusCheckedAt, "b", bonuses, "c", false);
		}

		// PresentListResponse: a PresentReceivedHistories, b Presents.
		static Dictionary<string, object> PresentList(Call call, Dictionary<string, object> request) {
			return Map("a", List(call.Player.PresentHistories, PresentShape), "b", List(call.Player.Presents, PresentShape));
		}

		// ReceivePresentsRequest: a PresentIds. ReceivePresentsResponse: a Items, b ReceivedIds, c Units, d Updates, e Wallet.
		static Dictionary<string, object> ReceivePresents(Call call, Dictionary<string, object> request) {
			var player = call.Player;
			var seed = call.State.Seed;
			var ids = request.TryGetValue("a", out var value) && value is List<object> list ? list.Select(Convert.ToString).ToList() : new List<string>();
			var presents = player.Presents.Where(p => ids.Contains(p.Id)).ToList();
			if (presents.Count == 0) {
				throw new ApiError(400, "受け取れるプレゼントがありません。");
			}
			if (player.Units.Count + presents.Where(p => p.ItemTypeId == UnitType).Sum(p => p.Count) > player.MaxUnit) {
				throw new ApiError(400, "ユニットの所持数が上限を超えるため受け取れません。", "受け取り失敗");
			}
			var items = new List<Item>();
			var units = new List<Unit>();
			foreach (var present in presents) {
				Grant(seed, player, present, items, units);
				player.Presents.Remove(present);
				player.PresentHistories.Add(present);
			}
			return Map(
				"a", List(items.Distinct(), ItemShape),
				"b", presents.Select(p => (object)p.Id).ToList(),
				"c", List(units, u => UnitShape(seed, u)),
				"d", UpdatesShape(player),
				"e", WalletShape(player));
		}

		// MissionListResponse: a Missions (the missions whose rewards are not applied yet).
		static Dictionary<string, object> MissionList(Call call, Dictionary<string, object> request) {
			var player = call.Player;
			return Map("a", List(call.State.Seed.Missions.Where(m => !player.AppliedMissionIds.Contains(m.Id)), m => {
				int count = Math.Min(MissionCount(player, m), m.Border);
				return Map(
					"b", m.Border,
					"c", m.ChildMasterId,
					"d", count,
					"g", m.Id,
					"h", false,
					"i", count >= m.Border,
					"j", m.MissionType == 2,
					"k", m.ItemCount,
					"l", m.ChildMasterId,
					"m", m.ItemName,
					"n", m.ItemTypeId,
					"o", m.SortOrder,
					"p", State.Plain(m.ItemParams),
					"q", m.MissionType);
			}));
		}

		// ApplyMissionsRequest: a MissionIds. ApplyMissionsResponse: a Result. The rewards go to the present box.
		static Dictionary<string, object> ApplyMissions(Call call, Dictionary<string, object> request) {
			var player = call.Player;
			var ids = request.TryGetValue("a", out var value) && value is List<object> list ? list.Select(Convert.ToInt32).ToList() : new List<int>();
			var missions = ids.Select(id => call.State.Seed.Missions.FirstOrDefault(m => m.Id == id)).ToList();
			if (missions.Count == 0 || missions.Any(m => m == null || player.AppliedMissionIds.Contains(m.Id) || MissionCount(player, m) < m.Border)) {
				throw new ApiError(400, "達成していないミッションの報酬は受け取れません。");
			}
			foreach (var mission in missions) {
				player.AppliedMissionIds.Add(mission.Id);
				player.Presents.Add(PresentOf(mission, string.Format("ミッション「{0}」の報酬です。", mission.Description)));
			}
			return Map("a", true);
		}

		// StartDashAchievementListResponse: a Achievements, b CurrentStepId, c ReceiveBonusArchivementIds. Listing them hands
		// out the rewards of cleared achievements (and of a step whose achievements are all received) to the present box; the
		// current step is the one the player stood at before, where the popup plays what was received now.
		static Dictionary<string, object> StartDashAchievementList(Call call, Dictionary<string, object> request) {
			var player = call.Player;
			var all = call.State.Seed.StartDashAchievements;
			var now = new List<object>();
			var open = all.Where(a => a.IsCompleteBonus && !player.ReceivedAchievementIds.Contains(a.Id)).Select(a => a.StepId).ToList();
			foreach (var achievement in all.Where(a => !player.ReceivedAchievementIds.Contains(a.Id))) {
				var step = all.Where(a => a.StepId == achievement.StepId && !a.IsCompleteBonus);
				bool cleared = achievement.IsCompleteBonus ? step.All(a => player.ReceivedAchievementIds.Contains(a.Id)) : player.ClearedAchievementIds.Contains(achievement.Id);
				if (cleared) {
					player.ReceivedAchievementIds.Add(achievement.Id);
					player.Presents.Add(PresentOf(achievement, string.Format("スタートダッシュミッション「{0}」の報酬です。", achievement.Description)));
					now.Add(achievement.Id);
				}
			}
			return Map(
				"a", List(all, a => Map(
					"a", a.ChildMasterId,
					"b", player.ClearedAchievementIds.Contains(a.Id) || player.ReceivedAchievementIds.Contains(a.Id),
					"c", a.ItemCount,
					"d", a.Description,
					"e", a.Id,
					"f", a.IsCompleteBonus,
					"g", a.ChildMasterId,
					"h", a.ItemName,
					"i", State.Plain(a.ItemParams),
					"j", a.ItemTypeId,
					"k", player.ReceivedAchievementIds.Contains(a.Id),
					"l", a.StepId)),
				"b", open.Count > 0 ? open.Min() : all.Max(a => a.StepId),
				"c", now);
		}

		// UpdateInformationBadgeResponse: a Result. The player has read the information.
		static Dictionary<string, object> UpdateInformationBadge(Call call, Dictionary<string, object> request) {
			call.Player.InformationRead = true;
			return Map("a", true);
		}

		// The information pages that the game's web view opens (information/whats_new, information/event): the seed's
		// notices of that category, each with its link to the game (uniwebview://<command>?...); null for other paths.
		public static string InformationPage(Seed seed, string path) {
			if (!path.StartsWith("information/")) {
				return null;
			}
			string category = path.Substring("information/".Length);
			var html = new System.Text.StringBuilder("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>お知らせ</title></head><body>");
			foreach (var notice in seed.Informations.Where(n => n.Category == category)) {
				html.AppendFormat("<section><h2>{0}</h2><p>{1}</p><a href=\"{2}\">{3}</a></section>",
					WebUtility.HtmlEncode(notice.Title), WebUtility.HtmlEncode(notice.Body), WebUtility.HtmlEncode(notice.Link), WebUtility.HtmlEncode(notice.LinkName));
			}
			return html.Append("</body></html>").ToString();
		}

		// The badge counts of the my page (BadgeResponse f, g, l, m).
		static bool IsNewInformation(Player player) {
			return !player.InformationRead;
		}

		static bool IsNotifyMission(Seed seed, Player player) {
			return seed.Missions.Any(m => !player.AppliedMissionIds.Contains(m.Id) && MissionCount(player, m) >= m.Border);
		}

		static int StartDashAchievementCount(Player player) {
			return player.ClearedAchievementIds.Count(id => !player.ReceivedAchievementIds.Contains(id));
		}

		static int MissionCount(Player player, MissionMaster mission) {
			int count;
			return player.MissionCounts.TryGetValue(mission.Id.ToString(), out count) ? count : 0;
		}

		const int LunaStoneType = 1, ZeruType = 2, FreeGachaPointType = 3, UnitType = 15;

		static void Grant(Seed seed, Player player, Present present, List<Item> items, List<Unit> units) {
			switch (present.ItemTypeId) {
			case LunaStoneType:
				player.FreeStone += present.Count;
				break;
			case ZeruType:
				player.Coin += present.Count;
				break;
			case FreeGachaPointType:
				player.FreeGachaPoint += present.Count;
				break;
			case UnitType:
				var master = seed.UnitMaster(present.ChildMasterId);
				for (int i = 0; i < present.Count; i++) {
					units.Add(player.GiveUnit(master));
				}
				break;
			default:
				items.Add(player.GiveItem(present.Type, present.ChildMasterId, present.Name, present.Params, present.Count));
				break;
			}
		}

		static Present PresentOf(Reward reward, string message) {
			return new Present {
				Id = Guid.NewGuid().ToString("N").Substring(0, 12),
				ItemTypeId = reward.ItemTypeId,
				ChildMasterId = reward.ChildMasterId,
				Type = reward.Type,
				Name = reward.ItemName,
				Count = reward.ItemCount,
				Message = message,
				ReceivedDate = DateTimeOffset.UtcNow.ToOffset(TimeSpan.FromSeconds(JapanOffset)).ToString("yyyy/MM/dd HH:mm"),
				Params = reward.ItemParams
			};
		}

		// API.PresentResponse.
		static Dictionary<string, object> PresentShape(Present p) {
			return Map(
				"a", p.ChildMasterId,
				"b", p.Count,
				"c", p.Id,
				"d", p.ChildMasterId,
				"e", p.ItemTypeId,
				"f", p.Message,
				"g", p.Name,
				"h", p.ReceivedDate,
				"i", p.Type,
				"j", State.Plain(p.Params));
		}

		// API.ItemMasterResponse: a ChildMasterId, b Id, c Name, d TypeId, e Params.
		static Dictionary<string, object> ItemMasterShape(Reward r) {
			return Map("a", r.ChildMasterId, "b", r.ChildMasterId, "c", r.ItemName, "d", r.ItemTypeId, "e", State.Plain(r.ItemParams));
		}

		// API.UpdateInfoResponse list: the player's values that these rewards change.
		static List<object> UpdatesShape(Player p) {
			return new List<object> { UpdateInfoShape("coin", p.Coin), UpdateInfoShape("free_gacha_point", p.FreeGachaPoint), UpdateInfoShape("wallet", WalletShape(p)) };
		}
	}
}
