// Stand-in for the game server: the other menu (profile, titles, configuration, password, realm, items, trades, album, stamps).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	static partial class Handlers
	{
		const int NameLengthLimit = 8;
		const int MessageLengthLimit = 50;

		// UpdatePlayerInformationRequest: a Message, b Name. UpdatePlayerInformationResponse: a NameUpdatableAt.
		static Dictionary<string, object> UpdatePlayerInformation(Call call, Dictionary<string, object> request) {
			var player = call.Player;
			string message = Str(request, "a");
			string name = Str(request, "b");
			if (string.IsNullOrEmpty(name) || name.Length > NameLengthLimit) {
				throw new ApiError(400, "1文字以上" + NameLengthLimit + "文字以内で入力してください。");
			}
			if (string.IsNullOrEmpty(message) || message.Length > MessageLengthLimit) {
				throw new ApiError(400, "1文字以上" + MessageLengthLimit + "文字以内で入力してください。");
			}
			if (name != player.Name) {
				if (State.Now() < player.NameUpdatableAt) {
					throw new ApiError(403, "プレイヤー名はしばらく変更できません。");
				}
				player.Name = name;
				player.NameUpdatableAt = State.Now() + call.State.Seed.NameUpdateSeconds;
			}
			player.Message = message;
			return Map("a", player.NameUpdatableAt);
		}

		// PlayerDegreeListResponse: a DegreeList (the titles the player holds).
		static Dictionary<string, object> PlayerDegreeList(Call call, Dictionary<string, object> request) {
			return Map("a", List(OwnedDegrees(call), DegreeShape));
		}

		// SavePlayerDegreeRequest: a DegreeId. SavePlayerDegreeResponse: a UpdatedDegree.
		static Dictionary<string, object> SavePlayerDegree(Call call, Dictionary<string, object> request) {
			int id = Int(request, "a");
			var degree = OwnedDegrees(call).FirstOrDefault(d => d.Id == id);
			if (degree == null) {
				throw new ApiError(404, "その称号は持っていません。");
			}
			call.Player.Degree = degree;
			return Map("a", DegreeShape(degree));
		}

		static IEnumerable<Degree> OwnedDegrees(Call call) {
			var player = call.Player;
			var ids = player.DegreeIds ?? new List<int> { player.Degree.Id };
			return call.State.Seed.Degrees.Where(d => ids.Contains(d.Id));
		}

		// API.DegreeResponse: a AssetName, b Id, c Name.
		static Dictionary<string, object> DegreeShape(Degree d) {
			return Map("a", d.AssetName, "b", d.Id, "c", d.Name);
		}
	}
}
