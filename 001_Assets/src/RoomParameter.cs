/*
 * Holds the settings of one multiplayer room and converts them between several forms: a Photon
 * room's custom properties, a string-keyed dictionary, the server's create request and its room
 * response. Host and Guest are the two entry points. Host seeds only a quest id; Guest copies
 * every room field from a server response. The enums travel as plain ints in the dictionary and in
 * requests. The static maps turn each enum value into the label shown in selection lists, and
 * PARTY_RECRUIT_ICON_MAP gives sprite names. The Text properties read those maps through
 * GetOrFirstValue, so a value with no label still yields a string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UniRx;
using UnityEngine;

public class RoomParameter
{
	/// <summary>
	/// Its values are sent to the server as ints; Anyone has no entry in PLAY_STYLE_MAP.
	/// </summary>
	public enum RoomPlayStyle
	{
		None = 0,
		Beginner,
		Experienced,
		Expert,
		Anyone
	}

	public enum RoomPartyRecruit
	{
		None = 0,
		RealmHuma,
		RealmSpare,
		RealmAnimal,
		RealmBlood,
		RealmSky,
		RealmHell,
		Art,
		Fire,
		Water,
		Wood,
		Light,
		Dark
	}

	/// <summary>
	/// Two and Three carry their own player numbers (2 and 3), so casting to int gives the room
	/// capacity directly.
	/// </summary>
	public enum RoomPlayerCount
	{
		None = 0,
		Two = 2,
		Three
	}

	public enum RoomBattleSpeed
	{
		None = 0,
		Normal = 1,
		Fast = 2
	}

	public static readonly int MIN_PLAYER_COUNT = 2;
	public static readonly int MAX_PLAYER_COUNT = 3;
	public static readonly int MAX_UNIT_COUNT = 6;
	public static readonly string MULTI_LAST_CONDITION_KEY = "MultiLastCondition";

	public int QuestId;
	public string RoomId;
	public string Password;
	public RoomPlayerCount PlayerCount;
	public RoomPlayStyle PlayStyle;
	public RoomPartyRecruit PartyRecruit;
	public RoomBattleSpeed BattleSpeed;
	public bool IsFriendOnly;
	public bool IsGuildOnly;
	public bool IsPrivate;
	public bool IsHost;

	/// <summary>
	/// Display labels per play style; RoomSearchPage maps list entries back to enums by these exact
	/// strings, so editing a label changes how a selection is read back.
	/// </summary>
	public static readonly Dictionary<RoomPlayStyle, string> PLAY_STYLE_MAP = new Dictionary<RoomPlayStyle, string>
	{
		{ RoomPlayStyle.None, "誰でもOK" },
		{ RoomPlayStyle.Beginner, "初心者OK" },
		{ RoomPlayStyle.Experienced, "そこそこ" },
		{ RoomPlayStyle.Expert, "ガチ" }
	};

	public static readonly Dictionary<RoomPartyRecruit, string> PARTY_RECRUIT_MAP = new Dictionary<RoomPartyRecruit, string>
	{
		{ RoomPartyRecruit.None, "指定なし" },
		{ RoomPartyRecruit.RealmHuma, "ヒューマレルム" },
		{ RoomPartyRecruit.RealmSpare, "スペアレルム" },
		{ RoomPartyRecruit.RealmAnimal, "アニマルレルム" },
		{ RoomPartyRecruit.RealmBlood, "ブラッドレルム" },
		{ RoomPartyRecruit.RealmSky, "スカイレルム" },
		{ RoomPartyRecruit.RealmHell, "ヘルレルム" },
		{ RoomPartyRecruit.Art, "アート" },
		{ RoomPartyRecruit.Fire, "火属性" },
		{ RoomPartyRecruit.Water, "水属性" },
		{ RoomPartyRecruit.Wood, "木属性" },
		{ RoomPartyRecruit.Light, "光属性" },
		{ RoomPartyRecruit.Dark, "闇属性" }
	};

	public static readonly Dictionary<RoomPlayerCount, string> PLAYER_COUNT_MAP = new Dictionary<RoomPlayerCount, string>
	{
		{ RoomPlayerCount.None, "指定なし" },
		{ RoomPlayerCount.Two, "2人" },
		{ RoomPlayerCount.Three, "3人" }
	};

	public static readonly Dictionary<RoomBattleSpeed, string> BATTLE_SPEED_MAP = new Dictionary<RoomBattleSpeed, string>
	{
		{ RoomBattleSpeed.None, "指定なし" },
		{ RoomBattleSpeed.Normal, "等速" },
		{ RoomBattleSpeed.Fast, "倍速" }
	};

	/// <summary>
	/// Sprite names per recruit type; None has no entry here.
	/// </summary>
	public static readonly Dictionary<RoomPartyRecruit, string> PARTY_RECRUIT_ICON_MAP = new Dictionary<RoomPartyRecruit, string>
	{
		{ RoomPartyRecruit.RealmHuma, "Realm1" },
		{ RoomPartyRecruit.RealmSpare, "Realm2" },
		{ RoomPartyRecruit.RealmAnimal, "Realm3" },
		{ RoomPartyRecruit.RealmBlood, "Realm4" },
		{ RoomPartyRecruit.RealmSky, "Realm5" },
		{ RoomPartyRecruit.RealmHell, "Realm6" },
		{ RoomPartyRecruit.Art, "ArtIcon" },
		{ RoomPartyRecruit.Fire, "attr_fire" },
		{ RoomPartyRecruit.Water, "attr_water" },
		{ RoomPartyRecruit.Wood, "attr_wood" },
		{ RoomPartyRecruit.Light, "attr_light" },
		{ RoomPartyRecruit.Dark, "attr_night" }
	};

	/// <summary>
	/// Starts a host-side parameter with the constructor defaults and only the quest id set; RoomId
	/// stays empty until a create response is applied.
	/// </summary>
	public static RoomParameter Host(int questId)
	{
		var param = new RoomParameter();
		param.IsHost = true;
		param.QuestId = questId;
		return param;
	}

	/// <summary>
	/// Builds a guest-side parameter whose room fields all come from the server response through
	/// ApplyResponse.
	/// </summary>
	public static RoomParameter Guest(API.MultiRoomResponse response)
	{
		var param = new RoomParameter();
		param.IsHost = false;
		param.ApplyResponse(response);
		return param;
	}

	/// <summary>
	/// Defaults for a fresh host room are two players, fast battle, no style or recruit filter, and
	/// not private.
	/// </summary>
	public RoomParameter()
	{
		QuestId = 0;
		IsHost = true;
		RoomId = string.Empty;
		Password = string.Empty;
		PlayerCount = RoomPlayerCount.Two;
		PlayStyle = RoomPlayStyle.None;
		PartyRecruit = RoomPartyRecruit.None;
		BattleSpeed = RoomBattleSpeed.Fast;
		IsFriendOnly = false;
		IsGuildOnly = false;
		IsPrivate = false;
		Password = string.Empty;
	}

	/// <summary>
	/// RoomId is the Photon room name; the other values are read from its custom properties under
	/// the same keys ToHash writes.
	/// </summary>
	public RoomParameter(Room room, bool isHost)
	{
		var hash = room.customProperties;
		IsHost = isHost;
		RoomId = room.name;
		QuestId = hash.GetValue<int>("QuestId");
		Password = hash.GetValue("Password", string.Empty);
		PlayerCount = hash.GetValue<RoomPlayerCount>("PlayerCount");
		PlayStyle = hash.GetValue("PlayStyle", RoomPlayStyle.None);
		PartyRecruit = hash.GetValue("PartyRecruit", RoomPartyRecruit.None);
		BattleSpeed = hash.GetValue("BattleSpeed", RoomBattleSpeed.None);
		IsFriendOnly = hash.GetValue("IsFriendOnly", false);
		IsGuildOnly = hash.GetValue("IsGuildOnly", false);
		IsPrivate = hash.GetValue("IsPrivate", false);
		Password = hash.GetValue("Password", string.Empty);
	}

	public RoomParameter(Dictionary<string, object> hash)
	{
		FromHash(hash);
	}

	/// <summary>
	/// Enums are boxed as int so FromHash can unbox them with (int) casts; a round trip through
	/// ToHash and FromHash restores every field except IsHost.
	/// </summary>
	public Dictionary<string, object> ToHash()
	{
		var hash = new Dictionary<string, object>();
		hash["RoomId"] = RoomId;
		hash["QuestId"] = QuestId;
		hash["Password"] = Password;
		hash["PlayerCount"] = (int)PlayerCount;
		hash["PlayStyle"] = (int)PlayStyle;
		hash["PartyRecruit"] = (int)PartyRecruit;
		hash["BattleSpeed"] = (int)BattleSpeed;
		hash["IsFriendOnly"] = IsFriendOnly;
		hash["IsGuildOnly"] = IsGuildOnly;
		hash["IsPrivate"] = IsPrivate;
		hash["Password"] = Password;
		return hash;
	}

	/// <summary>
	/// Every key must be present with the exact boxed type: a missing key throws
	/// KeyNotFoundException, and, for example, a long stored under QuestId throws
	/// InvalidCastException.
	/// </summary>
	public void FromHash(Dictionary<string, object> hash)
	{
		RoomId = (string)hash["RoomId"];
		QuestId = (int)hash["QuestId"];
		FromHashForHostSetting(hash);
	}

	/// <summary>
	/// Overwrites only the host-chosen settings and leaves RoomId and QuestId as they were, so a
	/// dictionary with just these keys can update an existing room.
	/// </summary>
	public void FromHashForHostSetting(Dictionary<string, object> hash)
	{
		Password = (string)hash["Password"];
		PlayerCount = (RoomPlayerCount)((int)hash["PlayerCount"]);
		PlayStyle = (RoomPlayStyle)((int)hash["PlayStyle"]);
		PartyRecruit = (RoomPartyRecruit)((int)hash["PartyRecruit"]);
		BattleSpeed = (RoomBattleSpeed)((int)hash["BattleSpeed"]);
		IsFriendOnly = (bool)hash["IsFriendOnly"];
		IsGuildOnly = (bool)hash["IsGuildOnly"];
		IsPrivate = (bool)hash["IsPrivate"];
	}

	public string PlayStyleText { get { return GetOrFirstValue(PLAY_STYLE_MAP, PlayStyle); } }
	public string PartyRecruitText { get { return GetOrFirstValue(PARTY_RECRUIT_MAP, PartyRecruit); } }
	public string PlayerCountText { get { return GetOrFirstValue(PLAYER_COUNT_MAP, PlayerCount); } }
	public string BattleSpeedText { get { return GetOrFirstValue(BATTLE_SPEED_MAP, BattleSpeed); } }

	/// <summary>
	/// Falls back to the first value the dictionary enumerates when the key has no label, as with
	/// RoomPlayStyle.Anyone; the four maps passed here are all non-empty, so First does not throw.
	/// </summary>
	private static string GetOrFirstValue<T>(Dictionary<T, string> dict, T key)
	{
		if (!dict.ContainsKey(key)) return dict.Values.First();
		return dict[key];
	}

	public override string ToString()
	{
		return string.Format("RoomId={0}, QuestId={1}, PlayerCount={2}, PlayStyle={3}, PartyRecruit={4}, BattleSpeed={5}, FriendOnly={6}, GuildOnly={7}, Private={8}, Password={9}",
			RoomId, QuestId, PlayerCount, PlayStyle, PartyRecruit, BattleSpeed, IsFriendOnly, IsGuildOnly, IsPrivate, Password);
	}

	/// <summary>
	/// Adds the create request to the requester, and only when the response arrives copies the
	/// server's room back into this object; until then RoomId is unchanged.
	/// </summary>
	public void RegisterCreateRoomRequest(API.Requester requester)
	{
		var request = CreateRequest();
		requester.AddRequest<API.MultiRoomCreateResponse>(request).Subscribe(
			response =>
			{
				ApplyResponse(response.Room);
			}
		);
	}

	/// <summary>
	/// MaxPlayerCount is the enum's int value, so Three becomes 3; IsHost and RoomId are not sent.
	/// </summary>
	public API.MultiRoomCreateRequest CreateRequest()
	{
		var request = new API.MultiRoomCreateRequest();
		request.QuestId = QuestId;
		request.PlayStyle = (int)PlayStyle;
		request.PartyRecruit = (int)PartyRecruit;
		request.MaxPlayerCount = (int)PlayerCount;
		request.BattleSpeed = (int)BattleSpeed;
		request.FriendOnly = IsFriendOnly;
		request.GuildOnly = IsGuildOnly;
		request.IsPrivate = IsPrivate;
		request.Password = Password;
		request.Version = Setting.Instance.PhotonClientVersion;
		return request;
	}

	/// <summary>
	/// Overwrites every room field with the server's values but keeps IsHost; for example,
	/// MaxPlayerCount 2 becomes RoomPlayerCount.Two.
	/// </summary>
	public void ApplyResponse(API.MultiRoomResponse response)
	{
		RoomId = response.RoomId;
		QuestId = response.QuestId;
		PlayStyle = (RoomPlayStyle)response.PlayStyle;
		PartyRecruit = (RoomPartyRecruit)response.PartyRecruit;
		BattleSpeed = (RoomBattleSpeed)response.BattleSpeed;
		PlayerCount = (RoomPlayerCount)response.MaxPlayerCount;
		IsFriendOnly = response.FriendOnly;
		IsGuildOnly = response.GuildOnly;
		Password = response.Password;
		IsPrivate = response.IsPrivate;
	}
}
