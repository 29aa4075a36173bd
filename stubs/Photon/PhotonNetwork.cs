// Stand-in for Photon PUN: PhotonNetwork, speaking for this process's PhotonClient of the cloud that the server stand-in holds;
// ServerSettings (the PhotonServerSettings asset) with the cloud's address.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class PhotonNetwork
{
	public static HashSet<GameObject> SendMonoMessageTargets;

	public static readonly ServerSettings PhotonServerSettings = new ServerSettings();

	static PhotonClient client {
		get { return PhotonClient.Game; }
	}

	public static PhotonPlayer player {
		get { return client.Player; }
	}

	// The member who joined first (outside a room the local player alone).
	public static PhotonPlayer masterClient {
		get { return client.Room == null ? client.Player : client.Players.OrderBy(p => p.ID).First(); }
	}

	public static bool isMasterClient {
		get { return masterClient == player; }
	}

	public static PhotonPlayer[] playerList {
		get { return client.Room == null ? new[] { client.Player } : client.Players.ToArray(); }
	}

	public static PhotonPlayer[] otherPlayers {
		get { return playerList.Where(p => p != player).ToArray(); }
	}

	public static Room room {
		get { return client.Room; }
	}

	public static bool inRoom {
		get { return client.Room != null; }
	}

	public static bool connected {
		get { return client.Connected; }
	}

	public static bool insideLobby {
		get { return client.Connected && client.Room == null; }
	}

	public static bool ConnectUsingSettings(string gameVersion)
	{
		client.Connected = true;
		client.Later(() => PhotonClient.Callback("OnJoinedLobby", null));
		return true;
	}

	public static void Disconnect()
	{
		client.Disconnect();
	}

	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		return client.Create(string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString() : roomName, roomOptions);
	}

	public static bool JoinRoom(string roomName)
	{
		return client.Join(roomName);
	}

	public static bool LeaveRoom()
	{
		if (!client.Leave()) {
			return false;
		}
		client.Later(() => PhotonClient.Callback("OnLeftRoom", null));
		return true;
	}

	// The cloud's rooms, for a connected client outside a room.
	public static RoomInfo[] GetRoomList()
	{
		return client.Connected && client.Room == null ? client.ListRooms() : new RoomInfo[0];
	}

	public static void SendOutgoingCommands()
	{
	}

	// The master client makes another member leave the room.
	public static bool CloseConnection(PhotonPlayer kickPlayer)
	{
		if (kickPlayer == null || kickPlayer.isLocal || !isMasterClient) {
			Debug.LogError("CloseConnection: no remote player to close");
			return false;
		}
		client.Kick(kickPlayer.ID);
		return true;
	}

	public static void CacheSendMonoMessageTargets(Type type)
	{
		SendMonoMessageTargets = new HashSet<GameObject>();
		foreach (UnityEngine.Object found in UnityEngine.Object.FindObjectsOfType(type)) {
			var component = found as Component;
			if (component != null) {
				SendMonoMessageTargets.Add(component.gameObject);
			}
		}
	}

	internal static void SendMonoMessage(string methodName, object value)
	{
		var targets = new List<GameObject>();
		if (SendMonoMessageTargets != null) {
			targets.AddRange(SendMonoMessageTargets);
		} else {
			foreach (UnityEngine.MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>()) {
				if (!targets.Contains(behaviour.gameObject)) {
					targets.Add(behaviour.gameObject);
				}
			}
		}
		foreach (GameObject target in targets) {
			if (target != null) {
				target.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}

public class ServerSettings
{
	public string ServerAddress;
}

public enum DisconnectCause
{
	ExceptionOnConnect = 1023,
}
