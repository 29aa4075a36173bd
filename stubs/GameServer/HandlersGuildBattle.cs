// Stand-in for the game server: the guild battle (menu lists, abilities, parties, base arts, settings, the battle's schedule and phase).
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	static partial class Handlers
	{
		// The guild battle of the caller's guild, or null when its guild has none; its clock starts at the first question, a second
		// back: the game's clock, set from the server's whole seconds, may still read the second before.
		static GuildBattleMatch OwnGuildBattle(Call call, Guild guild) {
			var match = call.State.Seed.GuildBattle;
			if (match == null || !match.Involves(guild.Id)) {
				return null;
			}
			if (match.BeginAt == 0) {
				match.BeginAt = State.Now() - 1;
			}
			return match;
		}

		// API.GuildBattleFieldResponse, seen from the guild given (with the enemy's games and wins from its history).
		static Dictionary<string, object> GuildBattleFieldShape(Seed seed, GuildBattleMatch m, Guild guild) {
			var enemy = EnemyOf(seed, m, guild);
			var now = State.Now();
			return Map(
				"a", m.BattleBeginAt,
				"b", m.BattleEndAt,
				"c", m.BeginAt,
				"d", m.EndAt,
				"e", seed.GuildBattleHistories.Count(h => h.GuildId == enemy.Id),
				"f", GuildShape(seed, enemy),
				"g", seed.GuildBattleHistories.Count(h => h.GuildId == enemy.Id && h.Result == 1),
				"h", m.Id,
				"i", now < m.EndAt,
				"j", now >= m.EndAt,
				"k", false);
		}

		// GuildBattleScheduleResponse: a ExpiredAt, b Schedules (BattleBeginAt, BattleEndAt, BattleId, EnemyGuildId, Id).
		static Dictionary<string, object> GuildBattleSchedule(Call call, Dictionary<string, object> request) {
			GuildMember self;
			var guild = OwnGuild(call, out self);
			var m = OwnGuildBattle(call, guild);
			var schedules = new List<object>();
			if (m != null && State.Now() < m.EndAt) {
				schedules.Add(Map("a", m.BattleBeginAt, "b", m.BattleEndAt, "c", m.Id.ToString(), "d", EnemyOf(call.State.Seed, m, guild).Id, "e", m.Id));
			}
			return Map("a", m == null ? State.Now() + 3600 : m.EndAt, "b", schedules);
		}

		// API.UserGuildBattleAbilityResponse.
		static Dictionary<string, object> GuildBattleAbilityShape(Player p, GuildBattleAbilityMaster m) {
			return Map("a", m.AbilityGauge, "b", m.Description, "c", p.GuildBattleAbilityId == m.Id, "d", m.Id, "e", p.GuildBattleAbilityLevel(m.Id),
				"f", m.MaxLevel, "g", m.Name, "h", m.TimeCount, "i", p.Id, "j", m.Val);
		}

		static Dictionary<string, object> GuildBattleAbilitiesShape(Call call) {
			var player = call.Player;
			return Map("a", List(call.State.Seed.GuildBattleAbilityMasters, m => GuildBattleAbilityShape(player, m)));
		}

		// GuildBattleAbilityListResponse: a UserGuildBattleAbilities.
		static Dictionary<string, object> GuildBattleAbilityList(Call call, Dictionary<string, object> request) {
			GuildMember self;
			OwnGuild(call, out self);
			return GuildBattleAbilitiesShape(call);
		}

		// SaveGuildBattleAbilityRequest: a Id. Equips that ability.
		static Dictionary<string, object> SaveGuildBattleAbility(Call call, Dictionary<string, object> request) {
			int id = Int(request, "a");
			if (!call.State.Seed.GuildBattleAbilityMasters.Any(m => m.Id == id)) {
				throw new ApiError(404, "アビリティが見つかりません");
			}
			call.Player.GuildBattleAbilityId = id;
			return GuildBattleAbilitiesShape(call);
		}

		// API.GuildBattleHistoryGuildDataResponse: the guild's leader unit stands for it.
		static Dictionary<string, object> GuildBattleHistoryGuildShape(Seed seed, Guild g, int gp) {
			var leader = seed.FindGuildPlayer(g.Master.UserId);
			var unit = leader.FindUnit(leader.CurrentParty.LeaderId);
			return Map("a", gp, "b", g.Rating, "c", g.Id, "d", g.Name, "e", g.Rank, "f", g.RankName ?? string.Empty, "g", unit.MasterId);
		}

		// GuildBattleHistoryResponse: counts of results, the longest and current win streak, the battles newest first.
		static Dictionary<string, object> GuildBattleHistory(Call call, Dictionary<string, object> request) {
			GuildMember self;
			var guild = OwnGuild(call, out self);
			var seed = call.State.Seed;
			var history = seed.GuildBattleHistories.Where(h => h.GuildId == guild.Id).ToList();
			var streaks = WinStreaks(seed, guild.Id);
			history.Reverse();
			return Map(
				"a", history.Count(h => h.Result == 3),
				"b", guild.Id,
				"c", List(history, h => Map("a", GuildBattleHistoryGuildShape(seed, FindGuild(call, h.EnemyGuildId), h.EnemyGp), "b", h.Result,
					"c", GuildBattleHistoryGuildShape(seed, guild, h.Gp), "d", h.Title)),
				"d", history.Count(h => h.Result == 2),
				"e", guild.Rating,
				"f", guild.Rank,
				"g", guild.RankName ?? string.Empty,
				"h", history.Count(h => h.Result == 1),
				"i", streaks[0],
				"j", streaks[1]);
		}

		// The guild's current and longest win streak in its battles (the history oldest first).
		static int[] WinStreaks(Seed seed, int guildId) {
			int streak = 0, longest = 0;
			foreach (var h in seed.GuildBattleHistories.Where(h => h.GuildId == guildId)) {
				streak = h.Result == 1 ? streak + 1 : 0;
				longest = System.Math.Max(longest, streak);
			}
			return new[] { streak, longest };
		}

		// GuildBattleBonusListResponse: the seed's reward tables (bonuses by rank and result, weekly, win streak).
		static Dictionary<string, object> GuildBattleBonusList(Call call, Dictionary<string, object> request) {
			var t = call.State.Seed.GuildBattleBonuses;
			return Map(
				"a", t.Caution,
				"b", List(t.Bonuses, g => Map("a", BonusItemsShape(g), "b", g.RankId, "c", g.ResultId, "d", g.Title)),
				"c", t.WeeklyCaution,
				"d", List(t.Weekly, g => Map("a", BonusItemsShape(g), "b", g.RankId, "c", g.Title)),
				"e", t.SuccessiveCaution,
				"f", List(t.Successive, g => Map("a", BonusItemsShape(g), "b", g.SuccessiveWinCount, "c", g.Title)));
		}

		// API.GuildBattle(Weekly|Successive)BonusMasterDataResponse.
		static List<object> BonusItemsShape(GuildBattleBonusGroup g) {
			return List(g.Items, i => Map("a", 0, "b", i.Count, "c", i.Id, "d", i.ItemId, "e", i.ItemTypeId, "f", i.Name, "g", i.Type, "h", new Dictionary<string, object>()));
		}

		// The caller's guild-battle party (the game edits one), made from the usual party at first.
		static List<Party> GuildBattleParties(Player player) {
			if (player.GuildBattleParties.Count == 0) {
				var party = player.CurrentParty;
				player.GuildBattleParties.Add(new Party { Id = 1, LeaderId = party.LeaderId, MemberIds = party.MemberIds.ToList() });
			}
			return player.GuildBattleParties;
		}

		const string EmptySlot = "dummy";

		// API.PartyResponse of a guild-battle party: five members, the last one the support; empty places hold the game's dummy unit.
		static Dictionary<string, object> GuildBattlePartyShape(Party party) {
			return Map("a", party.Id, "b", party.LeaderId, "c", party.MemberIds.Cast<object>().Concat(Enumerable.Repeat<object>(EmptySlot, 5 - party.MemberIds.Count)).ToList());
		}

		// BattlePartiesResponse: a Parties, b Units, c Updates.
		static Dictionary<string, object> BattleParties(Call call, Dictionary<string, object> request) {
			var player = call.Player;
			return Map("a", List(GuildBattleParties(player), GuildBattlePartyShape), "b", List(player.Units, u => UnitShape(call.State.Seed, u)),
				"c", List(new[] { "guild_battle_party_id" }, k => Map("a", k, "b", player.GuildBattlePartyId)));
		}

		// SaveBattlePartyRequest: a Parties (id, leader_id, member_ids), b PrimaryPartyId. SaveBattlePartyResponse: a Updates.
		static Dictionary<string, object> SaveBattleParty(Call call, Dictionary<string, object> request) {
			var player = call.Player;
			var parties = GuildBattleParties(player);
			int primary = Int(request, "b");
			if (!parties.Any(p => p.Id == primary)) {
				throw new ApiError(400, "パーティが見つかりません");
			}
			foreach (Dictionary<string, object> edited in (List<object>)request["a"]) {
				var party = parties.FirstOrDefault(p => p.Id == Int(edited, "id"));
				var ids = ((List<object>)edited["member_ids"]).Select(id => id as string).Where(id => !string.IsNullOrEmpty(id) && id != EmptySlot).ToList();
				var leader = Str(edited, "leader_id");
				if (party == null || player.FindUnit(leader) == null || ids.Any(id => player.FindUnit(id) == null)) {
					throw new ApiError(400, "パーティの編成が正しくありません");
				}
				party.LeaderId = leader;
				party.MemberIds = ids;
			}
			player.GuildBattlePartyId = primary;
			return Map("a", List(new[] { "guild_battle_party_id" }, k => Map("a", k, "b", primary)));
		}

		// API.GuildBattleBaseEffectResponse, the effect itself its one effect at level 1 (API.BaseEffectResponse).
		static Dictionary<string, object> BaseEffectShape(GuildBattleBaseEffect e) {
			return Map("a", e.Description, "b", e.Id, "c", e.MaxVal, "d", e.MinVal, "e", e.Name, "f", e.SimpleName, "g", e.TypeId,
				"h", List(new[] { e }, x => Map("a", x.Description, "b", 1, "c", x.MaxVal, "d", x.MinVal, "e", x.Name, "f", x.TypeId)));
		}

		// API.GuildArtResponse; the base's effect follows its number.
		static Dictionary<string, object> GuildArtShape(Seed seed, GuildArt art) {
			var owner = seed.FindGuildPlayer(art.UserId);
			var unit = owner.FindUnit(art.UnitId);
			var effects = seed.GuildBattleBaseEffects;
			var e = effects[(System.Math.Max(art.BaseId, 1) - 1) % effects.Count];
			return Map(
				"a", unit.Atk,
				"b", unit.AwakeCount,
				"c", BaseEffectShape(e),
				"d", art.BaseId,
				"e", art.CreatedAt,
				"f", art.GuildId,
				"g", unit.Hp,
				"h", unit.Level,
				"i", unit.Id,
				"j", art.UserId,
				"k", UnitShape(seed, unit));
		}

		static List<object> GuildArtsShape(Call call, Guild guild) {
			var seed = call.State.Seed;
			return List(seed.GuildArts.Where(a => a.GuildId == guild.Id && seed.FindGuildPlayer(a.UserId) != null && guild.Member(a.UserId) != null), a => GuildArtShape(seed, a));
		}

		// GuildArtListResponse: a ArtList, the arts on the guild's bases and those its members chose.
		static Dictionary<string, object> GuildArtList(Call call, Dictionary<string, object> request) {
			GuildMember self;
			var guild = OwnGuild(call, out self);
			return Map("a", GuildArtsShape(call, guild));
		}

		// SaveGuildArtsRequest: a BaseArts (id, user_id, unit_id: a shared art put on a base, none to clear it; masters and sub-masters),
		// b ChoicedUnitIds (the caller's own units offered; an art taken back leaves its base).
		static Dictionary<string, object> SaveGuildArts(Call call, Dictionary<string, object> request) {
			GuildMember self;
			var guild = OwnGuild(call, out self);
			var seed = call.State.Seed;
			var player = call.Player;
			var chosen = ((List<object>)request["b"]).Select(id => (string)id).ToList();
			if (chosen.Any(id => player.FindUnit(id) == null)) {
				throw new ApiError(400, "ユニットが見つかりません");
			}
			var baseArts = (List<object>)request["a"];
			if (baseArts.Count > 0 && self.Role == GuildRole.Normal) {
				throw new ApiError(403, "この操作をする権限がありません");
			}
			seed.GuildArts.RemoveAll(a => a.GuildId == guild.Id && a.UserId == player.Id && !chosen.Contains(a.UnitId));
			seed.GuildArts.AddRange(chosen.Where(id => !seed.GuildArts.Any(a => a.GuildId == guild.Id && a.UserId == player.Id && a.UnitId == id))
				.Select(id => new GuildArt { GuildId = guild.Id, UserId = player.Id, UnitId = id, CreatedAt = State.Now() }));
			foreach (Dictionary<string, object> baseArt in baseArts) {
				int baseId = Int(baseArt, "id");
				var art = seed.GuildArts.FirstOrDefault(a => a.GuildId == guild.Id && a.UserId == Str(baseArt, "user_id") && a.UnitId == Str(baseArt, "unit_id"));
				if (baseId < 1 || baseId > 3 || art == null && !string.IsNullOrEmpty(Str(baseArt, "unit_id"))) {
					throw new ApiError(400, "防衛アートが見つかりません");
				}
				seed.GuildArts.Where(a => a.GuildId == guild.Id && a.BaseId == baseId).ToList().ForEach(a => a.BaseId = 0);
				if (art != null) {
					art.BaseId = baseId;
				}
			}
			return Map("a", GuildArtsShape(call, guild), "b", new List<object>());
		}

		static Dictionary<string, object> GuildBattleSettingShape(GuildBattleSetting s) {
			return Map("a", s.Phases.Cast<object>().ToList(), "b", Enumerable.Range(0, 7).Select(d => (object)s.WeekDays.Contains(d)).ToList());
		}

		// GuildBattleSettingsResponse: a Phases (1-3), b WeekDays (seven flags from Sunday).
		static Dictionary<string, object> GuildBattleSettings(Call call, Dictionary<string, object> request) {
			GuildMember self;
			var guild = OwnGuild(call, out self);
			return GuildBattleSettingShape(call.State.Seed.GuildBattleSettingOf(guild.Id));
		}

		// SaveGuildBattleSettingsRequest: a Phases, b WeekDays; the master only.
		static Dictionary<string, object> SaveGuildBattleSettings(Call call, Dictionary<string, object> request) {
			var guild = OwnGuild(call, GuildRole.Master);
			var phases = ((List<object>)request["a"]).Select(System.Convert.ToInt32).ToList();
			var days = ((List<object>)request["b"]).Select(d => d is bool && (bool)d).ToList();
			if (phases.Any(p => p < 1 || p > 3) || phases.Distinct().Count() != phases.Count || phases.Count > 2 || days.Count != 7) {
				throw new ApiError(400, "ギルドバトルの設定が正しくありません");
			}
			var setting = call.State.Seed.GuildBattleSettingOf(guild.Id);
			setting.Phases = phases;
			setting.WeekDays = Enumerable.Range(0, 7).Where(d => days[d]).ToList();
			return GuildBattleSettingShape(setting);
		}

		// The caller's guild and its battle while it runs; error 400 outside the battle.
		static GuildBattleMatch RunningGuildBattle(Call call, out Guild guild) {
			GuildMember self;
			guild = OwnGuild(call, out self);
			var m = OwnGuildBattle(call, guild);
			if (m == null || !m.IsBattle(State.Now())) {
				throw new ApiError(400, "ギルドバトルの開催時間外です");
			}
			return m;
		}

		static Guild EnemyOf(Seed seed, GuildBattleMatch m, Guild guild) {
			return seed.Guilds.First(g => g.Id == (guild.Id == m.GuildId ? m.EnemyGuildId : m.GuildId));
		}

		// BattleConstsResponse: a Bgm (FeverPath, Path), b Bp (CureBpAmount, CureBpMessage), c PollingInterval.
		static Dictionary<string, object> BattleConsts(Call call, Dictionary<string, object> request) {
			var c = call.State.Seed.GuildBattleConsts;
			return Map("a", Map("a", c.FeverBgmPath, "b", c.BgmPath), "b", Map("a", c.CureBpAmount, "b", c.CureBpMessage), "c", c.PollingInterval);
		}

		// API.BattleInformationBaseResponse: the unit set on the base (none: unit 0) and the base's effect.
		static Dictionary<string, object> BattleBaseShape(Seed seed, Guild guild, int baseId) {
			var art = seed.GuildArts.FirstOrDefault(a => a.GuildId == guild.Id && a.BaseId == baseId);
			var owner = art == null ? null : seed.FindGuildPlayer(art.UserId);
			var unit = owner == null ? null : owner.FindUnit(art.UnitId);
			var e = seed.GuildBattleBaseEffects[(baseId - 1) % seed.GuildBattleBaseEffects.Count];
			return Map(
				"a", unit == null ? 0 : unit.AwakeCount,
				"b", 1,
				"c", Map("a", e.Description, "b", e.Id, "c", e.MaxVal, "d", e.MinVal, "e", e.Name, "f", e.TypeId,
					"g", List(new[] { e }, x => Map("a", x.Description, "b", 1, "c", x.MaxVal, "d", x.MinVal, "e", x.Name, "f", x.TypeId))),
				"d", unit == null ? 1 : unit.Level,
				"e", unit == null ? 1 : seed.UnitMaster(unit.MasterId).AttributeId,
				"f", unit == null ? 0 : unit.MasterId);
		}

		static Dictionary<string, object> BattleGuildShape(Seed seed, Guild guild) {
			return Map("a", BattleBaseShape(seed, guild, 1), "b", BattleBaseShape(seed, guild, 2), "c", BattleBaseShape(seed, guild, 3),
				"d", guild.Name, "e", guild.RankName ?? string.Empty, "f", guild.Rating);
		}

		static GuildBattleAbilityMaster EquippedAbility(Seed seed, Player player) {
			return seed.GuildBattleAbilityMasters.FirstOrDefault(a => a.Id == player.GuildBattleAbilityId);
		}

		static List<object> BattlePointUpdates(Seed seed, Player player) {
			return new List<object> { UpdateInfoShape("battle_point", player.BattlePoint), UpdateInfoShape("max_battle_point", seed.GuildBattleConsts.MaxBattlePoint) };
		}

		// BattleInformationsResponse: a BattleId, b EnemyGuild, c Guild, d Updates (BP), e UserInfo (the equipped ability).
		static Dictionary<string, object> BattleInformations(Call call, Dictionary<string, object> request) {
			Guild guild;
			var m = RunningGuildBattle(call, out guild);
			var seed = call.State.Seed;
			var player = call.Player;
			var ability = EquippedAbility(seed, player);
			return Map(
				"a", m.Id.ToString(),
				"b", BattleGuildShape(seed, EnemyOf(seed, m, guild)),
				"c", BattleGuildShape(seed, guild),
				"d", BattlePointUpdates(seed, player),
				"e", Map("a", ability == null ? Map("a", 0, "b", string.Empty, "c", -1, "d", 0, "e", string.Empty, "f", 0, "g", 0)
					: Map("a", ability.AbilityGauge, "b", ability.Description, "c", ability.Id, "d", player.GuildBattleAbilityLevel(ability.Id),
						"e", ability.Name, "f", player.GuildBattleAbilityProgress, "g", ability.TimeCount)));
		}

		static Dictionary<string, object> GpShape(List<int> gp) {
			return Map("a", gp[0], "b", gp[1], "c", gp[2], "d", gp.Sum());
		}

		static Dictionary<string, object> LogShape(GuildBattleLog log) {
			return Map("a", log.ColorCode ?? string.Empty, "b", log.CreatedAt, "c", log.Id.ToString(), "d", log.Message, "e", log.UserName ?? string.Empty);
		}

		// The chat lines of the guild (GuildId given) or the system lines (0) after the id given, at most 50.
		static List<object> LogsShape(GuildBattleMatch m, int guildId, string afterId) {
			int after;
			int.TryParse(afterId, out after);
			return List(m.Logs.Where(l => l.GuildId == guildId && l.Id > after).OrderBy(l => l.Id).Take(50), LogShape);
		}

		// FetchBattlesRequest: a BattleId, b LastChatMessageId, c LastRequestAt, d LastSystemMessageId.
		// FetchBattlesResponse: the battle's clock, GP, fever (its start effect once, when it began since the last request), logs since the ids
		// given and the abilities in effect.
		static Dictionary<string, object> FetchBattles(Call call, Dictionary<string, object> request) {
			GuildMember self;
			var guild = OwnGuild(call, out self);
			var m = OwnGuildBattle(call, guild);
			if (m == null) {
				throw new ApiError(400, "ギルドバトルの開催時間外です");
			}
			var seed = call.State.Seed;
			var enemy = EnemyOf(seed, m, guild);
			int now = State.Now();
			bool fever = m.FeverBeginAt <= now && now < m.FeverEndAt;
			var levels = Map("a", 1, "b", 1, "c", 1);
			var abilities = m.UsedAbilities.Where(a => a.GuildId == guild.Id && a.EndAt > now).OrderByDescending(a => a.BeginAt).Take(5);
			var used = m.UsedAbilities.Where(a => a.UserId == call.Player.Id).Select(a => a.EndAt).DefaultIfEmpty(0).Max();
			return Map(
				"a", m.BattleEndAt,
				"b", m.Id.ToString(),
				"c", System.Math.Max(0, m.BattleEndAt - now),
				"d", LogsShape(m, guild.Id, Str(request, "b")),
				"e", Map("a", fever && Int(request, "c") > 0 && Int(request, "c") < m.FeverBeginAt, "b", now >= m.BattleEndAt, "c", false),
				"f", levels,
				"g", GpShape(m.GpOf(enemy.Id)),
				"h", Map("a", m.FeverBeginAt, "b", m.FeverEndAt, "c", fever ? 100 : System.Math.Min(99, System.Math.Max(0, (now - m.BattleBeginAt) * 100 / System.Math.Max(1, m.FeverAfterSeconds)))),
				"i", List(abilities, a => UsedAbilityShape(seed, a, now)),
				"j", now,
				"k", seed.GuildBattleConsts.NecessityBp,
				"l", levels,
				"m", GpShape(m.GpOf(guild.Id)),
				"n", LogsShape(m, 0, Str(request, "d")),
				"o", Map("a", used));
		}

		// API.FetchBattleGuildAbilitiyResponse.
		static Dictionary<string, object> UsedAbilityShape(Seed seed, GuildBattleUsedAbility a, int now) {
			var user = seed.FindGuildPlayer(a.UserId);
			var master = seed.GuildBattleAbilityMasters.First(x => x.Id == a.AbilityId);
			return Map("a", a.BeginAt, "b", a.EndAt - now, "c", a.EndAt, "d", a.AbilityId, "e", a.Level, "f", master.TimeCount,
				"g", user.FindUnit(user.CurrentParty.LeaderId).MasterId, "h", user.Id, "i", user.Name);
		}

		static void AddLog(GuildBattleMatch m, GuildBattleLog log) {
			log.Id = m.Logs.Select(l => l.Id).DefaultIfEmpty(0).Max() + 1;
			log.CreatedAt = State.Now();
			m.Logs.Add(log);
		}

		// PostBattleMessageRequest: a LastChatMessageId, b Message. PostBattleMessageResponse: a Messages after the id given, the new one last.
		static Dictionary<string, object> PostBattleMessage(Call call, Dictionary<string, object> request) {
			GuildMember self;
			var guild = OwnGuild(call, out self);
			var m = OwnGuildBattle(call, guild);
			var message = Str(request, "b");
			if (m == null || State.Now() >= m.EndAt) {
				throw new ApiError(400, "ギルドバトルの開催時間外です");
			}
			if (string.IsNullOrWhiteSpace(message)) {
				throw new ApiError(400, "メッセージを入力してください");
			}
			AddLog(m, new GuildBattleLog { GuildId = guild.Id, UserName = call.Player.Name, Message = message });
			return Map("a", LogsShape(m, guild.Id, Str(request, "a")));
		}
	
		// BattleStartRequest: a BaseId, b BattleId, c DifficultId. Spends the BP and starts a fight at an enemy base:
		// BattleStartResponse: a Ailments, b BattleRegulation, c BattleStage, d DropItems, e Enemies, f GuildAbilities, g Party,
		// h QuestSessionId, i Units, j Updates, k Waves (one boss wave without enemies).
		static Dictionary<string, object> BattleStart(Call call, Dictionary<string, object> request) {
			Guild guild;
			var m = RunningGuildBattle(call, out guild);
			var seed = call.State.Seed;
			var player = call.Player;
			int baseId = Int(request, "a"), difficulty = Int(request, "c");
			if (Str(request, "b") != m.Id.ToString()) {
				throw new ApiError(400, "ギルドバトルが終了しました");
			}
			if (baseId < 1 || baseId > 3 || difficulty < 1 || difficulty > seed.GuildBattleConsts.WinGp.Count) {
				throw new ApiError(400, "拠点を選択してください");
			}
			if (player.BattlePoint < seed.GuildBattleConsts.NecessityBp) {
				throw new ApiError(400, "BPが足りません");
			}
			player.BattlePoint -= seed.GuildBattleConsts.NecessityBp;
			player.GuildBattleSession = new GuildBattleSession { Id = System.Guid.NewGuid().ToString("N"), BaseId = baseId, Difficulty = difficulty };
			var party = GuildBattleParties(player).First();
			var defender = Defender(seed, EnemyOf(seed, m, guild), baseId, difficulty);
			var enemy = new QuestWaveEnemy { MonsterId = defender.Id, PositionId = 1, Boss = true };
			return Map(
				"a", new List<object>(),
				"b", Map("a", 1f, "b", new Dictionary<string, object>(), "c", new Dictionary<string, object>()),
				"c", Map("a", seed.GuildBattleConsts.BattleBg, "d", 0, "e", 0, "f", "拠点" + (char)('A' + baseId - 1)),
				"d", new List<object>(),
				"e", new List<object> { QuestEnemyShape(defender, 1, enemy) },
				"f", new List<object>(),
				"g", GuildBattlePartyShape(party),
				"h", player.GuildBattleSession.Id,
				"i", List(player.UnitsOf(party), u => UnitShape(seed, u)),
				"j", BattlePointUpdates(seed, player),
				"k", new List<object> { Map("a", new List<object>(), "b", 2, "c", new List<object> { Map("a", 0, "b", 1, "c", enemy.PositionId) }) });
		}

		// The base's defending unit: the difficulty's monster, with the name, HP and attack of the unit the enemy guild set on the base.
		static Monster Defender(Seed seed, Guild enemyGuild, int baseId, int difficulty) {
			var monster = seed.Monster(seed.GuildBattleConsts.DefenderMonsterIds[difficulty - 1]);
			var art = seed.GuildArts.FirstOrDefault(a => a.GuildId == enemyGuild.Id && a.BaseId == baseId);
			var unit = art == null ? null : seed.FindGuildPlayer(art.UserId).FindUnit(art.UnitId);
			if (unit == null) {
				return monster;
			}
			return new Monster { Id = monster.Id, Name = seed.UnitMaster(unit.MasterId).Name, AttributeId = seed.UnitMaster(unit.MasterId).AttributeId,
				SizeTypeId = monster.SizeTypeId, Hp = unit.Hp, Atk = unit.Atk, Speed = monster.Speed, DfRate = monster.DfRate, MaxSp = monster.MaxSp,
				Ai = monster.Ai, Motions = monster.Motions };
		}

		// BattleResultRequest: b Cleared, f QuestSessionId. A win adds the difficulty's GP (half again in fever) to the guild's side of the base,
		// a system line and ability gauge. BattleResultResponse: b BaseInformation (the enemy base's unit), g GuildPoint, j Updates.
		static Dictionary<string, object> BattleResult(Call call, Dictionary<string, object> request) {
			GuildMember self;
			var guild = OwnGuild(call, out self);
			var player = call.Player;
			var session = player.GuildBattleSession;
			if (session == null || session.Id != Str(request, "f")) {
				throw new ApiError(400, "バトルの情報が見つかりません");
			}
			player.GuildBattleSession = null;
			var seed = call.State.Seed;
			var m = OwnGuildBattle(call, guild);
			if (m == null) {
				throw new ApiError(400, "ギルドバトルが終了しました");
			}
			int now = State.Now();
			bool fever = m.FeverBeginAt <= now && now < m.FeverEndAt;
			int reward = Bool(request, "b") && m.IsBattle(now) ? seed.GuildBattleConsts.WinGp[session.Difficulty - 1] : 0;
			int gp = fever ? reward * 3 / 2 : reward;
			int index = (guild.Id == m.GuildId ? 0 : 3) + session.BaseId - 1;
			if (gp > 0) {
				m.Gp[index] += gp;
				player.GuildBattleAbilityProgress += seed.GuildBattleConsts.AbilityGaugePerWin;
				AddLog(m, new GuildBattleLog { ColorCode = "FFFFFF", Message = string.Format("{0}が拠点{1}で{2}GPを獲得しました", player.Name, (char)('A' + session.BaseId - 1), gp) });
			}
			var enemyBase = BattleBaseShape(seed, EnemyOf(seed, m, guild), session.BaseId);
			var art = seed.GuildArts.FirstOrDefault(a => a.GuildId == EnemyOf(seed, m, guild).Id && a.BaseId == session.BaseId);
			return Map(
				"b", Map("a", enemyBase["a"], "b", enemyBase["b"], "c", enemyBase["d"], "d", art == null ? "未設定" : seed.UnitMaster(seed.FindGuildPlayer(art.UserId).FindUnit(art.UnitId).MasterId).Name),
				"g", Map("a", m.Gp[index], "b", Map("base_effect", "1.0", "facility", "1.0", "fever", fever ? "1.5" : "1.0"), "c", gp, "d", Map("reward", reward)),
				"j", BattlePointUpdates(seed, player));
		}

		// CureBattlePointResponse: a Updates, b Wallet. BP back to the maximum for stones.
		static Dictionary<string, object> CureBattlePoint(Call call, Dictionary<string, object> request) {
			var player = call.Player;
			var consts = call.State.Seed.GuildBattleConsts;
			SpendStones(player, consts.CureBpAmount);
			player.BattlePoint = consts.MaxBattlePoint;
			return Map("a", BattlePointUpdates(call.State.Seed, player), "b", WalletShape(player));
		}

		// BattleUseAbilityResponse: a AbilityEffect, b GuildAbilities, c UserAbility. The equipped ability works for the guild for its time.
		static Dictionary<string, object> BattleUseAbility(Call call, Dictionary<string, object> request) {
			Guild guild;
			var m = RunningGuildBattle(call, out guild);
			var seed = call.State.Seed;
			var player = call.Player;
			var ability = EquippedAbility(seed, player);
			if (ability == null) {
				throw new ApiError(400, "現在ギルドアビリティを装着していません");
			}
			if (player.GuildBattleAbilityProgress < ability.AbilityGauge) {
				throw new ApiError(400, "アビリティポイントが足りません");
			}
			int now = State.Now();
			player.GuildBattleAbilityProgress -= ability.AbilityGauge;
			var used = new GuildBattleUsedAbility { GuildId = guild.Id, AbilityId = ability.Id, Level = player.GuildBattleAbilityLevel(ability.Id), UserId = player.Id,
				BeginAt = now, EndAt = now + ability.TimeCount };
			m.UsedAbilities.Add(used);
			return Map(
				"a", Map("a", ability.Description, "b", false, "c", used.Level, "d", ability.Name, "e", player.Leader.MasterId, "f", player.Id),
				"b", List(m.UsedAbilities.Where(a => a.GuildId == guild.Id && a.EndAt > now).OrderByDescending(a => a.BeginAt).Take(5), a => UsedAbilityShape(seed, a, now)),
				"c", Map("a", used.EndAt));
		}

		// BattleDetailInformationsResponse: a Arts (the enemy's bases), b Party, c Units (the party's).
		static Dictionary<string, object> BattleDetailInformations(Call call, Dictionary<string, object> request) {
			Guild guild;
			var m = RunningGuildBattle(call, out guild);
			var seed = call.State.Seed;
			var enemy = EnemyOf(seed, m, guild);
			var player = call.Player;
			var party = GuildBattleParties(player).First();
			return Map(
				"a", List(Enumerable.Range(1, 3), b => {
					var shape = BattleBaseShape(seed, enemy, b);
					var art = seed.GuildArts.FirstOrDefault(a => a.GuildId == enemy.Id && a.BaseId == b);
					var unit = art == null ? null : seed.FindGuildPlayer(art.UserId).FindUnit(art.UnitId);
					return Map("a", shape["a"], "b", b, "c", 1, "d", "拠点" + (char)('A' + b - 1), "e", shape["c"], "f", m.GpOf(enemy.Id)[b - 1],
						"g", shape["d"], "h", 2, "i", 0f, "j", shape["f"], "k", unit == null ? string.Empty : seed.UnitMaster(unit.MasterId).Name);
				}),
				"b", GuildBattlePartyShape(party),
				"c", List(player.UnitsOf(party), u => UnitShape(seed, u)));
		}

		// GuildBattleAbilityItemsResponse: a GuildAbilities (the masters, gauge and value by level).
		static Dictionary<string, object> GuildBattleAbilityItems(Call call, Dictionary<string, object> request) {
			return Map("a", List(call.State.Seed.GuildBattleAbilityMasters, a => Map(
				"a", Enumerable.Repeat((object)a.AbilityGauge, a.MaxLevel).ToList(), "b", a.Description, "c", a.Id, "d", a.MaxLevel, "e", a.Name,
				"f", 1, "g", a.TimeCount, "h", a.Id, "i", Enumerable.Range(1, a.MaxLevel).Select(l => (object)(a.Val * l)).ToList())));
		}
	}
}
