// Stand-in for the Photon cloud and its client connections: the rooms live in this process; each client keeps its own copy of
// its room and players, and what one member sends (properties, RPCs) reaches the others serialized by Protocol, a frame later.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;

public sealed class PhotonClient
{
	internal sealed class CloudRoom
	{
		public string Name;
		public byte MaxPlayers;
		public Hashtable Properties = new Hashtable();
		public readonly List<PhotonClient> Members = new List<PhotonClient>();
		public int LastActor;
	}

	static readonly List<CloudRoom> rooms = new List<CloudRoom>();
	static PhotonClient current;

	/// <summary>The game's own client: its callbacks go to the scene's objects.</summary>
	public static readonly PhotonClient Game = new PhotonClient();

	readonly Queue<Action> inbox = new Queue<Action>();
	internal readonly List<PhotonPlayer> Players = new List<PhotonPlayer>();
	internal CloudRoom CloudRoomJoined;
	internal Room Room;
	internal bool Connected;
	internal PhotonPlayer Player;

	/// <summary>What reached a client other than the game's: callback or RPC name and its argument(s).</summary>
	public readonly List<KeyValuePair<string, object>> Received = new List<KeyValuePair<string, object>>();

	public PhotonClient()
	{
		Player = new PhotonPlayer(this, 1, null);
	}

	internal static PhotonClient Current {
		get { return current ?? Game; }
	}

	/// <summary>PhotonNetwork speaks for this client until the result is disposed.</summary>
	public IDisposable Use()
	{
		var previous = current;
		current = this;
		return new Restore(() => current = previous);
	}

	sealed class Restore : IDisposable
	{
		readonly Action action;

		public Restore(Action action)
		{
			this.action = action;
		}

		public void Dispose()
		{
			action();
		}
	}

	internal void Callback(string methodName, object value)
	{
		if (this == Game) {
			PhotonNetwork.SendMonoMessage(methodName, value);
		} else {
			Received.Add(new KeyValuePair<string, object>(methodName, value));
		}
	}

	// ---- the cloud side ----

	internal static RoomInfo[] ListRooms()
	{
		return rooms.Select(r => new RoomInfo(r.Name) { maxPlayers = r.MaxPlayers, count = r.Members.Count }).ToArray();
	}

	internal bool Create(string name, RoomOptions options)
	{
		if (!Connected || CloudRoomJoined != null || rooms.Any(r => r.Name == name)) {
			return false;
		}
		var room = new CloudRoom { Name = name, MaxPlayers = options != null ? options.maxPlayers : (byte)0 };
		if (options != null && options.customRoomProperties != null) {
			room.Properties = Copy(options.customRoomProperties);
		}
		rooms.Add(room);
		Enter(room);
		Later(() => Callback("OnCreatedRoom", null));
		return true;
	}

	internal bool Join(string name)
	{
		var room = rooms.FirstOrDefault(r => r.Name == name);
		if (!Connected || CloudRoomJoined != null || room == null || (room.MaxPlayers > 0 && room.Members.Count >= room.MaxPlayers)) {
			Later(() => Callback("OnPhotonJoinRoomFailed", null));
			return false;
		}
		Enter(room);
		return true;
	}

	void Enter(CloudRoom room)
	{
		CloudRoomJoined = room;
		Player = new PhotonPlayer(this, ++room.LastActor, Player.name);
		Room = new Room(room.Name, room.MaxPlayers, Copy(room.Properties));
		Players.Clear();
		foreach (PhotonClient member in room.Members) {
			Players.Add(new PhotonPlayer(this, member.Player.ID, member.Player.name, Copy(member.Player.customProperties)));
		}
		Players.Add(Player);
		room.Members.Add(this);
		int actor = Player.ID;
		string name = Player.name;
		byte[] properties = Protocol.Serialize(Copy(Player.customProperties));
		ToOthers(other => {
			var joined = new PhotonPlayer(other, actor, name, (Hashtable)Protocol.Deserialize(properties));
			other.Players.Add(joined);
			other.Callback("OnPhotonPlayerConnected", joined);
		});
		Later(() => Callback("OnJoinedRoom", null));
	}

