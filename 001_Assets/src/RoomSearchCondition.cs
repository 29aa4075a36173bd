/*
 * Describes the filters for looking up multiplayer rooms and turns them into the server's room
 * list request. It can be built empty, with every enum set to None, or from a room's property
 * table plus the room's capacity.
 */
using ExitGames.Client.Photon;
using UnityEngine;

public class RoomSearchCondition
{
	/// <summary>
	/// Each access returns a new instance, so changes to one copy never leak into another.
	/// </summary>
	static public RoomSearchCondition Default { get { return new RoomSearchCondition(); } }

	public int QuestId { get; set; }
	public bool NeedPassword { get; set; }
	public string HashPassword { get; set; }
	public RoomParameter.RoomBattleSpeed BattleSpeed { get; set; }
	public RoomParameter.RoomPlayStyle PlayStyle { get; set; }
	public RoomParameter.RoomPlayerCount PlayerCount { get; set; }
	public RoomParameter.RoomPartyRecruit PartyRecruit { get; set; }
	public bool IsFriendOnly { get; set; }
	public bool IsGuildOnly { get; set; }

	public RoomSearchCondition()
	{
		QuestId = 0;
		PlayStyle = RoomParameter.RoomPlayStyle.None;
		PlayerCount = RoomParameter.RoomPlayerCount.None;
		PartyRecruit = RoomParameter.RoomPartyRecruit.None;
		BattleSpeed = RoomParameter.RoomBattleSpeed.None;
		IsFriendOnly = false;
		IsGuildOnly = false;
	}

	public RoomSearchCondition(Hashtable hash, RoomInfo roomInfo, API.MultiRoomResponse response)
	{
		ApplyHash(hash);
		// Capacity comes from the room info rather than the table; for example, maxPlayers 3 gives
		// Three.
		PlayerCount = (RoomParameter.RoomPlayerCount)roomInfo.maxPlayers;
	}

	public void ApplyHash(Hashtable hash)
	{
		QuestId = hash.GetValue("QuestId", 0);
		NeedPassword = hash.GetValue("NeedPassword", false);
		HashPassword = hash.GetValue("HashPassword", string.Empty);
		// A missing BattleSpeed defaults to Fast, while the other enums default to None; the
		// friend and guild flags are not read here.
		BattleSpeed = hash.GetValue("BattleSpeed", RoomParameter.RoomBattleSpeed.Fast);
		PlayStyle = hash.GetValue("PlayStyle", RoomParameter.RoomPlayStyle.None);
		PartyRecruit = hash.GetValue("PartyRecruit", RoomParameter.RoomPartyRecruit.None);
	}

	public API.MultiRoomListRequest CreateRoomListRequest()
	{
		var request = new API.MultiRoomListRequest();
		request.QuestId = QuestId;
		// None values go out as 0.
		request.MaxPlayerCount = (int)PlayerCount;
		request.PlayStyle = (int)PlayStyle;
		request.PartyRecruit = (int)PartyRecruit;
		request.BattleSpeed = (int)BattleSpeed;
		request.FriendOnly = IsFriendOnly;
		request.GuildOnly = IsGuildOnly;
		request.Password = HashPassword;
		request.Version = Setting.Instance.PhotonClientVersion;
		return request;
	}
}
