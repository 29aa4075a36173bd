// Stand-in for the Photon cloud connection of this process: the cloud is held by the server stand-in (stubs/GameServer, /photon at
// PhotonNetwork.PhotonServerSettings.ServerAddress), where the clients of several processes meet. Each operation is posted there;
// properties and RPC arguments travel serialized by Protocol, and what the other members sent reaches this client a frame later,
// when the frame loop fetches it, as do its own callbacks.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using ExitGames.Client.Photon;
using MessagePack;
using UnityEngine;

internal sealed class PhotonClient
{
	static readonly HttpClient http = new HttpClient();

	/// <summary>The game's own client: its callbacks go to the scene's objects.</summary>
	public static readonly PhotonClient Game = new PhotonClient();

	readonly string id = Guid.NewGuid().ToString("N");
	readonly Queue<Action> inbox = new Queue<Action>();
	internal readonly List<PhotonPlayer> Players = new List<PhotonPlayer>();
	internal Room Room;
	internal bool Connected;
	internal PhotonPlayer Player;

	PhotonClient()
	{
		Player = new PhotonPlayer(this, 1, null);
	}

	internal static void Callback(string methodName, object value)
	{
		PhotonNetwork.SendMonoMessage(methodName, value);
	}

	// One operation at the cloud and its answer.
	Dictionary<object, object> Post(string op, params object[] pairs)
	{
		var request = new Dictionary<string, object> { { "op", op }, { "client", id } };
		for (int i = 0; i < pairs.Length; i += 2) {
			request[(string)pairs[i]] = pairs[i + 1];
		}
		var message = new HttpRequestMessage(HttpMethod.Post, "http://" + PhotonNetwork.PhotonServerSettings.ServerAddress + "/photon") {
			Content = new ByteArrayContent(MessagePackSerializer.Serialize<object>(request)),
		};
		using (HttpResponseMessage response = http.Send(message)) {
			return (Dictionary<object, object>)MessagePackSerializer.Deserialize<object>(response.Content.ReadAsStream());
		}
	}

	internal RoomInfo[] ListRooms()
	{
		return ((object[])Post("list")["rooms"]).Cast<Dictionary<object, object>>()
			.Select(r => new RoomInfo((string)r["name"]) { maxPlayers = Convert.ToByte(r["max"]), count = Convert.ToInt32(r["count"]) }).ToArray();
	}

	internal bool Create(string name, RoomOptions options)
	{
		if (!Connected || Room != null) {
			return false;
		}
		var properties = options != null && options.customRoomProperties != null ? options.customRoomProperties : new Hashtable();
		var answer = Post("create", "room", name, "max", options != null ? options.maxPlayers : 0, "roomProps", Protocol.Serialize(Copy(properties)),
			"name", Player.name, "props", Protocol.Serialize(Player.customProperties));
		if (!answer.ContainsKey("actor")) {
			return false;
		}
		Later(() => Callback("OnCreatedRoom", null));
		Enter(name, answer);
		return true;
	}

	internal bool Join(string name)
	{
		var answer = Connected && Room == null ? Post("join", "room", name, "name", Player.name, "props", Protocol.Serialize(Player.customProperties)) : null;
		if (answer == null || !answer.ContainsKey("actor")) {
			Later(() => Callback("OnPhotonJoinRoomFailed", null));
			return false;
		}
		Enter(name, answer);
		return true;
	}

	void Enter(string name, Dictionary<object, object> answer)
	{
		Room = new Room(name, Convert.ToByte(answer["max"]), Merged(answer["props"]));
		Player = new PhotonPlayer(this, Convert.ToInt32(answer["actor"]), Player.name, Player.customProperties);
		Players.Clear();
		foreach (Dictionary<object, object> member in (object[])answer["members"]) {
			Players.Add(new PhotonPlayer(this, Convert.ToInt32(member["actor"]), (string)member["name"], Merged(member["props"])));
		}
		Players.Add(Player);
		Later(() => Callback("OnJoinedRoom", null));
	}

	// A table from the changes made to it, in turn.
	static Hashtable Merged(object changes)
	{
		var table = new Hashtable();
		foreach (byte[] change in (object[])changes) {
			table.Merge((Hashtable)Protocol.Deserialize(change));
		}
		return table;
	}

	internal bool Leave()
	{
		if (Room == null) {
			return false;
		}
		Post("leave");
		Room = null;
		Players.Clear();
		Player = new PhotonPlayer(this, 1, Player.name, Player.customProperties);
		return true;
	}

