// Stand-in for Photon PUN: PhotonPlayer (a client's view of a player in its room, or of itself outside one, with custom properties).
using ExitGames.Client.Photon;

public class PhotonPlayer
{
	readonly Hashtable properties;
	readonly PhotonClient client;

	internal PhotonPlayer(PhotonClient client, int id, string name, Hashtable customProperties = null)
	{
		this.client = client;
		ID = id;
		this.name = name;
		properties = customProperties ?? new Hashtable();
	}

	public int ID { get; private set; }

	public string name { get; set; }

	public bool isLocal {
		get { return client.Player == this; }
	}

	public bool isMasterClient {
		get { return PhotonNetwork.masterClient == this; }
	}

	public Hashtable customProperties {
		get { return properties; }
	}

	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		if (propertiesToSet == null) {
			return;
		}
		if (client.Room == null) {
			properties.Merge(propertiesToSet);
			PhotonClient.Callback("OnPhotonPlayerPropertiesChanged", new object[] { this, propertiesToSet });
			return;
		}
		client.SetPlayerProperties(this, propertiesToSet);
	}

	public override string ToString()
	{
		return string.Format("#{0:00} '{1}'", ID, name);
	}
}
