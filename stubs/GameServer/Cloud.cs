// Stand-in for the Photon cloud, held by the game server at /photon for the game's Photon stand-in (stubs/Photon): the rooms that
// the players' clients create, list and join, their members, the room's and each member's custom properties (kept as the clients
// serialized each change, for those who join later) and what the members send one another. A client posts one operation at a time
// and fetches with "poll" what has reached it since.
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public sealed partial class State
	{
		public readonly List<CloudRoom> CloudRooms = new List<CloudRoom>();
	}

	public sealed class CloudRoom
	{
		public string Name;
		public int MaxPlayers;
		public int LastActor;
		public readonly List<object> Properties = new List<object>();
		public readonly List<CloudMember> Members = new List<CloudMember>();
	}

	public sealed class CloudMember
	{
		public string Client;
		public int Actor;
		public string Name;
		public readonly List<object> Properties = new List<object>();
		public readonly List<object> Inbox = new List<object>();
	}

	static partial class Handlers
	{
		// op (client: the caller): "list" -> rooms (name, max, count); "create" (room, max, roomProps) and "join" (room), both with the
		// player's name and props -> actor, max, props, members (actor, name, props), or no actor when the name is taken or the room is
		// missing or full; "leave"; "room" (props) and "player" (actor, props) set properties; "rpc" (target: an actor, 0 for every
		// other member; data); "kick" (target); "poll" -> events (join, leave, room, player, rpc, kick) that reached the caller.
		public static Dictionary<string, object> Photon(State state, Dictionary<string, object> request) {
			string client = Str(request, "client"), op = Str(request, "op");
			var room = state.CloudRooms.FirstOrDefault(r => r.Members.Any(m => m.Client == client));
			var member = room == null ? null : room.Members.First(m => m.Client == client);
			if (op == "list") {
				return Map("rooms", List(state.CloudRooms, r => Map("name", r.Name, "max", r.MaxPlayers, "count", r.Members.Count)));
			}
			if (op == "create" || op == "join") {
				var entered = state.CloudRooms.FirstOrDefault(r => r.Name == Str(request, "room"));
				if (room != null || (op == "create" ? entered != null : entered == null || (entered.MaxPlayers > 0 && entered.Members.Count >= entered.MaxPlayers))) {
					return Map();
				}
				if (entered == null) {
					entered = new CloudRoom { Name = Str(request, "room"), MaxPlayers = Int(request, "max") };
					entered.Properties.Add(request["roomProps"]);
					state.CloudRooms.Add(entered);
				}
				var joined = new CloudMember { Client = client, Actor = ++entered.LastActor, Name = Str(request, "name") };
				joined.Properties.Add(request["props"]);
				var answer = Map("actor", joined.Actor, "max", entered.MaxPlayers, "props", entered.Properties,
					"members", List(entered.Members, m => Map("actor", m.Actor, "name", m.Name, "props", m.Properties)));
				ToMembers(entered, null, Map("event", "join", "actor", joined.Actor, "name", joined.Name, "props", joined.Properties.ToList()));
				entered.Members.Add(joined);
				return answer;
			}
			if (room == null) {
				return Map("events", new List<object>());
			}
			switch (op) {
			case "leave":
				room.Members.Remove(member);
				if (room.Members.Count == 0) {
					state.CloudRooms.Remove(room);
				}
				ToMembers(room, member, Map("event", "leave", "actor", member.Actor));
				break;
			case "room":
				room.Properties.Add(request["props"]);
				ToMembers(room, member, Map("event", "room", "props", request["props"]));
				break;
			case "player":
				var owner = room.Members.FirstOrDefault(m => m.Actor == Int(request, "actor"));
				if (owner != null) {
					owner.Properties.Add(request["props"]);
					ToMembers(room, member, Map("event", "player", "actor", owner.Actor, "props", request["props"]));
				}
				break;
			case "rpc":
				foreach (var target in room.Members.Where(m => m != member && (Int(request, "target") == 0 || m.Actor == Int(request, "target")))) {
					target.Inbox.Add(Map("event", "rpc", "actor", member.Actor, "data", request["data"]));
				}
				break;
			case "kick":
				foreach (var target in room.Members.Where(m => m.Actor == Int(request, "target"))) {
					target.Inbox.Add(Map("event", "kick"));
				}
				break;
			case "poll":
				var events = member.Inbox.ToList();
				member.Inbox.Clear();
				return Map("events", events);
			}
			return Map();
		}

		static void ToMembers(CloudRoom room, CloudMember sender, Dictionary<string, object> message) {
			foreach (var m in room.Members.Where(m => m != sender)) {
				m.Inbox.Add(message);
			}
		}
	}
}