	internal bool Leave()
	{
		var room = CloudRoomJoined;
		if (room == null) {
			return false;
		}
		room.Members.Remove(this);
		if (room.Members.Count == 0) {
			rooms.Remove(room);
		}
		int actor = Player.ID;
		foreach (PhotonClient other in room.Members) {
			other.Later(() => {
				PhotonPlayer left = other.Find(actor);
				if (left != null) {
					other.Players.Remove(left);
					other.Callback("OnPhotonPlayerDisconnected", left);
				}
			});
		}
		CloudRoomJoined = null;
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

	internal PhotonPlayer Find(int actor)
	{
		return Players.FirstOrDefault(p => p.ID == actor);
	}

	internal void SetRoomProperties(Hashtable changes)
	{
		byte[] data = Protocol.Serialize(Copy(changes));
		Room.customProperties.Merge((Hashtable)Protocol.Deserialize(data));
		CloudRoomJoined.Properties.Merge((Hashtable)Protocol.Deserialize(data));
		Callback("OnPhotonCustomRoomPropertiesChanged", changes);
		ToOthers(other => {
			var received = (Hashtable)Protocol.Deserialize(data);
			other.Room.customProperties.Merge(received);
			other.Callback("OnPhotonCustomRoomPropertiesChanged", received);
		});
	}

	internal void SetPlayerProperties(PhotonPlayer player, Hashtable changes)
	{
		byte[] data = Protocol.Serialize(Copy(changes));
		player.customProperties.Merge((Hashtable)Protocol.Deserialize(data));
		Callback("OnPhotonPlayerPropertiesChanged", new object[] { player, changes });
		int actor = player.ID;
		ToOthers(other => {
			PhotonPlayer copy = other.Find(actor);
			if (copy != null) {
				var received = (Hashtable)Protocol.Deserialize(data);
				copy.customProperties.Merge(received);
				other.Callback("OnPhotonPlayerPropertiesChanged", new object[] { copy, received });
			}
		});
	}

	// An RPC to other members: the parameters travel serialized and run on the view when they arrive (for a client other
	// than the game's, they are recorded under the method's name).
	internal void SendRpc(PhotonView view, string methodName, object[] parameters, Func<PhotonClient, bool> isTarget)
	{
		byte[] data = Protocol.Serialize(parameters ?? new object[0]);
		int actor = Player.ID;
		ToOthers(other => {
			if (!isTarget(other)) {
				return;
			}
			var received = (object[])Protocol.Deserialize(data);
			if (other == Game) {
				view.Execute(methodName, received, other.Find(actor));
			} else {
				other.Received.Add(new KeyValuePair<string, object>(methodName, received));
			}
		});
	}

	void ToOthers(Action<PhotonClient> deliver)
	{
		foreach (PhotonClient other in CloudRoomJoined.Members.Where(m => m != this)) {
			PhotonClient target = other;
			other.Later(() => {
				if (target.CloudRoomJoined != null) {
					deliver(target);
				}
			});
		}
	}

	internal void Later(Action action)
	{
		inbox.Enqueue(action);
		PhotonHandler.Ensure();
	}

	internal static void ServiceAll()
	{
		foreach (PhotonClient client in rooms.SelectMany(r => r.Members).Concat(new[] { Game }).Distinct().ToList()) {
			client.Service();
		}
	}

	/// <summary>Runs what has reached this client (the frame loop does it for every client).</summary>
	public void Service()
	{
		using (Use()) {
			while (inbox.Count > 0) {
				inbox.Dequeue()();
			}
		}
	}

	static Hashtable Copy(Hashtable table)
	{
		var copy = new Hashtable();
		foreach (KeyValuePair<object, object> pair in table) {
			copy[pair.Key] = pair.Value;
		}
		return copy;
	}
}

/// <summary>Runs the clients' received events each frame, as PUN's PhotonHandler does; leaving the program leaves the room.</summary>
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
		PhotonClient.ServiceAll();
	}

	void OnDestroy()
	{
		if (instance == this) {
			PhotonClient.Game.Leave();
			PhotonClient.Game.Connected = false;
		}
	}
}
