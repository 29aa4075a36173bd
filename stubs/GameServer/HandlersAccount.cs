// Stand-in for the game server: sign-up, take-over, login and the requests that ride along with every batch.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	static partial class Handlers
	{
		const string NoOldClient = "-";

		// SignUpRequest: a ClientId, b DeviceId, c DeviceTypeId, d Migrate, e OldClientId, f PlatformId.
		static Dictionary<string, object> SignUp(Call call, Dictionary<string, object> request) {
			string clientId = Str(request, "a");
			string oldClientId = Str(request, "e") ?? NoOldClient;
			string platformId = Str(request, "f");
			if (string.IsNullOrEmpty(clientId) || clientId == NoOldClient) {
				throw new ApiError(400, "アカウントの作成に必要な情報が足りません。");
			}
			if (call.State.FindClient(clientId) != null) {
				throw new ApiError(409, "このアカウントは既に作成されています。");
			}

			Player player;
			if (Bool(request, "d")) {
				var old = call.State.FindClient(oldClientId);
				if (old == null) {
					throw new ApiError(404, "引き継ぎ元のデータが見つかりません。");
				}
				player = old.Player;
			} else {
				var other = call.State.FindByPlatform(platformId);
				if (other != null) {
					other.PlatformId = null;
				}
				player = call.State.NewPlayer();
			}
			if (!string.IsNullOrEmpty(platformId)) {
				player.PlatformId = platformId;
			}
			player.DeviceId = Str(request, "b");

			var client = call.State.Bind(clientId, player);
			return Map("a", clientId, "b", Crypto.Encrypt(clientId + "&" + oldClientId, client.Secret));
		}

		// CheckMigrationRequest: a DeviceTypeId, b PlatformId. The old client id goes out encrypted for the device.
		static Dictionary<string, object> CheckMigration(Call call, Dictionary<string, object> request) {
			string platformId = Str(request, "b");
			var player = call.State.FindByPlatform(platformId);
			var owner = player == null ? null : call.State.ClientOf(player);
			if (owner == null) {
				return Map("a", false);
			}
			return Map("a", true, "b", Crypto.Encrypt(call.ClientId + "&" + platformId, owner.Id));
		}

		// MigrateWithCodeRequest: a ClientId, b Code, c DeviceId, d DeviceTypeId, e HashedPassword, f PlatformId.
		static Dictionary<string, object> MigrateWithCode(Call call, Dictionary<string, object> request) {
			string clientId = Str(request, "a");
			string hashedPassword = Str(request, "e");
			var player = call.State.FindByMigrationCode(Str(request, "b"));
			if (player == null || string.IsNullOrEmpty(player.PasswordMd5) ||
				!string.Equals(player.PasswordMd5, hashedPassword, StringComparison.OrdinalIgnoreCase)) {
				throw new ApiError(403, "引き継ぎコードまたはパスワードが正しくありません。", "引き継ぎ失敗");
			}
			if (string.IsNullOrEmpty(clientId) || call.State.FindClient(clientId) != null) {
				throw new ApiError(400, "引き継ぎに必要な情報が正しくありません。", "引き継ぎ失敗");
			}
			string platformId = Str(request, "f");
			if (!string.IsNullOrEmpty(platformId)) {
				player.PlatformId = platformId;
			}
			player.DeviceId = Str(request, "c");

			var client = call.State.Bind(clientId, player);
			return Map("a", clientId, "b", Crypto.Encrypt(clientId + "&" + NoOldClient, client.Secret));
		}

		// LoginRequest: a RegistrationId.
		static Dictionary<string, object> Login(Call call, Dictionary<string, object> request) {
			var player = call.Player;
			string registrationId = Str(request, "a");
			if (!string.IsNullOrEmpty(registrationId)) {
				player.DeviceToken = registrationId;
			}
			return Map(
				"b", List(player.Areas, AreaShape),
				"c", List(player.Chapters, ChapterShape),
				"d", player.MigrationCode,
				"e", List(player.Parties, PartyShape),
				"f", call.State.Seed.ServerVersion,
				"g", List(player.Stages, s => StageShape(call.State.Seed, s)),
				"h", List(player.Units, u => UnitShape(call.State.Seed, u)),
				"i", UserShape(call.State.Seed, player));
		}

		// CommonRequest: a ClientVersion, b ServerVersion.
		static Dictionary<string, object> Common(Call call, Dictionary<string, object> request) {
			var player = call.Player;
			var seed = call.State.Seed;
			int now = State.Now();

			Version client, required;
			bool clientUpdate = Version.TryParse(Str(request, "a"), out client) &&
				Version.TryParse(seed.MinClientVersion, out required) && client < required;
			string serverVersion = Str(request, "b");
			bool serverUpdate = !string.IsNullOrEmpty(serverVersion) && serverVersion != seed.ServerVersion;

			var badge = Map(
				"a", CanGachaFree(seed, player),
				"b", 0, "c", 0, "d", 0, "e", 0,
				"f", IsNewInformation(player),
				"g", IsNotifyMission(seed, player),
				"h", 0, "i", 0, "j", 0, "k", 0,
				"l", player.Presents.Count,
				"m", StartDashAchievementCount(player),
				"n", List(seed.Gachas, g => g.Id),
				"o", false);
			FriendBadge(player, badge);
			GuildBadge(seed, player, badge);

			var notifications = new List<object>();
			if (player.Stamina < player.MaxStamina) {
				int full = player.StaminaUpdatedAt + (player.MaxStamina - player.Stamina) * seed.StaminaRecoverySeconds;
				notifications.Add(Map("a", "stamina", "b", "スタミナが全回復しました。", "c", full));
			}

			return Map(
				"a", badge,
				"b", clientUpdate,
				"c", false,
				"d", serverUpdate,
				"e", now,
				"f", notifications);
		}

		// UpdateDeviceTokenRequest: a RegistrationId.
		static Dictionary<string, object> UpdateDeviceToken(Call call, Dictionary<string, object> request) {
			call.Player.DeviceToken = Str(request, "a");
			return Map("a", true);
		}

		// TutorialCurrentRequest: a TutorialStep (the device's). TutorialCurrentResponse: a Messages, b TutorialStep, c Units (the tutorial battles' own six).
		static Dictionary<string, object> TutorialCurrent(Call call, Dictionary<string, object> request) {
			var player = call.Player;
			return Map(
				"a", SimpleMessages(call.State.Seed, m => m.ScenarioId < 100),
				"b", player.TutorialStep,
				"c", List(call.State.Seed.TutorialUnits, u => UnitShape(call.State.Seed, u)));
		}

		// QuestResumeRequest: a QuestId, b QuestSessionId, c GameType. QuestResumeResponse: a RetryCount.
		static Dictionary<string, object> QuestResume(Call call, Dictionary<string, object> request) {
			string sessionId = Str(request, "b");
			int questId = Int(request, "a");
			var session = call.Player.QuestSessions.FirstOrDefault(s => s.Id == sessionId && s.QuestId == questId);
			if (session == null) {
				throw new ApiError(404, "再開できるクエストがありません。");
			}
			return Map("a", session.RetryCount);
		}
	}
}
