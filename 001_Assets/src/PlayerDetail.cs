/*
 * Holds a profile of another player plus this client's relation to that player, and the smaller
 * records built from server responses. PlayerDetail wraps a PlayerInformation with relation flags
 * and works out from the session's guild membership in UserService whether the current user may
 * scout that player. PlayerInformation is built either from a local User, taking its guild fields
 * from the session guild, or from a response, taking them from that response. PoolBonus turns
 * level progress and the time since the last collection into a ratio and a state. Present and
 * QuestCampaign copy responses field by field, and QuestCampaign checks its time window against
 * server time.
 */
using System;

public class PlayerDetail
{
	/// <summary>
	/// Every relation flag starts false; the factory methods below use this constructor and then
	/// set exactly one flag.
	/// </summary>
	protected PlayerDetail(PlayerInformation info)
	{
		IsFriend = false;
		IsApplicant = false;
		IsApplied = false;
		IsScouted = false;
		IsWaitingScout = false;

		PlayerInformation = info;
	}

	/// <summary>
	/// Builds the player's data from a User; no relation is known, so every flag stays false.
	/// </summary>
	public PlayerDetail(User user)
	{
		IsFriend = false;
		IsApplicant = false;
		IsApplied = false;
		IsScouted = false;
		IsWaitingScout = false;

		PlayerInformation = new PlayerInformation(user);
	}
	/// <summary>
	/// Takes the relation flags straight from the server response, so they describe the requesting
	/// user's relation to this player.
	/// </summary>
	public PlayerDetail(API.PlayerDetailResponse detail)
	{
		IsFriend = detail.IsFriend;
		IsApplicant = detail.IsApplicant;
		IsApplied = detail.IsApplied;
		IsScouted = detail.IsScouted;
		IsWaitingScout = detail.IsWaitingScout;
		PlayerInformation = new PlayerInformation(detail.PlayerInformation);
	}
	/// <summary>
	/// Each factory (friend, applicant, applied) starts from the all-false state and sets one flag;
	/// the setters are private, so outside code can only get these combinations through the
	/// factories or the response constructor.
	/// </summary>
	public static PlayerDetail NewFriend(PlayerInformation info)
	{
		var detail = new PlayerDetail(info);
		detail.IsFriend = true;
		return detail;
	}
	public static PlayerDetail NewApplicant(PlayerInformation info)
	{
		var detail = new PlayerDetail(info);
		detail.IsApplicant = true;
		return detail;
	}
	public static PlayerDetail NewApplied(PlayerInformation info)
	{
		var detail = new PlayerDetail(info);
		detail.IsApplied = true;
		return detail;
	}
	/// <summary>
	/// True when this detail describes the logged-in player, by comparing ids with the session
	/// player.
	/// </summary>
	public bool IsUser { get { return PlayerInformation.Id == UserService.Instance.Player.Id; } }
	public bool IsFriend { get; private set; }
	public bool IsApplicant { get; private set; }
	public bool IsApplied { get; private set; }
	public bool IsScouted { get; private set; }
	public bool IsWaitingScout { get; private set; }

	public PlayerInformation PlayerInformation { get; set; }

	public bool CanScout
	{
		get
		{
			// No guild in the session means the user cannot scout anyone, whatever their role.
			var g = UserService.Instance.Guild;
			if (g == null)
				return false;
			var mem = UserService.Instance.PlayerAsGuildMember;
			// Needs all of: the target is not the user, a guild member record exists, the target
			// has no guild or a different guild, and the user is Master or SubMaster; e.g. a
			// SubMaster viewing someone already in the same guild gets false. A null GuildName
			// counts as no guild, the same test BelongsToGuild uses.
			return !IsUser && mem != null &&
				(PlayerInformation.GuildName == null || UserService.Instance.Guild.Id != PlayerInformation.GuildId) &&
				(mem.Role == GuildMemberRole.Master || mem.Role == GuildMemberRole.SubMaster);
		}
	}
}

