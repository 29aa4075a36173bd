// Stand-in for the game server: guilds (create, search, join, applications, scouts, members and roles, facilities, settings).
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	static partial class Handlers
	{
		const int NotInGuild = 1002;

		// The caller, remembered so that guild lists can show them to other players.
		static Player GuildCaller(Call call) {
			var player = call.Player;
			player.LoggedAt = State.Now();
			call.State.Seed.GuildPlayers[player.Id] = player;
			return player;
		}

		// The caller's guild and membership; error 1002 when the caller belongs to no guild.
		static Guild OwnGuild(Call call, out GuildMember self) {
			var player = GuildCaller(call);
			var guild = call.State.Seed.GuildOf(player);
			if (guild == null) {
				throw new ApiError(NotInGuild, "ギルドに所属していません");
			}
			self = guild.Member(player.Id);
			return guild;
		}

		static Guild OwnGuild(Call call, int leastRole) {
			GuildMember self;
			var guild = OwnGuild(call, out self);
			if (self.Role < leastRole) {
				throw new ApiError(403, "この操作をする権限がありません");
			}
			return guild;
		}

		static Guild FindGuild(Call call, int id) {
			var guild = call.State.Seed.Guilds.FirstOrDefault(g => g.Id == id);
			if (guild == null) {
				throw new ApiError(404, "ギルドが見つかりません");
			}
			return guild;
		}

		static GuildMember FindMember(Guild guild, string userId) {
			var member = guild.Member(userId);
			if (member == null) {
				throw new ApiError(404, "ギルドのメンバーが見つかりません");
			}
			return member;
		}

		// A player may join when outside any guild and past the waiting time after leaving one.
		static void CheckJoinable(Call call, Player player, Guild guild) {
			if (call.State.Seed.GuildOf(player) != null) {
				throw new ApiError(400, "既にギルドに所属しています");
			}
			if (player.GuildJoinableAt > State.Now()) {
				throw new ApiError(400, "ギルドの加入制限中です");
			}
			if (guild.IsFull) {
				throw new ApiError(400, "ギルドのメンバーが満員です");
			}
		}

		// Joins the guild; the player's applications and scouts elsewhere end.
		static void Join(Call call, Player player, Guild guild, int role) {
			foreach (var other in call.State.Seed.Guilds) {
				other.Subscriptions.RemoveAll(s => s.UserId == player.Id);
				other.Scouts.RemoveAll(s => s.UserId == player.Id);
			}
			player.WaitingScout = false;
			guild.Members.Add(new GuildMember { UserId = player.Id, Role = role, JoinedAt = State.Now() });
		}

		static int NextRequestId(Seed seed) {
			return seed.Guilds.SelectMany(g => g.Subscriptions.Concat(g.Scouts)).Select(r => r.Id).DefaultIfEmpty(0).Max() + 1;
		}

		// The guild part of the common badge (BadgeResponse c, d, e, i, j, k): the invitations to the player, the members who joined
		// the player's guild and its join applications (for a master or sub-master) since the player last listed them.
		static void GuildBadge(Seed seed, Player player, Dictionary<string, object> badge) {
			var guild = seed.GuildOf(player);
			var self = guild == null ? null : guild.Member(player.Id);
			badge["c"] = player.GuildInvitationCheckedAt;
			badge["d"] = player.GuildMemberCheckedAt;
			badge["e"] = player.GuildSubscriptionCheckedAt;
			badge["i"] = seed.Guilds.Sum(g => g.Scouts.Count(s => s.UserId == player.Id && s.RequestedAt > player.GuildInvitationCheckedAt));
			badge["j"] = guild == null ? 0 : guild.Members.Count(m => m != self && m.JoinedAt > player.GuildMemberCheckedAt);
			badge["k"] = self == null || self.Role < GuildRole.SubMaster ? 0 : guild.Subscriptions.Count(s => s.RequestedAt > player.GuildSubscriptionCheckedAt);
		}

		static Dictionary<string, object> GuildListShape(Call call, IEnumerable<Guild> guilds) {
			return Map("a", List(guilds, g => GuildShape(call.State.Seed, g)));
		}

		static Dictionary<string, object> GuildMembersShape(Call call, Guild guild) {
			return Map("a", GuildShape(call.State.Seed, guild), "b", List(guild.Members, m => GuildMemberShape(call.State.Seed, m)));
		}

		// API.GuildResponse (o, p: the current and longest win streak of its battles).
		static Dictionary<string, object> GuildShape(Seed seed, Guild g) {
			var streaks = WinStreaks(seed, g.Id);
			var shape = Map(
				"a", List(g.Facilities, f => GuildFacilityShape(seed, f)),
				"b", g.Id,
				"c", GuildMemberShape(seed, g.Master),
				"d", g.Members.Count,
				"e", g.Memo,
				"f", g.Name,
				"g", g.NeedAuth,
				"h", g.PlayStyle,
				"i", g.Rank,
				"j", g.RealmId,
				"k", g.Recruiting,
				"l", g.NameUpdatableAt,
				"n", g.Rating,
				"o", streaks[0],
				"p", streaks[1]);
			if (g.RankName != null) {
				shape["m"] = g.RankName;
			}
			return shape;
		}

		// API.GuildFacilityResponse: a CurrentPoint, b Id, c Masters (EnhanceRate, IconId, Level, TillNextLevel).
		static Dictionary<string, object> GuildFacilityShape(Seed seed, GuildFacilityPoint f) {
			var master = seed.GuildFacilityMasters.First(m => m.Id == f.Id);
			return Map("a", f.Point, "b", f.Id, "c", List(master.Levels, l => Map("a", l.EnhanceRate, "b", l.IconId, "c", l.Level, "d", l.TillNextLevel)));
		}

		// API.GuildMemberResponse.
		static Dictionary<string, object> GuildMemberShape(Seed seed, GuildMember m) {
			var p = seed.FindGuildPlayer(m.UserId);
			return Map(
				"a", m.InvestmentAmount,
				"b", m.JoinedAt,
				"c", LeaderShape(seed, p),
				"d", p.LoggedAt,
				"e", p.Name,
				"f", p.Rank,
				"g", p.RealmId,
				"h", m.Role,
				"i", p.Id,
				"j", m.ContributionAmount,
				"k", m.ContributionAmount,
				"l", DegreeShape(p.Degree));
		}

		static Dictionary<string, object> LeaderShape(Seed seed, Player p) {
			var party = p.CurrentParty;
			return UnitShape(seed, p.FindUnit(party.LeaderId));
		}

		// API.PlayerInformationResponse (no helper unit).
		static Dictionary<string, object> GuildPlayerShape(Seed seed, Player p) {
			var shape = Map(
				"e", p.Id,
				"f", LeaderShape(seed, p),
				"g", p.LoggedAt,
				"h", p.Message,
				"i", p.Name,
				"j", p.Number,
				"k", p.PlayStyle,
				"l", p.Rank,
				"m", p.RealmId,
				"o", DegreeShape(p.Degree));
			var guild = seed.GuildOf(p);
			if (guild != null) {
				shape["a"] = guild.Id;
				shape["b"] = guild.Member(p.Id).JoinedAt;
				shape["c"] = guild.Name;
				shape["d"] = guild.Rank;
			}
			return shape;
		}

		// GuildStatusResponse: a Guild (absent without one), b SubscriptionGuildIds, c GuildJoinableAt.
		static Dictionary<string, object> GuildStatusShape(Call call) {
			var player = GuildCaller(call);
			var seed = call.State.Seed;
			var status = Map(
				"b", seed.Guilds.Where(g => g.Subscriptions.Any(s => s.UserId == player.Id)).Select(g => (object)g.Id).ToList(),
				"c", player.GuildJoinableAt);
			var guild = seed.GuildOf(player);
			if (guild != null) {
				status["a"] = GuildShape(seed, guild);
			}
			return status;
		}

		// GuildAllInfoRequest: a Id. GuildAllInfoResponse: a Guild, b Members, c BattleFields (the guild's battle).
		static Dictionary<string, object> GuildAllInfo(Call call, Dictionary<string, object> request) {
			GuildMember self;
			var guild = OwnGuild(call, out self);
			if (guild.Id != Int(request, "a")) {
				throw new ApiError(NotInGuild, "ギルドに所属していません");
			}
			var info = GuildMembersShape(call, guild);
			var battle = OwnGuildBattle(call, guild);
			info["c"] = battle == null ? new List<object>() : new List<object> { GuildBattleFieldShape(call.State.Seed, battle, guild) };
			return info;
		}

		// GuildCreateRequest: a Name, b RealmId. GuildCreateResponse: a Guild, b GuildJoinableAt.
		static Dictionary<string, object> GuildCreate(Call call, Dictionary<string, object> request) {
			var player = GuildCaller(call);
			var seed = call.State.Seed;
			string name = Str(request, "a");
			int realmId = Int(request, "b");
			if (string.IsNullOrWhiteSpace(name)) {
				throw new ApiError(400, "ギルド名を入力してください");
			}
			if (player.Rank < seed.GuildCreateRank) {
				throw new ApiError(400, string.Format("ギルドはランク{0}以上で作成できます", seed.GuildCreateRank));
			}
			if (realmId < 1 || realmId > 6) {
				throw new ApiError(400, "レルムを選んでください");
			}
			if (seed.Guilds.Any(g => g.Name == name)) {
				throw new ApiError(400, "そのギルド名は既に使われています");
			}
			var guild = new Guild {
				Id = seed.Guilds.Select(g => g.Id).DefaultIfEmpty(0).Max() + 1,
				Name = name,
				Memo = string.Empty,
				RealmId = realmId,
				PlayStyle = 1,
				NeedAuth = true,
				Recruiting = true,
				Rank = 1,
				Members = new List<GuildMember>(),
				Facilities = seed.GuildFacilityMasters.Select(m => new GuildFacilityPoint { Id = m.Id }).ToList(),
				Subscriptions = new List<GuildRequest>(),
				Scouts = new List<GuildRequest>()
			};
			CheckJoinable(call, player, guild);
			Join(call, player, guild, GuildRole.Master);
			seed.Guilds.Add(guild);
			return Map("a", GuildShape(seed, guild), "b", player.GuildJoinableAt);
		}

		// SearchGuildsRequest: a Name, b NeedAuth (1 manual, 2 automatic), c PlayStyle, d Rank, e Realm; 0 or less: any.
		static Dictionary<string, object> SearchGuilds(Call call, Dictionary<string, object> request) {
			GuildCaller(call);
			string name = Str(request, "a") ?? string.Empty;
			int needAuth = Int(request, "b"), playStyle = Int(request, "c"), realm = Int(request, "e");
			return GuildListShape(call, call.State.Seed.Guilds.Where(g => g.Recruiting && g.Name.Contains(name) &&
				(needAuth <= 0 || g.NeedAuth == (needAuth == 1)) && (playStyle <= 0 || g.PlayStyle == playStyle) && (realm <= 0 || g.RealmId == realm)));
		}

		// SearchRecommendedGuildsResponse: a Guilds, recruiting ones with room, the player's realm first.
		static Dictionary<string, object> SearchRecommendedGuilds(Call call, Dictionary<string, object> request) {
			var player = GuildCaller(call);
			return GuildListShape(call, call.State.Seed.Guilds.Where(g => g.Recruiting && !g.IsFull)
				.OrderByDescending(g => g.RealmId == player.RealmId).ThenByDescending(g => g.Members.Count).Take(10));
		}

		// GuildDetailRequest: a Id. GuildDetailResponse: a Guild.
		static Dictionary<string, object> GuildDetail(Call call, Dictionary<string, object> request) {
			return Map("a", GuildShape(call.State.Seed, FindGuild(call, Int(request, "a"))));
		}

		// GuildSubscriptionRequest: a Id. GuildSubscriptionResponse: a Result.
		static Dictionary<string, object> GuildSubscription(Call call, Dictionary<string, object> request) {
			var player = GuildCaller(call);
			var guild = FindGuild(call, Int(request, "a"));
			CheckJoinable(call, player, guild);
			if (!guild.Recruiting) {
				throw new ApiError(400, "このギルドはメンバーを募集していません");
			}
			if (guild.Subscriptions.Any(s => s.UserId == player.Id)) {
				throw new ApiError(400, "既に加入を申請しています");
			}
			guild.Subscriptions.Add(new GuildRequest { Id = NextRequestId(call.State.Seed), UserId = player.Id, RequestedAt = State.Now() });
			return Map("a", true);
		}

		// GuildSubscriptionWithoutAuthRequest: a Id. GuildSubscriptionWithoutAuthResponse: a Guild, b GuildJoinableAt.
		static Dictionary<string, object> GuildSubscriptionWithoutAuth(Call call, Dictionary<string, object> request) {
			var player = GuildCaller(call);
			var guild = FindGuild(call, Int(request, "a"));
			CheckJoinable(call, player, guild);
			if (guild.NeedAuth || !guild.Recruiting) {
				throw new ApiError(400, "このギルドには加入申請が必要です");
			}
			Join(call, player, guild, GuildRole.Normal);
			return Map("a", GuildShape(call.State.Seed, guild), "b", player.GuildJoinableAt);
		}

		// GuildSubscriptionListForPlayerResponse: a Guilds (the ones the player asked to join).
		static Dictionary<string, object> GuildSubscriptionListForPlayer(Call call, Dictionary<string, object> request) {
			var player = GuildCaller(call);
			return GuildListShape(call, call.State.Seed.Guilds.Where(g => g.Subscriptions.Any(s => s.UserId == player.Id)));
		}

		// GuildCancelSubscriptionRequest: a Id. GuildCancelSubscriptionResponse: a Result.
		static Dictionary<string, object> GuildCancelSubscription(Call call, Dictionary<string, object> request) {
			var player = GuildCaller(call);
			if (FindGuild(call, Int(request, "a")).Subscriptions.RemoveAll(s => s.UserId == player.Id) == 0) {
				throw new ApiError(404, "このギルドへの加入申請はありません");
			}
			return Map("a", true);
		}

		// GuildInvitationListResponse: a Guilds (GuildInvitationInformationResponse: a Guild, b Id).
		static Dictionary<string, object> GuildInvitationList(Call call, Dictionary<string, object> request) {
			var player = GuildCaller(call);
			var seed = call.State.Seed;
			player.GuildInvitationCheckedAt = State.Now();
			return Map("a", seed.Guilds.SelectMany(g => g.Scouts.Where(s => s.UserId == player.Id)
				.Select(s => (object)Map("a", GuildShape(seed, g), "b", s.Id))).ToList());
		}

		// GuildScoutConsumeRequest: a Approval, b Id. GuildScoutConsumeResponse: a Result. Accepting joins the guild.
		static Dictionary<string, object> GuildScoutConsume(Call call, Dictionary<string, object> request) {
			var player = GuildCaller(call);
			int id = Int(request, "b");
			var guild = call.State.Seed.Guilds.FirstOrDefault(g => g.Scouts.Any(s => s.Id == id && s.UserId == player.Id));
			if (guild == null) {
				throw new ApiError(404, "この招待はもうありません");
			}
			if (Bool(request, "a")) {
				CheckJoinable(call, player, guild);
				Join(call, player, guild, GuildRole.Normal);
			} else {
				guild.Scouts.RemoveAll(s => s.Id == id);
			}
			return Map("a", true);
		}

		// InvestRequest: a FacilityId, b Value. InvestResponse: a Facility, b Updates.
		// The training room takes contribution points, the other facilities zeru, up to the last level's total.
		static Dictionary<string, object> Invest(Call call, Dictionary<string, object> request) {
			GuildMember self;
			var guild = OwnGuild(call, out self);
			var player = call.Player;
			var facility = guild.Facilities.FirstOrDefault(f => f.Id == Int(request, "a"));
			int value = Int(request, "b");
			if (facility == null || value <= 0) {
				throw new ApiError(400, "投資の内容が正しくありません");
			}
			long room = call.State.Seed.GuildFacilityMasters.First(m => m.Id == facility.Id).Levels.Sum(l => l.TillNextLevel) - facility.Point;
			if (value > room) {
				throw new ApiError(400, "これ以上投資できません");
			}
			bool training = facility.Id == 1;
			if ((training ? player.ContributionAmount : player.Coin) < value) {
				throw new ApiError(400, training ? "貢献ptが足りません" : "ゼルが足りません");
			}
			if (training) {
				player.ContributionAmount -= value;
			} else {
				player.Coin -= value;
				self.InvestmentAmount += value;
			}
			facility.Point += value;
			return Map("a", GuildFacilityShape(call.State.Seed, facility), "b", new List<object> {
				training ? UpdateInfoShape("contribution_amount", player.ContributionAmount) : UpdateInfoShape("coin", player.Coin) });
		}

		// GuildMemberDropoutResponse: a Result, b Updates. The master leaves last (the guild ends) or hands over first.
		static Dictionary<string, object> GuildMemberDropout(Call call, Dictionary<string, object> request) {
			GuildMember self;
			var guild = OwnGuild(call, out self);
			if (self.Role == GuildRole.Master && guild.Members.Count > 1) {
				throw new ApiError(400, "ギルドマスターは脱退できません。先にギルドマスターを交代してください");
			}
			guild.Members.Remove(self);
			if (guild.Members.Count == 0) {
				call.State.Seed.Guilds.Remove(guild);
			}
			var player = call.Player;
			player.GuildJoinableAt = State.Now() + call.State.Seed.GuildRejoinSeconds;
			return Map("a", true, "b", new List<object> { UpdateInfoShape("guild_joinable_at", player.GuildJoinableAt) });
		}

		// GuildMembersRequest: a Id. GuildMembersResponse: a Members. Listing the own guild's sees its new members.
		static Dictionary<string, object> GuildMembers(Call call, Dictionary<string, object> request) {
			var player = GuildCaller(call);
			var guild = FindGuild(call, Int(request, "a"));
			if (guild == call.State.Seed.GuildOf(player)) {
				player.GuildMemberCheckedAt = State.Now();
			}
			return Map("a", List(guild.Members, m => GuildMemberShape(call.State.Seed, m)));
		}

		// GuildChangeMasterRequest: a UserId. GuildChangeMasterResponse: a Guild, b Members. The old master becomes a member.
		static Dictionary<string, object> GuildChangeMaster(Call call, Dictionary<string, object> request) {
			var guild = OwnGuild(call, GuildRole.Master);
			var target = FindMember(guild, Str(request, "a"));
			if (target.Role != GuildRole.Master) {
				guild.Master.Role = GuildRole.Normal;
				target.Role = GuildRole.Master;
			}
			return GuildMembersShape(call, guild);
		}

		// GuildGrantSubMasterRequest: a Grant, b UserId. GuildGrantSubMasterResponse: a Result.
		static Dictionary<string, object> GuildGrantSubMaster(Call call, Dictionary<string, object> request) {
			var guild = OwnGuild(call, GuildRole.Master);
			var target = FindMember(guild, Str(request, "b"));
			if (target.Role == GuildRole.Master) {
				throw new ApiError(400, "ギルドマスターの役職は変えられません");
			}
			bool grant = Bool(request, "a");
			if (grant && target.Role != GuildRole.SubMaster && guild.Members.Count(m => m.Role == GuildRole.SubMaster) >= Guild.SubMasterCapacity) {
				throw new ApiError(400, "サブマスターはこれ以上任命できません");
			}
			target.Role = grant ? GuildRole.SubMaster : GuildRole.Normal;
			return Map("a", true);
		}

		// GuildBanMemberRequest: a UserId. GuildBanMemberResponse: a Guild, b Members.
		static Dictionary<string, object> GuildBanMember(Call call, Dictionary<string, object> request) {
			var guild = OwnGuild(call, GuildRole.Master);
			var target = FindMember(guild, Str(request, "a"));
			if (target.Role == GuildRole.Master) {
				throw new ApiError(400, "ギルドマスターは追放できません");
			}
			guild.Members.Remove(target);
			return GuildMembersShape(call, guild);
		}

		// GuildSubscriptionListResponse: a Subscriptions (GuildSubscriptionInformationResponse: a Id, b Player).
		static Dictionary<string, object> GuildSubscriptionList(Call call, Dictionary<string, object> request) {
			var guild = OwnGuild(call, GuildRole.SubMaster);
			var seed = call.State.Seed;
			call.Player.GuildSubscriptionCheckedAt = State.Now();
			return Map("a", List(guild.Subscriptions, s => Map("a", s.Id, "b", GuildPlayerShape(seed, seed.FindGuildPlayer(s.UserId)))));
		}

		// GuildSubscriptionConsumeRequest: a Approval, b Id. GuildSubscriptionConsumeResponse: a Result.
		static Dictionary<string, object> GuildSubscriptionConsume(Call call, Dictionary<string, object> request) {
			var guild = OwnGuild(call, GuildRole.SubMaster);
			int id = Int(request, "b");
			var subscription = guild.Subscriptions.FirstOrDefault(s => s.Id == id);
			if (subscription == null) {
				throw new ApiError(404, "この加入申請はもうありません");
			}
			if (Bool(request, "a")) {
				var applicant = call.State.Seed.FindGuildPlayer(subscription.UserId);
				CheckJoinable(call, applicant, guild);
				Join(call, applicant, guild, GuildRole.Normal);
			} else {
				guild.Subscriptions.Remove(subscription);
			}
			return Map("a", true);
		}

		// GuildUpdateSettingRequest: a Memo, b Name, c NeedAuth, d PlayStyle, e Recruiting.
		// GuildUpdateSettingResponse: a Result, b NameUpdatableAt. Only the master renames, at most once a period.
		static Dictionary<string, object> GuildUpdateSetting(Call call, Dictionary<string, object> request) {
			GuildMember self;
			var guild = OwnGuild(call, out self);
			var seed = call.State.Seed;
			string name = Str(request, "b");
			if (self.Role == GuildRole.Normal || (name != guild.Name && self.Role != GuildRole.Master)) {
				throw new ApiError(403, "この操作をする権限がありません");
			}
			if (string.IsNullOrWhiteSpace(name)) {
				throw new ApiError(400, "ギルド名を入力してください");
			}
			int playStyle = Int(request, "d");
			if (playStyle < 1 || playStyle > 4) {
				throw new ApiError(400, "活動方針を選んでください");
			}
			if (name != guild.Name) {
				if (guild.NameUpdatableAt > State.Now()) {
					throw new ApiError(400, "ギルド名はまだ変更できません");
				}
				if (seed.Guilds.Any(g => g.Name == name)) {
					throw new ApiError(400, "そのギルド名は既に使われています");
				}
				guild.Name = name;
				guild.NameUpdatableAt = State.Now() + seed.GuildNameUpdateSeconds;
			}
			guild.Memo = Str(request, "a") ?? string.Empty;
			guild.NeedAuth = Bool(request, "c");
			guild.PlayStyle = playStyle;
			guild.Recruiting = Bool(request, "e");
			return Map("a", true, "b", guild.NameUpdatableAt);
		}

		// GuildScoutListRequest: a PlayStyle, b Rank (least rank; 0 or less: any). GuildScoutListResponse: a Players
		// (PlayerDetailResponse: a IsApplicant, b IsApplied, c IsFriend (friend requests and friends are not the guild's), d PlayerInformation,
		// e IsScouted, f IsWaitingScout).
		static Dictionary<string, object> GuildScoutList(Call call, Dictionary<string, object> request) {
			var guild = OwnGuild(call, GuildRole.SubMaster);
			var seed = call.State.Seed;
			int playStyle = Int(request, "a"), rank = Int(request, "b");
			var players = seed.KnownPlayers.Where(p => p.WaitingScout && seed.GuildOf(p) == null &&
				(playStyle <= 0 || p.PlayStyle == playStyle) && p.Rank >= rank);
			return Map("a", List(players, p => Map(
				"a", false,
				"b", false,
				"c", false,
				"d", GuildPlayerShape(seed, p),
				"e", guild.Scouts.Any(s => s.UserId == p.Id),
				"f", true)));
		}

		// GuildScoutRequest: a Number (the player's number). GuildScoutResponse: a Result.
		static Dictionary<string, object> GuildScout(Call call, Dictionary<string, object> request) {
			var guild = OwnGuild(call, GuildRole.SubMaster);
			var seed = call.State.Seed;
			string number = Int(request, "a").ToString();
			var target = seed.KnownPlayers.FirstOrDefault(p => p.Number.TrimStart('0') == number);
			if (target == null) {
				throw new ApiError(404, "プレイヤーが見つかりません");
			}
			if (seed.GuildOf(target) != null) {
				throw new ApiError(400, "このプレイヤーは既にギルドに所属しています");
			}
			if (guild.Scouts.Any(s => s.UserId == target.Id)) {
				throw new ApiError(400, "このプレイヤーは既にスカウトしています");
			}
			guild.Scouts.Add(new GuildRequest { Id = NextRequestId(seed), UserId = target.Id, RequestedAt = State.Now() });
			return Map("a", true);
		}

		// WaitingUserRequest: a PlayStyleId. The player waits to be scouted with that play style.
		static Dictionary<string, object> WaitingUser(Call call, Dictionary<string, object> request) {
			var player = GuildCaller(call);
			if (call.State.Seed.GuildOf(player) != null) {
				throw new ApiError(400, "既にギルドに所属しています");
			}
			player.PlayStyle = Int(request, "a");
			player.WaitingScout = true;
			return Map();
		}
	}
}
