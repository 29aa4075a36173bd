// Stand-in for the game server: the events' statuses, bonuses and rankings, and the delivery events' deliveries, gacha lineup and stories.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	static partial class Handlers
	{
		static Event EventOf(Call call, Dictionary<string, object> request, string key = "a") {
			var e = call.State.Seed.FindEvent(Int(request, key));
			if (e == null) {
				throw new ApiError(404, "イベントが見つかりません。");
			}
			return e;
		}

		// API.RankingPointResponse: a NextRequestAt, b Point, c Rank, d IsPercentile (the bonus range is one of percents), e NextBorderPoint
		// (to the next bonus range above), f Percentile (the rank's place in the ranking, in percent), g TierId, h TierName (the bonus range the rank is in).
		static Dictionary<string, object> RankingPointShape(Event e, Player player) {
			int rank = e.RankOf(player);
			var ranking = e.Ranking();
			float percentile = rank > 0 ? 100f * rank / ranking.Count : 0f;
			var range = rank > 0 ? e.RangeOf(rank, percentile) : null;
			int index = range == null ? e.RankingBonusRanges.Count : e.RankingBonusRanges.IndexOf(range);
			var upper = index > 0 ? e.RankingBonusRanges[index - 1] : null;
			int borderRank = upper == null ? 0 : upper.MaxRank > 0 ? upper.MaxRank : (int)(upper.MaxPercent * ranking.Count / 100f);
			int border = borderRank > 0 && borderRank <= ranking.Count ? ranking[borderRank - 1].Value + 1 - e.PointOf(player) : 0;
			return Map(
				"a", State.Now() + 60,
				"b", e.PointOf(player),
				"c", rank,
				"d", range != null && range.MaxRank == 0,
				"e", border,
				"f", percentile,
				"g", range == null ? 0 : range.TierId,
				"h", range == null ? null : range.TierName);
		}

		// EventUserStatusRequest: a EventId. EventUserStatusResponse: as API.RankingPointResponse.
		static Dictionary<string, object> EventUserStatus(Call call, Dictionary<string, object> request) {
			return RankingPointShape(EventOf(call, request), call.Player);
		}

		// The event part of a cleared quest's result: a quest of an open event's chapter earns ten points for each AP it cost, any other
		// quest but a score stage's (whose result shows its score) the running delivery event's delivery items (its top's quest button
		// opens the quest map), times the event's rate for the quest's fever and the pickup rate (one, and each party unit's extra as the
		// event's pickup: 2倍 adds one); a score-ranking event takes the quest's score at those rates and keeps the best. Point bonuses
		// passed go to the present box.
		// QuestResultResponse z EventPointResult (a AcquirePoint, b BasePoint, c EventId, d FeverRate, e PointBonuses, f RankingPoint,
		// g RareRate, h MultiRate), ab DeliveryEventPointResult (a AcquirePoint, b EventId, c PartyUnits, d DeliveryItemId,
		// e DeliveryItemName, f DeliveryItemUnitName, g BasePoint, h FeverRate, i RareRate, j SpecialRate); the party units (d Rate, e UserUnit)
		// are the party played's; ae Score (of a score-ranking event, its special bonuses the rates).
		static void EventQuestResult(Call call, int questId, Dictionary<string, object> result, QuestSession session, int[] measured) {
			var player = call.Player;
			var stage = player.Stages.FirstOrDefault(s => s.Quests.Any(q => q.Id == questId));
			var area = stage == null ? null : player.Areas.FirstOrDefault(a => a.Id == stage.AreaId);
			int now = State.Now();
			var running = call.State.Seed.Events.Where(ev => ev.BeginAt <= now && now < ev.EndAt).ToList();
			var e = area == null ? null : running.FirstOrDefault(ev => ev.ChapterId == area.ChapterId)
				?? (stage.ScoreBonuses.Count > 0 ? null : running.FirstOrDefault(ev => ev.Type == "delivery"));
			if (e == null) {
				return;
			}
			int basePoint = stage.Quests.First(q => q.Id == questId).Cost * 10;
			var units = player.UnitsOf(player.PartyOf(session));
			float feverRate = e.FeverRates[session.Fever], rareRate = 1f + units.Sum(u => e.PickupRateOf(u.MasterId));
			int point = (int)(basePoint * feverRate * rareRate);
			if (e.Type == "delivery") {
				int had;
				player.DeliveryPoints.TryGetValue(e.EventId, out had);
				player.DeliveryPoints[e.EventId] = had + point;
				result["ab"] = Map("a", point, "b", e.EventId, "c", List(units, u => Map("d", e.PickupRateOf(u.MasterId), "e", UnitShape(call.State.Seed, u))), "d", e.DeliveryItemId, "e", e.DeliveryItemName, "f", e.DeliveryItemUnitName,
					"g", basePoint, "h", feverRate, "i", rareRate, "j", 1f);
				return;
			}
			int before = e.PointOf(player);
			bool score = e.Type == "score_ranking";
			if (score) {
				point = (int)((measured[0] + 100 * measured[1]) * feverRate * rareRate);
			}
			int after = score ? Math.Max(before, point) : before + point;
			e.Points[player.Id] = after;
			var passed = e.PointBonuses.Where(b => b.NecessaryPoint > before && b.NecessaryPoint <= after).ToList();
			passed.ForEach(b => player.Presents.Add(PresentOf(b, string.Format("{0}のポイント報酬です。", e.Name))));
			if (score) {
				var specials = new List<object>();
				if (rareRate > 1f) {
					specials.Add(Map("a", "ピックアップボーナス", "b", "×" + rareRate.ToString("0.0")));
				}
				if (feverRate > 1f) {
					specials.Add(Map("a", "フィーバーボーナス", "b", "×" + feverRate.ToString("0.0")));
				}
				result["ae"] = QuestScoreShape(measured, before, point, e.EventId, RankingPointShape(e, player), specials);
				return;
			}
			result["z"] = Map("a", point, "b", basePoint, "c", e.EventId, "d", feverRate, "e", List(passed, b => EventBonusShape(e, b)),
				"f", RankingPointShape(e, player), "g", rareRate, "h", 0f);
		}

		// API.PointBonusResponse: a ChildMasterId, b Count, c EventId, d ItemId, e ItemTypeId, f Name, g NecessaryPoint, h Type, i Id, j Round, k Params, l ListVisible.
		static Dictionary<string, object> EventBonusShape(Event e, EventBonus b) {
			return Map(
				"a", b.ChildMasterId,
				"b", b.ItemCount,
				"c", e.EventId,
				"d", b.ChildMasterId,
				"e", b.ItemTypeId,
				"f", b.ItemName,
				"g", b.NecessaryPoint,
				"h", b.Type,
				"i", b.Id,
				"j", b.Round,
				"k", State.Plain(b.ItemParams),
				"l", true);
		}

		// EventPointBonusesResponse: a PointBonuses.
		static Dictionary<string, object> EventPointBonuses(Call call, Dictionary<string, object> request) {
			var e = EventOf(call, request);
			return Map("a", List(e.PointBonuses, b => EventBonusShape(e, b)));
		}

		// EventRankingBonusRangesResponse: a RankingBonusRanges (a Items (RewardItemResponse: a Count, b Item), b MaxPercent, c MaxRank,
		// d MinPercent, e MinRank, f TierId, g TierName).
		static Dictionary<string, object> EventRankingBonusRanges(Call call, Dictionary<string, object> request) {
			return Map("a", List(EventOf(call, request).RankingBonusRanges, r => Map(
				"a", List(r.Items, item => Map("a", item.ItemCount, "b", ItemMasterShape(item))),
				"b", r.MaxPercent,
				"c", r.MaxRank,
				"d", r.MinPercent,
				"e", r.MinRank,
				"f", r.TierId,
				"g", r.TierName)));
		}

		// EventPickupBonusesResponse: a PickupBonuses (a Description, b EventId, c ItemId, d Unit).
		static Dictionary<string, object> EventPickupBonuses(Call call, Dictionary<string, object> request) {
			var e = EventOf(call, request);
			var seed = call.State.Seed;
			return Map("a", List(e.PickupBonuses, p => Map("a", p.Description, "b", e.EventId, "c", p.UnitMasterId, "d", UnitMasterShape(seed.UnitMaster(p.UnitMasterId)))));
		}

		// API.RankingResponse: b Name, c Point, d Rank, e UserId, f LeaderUnitMasterId, g Level, h RealmId, i Degree.
		static List<object> RankingsShape(Call call, List<KeyValuePair<string, int>> ranking, int from, int count) {
			return List(ranking.Skip(from - 1).Take(count).Select((entry, i) => new { entry, rank = from + i }), r => {
				var p = call.State.FindPlayer(r.entry.Key);
				return Map(
					"b", p.Name,
					"c", r.entry.Value,
					"d", r.rank,
					"e", p.Id,
					"f", p.FindUnit(p.CurrentParty.LeaderId).MasterId,
					"g", p.Rank,
					"h", p.RealmId,
					"i", DegreeShape(p.Degree));
			});
		}

		// EventRankingsRequest: a EventId, b Rank. EventRankingsResponse: a Rankings (a page from that rank), b ItemsPerPage, c IsLastPage.
		static Dictionary<string, object> EventRankings(Call call, Dictionary<string, object> request) {
			var e = EventOf(call, request);
			var ranking = e.Ranking();
			int from = Math.Max(Int(request, "b"), 1);
			return Map("a", RankingsShape(call, ranking, from, e.ItemsPerPage), "b", e.ItemsPerPage, "c", from + e.ItemsPerPage > ranking.Count);
		}

		// EventSelfRankingsResponse: a Rankings (the page that holds the player; the first page when not ranked), b ItemsPerPage.
		static Dictionary<string, object> EventSelfRankings(Call call, Dictionary<string, object> request) {
			var e = EventOf(call, request);
			int rank = e.RankOf(call.Player);
			int from = rank == 0 ? 1 : (rank - 1) / e.ItemsPerPage * e.ItemsPerPage + 1;
			return Map("a", RankingsShape(call, e.Ranking(), from, e.ItemsPerPage), "b", e.ItemsPerPage);
		}

		// EventUserDeliveryStatusResponse: a DeliveredCount, b Level (a level each LevelCount deliveries), c Point, d IsOpening, f NecessaryCount (deliveries in all for the next level), g DeliveryCost, h WillShowEnding, i Round.
		static Dictionary<string, object> DeliveryStatusShape(Event e, Player player) {
			int delivered;
			player.DeliveredCounts.TryGetValue(e.EventId, out delivered);
			int point;
			player.DeliveryPoints.TryGetValue(e.EventId, out point);
			var opening = e.Stories.FirstOrDefault(s => s.Type == 1);
			var firstRound = e.DeliveryBonuses.Where(b => b.Round == 1).ToList();
			int level = Math.Min(1 + delivered / e.LevelCount, e.MaxLevel);
			return Map(
				"a", delivered,
				"b", level,
				"c", point,
				"d", opening != null && !player.ReadEventStoryIds.Contains(opening.StoryId),
				"f", level * e.LevelCount,
				"g", e.DeliveryCost,
				"h", false,
				"i", firstRound.Count > 0 && delivered >= firstRound.Last().NecessaryPoint ? 2 : 1);
		}

		static Dictionary<string, object> EventUserDeliveryStatus(Call call, Dictionary<string, object> request) {
			return DeliveryStatusShape(EventOf(call, request), call.Player);
		}

		// EventDeliveryBonusesResponse: a DeliveryBonuses.
		static Dictionary<string, object> EventDeliveryBonuses(Call call, Dictionary<string, object> request) {
			var e = EventOf(call, request);
			return Map("a", List(e.DeliveryBonuses, b => EventBonusShape(e, b)));
		}

		// DeliveryEventSummaryResponse: a DeliveryItemId, b DeliveryItemName, c DeliveryItemUnitName,
		// e Navigators (c PatternId, d NaviFaceId, e NaviImageId, f NaviText, g UsePage), f Stories (a StoryId, b TriggerBonusId, c Type).
		static Dictionary<string, object> DeliveryEventSummary(Call call, Dictionary<string, object> request) {
			var e = EventOf(call, request);
			return Map(
				"a", e.DeliveryItemId,
				"b", e.DeliveryItemName,
				"c", e.DeliveryItemUnitName,
				"e", List(e.Navigators, n => Map("c", n.PatternId, "d", n.FaceId, "e", n.ImageId, "f", n.Text, "g", n.UsePage)),
				"f", List(e.Stories, s => Map("a", s.StoryId, "b", s.TriggerBonusId, "c", s.Type)));
		}

		// DeliveryGachaDetailResponse: a Lineups (a ChildMasterId, b Count, c ItemId, d ItemTypeId, e Name, f Type, g CategoryId, h CategoryName, i SortOrder, j Params).
		static Dictionary<string, object> DeliveryGachaDetail(Call call, Dictionary<string, object> request) {
			return Map("a", List(EventOf(call, request).Lineups, l => Map(
				"a", l.ChildMasterId,
				"b", l.ItemCount,
				"c", l.ChildMasterId,
				"d", l.ItemTypeId,
				"e", l.ItemName,
				"f", l.Type,
				"g", l.CategoryId,
				"h", l.CategoryName,
				"i", l.SortOrder,
				"j", State.Plain(l.ItemParams))));
		}

		// API.DeliveryResultResponse: a Count, b ItemId, c ItemTypeId, d ChildMasterId, e DeliveryBonusId, f Params.
		static Dictionary<string, object> DeliveryResultShape(Reward r, int bonusId) {
			return Map("a", r.ItemCount, "b", r.ChildMasterId, "c", r.ItemTypeId, "d", r.ChildMasterId, "e", bonusId, "f", State.Plain(r.ItemParams));
		}

		// ExecuteDeliveryRequest: a Count, b EventId. Each delivery spends the cost in points and draws one of the lineup in turn;
		// the delivery bonuses passed are given too. ExecuteDeliveryResponse: a DeliveryBonuses, b DeliveryStatus, c NewItems,
		// d NewRegalias, e NewUnits, f Results, g UpdatedUnits, h Updates.
		static Dictionary<string, object> ExecuteDelivery(Call call, Dictionary<string, object> request) {
			var e = EventOf(call, request, "b");
			var player = call.Player;
			int count = Int(request, "a");
			int point, delivered;
			player.DeliveryPoints.TryGetValue(e.EventId, out point);
			player.DeliveredCounts.TryGetValue(e.EventId, out delivered);
			if (count <= 0 || point < e.DeliveryCost * count) {
				throw new ApiError(400, string.Format("{0}が足りません。", e.DeliveryItemName));
			}
			player.DeliveryPoints[e.EventId] = point - e.DeliveryCost * count;
			player.DeliveredCounts[e.EventId] = delivered + count;
			var items = new List<Item>();
			var units = new List<Unit>();
			var results = new List<object>();
			for (int i = delivered; i < delivered + count; i++) {
				var lineup = e.Lineups[i % e.Lineups.Count];
				Grant(call.State.Seed, player, PresentOf(lineup, e.Name), items, units);
				results.Add(DeliveryResultShape(lineup, 0));
			}
			var bonuses = e.DeliveryBonuses.Where(b => b.Round == 1 && b.NecessaryPoint > delivered && b.NecessaryPoint <= delivered + count).ToList();
			foreach (var bonus in bonuses) {
				Grant(call.State.Seed, player, PresentOf(bonus, e.Name), items, units);
			}
			return Map(
				"a", List(bonuses, b => DeliveryResultShape(b, b.Id)),
				"b", DeliveryStatusShape(e, player),
				"c", List(items.Distinct(), ItemShape),
				"d", new List<object>(),
				"e", List(units, u => UnitShape(call.State.Seed, u)),
				"f", results,
				"g", new List<object>(),
				"h", UpdatesShape(player));
		}

		// ReadDeliveryStoryRequest: a EventId, b StoryId. ReadDeliveryStoryResponse: a Story. Reading the opening marks it read.
		static Dictionary<string, object> ReadDeliveryStory(Call call, Dictionary<string, object> request) {
			var e = EventOf(call, request);
			int storyId = Int(request, "b");
			var story = e.Stories.Any(s => s.StoryId == storyId) ? call.State.Seed.FindStory(storyId) : null;
			if (story == null) {
				throw new ApiError(404, "ストーリーが見つかりません。");
			}
			if (!call.Player.ReadEventStoryIds.Contains(storyId)) {
				call.Player.ReadEventStoryIds.Add(storyId);
			}
			return Map("a", StoryShape(story));
		}
	}
}
