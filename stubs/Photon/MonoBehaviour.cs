// Stand-in for Photon PUN: Photon.MonoBehaviour (photonView access) and Photon.PunBehaviour (the offline client's callbacks).
using ExitGames.Client.Photon;

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		PhotonView view;

		public PhotonView photonView {
			get {
				if (view == null) {
					view = GetComponent<PhotonView>();
				}
				if (view == null) {
					view = gameObject.AddComponent<PhotonView>();
				}
				return view;
			}
		}
	}

	public class PunBehaviour : MonoBehaviour
	{
		public virtual void OnFailedToConnectToPhoton(DisconnectCause cause)
		{
		}

		public virtual void OnDisconnectedFromPhoton()
		{
		}

		public virtual void OnCreatedRoom()
		{
		}

		public virtual void OnJoinedRoom()
		{
		}

		public virtual void OnLeftRoom()
		{
		}

		public virtual void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged)
		{
		}

		public virtual void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
		{
		}
	}
}
