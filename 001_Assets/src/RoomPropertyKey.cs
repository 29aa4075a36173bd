/*
 * Room-level property key names. Each value equals its constant's name, so code that reads and
 * writes room properties must use these exact strings.
 */
using UnityEngine;

public static class RoomPropertyKey
{
	public const string RoomId				= "RoomId"; // 同じIDのルームを作らない
	public const string PlayerIds			= "PlayerIds";
	/// <summary>
	/// Has the same text as RoomPlayerPropertyKey.SelectedUnitIds, so the two keys compare equal.
	/// </summary>
	public const string SelectedUnitIds		= "SelectedUnitIds";
	public const string RoomState			= "RoomState";
	public const string QuestId				= "QuestId";
	public const string PlayStyle			= "PlayStyle";
	public const string PartyRecruit		= "PartyRecruit";
	public const string BattleSpeed			= "BattleSpeed";
	public const string PlayerCount			= "PlayerCount";
	public const string Password			= "Password";
	public const string HashPassword		= "HashPassword";
	public const string NeedPassword		= "NeedPassword";
	public const string IsFriendOnly		= "IsFriendOnly";
	public const string IsGuildOnly			= "IsGuildOnly";
	public const string IsPrivate			= "IsPrivate";
}