public class PlayerInformation
{
	/// <summary>
	/// PlayStyle, LoggedAt and GuildJoinedAt keep their defaults on this path.
	/// </summary>
	public PlayerInformation(User user)
	{
		Id = user.Id;
		Number = user.Number;
		Name = user.Name;
		Rank = user.Rank;
		Message = user.Message;
		LeaderUnit = user.LeaderUnit;
		HelperUnit = user.HelperUnit;
		Realm = user.RealmId;
		Degree = user.Degree;

		// The guild fields come from the session's guild rather than from user; with no guild they
		// stay default and GuildName stays null.
		var g = UserService.Instance.Guild;
		if (g != null)
		{
			GuildId = g.Id;
			GuildName = g.Name;
			GuildRank = g.GuildRank;
			GuildRankName = g.RankName;
		}
	}
	public PlayerInformation(API.PlayerInformationResponse response)
	{
		Id = response.Id;
		Number = response.Number;
		Name = response.Name;
		Rank = response.Rank;
		// The raw play-style number is cast with no range check.
		PlayStyle = (Guild.PlayStyle)response.PlayStyle;
		Message = response.Message;
		LeaderUnit = Hero.Create(response.LeaderUnit);
		// When the response has no helper unit, the leader unit is used for both slots, so
		// HelperUnit is never built from null here.
		var helper = response.HelperUnit ?? response.LeaderUnit;
		HelperUnit = Hero.Create(helper);
		LoggedAt = TimeTools.TimeAt(response.LoggedAt);
		Realm = response.RealmId;
		Degree = new Degree(response.Degree);

		// Guild membership is judged by GuildName alone; without it GuildId and GuildRank stay 0
		// and GuildJoinedAt stays default.
		if (response.GuildName != null)
		{
			GuildId = response.GuildId;
			GuildName = response.GuildName;
			GuildRank = response.GuildRank;
			GuildRankName = response.GuildRankName;
			GuildJoinedAt = TimeTools.TimeAt(response.GuildJoinedAt);
		}

		// Responses carry no rename count, so it always starts at 0.
		ChangedNameCount = 0;

		// Keeps the raw response so callers can reach fields that were not copied.
		Response = response;
	}

	public string Id { get; set; }
	public string Number { get; set; }
	public string Name { get; set; }
	public int Rank { get; set; }
	public Guild.PlayStyle PlayStyle { get; set; }
	public string Message { get; set; }
	public Unit LeaderUnit { get; set; }
	public Unit HelperUnit { get; set; }
	public DateTime LoggedAt { get; set; }
	public int Realm { get; set; }
	public int GuildId { get; set; }
	public string GuildName { get; set; }
	public int GuildRank { get; set; }
	public string GuildRankName { get; set; }
	public DateTime GuildJoinedAt { get; set; }
	public Degree Degree { get; set; }

	public int ChangedNameCount { get; set; }

	public API.PlayerInformationResponse Response { get; set; }

	/// <summary>
	/// A player with a GuildId but a null GuildName counts as not in a guild.
	/// </summary>
	public bool BelongsToGuild { get { return GuildName != null; } }
}

public class PoolBonus
{
	/// <summary>
	/// Converts the integer timestamp to a DateTime through TimeTools.TimeAt, like the other
	/// response times in this file.
	/// </summary>
	public PoolBonus(int receivedAt, int motionType, int collectZeruByLevel, int tillNextLevel, int level)
	{
		ReceivedAt = TimeTools.TimeAt(receivedAt);
		MotionType = motionType;
		CollectZeruByLevel = collectZeruByLevel;
		TillNextLevel = tillNextLevel;
		Level = level;
	}

	/// <summary>
	/// サーバ時間で入る
	/// </summary>
	public DateTime ReceivedAt { get; set; }

	/// <summary>
	/// モーションタイプ
	/// </summary>
	public int MotionType { get; set; }

	/// <summary>
	/// その時点のレベルで集めたZero
	/// </summary>
	public int CollectZeruByLevel { get; set; }

	/// <summary>
	/// 次のレベルまで必要なZero
	/// </summary>
	public int TillNextLevel { get; set; }

	/// <summary>
	/// レベル
	/// </summary>
	public int Level { get; set; }

	/// <summary>
	/// プール率
	/// </summary>
	public float CollectZeruRate
	{
		get
		{
			// Float division, e.g. 30 collected of 120 needed gives 0.25; a TillNextLevel of 0
			// gives infinity or NaN.
			return CollectZeruByLevel / (float)TillNextLevel;
		}
	}

	public int ReminingZeruTillNextLevel
	{
		get
		{
			// Goes negative when more than the requirement has been collected.
			return TillNextLevel - CollectZeruByLevel;
		}
	}

	public bool IsMaxLevel
	{
		get
		{
			// Reports max level once nothing remains, e.g. 120 of 120 gives 0 and so true.
			return ReminingZeruTillNextLevel <= 0;
		}
	}

