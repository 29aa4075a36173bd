// Stand-in for Photon PUN: PhotonPlayer (the one local player of the offline client, with its custom properties).
using ExitGames.Client.Photon;

public class PhotonPlayer
{
	readonly Hashtable properties = new Hashtable();

	internal PhotonPlayer(int id, bool isLocal)
	{
		ID = id;
		this.isLocal = isLocal;
	}

	public int ID { get; private set; }

	public string name { get; set; }

	public bool isLocal { get; private set; }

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
		properties.Merge(propertiesToSet);
		PhotonNetwork.SendMonoMessage("OnPhotonPlayerPropertiesChanged", new object[] { this, propertiesToSet });
	}

	public override string ToString()
	{
		return string.Format("#{0:00} '{1}'", ID, name);
	}
}
