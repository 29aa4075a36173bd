/// <summary>
/// Implementers write or read their state through the PhotonStream during view serialization.
/// </summary>
public interface IPunObservable
{
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}
