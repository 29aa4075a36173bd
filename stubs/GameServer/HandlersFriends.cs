// Stand-in for the game server: friends (list, applications, search, player detail) and chat rooms (topics, follow, mute, messages).
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	static partial class Handlers
	{
		static readonly int FriendApplicationLimit = 50;

		// A list or map field of the request (empty when missing).
		static T Field<T>(Dictionary<string, object> request, string key, T empty) where T : class {
			object value;
			return request.TryGetValue(key, out value) && value is T ? (T)value : empty;
		}

		// PlayerInformationResponse: e Id, f LeaderUnit, g LoggedAt, h Message, i Name, j Number, k PlayStyle, l Rank, m RealmId,
		// n HelperUnit (the leader helps), o Degree (no guild "a"-"d").
		static Dictionary<string, object> PlayerInformationShape(Seed seed, Player p) {
			var leader = UnitShape(seed, p.FindUnit(p.CurrentParty.LeaderId));
			var info = Map(
				"e", p.Id,
				"f", leader,
				"g", p.LoggedAt,
				"h", p.Message,
				"i", p.Name,
				"j", p.Number,
				"k", 0,
				"l", p.Rank,
				"m", p.RealmId,
				"n", leader);
			if (p.Degree != null) {
				info["o"] = DegreeShape(p.Degree);
			}
			return info;
		}

		// PlayerDetailResponse: a IsApplicant (they applied to me), b IsApplied (I applied to them), c IsFriend, d PlayerInformation, e IsScouted, f IsWaitingScout.
		static Dictionary<string, object> PlayerDetailShape(Call call, Player other) {
			var me = call.Player;
			return Map(
				"a", me.FriendApplications.Any(a => a.PlayerId == other.Id),
				"b", other.FriendApplications.Any(a => a.PlayerId == me.Id),
				"c", State.AreFriends(me, other),
				"d", PlayerInformationShape(call.State.Seed, other),
				"e", false,
				"f", false);
		}

		// The badge's friend part (b FriendApplicationCheckedAt, h NewFriendApplicationCount); a call of the player counts as a login.
		static void FriendBadge(Player player, Dictionary<string, object> badge) {
			player.LoggedAt = State.Now();
			badge["b"] = player.FriendApplicationCheckedAt;
			badge["h"] = player.FriendApplications.Count(a => a.AppliedAt > player.FriendApplicationCheckedAt);
		}

		// FriendsRequest: a Count. FriendsResponse: a Friends (FriendResponse: a HelpedAt (0: never), b PlayerInformation).
		static Dictionary<string, object> Friends(Call call, Dictionary<string, object> request) {
			int count = Int(request, "a");
			var friends = call.State.FriendsOf(call.Player);
			return Map("a", List(count > 0 ? friends.Take(count) : friends, f => Map("a", call.Player.HelpedAts.GetValueOrDefault(f.Id), "b", PlayerInformationShape(call.State.Seed, f))));
		}

		// FriendPendingApplicationsResponse: a PendingApplications (FriendApplicationResponse: a AppliedAt, b PlayerInformation).
		static Dictionary<string, object> FriendPendingApplications(Call call, Dictionary<string, object> request) {
			var state = call.State;
			return Map("a", List(call.Player.FriendApplications, a => Map("a", a.AppliedAt, "b", PlayerInformationShape(state.Seed, state.FindPlayer(a.PlayerId)))));
		}

		// FriendMyApplicationsResponse: a MyApplications.
		static Dictionary<string, object> FriendMyApplications(Call call, Dictionary<string, object> request) {
			var seed = call.State.Seed;
			return Map("a", List(call.State.ApplicationsFrom(call.Player), a => Map("a", a.Value.AppliedAt, "b", PlayerInformationShape(seed, a.Key))));
		}

		// UpdateFriendBadgeResponse: a Result. The applications received so far count as seen.
		static Dictionary<string, object> UpdateFriendBadge(Call call, Dictionary<string, object> request) {
			call.Player.FriendApplicationCheckedAt = State.Now();
			return Map("a", true);
		}

		// SearchPlayerRequest: a Number. SearchPlayerResponse: a PlayerDetail.
		static Dictionary<string, object> SearchPlayer(Call call, Dictionary<string, object> request) {
			var other = call.State.FindByNumber(Str(request, "a"));
			if (other == null) {
				throw new ApiError(404, "プレイヤーが見つかりませんでした。");
			}
			return Map("a", PlayerDetailShape(call, other));
		}

		// PlayerDetailRequest: a Id. PlayerDetailResponse as above.
		static Dictionary<string, object> PlayerDetail(Call call, Dictionary<string, object> request) {
			var other = call.State.FindPlayer(Str(request, "a"));
			if (other == null) {
				throw new ApiError(404, "プレイヤーが見つかりませんでした。");
			}
			return PlayerDetailShape(call, other);
		}

		// UpdateFriendsRequest: a Friends ({"id", "action"}: apply, withdraw, accept, reject, remove).
		// UpdateFriendsResponse: a Result (UpdateFriendResultResponse: a Id, b Message, c Result).
		static Dictionary<string, object> UpdateFriends(Call call, Dictionary<string, object> request) {
			var results = new List<object>();
			foreach (var friend in Field(request, "a", new List<object>())) {
				var entry = friend as Dictionary<string, object> ?? new Dictionary<string, object>();
				string id = Str(entry, "id");
				string message = UpdateFriend(call.State, call.Player, call.State.FindPlayer(id), Str(entry, "action"));
				var result = Map("a", id, "c", message == null);
				if (message != null) {
					result["b"] = message;
				}
				results.Add(result);
			}
			return Map("a", results);
		}

		// One action on another player; the reason when it can't be done.
		static string UpdateFriend(State state, Player me, Player other, string action) {
			if (other == null || other == me) {
				return "プレイヤーが見つかりませんでした。";
			}
			var received = me.FriendApplications.FirstOrDefault(a => a.PlayerId == other.Id);
			var sent = other.FriendApplications.FirstOrDefault(a => a.PlayerId == me.Id);
			switch (action) {
			case "apply":
				if (State.AreFriends(me, other)) {
					return "すでにフレンドです。";
				}
				if (sent != null || received != null) {
					return "すでにフレンド申請があります。";
				}
				if (state.ApplicationsFrom(me).Count >= FriendApplicationLimit) {
					return "フレンド申請数が上限に達しています。";
				}
				other.FriendApplications.Add(new FriendApplication { PlayerId = me.Id, AppliedAt = State.Now() });
				return null;
			case "withdraw":
				return sent != null && other.FriendApplications.Remove(sent) ? null : "フレンド申請が見つかりませんでした。";
			case "reject":
				return received != null && me.FriendApplications.Remove(received) ? null : "フレンド申請が見つかりませんでした。";
			case "accept":
				if (received == null) {
					return "フレンド申請が見つかりませんでした。";
				}
				if (state.FriendsOf(me).Count >= me.MaxFriend || state.FriendsOf(other).Count >= other.MaxFriend) {
					return "フレンド数が上限に達しています。";
				}
				me.FriendApplications.Remove(received);
				me.FriendIds.Add(other.Id);
				other.FriendIds.Add(me.Id);
				return null;
			case "remove":
				if (!State.AreFriends(me, other)) {
					return "フレンドではありません。";
				}
				me.FriendIds.Remove(other.Id);
				other.FriendIds.Remove(me.Id);
				return null;
			default:
				return "不明な操作です。";
			}
		}

		// TopicResponse: a DataId, b Follower, c Genre, d Id, e IsFollow, f Messages (when given), g Name, h OrderNum, i ShortName.
		static Dictionary<string, object> TopicShape(Call call, TopicRoom room, IEnumerable<TopicMessage> messages = null) {
			var topic = Map(
				"a", room.DataId,
				"b", call.State.FollowerCount(room.Id),
				"c", Map("a", room.GenreId),
				"d", room.Id,
				"e", call.Player.Topics.Any(t => t.Id == room.Id),
				"g", room.Name,
				"h", room.OrderNum,
				"i", room.ShortName);
			if (messages != null) {
				topic["f"] = List(messages, MessageShape);
			}
			return topic;
		}

		// TopicMessageResponse: a Broadcast, b CreatedAt, c Id, d Message, e Stamp, f StampId, g UnitId, h UserId, i UserName.
		static Dictionary<string, object> MessageShape(TopicMessage m) {
			var message = Map("a", false, "b", m.CreatedAt, "c", m.Id, "e", m.Stamp, "g", m.UnitId, "h", m.UserId, "i", m.UserName);
			if (m.Stamp) {
				message["f"] = m.StampId;
			} else {
				message["d"] = m.Message;
			}
			return message;
		}

		// TopicListResponse: a Topics (the seed's rooms).
		static Dictionary<string, object> TopicList(Call call, Dictionary<string, object> request) {
			return Map("a", List(call.State.Seed.TopicRooms, r => TopicShape(call, r)));
		}

		// UserTopicListResponse: a UserTopics (UserTopicResponse: a Index, b Mute, c Topic).
		static Dictionary<string, object> UserTopicList(Call call, Dictionary<string, object> request) {
			return Map("a", List(call.Player.Topics, t => Map("a", t.Index, "b", t.Mute, "c", TopicShape(call, call.State.Room(t.Id, t)))));
		}

		// FetchTopicsRequest: a TopicMap (topic id -> last message id seen). FetchTopicsResponse: a Topics with the messages after it.
		static Dictionary<string, object> FetchTopics(Call call, Dictionary<string, object> request) {
			var topics = new List<object>();
			foreach (var seen in Field(request, "a", new Dictionary<string, object>())) {
				int id;
				var room = int.TryParse(seen.Key, out id) ? call.State.Room(id, call.Player.Topics.FirstOrDefault(t => t.Id == id)) : null;
				if (room != null) {
					topics.Add(TopicShape(call, room, room.After(seen.Value as string)));
				}
			}
			return Map("a", topics);
		}

		// FollowTopicRequest: a Index, b TopicId. FollowTopicResponse: a Result. The room takes the place (and leaves the one it had).
		static Dictionary<string, object> FollowTopic(Call call, Dictionary<string, object> request) {
			int index = Int(request, "a");
			int topicId = Int(request, "b");
			if (call.State.Room(topicId) == null) {
				throw new ApiError(404, "ルームが見つかりませんでした。");
			}
			var topics = call.Player.Topics;
			topics.RemoveAll(t => t.Index == index || t.Id == topicId);
			topics.Add(new Topic { Id = topicId, Index = index });
			return Map("a", true);
		}

		// MuteTopicsRequest: a TopicMap (topic id -> mute). MuteTopicsResponse: a Result.
		static Dictionary<string, object> MuteTopics(Call call, Dictionary<string, object> request) {
			foreach (var mute in Field(request, "a", new Dictionary<string, object>())) {
				foreach (var topic in call.Player.Topics.Where(t => t.Id.ToString() == mute.Key)) {
					topic.Mute = mute.Value is bool && (bool)mute.Value;
				}
			}
			return Map("a", true);
		}

		// PostTextMessageRequest: a LastMessageId, b Message, c TopicId. PostTextMessageResponse: a Messages (after the last one seen).
		static Dictionary<string, object> PostTextMessage(Call call, Dictionary<string, object> request) {
			string text = Str(request, "b");
			if (string.IsNullOrWhiteSpace(text)) {
				throw new ApiError(400, "メッセージを入力して下さい");
			}
			return Post(call, Int(request, "c"), Str(request, "a"), new TopicMessage { Message = text });
		}

		// PostStampRequest: a LastMessageId, b StampId, c TopicId. PostStampResponse: a Messages.
		static Dictionary<string, object> PostStamp(Call call, Dictionary<string, object> request) {
			int stampId = Int(request, "b");
			if (!call.Player.StampIds.Contains(stampId)) {
				throw new ApiError(400, "このスタンプは使えません。");
			}
			return Post(call, Int(request, "c"), Str(request, "a"), new TopicMessage { Stamp = true, StampId = stampId });
		}

		static Dictionary<string, object> Post(Call call, int topicId, string lastMessageId, TopicMessage message) {
			var player = call.Player;
			var room = call.State.Room(topicId, player.Topics.FirstOrDefault(t => t.Id == topicId));
			if (room == null) {
				throw new ApiError(404, "ルームが見つかりませんでした。");
			}
			message.Id = room.Id + "-" + (room.Messages.Count + 1);
			message.UserId = player.Id;
			message.UserName = player.Name;
			message.UnitId = player.ChatUnitId;
			message.CreatedAt = State.Now();
			room.Messages.Add(message);
			return Map("a", List(room.After(lastMessageId), MessageShape));
		}
	}
}
