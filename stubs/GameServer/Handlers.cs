// Stand-in for the game server: the dispatch (endpoint -> handler) and the response shapes shared by handlers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace GameServer
{
	static partial class Handlers
	{
		// The handler of an endpoint is the method named after it: "receive_pool_bonus" -> ReceivePoolBonus.
		public static Func<Call, Dictionary<string, object>, Dictionary<string, object>> Find(string name) {
			var method = typeof(Handlers).GetMethod(string.Concat(name.Split('_').Select(w => char.ToUpperInvariant(w[0]) + w.Substring(1))),
				BindingFlags.Static | BindingFlags.NonPublic, new[] { typeof(Call), typeof(Dictionary<string, object>) });
			return method == null ? null : (Func<Call, Dictionary<string, object>, Dictionary<string, object>>)method.CreateDelegate(
				typeof(Func<Call, Dictionary<string, object>, Dictionary<string, object>>));
		}

		// The endpoints answered on api/signup, without an account.
		public static readonly HashSet<string> WithoutAccount = new HashSet<string> { "sign_up", "check_migration", "migrate_with_code" };

		// Request fields.

		static string Str(Dictionary<string, object> request, string key) {
			object value;
			return request.TryGetValue(key, out value) ? value as string : null;
		}

		static int Int(Dictionary<string, object> request, string key) {
			object value;
			if (!request.TryGetValue(key, out value) || value == null || value is string) {
				return 0;
			}
			return Convert.ToInt32(value);
		}

		static bool Bool(Dictionary<string, object> request, string key) {
			object value;
			return request.TryGetValue(key, out value) && value is bool && (bool)value;
		}

		// Response shapes: the keys that the game's API.XxxResponse.FromHash reads.

		static Dictionary<string, object> Map(params object[] pairs) {
			var map = new Dictionary<string, object>(pairs.Length / 2);
			for (int i = 0; i < pairs.Length; i += 2) {
				map[(string)pairs[i]] = pairs[i + 1];
			}
			return map;
		}

		static List<object> List<T>(IEnumerable<T> items, Func<T, object> shape) {
			return items == null ? new List<object>() : items.Select(shape).ToList();
		}

		static Dictionary<string, object> UserShape(Seed seed, Player p) {
			var user = Map(
				"a", p.ChatUnitId,
				"b", p.Coin,
				"c", ConfigurationShape(p.Configuration),
				"d", p.Exp,
				"e", p.FreeGachaPoint,
				"f", p.Id,
				"g", false,
				"h", p.LastQuestId,
				"i", 0,
				"j", 0,
				"k", p.Locale,
				"l", p.MainStoryAreaId,
				"m", p.MaxFriend,
				"n", p.MaxStamina,
				"o", p.MaxUnit,
				"p", p.Message,
				"q", p.Name,
				"r", p.NextExp,
				"s", p.Number,
				"t", p.PartyId,
				"u", 0,
				"v", p.Rank,
				"w", p.RealmId,
				"x", p.Stamina,
				"y", p.StaminaUpdatedAt,
				"z", p.TimeZone,
				"aa", p.TutorialStep,
				"ab", WalletShape(p),
				"ac", 0,
				"ad", 0,
				"ae", p.NameUpdatableAt,
				"ah", p.ContributionAmount,
				"am", p.MaxRegalia);
			if (p.Degree != null) {
				user["al"] = DegreeShape(p.Degree);
			}
			var party = p.CurrentParty;
			var leader = p.FindUnit(p.LeaderUnitId) ?? (party == null ? null : p.FindUnit(party.LeaderId));
			if (leader != null) {
				user["ak"] = UnitShape(seed, leader);
			}
			if (p.HelperUnit != null) {
				user["aj"] = UnitShape(seed, p.HelperUnit);
			}
			return user;
		}

		static Dictionary<string, object> ConfigurationShape(Configuration c) {
			return Map(
				"a", c.AutoBattle,
				"b", c.AutoSkill,
				"c", c.AutoSphere,
				"d", c.BgmVolume,
				"e", c.EnergySaving,
				"f", c.PoolNotification,
				"g", c.ReduceEffect,
				"h", c.SoundVolume,
				"i", c.StaminaNotification,
				"j", c.VoiceVolume,
				"k", c.AutoSpeedUp,
				"l", c.BattleNotification1,
				"m", c.BattleNotification2,
				"n", c.BattleNotification3,
				"o", c.SkillCutin,
				"p", c.AutoSellZeruArt,
				"q", c.QuestVoiceId,
				"r", c.BattleTimeScale,
				"s", c.BattleNotificationMinutesAgo,
				"t", c.MypageBgmAssetName,
				"u", c.MypageBgmId,
				"v", c.BattleBgmId);
		}

		// API.DegreeResponse: a AssetName, b Id, c Name.
		static Dictionary<string, object> DegreeShape(Degree d) {
			return Map("a", d.AssetName, "b", d.Id, "c", d.Name);
		}

		// API.UpdateInfoResponse: a Key, b Value.
		static Dictionary<string, object> UpdateInfoShape(string key, object value) {
			return Map("a", key, "b", value);
		}

		// The "items" update: the held items that a request changed (their counts now).
		static Dictionary<string, object> ItemsUpdateShape(IEnumerable<Item> items) {
			return UpdateInfoShape("items", List(items, ItemShape));
		}

		// API.WalletResponse: FreeCount, PayCount.
		static Dictionary<string, object> WalletShape(Player p) {
			return Map("a", p.FreeStone, "b", p.PayStone);
		}

		// API.UserUnitResponse (optional Dressup "i" left out).
		static Dictionary<string, object> UnitShape(Seed seed, Unit u) {
			var master = seed.UnitMaster(u.MasterId);
			return UnitParts(seed, u, Map(
				"a", UnitAbilitiesShape(master, u),
				"b", u.Atk,
				"c", u.AwakeCount,
				"d", 0,
				"e", new List<object>(),
				"f", 0,
				"g", u.CreatedAt,
				"h", false,
				"j", new List<object>(),
				"k", u.Exp,
				"l", u.Favorite,
				"m", u.Hp,
				"n", u.Id,
				"o", u.Level,
				"p", UnitMasterShape(master),
				"q", 0,
				"r", u.NextExp,
				"s", new List<object>(),
				"t", new List<object>(),
				"u", new List<object>(),
				"v", SkillShape(master.Skill),
				"w", 0,
				"x", u.SkillLevel,
				"y", 0,
				"z", 0,
				"aa", u.TotalExp,
				"ab", 0));
		}

		// API.UnitMasterDataResponse (the optional BaseEffect "k" and LeaderSkill "q" in UnitMasterParts).
		static Dictionary<string, object> UnitMasterShape(UnitMaster m) {
			return UnitMasterParts(m, Map(
				"a", List(m.Abilities, AbilityShape),
				"b", SkillShape(m.Skill),
				"c", m.AddSellPrice,
				"d", m.Id,
				"e", Math.Max(m.AtkRange, 1),
				"f", (m.AtkRates ?? new List<float> { 1f }).Cast<object>().ToList(),
				"g", Math.Max(m.AtkReach, 1),
				"h", m.AttributeId,
				"i", m.AwakeLimit,
				"j", m.BaseAtk,
				"l", m.BaseHp,
				"m", new List<object>(),
				"n", m.GroupId,
				"o", m.Id,
				"p", m.Kana,
				"r", m.MaxAtk,
				"s", m.MaxHp,
				"t", m.MaxLevel,
				"u", 0,
				"v", m.Name,
				"w", 0,
				"x", m.RarityId,
				"y", m.RealmId,
				"z", m.Sellable,
				"aa", m.SeriesId,
				"ab", m.SpeciesId,
				"ac", m.Speed,
				"ad", 0,
				"ae", m.TypeId,
				"af", new List<object>()));
		}

		// API.UnitActiveSkillResponse.
		static Dictionary<string, object> SkillShape(Skill s) {
			return Map(
				"a", s.AtkRange,
				"b", s.AtkReach,
				"c", List(s.BaseParamMap, State.Plain),
				"d", new List<object>(),
				"e", s.Description,
				"f", s.MaxGauge,
				"g", s.MaxLevel,
				"h", 0,
				"i", s.Name,
				"j", s.TargetId,
				"k", 0);
		}

		static Dictionary<string, object> PartyShape(Party party) {
			return Map("a", party.Id, "b", party.LeaderId, "c", party.MemberIds.Cast<object>().Concat(Enumerable.Repeat<object>(null, 4 - party.MemberIds.Count)).ToList());
		}

		static Dictionary<string, object> ChapterShape(Chapter c) {
			return Map(
				"a", c.Id,
				"b", Map("a", false, "b", c.Id, "c", c.Name, "d", c.Type),
				"c", c.Status);
		}

		static Dictionary<string, object> AreaShape(Area a) {
			return Map(
				"a", a.AchievedClearBonusIds.Cast<object>().ToList(),
				"b", a.AchievementPersent,
				"c", List(a.ClearBonuses, b => Map("a", a.Id, "b", b.Count, "c", b.Id, "d", Map("a", b.ItemId, "b", b.ItemId, "c", b.ItemName, "d", b.ItemTypeId),
					"e", b.Percentage)),
				"d", a.Id,
				"e", AreaConditionParts(a, Map("a", a.ChapterId, "b", a.DisplayOrder, "c", a.Id, "d", a.ClearBonuses.Count > 0, "e", a.Last, "f", a.Name,
					"h", a.NamePrefix)),
				"f", a.Status);
		}

		static Dictionary<string, object> StageShape(Stage s) {
			var master = Map(
				"b", s.AreaId,
				"c", s.BattleBgId,
				"e", s.BossAttributeId,
				"f", s.BossName,
				"g", s.DropArtId,
				"h", s.Id,
				"i", s.Last,
				"j", s.MaskId,
				"k", s.Name,
				"m", List(s.Quests, q => Map("a", q.Cost, "b", q.DifficultTypeId, "c", q.Id, "d", s.Id, "e", q.WaveCount)),
				"r", s.MultiCondition,
				"s", s.ContinueStones > 0,
				"u", List(s.ScoreBonuses, b => (object)b.Id),
				"v", s.ContinueStones);
			return Map("a", s.Id, "b", master, "d", s.Status, "e", s.StatusMap.ToDictionary(e => e.Key, e => (object)e.Value),
				"f", s.ScoreBonuses.Where(b => s.BestScore >= b.Point).Select(b => (object)b.Id).ToList(), "g", s.BestScore);
		}

		static Dictionary<string, object> ItemShape(Item item) {
			return Map(
				"a", item.Count,
				"b", item.Id,
				"c", Map("b", item.Name, "c", State.Plain(item.Params)),
				"d", item.Type);
		}
	}
}
