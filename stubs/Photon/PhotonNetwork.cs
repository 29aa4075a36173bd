// Stand-in for Photon PUN: PhotonNetwork as an offline client (no server: connecting fails, the local player is alone and master, rooms exist only when made here).
using System;
using System.Collections.Generic;
using UnityEngine;

public static class PhotonNetwork
{
	static readonly PhotonPlayer localPlayer = new PhotonPlayer(1, true);
	static Room currentRoom;

	public static HashSet<GameObject> SendMonoMessageTargets;

	public static PhotonPlayer player {
		get { return localPlayer; }
	}

	public static PhotonPlayer masterClient {
		get { return localPlayer; }
	}

	public static bool isMasterClient {
		get { return true; }
	}

	public static PhotonPlayer[] playerList {
		get { return new[] { localPlayer }; }
	}

	public static PhotonPlayer[] otherPlayers {
		get { return new PhotonPlayer[0]; }
	}

	public static Room room {
		get { return currentRoom; }
	}

	public static bool inRoom {
		get { return currentRoom != null; }
	}

	public static bool ConnectUsingSettings(string gameVersion)
	{
		Debug.Log("Photon: no server to connect to (offline)");
		SendMonoMessage("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
		return false;
	}

	public static void Disconnect()
	{
		LeaveRoom();
		SendMonoMessage("OnDisconnectedFromPhoton", null);
	}

	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (currentRoom != null) {
			Debug.LogError("CreateRoom failed: already in room " + currentRoom.name);
			return false;
		}
		currentRoom = new Room(string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString() : roomName, roomOptions);
		SendMonoMessage("OnCreatedRoom", null);
		SendMonoMessage("OnJoinedRoom", null);
		return true;
	}

	public static bool LeaveRoom()
	{
		if (currentRoom == null) {
			return false;
		}
		currentRoom = null;
		SendMonoMessage("OnLeftRoom", null);
		return true;
	}

	public static RoomInfo[] GetRoomList()
	{
		return currentRoom != null ? new RoomInfo[] { currentRoom } : new RoomInfo[0];
	}

	public static void SendOutgoingCommands()
	{
	}

	public static bool CloseConnection(PhotonPlayer kickPlayer)
	{
		if (kickPlayer == null || kickPlayer.isLocal) {
			Debug.LogError("CloseConnection: no remote player to close");
		}
		return false;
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

public enum DisconnectCause
{
	ExceptionOnConnect = 1023,
}
