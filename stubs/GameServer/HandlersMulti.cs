// Stand-in for the game server: multi rooms (create, list, the members' units) and the multi quest start.
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	static partial class Handlers
	{
		// MultiRoomCreateRequest: b FriendOnly, c GuildOnly, h QuestId, i BattleSpeed, j PartyRecruit, k PlayStyle, l MaxPlayerCount,
		// m IsPrivate, n Password, o Version. The host's earlier room that has not started is given up. MultiRoomCreateResponse: a Room.
		static Dictionary<string, object> MultiRoomCreate(Call call, Dictionary<string, object> request) {
			var player = call.Player;
			int questId = Int(request, "h");
			var stage = player.Stages.FirstOrDefault(s => s.Quests != null && s.Quests.Any(q => q.Id == questId));
			if (stage == null || stage.MultiCondition == 0) {
				throw new ApiError(404, "このクエストはマルチで遊べません。");
			}
			int maxPlayers = Int(request, "l");
			if (maxPlayers < 2 || maxPlayers > 3) {
				throw new ApiError(400, "参加人数は2人か3人です。");
			}
			var state = call.State;
			state.MultiRooms.RemoveAll(r => r.HostId == player.Id && !r.Started);
			var room = new MultiRoom {
				Id = "room" + (++state.LastMultiRoomNumber), HostId = player.Id, QuestId = questId, MaxPlayerCount = maxPlayers,
				PlayStyle = Int(request, "k"), PartyRecruit = Int(request, "j"), BattleSpeed = Int(request, "i"),
				FriendOnly = Bool(request, "b"), GuildOnly = Bool(request, "c"), IsPrivate = Bool(request, "m"),
				Password = Str(request, "n") ?? "", Version = Str(request, "o"),
			};
			state.MultiRooms.Add(room);
			return Map("a", MultiRoomShape(call, room));
		}

		// MultiRoomListRequest: b FriendOnly, c GuildOnly, e Password, h QuestId (0 any), i BattleSpeed, j PartyRecruit, k PlayStyle,
		// l MaxPlayerCount (0 for any). Rooms of others that have not started, of the same version, that match the set conditions; a
		// private room or one with a password only for its password, a friends' or guild room only for them. MultiRoomListResponse: a RoomList.
		static Dictionary<string, object> MultiRoomList(Call call, Dictionary<string, object> request) {
			var player = call.Player;
			var state = call.State;
			string password = Str(request, "e") ?? "";
			var rooms = state.MultiRooms.Where(r => !r.Started && r.HostId != player.Id && r.Version == Str(request, "n")
				&& Matches(r.QuestId, Int(request, "h")) && Matches(r.MaxPlayerCount, Int(request, "l")) && Matches(r.PlayStyle, Int(request, "k"))
				&& Matches(r.PartyRecruit, Int(request, "j")) && Matches(r.BattleSpeed, Int(request, "i"))
				&& (r.IsPrivate || r.Password != "" ? r.Password == password : password == "")
				&& (!r.FriendOnly || State.AreFriends(player, state.FindPlayer(r.HostId)))
				&& (!r.GuildOnly || SameGuild(state, player, state.FindPlayer(r.HostId)))
				&& (!Bool(request, "b") || State.AreFriends(player, state.FindPlayer(r.HostId))));
			return Map("a", List(rooms, r => MultiRoomShape(call, r)));
		}

		static bool SameGuild(State state, Player a, Player b) {
			var guild = state.Seed.GuildOf(a);
			return guild != null && guild == state.Seed.GuildOf(b);
		}

		static bool Matches(int value, int wanted) {
			return wanted == 0 || value == wanted;
		}

		// MultiRoomResponse: a HostUser (RoomUserResponse: a IsFriend, b IsGuildMember, c LeaderUnit, d Name, e Rank, f UserId), b RoomId,
		// c BattleSpeed, d FriendOnly, e GuildOnly, f PartyRecruit, g Password, h PlayStyle, i PlayerCount, j QuestId, k MaxPlayerCount,
		// l IsPrivate, m Degree.
		static Dictionary<string, object> MultiRoomShape(Call call, MultiRoom r) {
			var host = call.State.FindPlayer(r.HostId);
			var shape = Map(
				"a", Map("a", State.AreFriends(call.Player, host), "b", SameGuild(call.State, call.Player, host),
					"c", LeaderShape(call.State.Seed, host), "d", host.Name, "e", host.Rank, "f", host.Id),
				"b", r.Id, "c", r.BattleSpeed, "d", r.FriendOnly, "e", r.GuildOnly, "f", r.PartyRecruit, "g", r.Password,
				"h", r.PlayStyle, "i", 1 + r.GuestIds.Count, "j", r.QuestId, "k", r.MaxPlayerCount, "l", r.IsPrivate);
			if (host.Degree != null) {
				shape["m"] = DegreeShape(host.Degree);
			}
			return shape;
		}

		// MultiUnitListRequest: a UserIds (the host asks for its guests). The guests are counted in the host's room.
		// MultiUnitListResponse: a MultiUsers.
		static Dictionary<string, object> MultiUnitList(Call call, Dictionary<string, object> request) {
			var users = ((List<object>)request["a"]).Select(id => call.State.FindPlayer((string)id)).Where(p => p != null).ToList();
			var room = call.State.MultiRooms.FirstOrDefault(r => r.HostId == call.Player.Id && !r.Started);
			if (room != null) {
				room.GuestIds = users.Select(p => p.Id).Take(room.MaxPlayerCount - 1).ToList();
			}
			return Map("a", List(users, p => MultiUserShape(call, p, p.Units)));
		}

		// MultiUserResponse: a Units, b UserId, d RealmId, e Degree.
		static Dictionary<string, object> MultiUserShape(Call call, Player p, IEnumerable<Unit> units) {
			var shape = Map("a", List(units, u => UnitShape(call.State.Seed, u)), "b", p.Id, "d", p.RealmId);
			if (p.Degree != null) {
				shape["e"] = DegreeShape(p.Degree);
			}
			return shape;
		}

		// MultiQuestStartRequest: b QuestId, c UnitIds (each member's share of the six places in turn), d UserCount, e UserIds (the host
		// first), f RoomId. The host's room starts; the quest starts as a solo one does (the caller's AP, the waves), its session keeping
		// the members for the result; each member comes with the units it brings. A guest of the room, once the host has started it,
		// starts the host's battle (its enemies, fever and drops) in a session of its own.
		// MultiQuestStartResponse: a Ailments, b BattleRegulation, c DropItems, d Enemies, e FeverMode, f MultiUsers, g QuestSessionId,
		// h Story, i Updates, j Waves, k SecretCode (the session's, which its members share and send back with the result), m BattleStage.
		static Dictionary<string, object> MultiQuestStart(Call call, Dictionary<string, object> request) {
			var room = call.State.MultiRooms.FirstOrDefault(r => r.Id == Str(request, "f")
				&& (r.HostId == call.Player.Id ? !r.Started : r.Started && r.GuestIds.Contains(call.Player.Id)));
			var userIds = ((List<object>)request["e"]).Cast<string>().ToList();
			if (room == null || room.QuestId != Int(request, "b")) {
				throw new ApiError(404, "ルームが見つかりませんでした。");
			}
			if (userIds.Count < 2 || userIds.Count != Int(request, "d") || userIds.Count > room.MaxPlayerCount) {
				throw new ApiError(400, "参加者がそろっていません。");
			}
			var solo = QuestStart(call, Map("b", 1, "h", room.QuestId));
			var session = call.Player.QuestSessions.Last();
			session.MemberIds = userIds.Where(id => id != call.Player.Id).ToList();
			session.SecretCode = Dice.Next(1, 10000);
			if (room.Started) {
				foreach (var key in new[] { "b", "c", "d", "k", "n" }) {
					solo[key] = room.Start[key];
				}
				session.Coin = room.Session.Coin;
				session.Fever = room.Session.Fever;
				session.Drops = room.Session.Drops;
			} else {
				room.Started = true;
				room.Start = solo;
				room.Session = session;
			}
			var members = userIds.Select(call.State.FindPlayer).Where(p => p != null).ToList();
			var unitIds = ((List<object>)request["c"]).Cast<string>().ToList();
			int perMember = unitIds.Count / room.MaxPlayerCount;
			var response = Map("a", solo["a"], "b", solo["l"], "c", solo["b"], "d", solo["c"], "e", solo["d"],
				"f", members.Select((p, i) => (object)MultiUserShape(call, p, unitIds.Skip(i * perMember).Take(perMember).Select(p.FindUnit).Where(u => u != null))).ToList(), "g", solo["h"], "i", solo["j"], "j", solo["k"], "k", session.SecretCode, "m", solo["n"]);
			if (solo.ContainsKey("i")) {
				response["h"] = solo["i"];
			}
			return response;
		}
	}
}
