// Stand-in for Photon PUN: RoomInfo, Room, RoomOptions and TypedLobby for rooms made locally by the offline client.
using ExitGames.Client.Photon;

public class RoomInfo
{
	protected readonly Hashtable properties = new Hashtable();

	internal RoomInfo(string roomName)
	{
		name = roomName;
	}

	public string name { get; private set; }

	public byte maxPlayers { get; set; }

	public int playerCount {
		get { return PhotonNetwork.room == this ? PhotonNetwork.playerList.Length : 0; }
	}

	public Hashtable customProperties {
		get { return properties; }
	}
}

public class Room : RoomInfo
{
	internal Room(string roomName, RoomOptions options) : base(roomName)
	{
		if (options != null) {
			maxPlayers = options.maxPlayers;
			if (options.customRoomProperties != null) {
				properties.Merge(options.customRoomProperties);
			}
		}
	}

	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		if (propertiesToSet == null) {
			return;
		}
		properties.Merge(propertiesToSet);
		PhotonNetwork.SendMonoMessage("OnPhotonCustomRoomPropertiesChanged", propertiesToSet);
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
