// Stand-in for the game server: the quest screens (helpers, parties, AP cure) and starting a quest (AP spent, a quest session kept for the resume).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	static partial class Handlers
	{
		// QuestStartRequest: b GameType, h QuestId (companions and party are the client's business here).
		// QuestStartResponse: a Ailments, b DropItems, c Enemies, d FeverMode, e HelpedAt, f MultiUsers, h QuestSessionId,
		// j Updates, k Waves, l BattleRegulation, n BattleStage. One boss wave without enemies, nothing dropped.
		static Dictionary<string, object> QuestStart(Call call, Dictionary<string, object> request) {
			var player = call.Player;
			int questId = Int(request, "h");
			var stage = player.Stages.FirstOrDefault(s => s.Quests != null && s.Quests.Any(q => q.Id == questId));
			if (stage == null) {
				throw new ApiError(404, "このクエストは選べません。");
			}
			var quest = stage.Quests.First(q => q.Id == questId);
			SpendStamina(call.State.Seed, player, quest.Cost);

			var session = new QuestSession { Id = Guid.NewGuid().ToString("N"), QuestId = questId, GameType = Int(request, "b") };
			player.QuestSessions.RemoveAll(s => s.GameType == session.GameType);
			player.QuestSessions.Add(session);

			return WithStageStory(call, stage, Map(
				"a", new List<object>(),
				"b", new List<object>(),
				"c", new List<object>(),
				"d", 0,
				"e", 0,
				"f", new List<object>(),
				"h", session.Id,
				"j", StaminaUpdates(player),
				"k", new List<object> { Map("b", 2, "c", new List<object>()) },
				"l", Map("a", 1f, "b", new Dictionary<string, object>(), "c", new Dictionary<string, object>()),
				"n", Map("a", stage.BattleBgId + "_0", "d", stage.MaskId, "e", stage.Id, "f", stage.Name)));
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
			int price = call.State.Seed.CureStaminaStones;
			if (player.FreeStone + player.PayStone < price) {
				throw new ApiError(1001, "ルナストーンが足りません。");
			}
			int free = Math.Min(player.FreeStone, price);
			player.FreeStone -= free;
			player.PayStone -= price - free;
			player.Stamina = player.MaxStamina;
			player.StaminaUpdatedAt = State.Now();
			return Map("a", WalletShape(player), "b", StaminaUpdates(player));
		}

		static List<object> StaminaUpdates(Player player) {
			return new List<object> {
				Map("a", "stamina", "b", player.Stamina),
				Map("a", "stamina_updated_at", "b", player.StaminaUpdatedAt) };
		}
	}
}