	public PoolBonusState Status
	{
		get
		{
			// Hours elapsed since the last collection, measured on server time to match
			// ReceivedAt.
			var hour = (float)(TimeTools.NowServerTime - ReceivedAt).TotalHours;

			// Under 2 hours gives Nothing, from 2 up to 6 gives Receivable, 6 or more gives
			// MaxReceivable; e.g. 3.5 hours is Receivable.
			if (hour < 2)
				return PoolBonusState.Nothing;
			else if (hour < 6)
				return PoolBonusState.Receivable;
			else
				return PoolBonusState.MaxReceivable;
		}
	}
}

public class Present
{
	public Present() {}

	public Present(API.PresentResponse response)
	{
		FromResponse(response);
	}

	private static readonly string DUMMY_ID = "Dummy";
	/// <summary>
	/// A single shared placeholder, recognised only by its Id string through IsDummy.
	/// </summary>
	public static readonly Present Dummy = new Present(){ Id = DUMMY_ID };

	public int    Count          { get; set; }
	public string Id             { get; set; }
	public int    ItemId         { get; set; }
	public int    ItemTypeId     { get; set; }
	public int    ChildMasterId  { get; set; }
	public string Message        { get; set; }
	public string Name           { get; set; }
	public string ReceivedDate   { get; set; }
	public string Type           { get; set; }
	public System.Collections.Generic.Dictionary<string, object> Params { get; set; }

	public bool IsDummy { get { return Id == DUMMY_ID; } }

	/// <summary>
	/// Overwrites every field; Params takes the response's dictionary reference rather than a copy.
	/// </summary>
	public void FromResponse(API.PresentResponse response)
	{
		Count         = response.Count;
		Id            = response.Id;
		ItemId        = response.ItemId;
		ItemTypeId    = response.ItemTypeId;
		ChildMasterId = response.ChildMasterId;
		Message       = response.Message;
		Name          = response.Name;
		ReceivedDate  = response.ReceivedDate;
		Type          = response.Type;
		Params        = response.Params;
	}
}

public class QuestCampaign
{
	public DateTime BeginAt { get; private set; }

	public string Name { get; private set; }

	public DateTime EndAt { get; private set; }

	public QuestCampaignType Type { get; private set; }

	public ChapterType[] TargetQuestTypes { get; private set; }

	public QuestCampaign() { }

	public QuestCampaign(API.QuestCampaignResponse response)
	{
		FromResponse(response);
	}

	public void FromResponse(API.QuestCampaignResponse response)
	{
		BeginAt = TimeTools.TimeAt(response.BeginAt);
		EndAt   = TimeTools.TimeAt(response.EndAt);
		Type    = (QuestCampaignType)response.TypeId;
		Name    = response.Name;

		// Casts each raw quest-type value to int and then to ChapterType, with no check that it is
		// a defined chapter.
		TargetQuestTypes = response.TargetQuestType.ConvertAll(type => (ChapterType)(System.Int32)type).ToArray();
	}

	/// <summary>
	/// 現在時刻がすでに開催時間内で境界にかかっていないこと（BeginAt <= CurrentTime < EndAt）
	/// </summary>
	/// <value>true if this instance is enable; otherwise, false.</value>
	public bool IsEnable { get { return IsBegan && !IsEnded; } }

	/// <summary>
	/// 現在時刻がすでに開催時間内であること（BeginAt <= CurrentTime）
	/// </summary>
	/// <value><c>true</c> if this instance is began; otherwise, <c>false</c>.</value>
	public bool IsBegan
	{
		get
		{
			// A BeginAt equal to the Unix epoch in local time means no start bound, so the
			// campaign counts as begun.
			if (BeginAt == TimeTools.UNIX_EPOCH.ToLocalTime())
				return true;

			if (BeginAt <= TimeTools.NowServerTime)
				return true;

			return false;
		}
	}

	/// <summary>
	/// 現在時刻がすでに終了時刻を過ぎていること（EndAt <= CurrentTime）
	/// </summary>
	/// <value><c>true</c> if this instance is ended; otherwise, <c>false</c>.</value>
	public bool IsEnded
	{
		get
		{
			// An EndAt equal to the Unix epoch in local time means no end bound, so the campaign
			// never ends.
			if (EndAt == TimeTools.UNIX_EPOCH.ToLocalTime())
				return false;

			if (EndAt > TimeTools.NowServerTime)
				return false;

			return true;
		}
	}

	/// <summary>
	/// A null list gives an empty list, never null.
	/// </summary>
	public static System.Collections.Generic.List<QuestCampaign> Create(System.Collections.Generic.List<API.QuestCampaignResponse> list)
	{
		var ret = new System.Collections.Generic.List<QuestCampaign>();
		if (list != null)
		{
			foreach (var element in list)
			{
				ret.Add(new QuestCampaign(element));
			}
		}
		return ret;
	}
}
