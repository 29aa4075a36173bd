// Stand-in for Photon PUN: RoomInfo (a room of the cloud as listed), Room (a client's copy of the room it is in), RoomOptions and TypedLobby.
using ExitGames.Client.Photon;

public class RoomInfo
{
	protected readonly Hashtable properties;

	internal int count;

	internal RoomInfo(string roomName, Hashtable customProperties = null)
	{
		name = roomName;
		properties = customProperties ?? new Hashtable();
	}

	public string name { get; private set; }

	public byte maxPlayers { get; set; }

	public int playerCount {
		get { return PhotonNetwork.room == this ? PhotonNetwork.playerList.Length : count; }
	}

	public Hashtable customProperties {
		get { return properties; }
	}
}

public class Room : RoomInfo
{
	internal Room(string roomName, byte maxPlayerCount, Hashtable customProperties) : base(roomName, customProperties)
	{
		maxPlayers = maxPlayerCount;
	}

	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		if (propertiesToSet != null && PhotonNetwork.room == this) {
			PhotonClient.Game.SetRoomProperties(propertiesToSet);
		}
	}
}

public class RoomOptions
{
	public byte maxPlayers;

	public Hashtable customRoomProperties;
}

public class TypedLobby
{
	public static readonly TypedLobby Default = new TypedLobby("");

	public TypedLobby(string name)
	{
		this.name = name ?? "";
	}

	public string name { get; private set; }
}
