// Stand-in for the game server: the quest screens (helpers, parties, AP cure) and starting a quest (AP spent, a quest session kept for the resume).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	static partial class Handlers
	{
		static readonly Random Dice = new Random();

		// QuestStartRequest: a CompanionIds (a friend among them has helped now), b GameType, g PartyId (the party played, kept for the result), h QuestId.
		// QuestStartResponse: a Ailments, b DropItems, c Enemies, d FeverMode, e HelpedAt, f MultiUsers, h QuestSessionId,
		// j Updates, k Waves, l BattleRegulation (the guard's windows and damage cuts by result), n BattleStage. The AP is halved
		// by a running campaign for the chapter's type. The fever mode (super fever 2, fever 1, none 0) is cast by the quest's
		// rates and names the battle background. The status effects, the quest's waves and enemies come from the seed; each
		// enemy's drop is decided here by its rate and kept in the session with the coins for the result.
		static Dictionary<string, object> QuestStart(Call call, Dictionary<string, object> request) {
			var player = call.Player;
			var seed = call.State.Seed;
			int questId = Int(request, "h");
			var stage = player.Stages.FirstOrDefault(s => s.Quests != null && s.Quests.Any(q => q.Id == questId));
			var battle = seed.QuestBattles.FirstOrDefault(b => b.QuestId == questId);
			if (stage == null || battle == null) {
				throw new ApiError(404, "このクエストは選べません。");
			}
			var quest = stage.Quests.First(q => q.Id == questId);
			var chapter = player.Chapters.FirstOrDefault(c => c.Id == player.Areas.First(a => a.Id == stage.AreaId).ChapterId);
			bool half = chapter != null && seed.QuestCampaigns.Any(c => c.TypeId == 1 && c.IsRunning(State.Now()) && c.TargetQuestTypes.Contains(chapter.Type));
			SpendStamina(seed, player, half ? (quest.Cost + 1) / 2 : quest.Cost);

			var session = new QuestSession { Id = Guid.NewGuid().ToString("N"), QuestId = questId, GameType = Int(request, "b"), PartyId = Int(request, "g") };
			player.QuestSessions.RemoveAll(s => s.GameType == session.GameType);
			player.QuestSessions.Add(session);
			foreach (var friend in call.State.FriendsOf(player).Where(f => RequestList(request, "a").Contains(f.Id))) {
				player.HelpedAts[friend.Id] = State.Now();
			}

			double feverDice = Dice.NextDouble();
			int fever = feverDice < battle.SuperFeverRate ? 2 : feverDice < battle.SuperFeverRate + battle.FeverRate ? 1 : 0;
			session.Fever = fever;
			var enemies = new List<object>();
			var waves = new List<object>();
			foreach (var wave in battle.Waves) {
				var infos = new List<object>();
				foreach (var enemy in wave.Enemies) {
					int id = enemies.Count + 1;
					enemies.Add(QuestEnemyShape(seed.Monster(enemy.MonsterId), id, enemy));
					infos.Add(Map("a", enemy.Coin, "b", id, "c", enemy.PositionId));
					session.Coin += enemy.Coin;
					if (enemy.Drop != null && Dice.NextDouble() < enemy.Drop.Rate) {
						session.Drops.Add(new DroppedItem { EnemyId = id, Drop = enemy.Drop });
					}
				}
				waves.Add(Map("a", new List<object>(), "b", wave.Type, "c", infos));
			}

			return WithStageStory(call, stage, Map(
				"a", List(seed.Ailments, a => Map("a", a.Grade, "b", a.Id, "c", State.Plain(a.Parameters), "d", a.SeriesId, "e", a.TypeId)),
				"b", List(session.Drops, d => DropShape(d.Drop, d.EnemyId)),
				"c", enemies,
				"d", fever,
				"e", 0,
				"f", new List<object>(),
				"h", session.Id,
				"j", StaminaUpdates(player),
				"k", waves,
				"l", Map("a", 1f, "b", seed.GuardDamageCutRates.ToDictionary(r => r.Key, r => (object)r.Value),
					"c", seed.GuardThresholds.ToDictionary(t => t.Key, t => (object)t.Value)),
				"n", Map("a", stage.BattleBgId + "_" + fever, "d", stage.MaskId, "e", stage.Id, "f", stage.Name)));
		}

		// AbilityResponse: a BaseParamMap, c GrowParamMap, d Id, e IsShowStatusParam, f LvupTable, g MaxLevel, h Name, i TargetId, j TimingId, k TypeId.
		static Dictionary<string, object> AbilityShape(Ability a) {
			return Map("a", a.BaseParamMap.ToDictionary(p => p.Key, p => State.Plain(p.Value)), "c", new Dictionary<string, object>(), "d", a.Id, "e", 1, "f", new List<object>(),
				"g", 1, "h", a.Name, "i", a.TargetId, "j", a.TimingId, "k", a.TypeId);
		}

		// UnitAbilityResponse of a unit: a Ability, b Level (0 while locked by the awake count), c RequiredAwakeCount.
		static List<object> UnitAbilitiesShape(UnitMaster m, Unit u) {
			return List(m.Abilities, a => Map("a", AbilityShape(a), "b", u.AwakeCount >= a.RequiredAwakeCount ? 1 : 0, "c", a.RequiredAwakeCount));
		}

		// QuestEnemyResponse (with MonsterMasterDataResponse "j" and MonsterMotionResponse "o").
		static Dictionary<string, object> QuestEnemyShape(Monster m, int id, QuestWaveEnemy enemy) {
			return Map(
				"b", State.Plain(m.Ai),
				"c", m.Atk,
				"d", m.DfRate,
				"e", 0,
				"f", m.Hp,
				"g", id,
				"h", false,
				"i", enemy.Boss,
				"j", Map("a", m.Id, "b", m.AttributeId, "d", m.Id, "e", m.Name, "f", new Dictionary<string, object>(), "g", m.SizeTypeId, "h", new List<object>()),
				"k", enemy.PositionId,
				"l", 0,
				"m", m.Speed,
				"n", m.MaxSp,
				"o", List(m.Motions, o => Map(
					"a", o.AtkRange,
					"b", o.AtkRates.Cast<object>().ToList(),
					"c", o.AtkReach,
					"d", List(o.BaseParamMap, State.Plain),
					"e", o.Id,
					"f", o.MotionId,
					"g", o.TargetId,
					"h", o.Name)));
		}

		// DropItemResponse: a ChildMasterId, b Count, c DisplayRarityId, d Id, e Name, f ParentId (the enemy), g TypeId, i Params,
		// j UseItemList (an item: the result's item list), k UseUnitList (a unit: the result's arts).
		static Dictionary<string, object> DropShape(Drop d, int enemyId) {
			return Map("a", d.ItemId, "b", d.Count, "c", 1, "d", d.ItemId, "e", d.Name, "f", enemyId, "g", d.TypeId, "i", State.Plain(d.Params),
				"j", d.TypeId != UnitItemTypeId, "k", d.TypeId == UnitItemTypeId);
		}

		// QuestResultRequest: b Cleared, d MaxCombo, e QuestId, f QuestSessionId, g CompanionId, i SecretCodes (a multi session's members',
		// its own among them). QuestResultResponse: a AchievedAreaClearBonusIds,
		// b AchievementPersent, c AreaId, d AreaTitle, e Coin, f ComboBonus, g DropItems, h Exp, i FirstGetIds, j Items, k MaxFriends, l MaxStaminas
		// (now and after each rank-up), n NewUnits (units dropped), o NextArea, p NextChapter, q NextExps (now and after each rank-up), r NextStage,
		// t Title, u UpdatedUnits (the party's, with the exp they got), v Updates, w UserExp (before the gain), aa MultiResult (the helper, whether
		// a friend request can go to them, luna stones for a first meeting), ae Score (a score stage's), af UpdatedStages.
		// A retire or a loss only ends the session. A clear gives the quest's and the enemies' coins with the combo bonus (2% a combo
		// up to 50), the drops, the player's and the party's exp, the area's clear bonuses (stones or coins) that its achievement
		// reaches and a score stage's bonuses that the score reaches for the first time, marks the difficulty cleared and opens what
		// the stage's clear opens (the seed's openings: a chapter, its area and stage, the main story going on there).
		static Dictionary<string, object> QuestResult(Call call, Dictionary<string, object> request) {
			var player = call.Player;
			var seed = call.State.Seed;
			int questId = Int(request, "e");
			var session = player.QuestSessions.FirstOrDefault(s => s.Id == Str(request, "f") && s.QuestId == questId);
			object codes;
			if (session == null || session.MemberIds.Count > 0
				&& !(request.TryGetValue("i", out codes) && ((List<object>)codes).Select(Convert.ToInt32).Contains(session.SecretCode))) {
				throw new ApiError(404, "このクエストの結果は受け付けられません。");
			}
			player.QuestSessions.Remove(session);
			var stage = player.Stages.First(s => s.Quests.Any(q => q.Id == questId));
			var area = player.Areas.First(a => a.Id == stage.AreaId);
			if (!Bool(request, "b")) {
				return Map("c", area.Id, "d", area.Name, "g", new List<object>(), "j", List(player.Items, ItemShape), "n", new List<object>(), "u", new List<object>());
			}
			var battle = seed.QuestBattles.First(b => b.QuestId == questId);
			var measured = Measured(request);
			int score = measured[0] + 100 * measured[1];
			Dictionary<string, object> scoreShape = null;
			if (stage.ScoreBonuses.Count > 0) {
				int best = stage.BestScore;
				stage.BestScore = Math.Max(best, score);
				var reached = stage.ScoreBonuses.Where(b => best < b.Point && b.Point <= score).ToList();
				reached.ForEach(b => GiveBonus(player, b.ItemTypeId, b.Count));
				scoreShape = QuestScoreShape(measured, best, score, 0, Map("a", State.Now() + 60, "b", stage.BestScore,
					"c", call.State.ScoreRanking(stage.Id).ToList().IndexOf(player) + 1), new List<object>());
				scoreShape["e"] = List(reached, ScoreBonusShape);
				scoreShape["f"] = stage.ScoreBonuses.Where(b => b.Point <= score).OrderByDescending(b => b.Point).Select(b => b.Rank).FirstOrDefault() ?? string.Empty;
			}
			stage.StatusMap[stage.Quests.First(q => q.Id == questId).DifficultTypeId.ToString()] = 2;
			stage.Status = Math.Max(stage.Status, 2);
			var areaStages = player.Stages.Where(s => s.AreaId == area.Id).ToList();
			area.AchievementPersent = 100 * areaStages.Count(s => s.Status >= 2) / areaStages.Count;
			foreach (var bonus in area.ClearBonuses.Where(b => b.Percentage <= area.AchievementPersent && !area.AchievedClearBonusIds.Contains(b.Id))) {
				area.AchievedClearBonusIds.Add(bonus.Id);
				GiveBonus(player, bonus.ItemTypeId, bonus.Count);
			}
			var opening = State.Copy(seed.Openings.FirstOrDefault(o => o.StageId == stage.Id && !player.Areas.Any(a => a.Id == o.Area.Id)));
			if (opening != null) {
				player.Chapters.Add(opening.Chapter);
				player.Areas.Add(opening.Area);
				player.Stages.Add(opening.Stage);
				player.MainStoryAreaId = opening.Area.Id;
			}

			int maxCombo = Int(request, "d");
			float comboRate = 1f + Math.Min(maxCombo, 50) * 0.02f;
			int comboBonus = (int)((battle.Coin + session.Coin) * (comboRate - 1f));
			int coin = battle.Coin + session.Coin + comboBonus;
			bool highScore = maxCombo > stage.BestCombo;
			stage.BestCombo = Math.Max(stage.BestCombo, maxCombo);
			player.Coin += coin;
			int userExp = player.Exp;
			var nextExps = new List<object> { player.NextExp };
			var maxStaminas = new List<object> { player.MaxStamina };
			var maxFriends = new List<object> { player.MaxFriend };
			player.Exp += battle.Exp;
			while (player.Exp >= player.NextExp) {
				player.Exp -= player.NextExp;
				player.Rank++;
				player.NextExp = player.Rank * 30;
				player.MaxStamina++;
				player.Stamina = Math.Min(player.Stamina + player.MaxStamina, player.MaxStamina * 2);
				nextExps.Add(player.NextExp);
				maxStaminas.Add(player.MaxStamina);
				maxFriends.Add(player.MaxFriend);
			}
			var firstGetIds = session.Drops.Where(d => d.Drop.TypeId == UnitItemTypeId ? !player.Units.Any(u => u.MasterId == d.Drop.ItemId)
				: !player.Items.Any(i => i.Type == d.Drop.Type && i.Id == d.Drop.ItemId && i.Count > 0))
				.Select(d => (object)d.Drop.ItemId).Distinct().ToList();
			var newUnits = new List<Unit>();
			foreach (var dropped in session.Drops) {
				var d = dropped.Drop;
				if (d.TypeId == UnitItemTypeId) {
					newUnits.Add(player.GiveUnit(seed.UnitMaster(d.ItemId)));
				} else {
					player.GiveItem(d.Type, d.ItemId, d.Name, d.Params, d.Count);
				}
			}
			var helpers = new[] { call.State.FindPlayer(Str(request, "g")) }.Concat(session.MemberIds.Select(call.State.FindPlayer)).Where(p => p != null && p != player).ToList();
			var firstMet = helpers.Where(p => !player.MetPlayerIds.Contains(p.Id)).ToList();
			player.MetPlayerIds.AddRange(firstMet.Select(p => p.Id));
			int meetingBonus = firstMet.Count * seed.FirstMeetingStones;
			player.FreeStone += meetingBonus;
			var multiResult = Map(
				"a", firstMet.Count == 0 ? new List<object>() : new List<object> { Map("b", meetingBonus, "c", 1, "d", 0, "e", "ルナストーン", "f", 0, "g", 1) },
				"b", firstMet.Count,
				"c", List(helpers, p => PlayerInformationShape(seed, p)),
				"d", helpers.Where(p => !player.FriendIds.Contains(p.Id)).Select(p => (object)p.Id).ToList());
			var units = player.UnitsOf(player.PartyOf(session));
			foreach (var unit in units) {
				var master = seed.UnitMaster(unit.MasterId);
				unit.TotalExp += battle.UnitExp;
				unit.Exp += battle.UnitExp;
				while (unit.Level < master.MaxLevel && unit.Exp >= unit.NextExp) {
					unit.Exp -= unit.NextExp;
					unit.Level++;
					unit.Hp = master.BaseHp + (master.MaxHp - master.BaseHp) * (unit.Level - 1) / (master.MaxLevel - 1);
					unit.Atk = master.BaseAtk + (master.MaxAtk - master.BaseAtk) * (unit.Level - 1) / (master.MaxLevel - 1);
				}
			}
			var result = Map(
				"a", area.AchievedClearBonusIds.Cast<object>().ToList(),
				"b", area.AchievementPersent,
				"c", area.Id,
				"d", area.Name,
				"e", coin,
				"f", Map("a", comboBonus, "b", comboRate, "c", session.Coin, "d", highScore, "e", maxCombo, "f", battle.Coin),
				"g", List(session.Drops, d => DropShape(d.Drop, d.EnemyId)),
				"h", battle.Exp,
				"i", firstGetIds,
				"j", List(player.Items, ItemShape),
				"k", maxFriends,
				"l", maxStaminas,
				"n", List(newUnits, u => UnitShape(seed, u)),
				"q", nextExps,
				"t", stage.Name,
				"u", List(units, u => UnitShape(seed, u)),
				"v", new List<object> {
					UpdateInfoShape("coin", player.Coin),
					UpdateInfoShape("wallet", WalletShape(player)),
					UpdateInfoShape("exp", player.Exp),
					UpdateInfoShape("next_exp", player.NextExp),
					UpdateInfoShape("rank", player.Rank),
					UpdateInfoShape("max_stamina", player.MaxStamina),
					UpdateInfoShape("stamina", player.Stamina),
					UpdateInfoShape("main_story_area_id", player.MainStoryAreaId) },
				"w", userExp,
				"aa", multiResult,
				"af", new List<object> { StageShape(seed, stage) });
			if (opening != null) {
				result["o"] = AreaShape(opening.Area);
				result["p"] = ChapterShape(opening.Chapter);
				result["r"] = StageShape(seed, opening.Stage);
			}
			if (scoreShape != null) {
				result["ae"] = scoreShape;
			}
			EventQuestResult(call, questId, result, session, measured);
			return result;
		}

		// A bonus of luna stones (item type 1) or else zeru.
		static void GiveBonus(Player player, int itemTypeId, int count) {
			if (itemTypeId == 1) {
				player.FreeStone += count;
			} else {
				player.Coin += count;
			}
		}

		// The battle's measurement sent with its result (QuestResultRequest j): the total damage and the longest combo.
		static int[] Measured(Dictionary<string, object> request) {
			object data;
			var measured = request.TryGetValue("j", out data) ? data as Dictionary<string, object> : null;
			return measured == null ? new[] { 0, 0 } : new[] { Int(measured, "damage_total"), Int(measured, "combo_max") };
		}

		// QuestScoreResponse of a score (the total damage and 100 a combo of the longest, times the special bonuses' rates): a BasicBonuses
		// (a Name, b PointText, c ValueText), b BestPoint (before this quest), c EventId, d RankingPoint, e ScoreBonuses (reached now), f ScoreRank,
		// g SpecialBonuses (a Name, b PointText), h TotalPoint.
		static Dictionary<string, object> QuestScoreShape(int[] measured, int best, int total, int eventId, Dictionary<string, object> rankingPoint, List<object> specials) {
			return Map(
				"a", new List<object> {
					Map("a", "総ダメージ", "b", measured[0].ToString("N0") + "pt", "c", measured[0].ToString("N0")),
					Map("a", "最大コンボ", "b", (100 * measured[1]).ToString("N0") + "pt", "c", measured[1].ToString("N0") + "コンボ") },
				"b", best,
				"c", eventId,
				"d", rankingPoint,
				"e", new List<object>(),
				"f", string.Empty,
				"g", specials,
				"h", total);
		}

		// QuestInfosRequest: a DifficultTypeId (0: every difficulty), b StageId. QuestInfosResponse: a QuestInfos (QuestInfoQuestResponse:
		// b Monsters (a MonsterMaster, b IsBoss), c QuestId, d RewardItems (a ItemMaster, b QualityTypeId)), b StageId.
		static Dictionary<string, object> QuestInfos(Call call, Dictionary<string, object> request) {
			var seed = call.State.Seed;
			int stageId = Int(request, "b"), difficulty = Int(request, "a");
			var stage = call.Player.Stages.FirstOrDefault(s => s.Id == stageId);
			if (stage == null) {
				throw new ApiError(404, "このステージは選べません。");
			}
			var quests = stage.Quests.Where(q => difficulty == 0 || q.DifficultTypeId == difficulty)
				.Select(q => seed.QuestBattles.FirstOrDefault(b => b.QuestId == q.Id)).Where(b => b != null);
			return Map(
				"a", List(quests, b => {
					var enemies = b.Waves.SelectMany(w => w.Enemies).ToList();
					return Map(
						"b", List(enemies.GroupBy(e => e.MonsterId), g => {
							var m = seed.Monster(g.Key);
							return Map("a", Map("a", m.Id, "b", m.AttributeId, "d", m.Id, "e", m.Name, "f", new Dictionary<string, object>(), "g", m.SizeTypeId,
								"h", new List<object>()), "b", g.Any(e => e.Boss));
						}),
						"c", b.QuestId,
						"d", List(enemies.Where(e => e.Drop != null).Select(e => e.Drop).GroupBy(d => d.Type + d.ItemId).Select(g => g.First()), d => Map(
							"a", Map("a", d.ItemId, "b", d.ItemId, "c", d.Name, "d", d.TypeId, "e", State.Plain(d.Params)), "b", 0)));
				}),
				"b", stage.Id);
		}

		// AreaMasterDataResponse "g" PlayAreaCondition (a AreaId, c Id, d Requirements (b ClearedArea, d DayOfWeek), e UnlockItem
		// (a Count, b ItemId, c Name)) for an area with a play condition.
		static Dictionary<string, object> AreaConditionParts(Area a, Dictionary<string, object> shape) {
			var c = a.PlayCondition;
			if (c != null) {
				var requirements = Map("b", c.ClearedArea);
				if (c.DayOfWeek != null) {
					requirements["d"] = c.DayOfWeek.Cast<object>().ToList();
				}
				shape["g"] = Map("a", a.Id, "c", a.Id, "d", requirements, "e", Map("a", c.UnlockItemCount, "b", c.UnlockItemId, "c", c.UnlockItemName ?? string.Empty));
			}
			return shape;
		}

		// QuestRetryRequest: a QuestId, b QuestSessionId, c GameType. QuestRetryResponse: a Wallet. The party carries on for the stage's stones.
		static Dictionary<string, object> QuestRetry(Call call, Dictionary<string, object> request) {
			var player = call.Player;
			int questId = Int(request, "a");
			var session = player.QuestSessions.FirstOrDefault(s => s.Id == Str(request, "b") && s.QuestId == questId);
			var stage = player.Stages.FirstOrDefault(s => s.Quests.Any(q => q.Id == questId));
			if (session == null || stage == null || stage.ContinueStones <= 0) {
				throw new ApiError(404, "このクエストは続けられません。");
			}
			SpendStones(player, stage.ContinueStones);
			session.RetryCount++;
			return Map("a", WalletShape(player));
		}

		// StageScoreRankingsRequest: a StageId. StageScoreRankingsResponse: a Rankings (RankingResponse: b Name, c Point, d Rank,
		// e UserId, f LeaderUnitMasterId, g Level, h RealmId, i Degree).
		static Dictionary<string, object> StageScoreRankings(Call call, Dictionary<string, object> request) {
			int stageId = Int(request, "a");
			return Map("a", call.State.ScoreRanking(stageId).Select((p, i) => (object)Map(
				"b", p.Name,
				"c", p.Stages.First(s => s.Id == stageId).BestScore,
				"d", i + 1,
				"e", p.Id,
				"f", p.Leader == null ? 0 : p.Leader.MasterId,
				"g", p.Rank,
				"h", p.RealmId,
				"i", DegreeShape(p.Degree))).ToList());
		}

		// StageScoreBonusesRequest: a StageId. StageScoreBonusesResponse: a Bonuses (ScoreAchievementBonusResponse: a Count, b Id,
		// c Item, d NecessaryPointText, e Rank).
		static Dictionary<string, object> StageScoreBonuses(Call call, Dictionary<string, object> request) {
			var stage = call.Player.Stages.FirstOrDefault(s => s.Id == Int(request, "a"));
			if (stage == null) {
				throw new ApiError(404, "このステージは選べません。");
			}
			return Map("a", List(stage.ScoreBonuses, ScoreBonusShape));
		}

		static Dictionary<string, object> ScoreBonusShape(ScoreBonus b) {
			return Map(
				"a", b.Count,
				"b", b.Id,
				"c", Map("a", b.ItemId, "b", b.ItemId, "c", b.ItemName, "d", b.ItemTypeId),
				"d", b.Point.ToString("N0") + "pt以上",
				"e", b.Rank);
		}

		// UseUnlockQuestItemRequest: a AreaId. UseUnlockQuestItemResponse: a LastQuestUnlockedAt, b LastUnlockAreaId, c Updates,
		// d LastUnlockAvailableMinutes. The area's keys open it for the key's minutes (the area opened before closes).
		static Dictionary<string, object> UseUnlockQuestItem(Call call, Dictionary<string, object> request) {
			var player = call.Player;
			var area = player.Areas.FirstOrDefault(a => a.Id == Int(request, "a"));
			var condition = area == null ? null : area.PlayCondition;
			if (condition == null || condition.UnlockItemId == 0) {
				throw new ApiError(404, "このエリアは鍵で開けられません。");
			}
			var key = player.ItemOf("unlock_quest_item", condition.UnlockItemId);
			if (key == null || key.Count < condition.UnlockItemCount) {
				throw new ApiError(400, condition.UnlockItemName + "が不足しています。");
			}
			key.Count -= condition.UnlockItemCount;
			player.LastUnlockAreaId = area.Id;
			player.LastQuestUnlockedAt = State.Now();
			return Map("a", player.LastQuestUnlockedAt, "b", area.Id, "c", new List<object> { ItemsUpdateShape(new[] { key }) }, "d", State.Plain(key.Params)["available_minute"]);
		}

		// QuestCampaignResponse: a BeginAt, b EndAt, c Name, d TargetQuestType, e TypeId.
		static Dictionary<string, object> QuestCampaignShape(QuestCampaign c) {
			return Map("a", c.BeginAt, "b", c.EndAt, "c", c.Name, "d", c.TargetQuestTypes.Cast<object>().ToList(), "e", c.TypeId);
		}

		// The stage with its NPC helpers: UserStageResponse "c" NpcList (NonPlayerCharacterResponse: a LeaderUnit, b QuestId, c HelperUnit).
		static Dictionary<string, object> StageShape(Seed seed, Stage s) {
			var shape = StageShape(s);
			if (s.Npcs.Count > 0) {
				shape["c"] = List(s.Npcs, n => Map("a", UnitShape(seed, n.Unit), "b", n.QuestId, "c", UnitShape(seed, n.Unit)));
			}
			return shape;
		}

		// AP recovers by one every StaminaRecoverySeconds up to the maximum; the quest's cost comes off what is there now.
		static void SpendStamina(Seed seed, Player player, int cost) {
			int now = State.Now();
			if (player.Stamina >= player.MaxStamina) {
				player.StaminaUpdatedAt = now;
			} else {
				int recovered = Math.Min(player.MaxStamina - player.Stamina, (now - player.StaminaUpdatedAt) / seed.StaminaRecoverySeconds);
				player.Stamina += recovered;
				player.StaminaUpdatedAt = player.Stamina >= player.MaxStamina ? now : player.StaminaUpdatedAt + recovered * seed.StaminaRecoverySeconds;
			}
			if (player.Stamina < cost) {
				throw new ApiError(400, "クエストを実行するAPが足りません。");
			}
			player.Stamina -= cost;
		}

		// GuestsRequest: a TypeId (Guest.SampleType: 1 attribute, 2 realm), b Value. GuestsResponse: a Guests.
		static Dictionary<string, object> Guests(Call call, Dictionary<string, object> request) {
			var seed = call.State.Seed;
			int type = Int(request, "a"), value = Int(request, "b");
			var guests = call.State.Guests(call.Player).Where(p => p.Leader != null && (type == 1 ? seed.UnitMaster(p.Leader.MasterId).AttributeId == value
				: type == 2 ? p.RealmId == value : true)).Take(10);
			return Map("a", List(guests, p => Map(
				"a", p.Id,
				"b", UnitShape(seed, p.Leader),
				"c", p.StaminaUpdatedAt,
				"d", p.Message,
				"e", p.Name,
				"f", p.Rank,
				"g", UnitShape(seed, p.Leader),
				"h", DegreeShape(p.Degree))));
		}

		// CureStaminaResponse: a Wallet, b Updates. AP back to the maximum for stones (free stones first).
		static Dictionary<string, object> CureStamina(Call call, Dictionary<string, object> request) {
			var player = call.Player;
			SpendStones(player, call.State.Seed.CureStaminaStones);
			player.Stamina = player.MaxStamina;
			player.StaminaUpdatedAt = State.Now();
			return Map("a", WalletShape(player), "b", StaminaUpdates(player));
		}

		static List<object> StaminaUpdates(Player player) {
			return new List<object> {
				UpdateInfoShape("stamina", player.Stamina),
				UpdateInfoShape("stamina_updated_at", player.StaminaUpdatedAt) };
		}
	}
}
