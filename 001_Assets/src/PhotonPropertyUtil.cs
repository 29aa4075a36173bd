using System;
using System.Collections;
using System.Linq;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using UniRx;
using UnityEngine;

/// <summary>
/// ルームとプレイヤーのカスタムプロパティを読み書きし、クライアント間で値をそろえる.
/// </summary>
public static class PhotonPropertyUtil
{
	static int uniqueIdCounter;

	/// <summary>
	/// 今いるルームのカスタムプロパティ（ルーム外では空）.
	/// </summary>
	public static Hashtable RoomCustomProperties
	{
		get { return PhotonNetwork.inRoom ? PhotonNetwork.room.customProperties : new Hashtable(); }
	}

	public static void SetRoomCustomProperties(Hashtable properties, bool isImmediate)
	{
		if (!PhotonNetwork.inRoom) {
			Debug.Log("PhotonPropertyUtil: not in a room, room properties are not set");
			return;
		}
		PhotonNetwork.room.SetCustomProperties(properties);
		if (isImmediate) {
			PhotonNetwork.SendOutgoingCommands();
		}
	}

	public static void SetRoomCustomProperty(string key, object value, bool isImmediate)
	{
		var properties = new Hashtable();
		properties[key] = value;
		SetRoomCustomProperties(properties, isImmediate);
	}

	public static void SetRoomCustomPropertyImmediate(string key, object value)
	{
		SetRoomCustomProperty(key, value, true);
	}

	public static T GetRoomCustomProperty<T>(string key, T defaultValue)
	{
		return RoomCustomProperties.GetValue(key, defaultValue);
	}

	public static void SetPlayerCustomProperty(string key, object value, bool isImmediate)
	{
		var properties = new Hashtable();
		properties[key] = value;
		PhotonNetwork.player.SetCustomProperties(properties);
		if (isImmediate) {
			PhotonNetwork.SendOutgoingCommands();
		}
	}

	public static void SetPlayerCustomPropertyImmediate(string key, object value)
	{
		SetPlayerCustomProperty(key, value, true);
	}

	/// <summary>
	/// すべてのクライアントでkeyの値がvalueにそろうまで待つ.
	/// 各プレイヤーが自分のプロパティに値を書き、全員分そろったらマスタークライアントがルームのプロパティに書く.
	/// ルームのプロパティがvalueになったところで完了する.
	/// </summary>
	public static IObservable<UniRx.Unit> SyncCustomProperty(string key, object value)
	{
		return Observable.FromCoroutine(() => SyncCustomPropertyCoroutine(key, value));
	}

	public static IEnumerator SyncCustomPropertyCoroutine(string key, object value)
	{
		if (!PhotonNetwork.inRoom) {
			yield break;
		}

		SetPlayerCustomPropertyImmediate(key, value);

		while (PhotonNetwork.inRoom && !Equals(RoomCustomProperties[key], value)) {
			if (PhotonNetwork.isMasterClient) {
				bool isAllPlayerReady = PhotonNetwork.playerList.All(player => Equals(player.customProperties[key], value));
				if (isAllPlayerReady) {
					SetRoomCustomPropertyImmediate(key, value);
					continue;
				}
			}
			yield return null;
		}
	}

	/// <summary>
	/// クライアント間で重ならないID（上位にプレイヤーID、下位に連番）.
	/// </summary>
	public static int GenerateUniqueId()
	{
		uniqueIdCounter = (uniqueIdCounter + 1) & 0xFFFFF;
		return (PhotonNetwork.player.ID << 20) | uniqueIdCounter;
	}

	public static T GetValue<T>(this Hashtable hash, object key)
	{
		return hash.GetValue(key, default(T));
	}

	/// <summary>
	/// keyの値をTとして返す. 無い時はdefaultValue. 列挙型は数値からも読める.
	/// </summary>
	public static T GetValue<T>(this Hashtable hash, object key, T defaultValue)
	{
		if (hash == null) {
			return defaultValue;
		}
		object value = hash[key];
		if (value == null) {
			return defaultValue;
		}
		if (value is T) {
			return (T)value;
		}
		if (typeof(T).IsEnum) {
			return (T)Enum.ToObject(typeof(T), value);
		}
		return (T)Convert.ChangeType(value, typeof(T));
	}
}