	internal void Disconnect()
	{
		if (Leave()) {
			Callback("OnLeftRoom", null);
		}
		if (Connected) {
			Connected = false;
			Callback("OnDisconnectedFromPhoton", null);
		}
	}

	internal void Kick(int actor)
	{
		Post("kick", "target", actor);
	}

	internal PhotonPlayer Find(int actor)
	{
		return Players.FirstOrDefault(p => p.ID == actor);
	}

	internal void SetRoomProperties(Hashtable changes)
	{
		byte[] data = Protocol.Serialize(Copy(changes));
		Room.customProperties.Merge((Hashtable)Protocol.Deserialize(data));
		Callback("OnPhotonCustomRoomPropertiesChanged", changes);
		Post("room", "props", data);
	}

	internal void SetPlayerProperties(PhotonPlayer player, Hashtable changes)
	{
		byte[] data = Protocol.Serialize(Copy(changes));
		player.customProperties.Merge((Hashtable)Protocol.Deserialize(data));
		Callback("OnPhotonPlayerPropertiesChanged", new object[] { player, changes });
		Post("player", "actor", player.ID, "props", data);
	}

	// An RPC to the other members (target: one actor, or 0 for all), run on the view of the same place in their scenes.
	internal void SendRpc(PhotonView view, string methodName, object[] parameters, int target)
	{
		Post("rpc", "target", target, "data", Protocol.Serialize(new object[] { view.Path, methodName, parameters ?? new object[0] }));
	}

	void Receive(Dictionary<object, object> received)
	{
		int actor = received.ContainsKey("actor") ? Convert.ToInt32(received["actor"]) : 0;
		PhotonPlayer sender = Find(actor);	// the sender, or the player whose properties changed
		switch ((string)received["event"]) {
		case "join":
			var joined = new PhotonPlayer(this, actor, (string)received["name"], Merged(received["props"]));
			Players.Add(joined);
			Callback("OnPhotonPlayerConnected", joined);
			break;
		case "leave":
			if (Players.Remove(sender)) {
				Callback("OnPhotonPlayerDisconnected", sender);
			}
			break;
		case "room":
			var changes = (Hashtable)Protocol.Deserialize((byte[])received["props"]);
			Room.customProperties.Merge(changes);
			Callback("OnPhotonCustomRoomPropertiesChanged", changes);
			break;
		case "player":
			var playerChanges = (Hashtable)Protocol.Deserialize((byte[])received["props"]);
			if (sender != null) {
				sender.customProperties.Merge(playerChanges);
				Callback("OnPhotonPlayerPropertiesChanged", new object[] { sender, playerChanges });
			}
			break;
		case "rpc":
			var rpc = (object[])Protocol.Deserialize((byte[])received["data"]);
			PhotonView view = PhotonView.Find((string)rpc[0]);
			if (view == null) {
				Debug.LogError("RPC " + rpc[1] + ": no PhotonView at " + rpc[0]);
			} else {
				view.Execute((string)rpc[1], (object[])rpc[2], sender);
			}
			break;
		case "kick":
			Leave();
			Callback("OnLeftRoom", null);
			break;
		}
	}

	// A plain table of the same entries (the game's own Hashtable types travel as one).
	static Hashtable Copy(Hashtable table)
	{
		var copy = new Hashtable();
		foreach (KeyValuePair<object, object> pair in table) {
			copy[pair.Key] = pair.Value;
		}
		return copy;
	}

	internal void Later(Action action)
	{
		inbox.Enqueue(action);
		PhotonHandler.Ensure();
	}

	/// <summary>Runs this client's own callbacks and what reached it from the cloud (the frame loop does it each frame).</summary>
	internal void Service()
	{
		while (inbox.Count > 0) {
			inbox.Dequeue()();
		}
		if (Room == null) {
			return;
		}
		foreach (Dictionary<object, object> received in (object[])Post("poll")["events"]) {
			if (Room != null) {
				Receive(received);
			}
		}
	}
}

/// <summary>Runs the client's received events each frame, as PUN's PhotonHandler does; leaving the program leaves the room.</summary>
public class PhotonHandler : UnityEngine.MonoBehaviour
{
	static PhotonHandler instance;

	internal static void Ensure()
	{
		if (instance == null) {
			var go = new GameObject("PhotonMono");
			UnityEngine.Object.DontDestroyOnLoad(go);
			instance = go.AddComponent<PhotonHandler>();
		}
	}

	void Update()
	{
		PhotonClient.Game.Service();
	}

	void OnDestroy()
	{
		if (instance == this) {
			PhotonClient.Game.Leave();
			PhotonClient.Game.Connected = false;
		}
	}
}
