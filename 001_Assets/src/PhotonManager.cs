using System;
using System.Linq;
using UniRx;
using UnityEngine;

/// <summary>
/// Photonの接続とルームの出来事を受け取り、購読できる形で流す.
/// </summary>
public class PhotonManager : SingletonMonoBehaviour<PhotonManager>
{
	readonly Subject<DisconnectCause> connectionFailSubject = new Subject<DisconnectCause>();
	readonly Subject<PhotonPlayer> playerDisconnectedSubject = new Subject<PhotonPlayer>();
	readonly Subject<UniRx.Unit> leftRoomSubject = new Subject<UniRx.Unit>();

	/// <summary>
	/// ルーム内のプレイヤーをユーザーID（PhotonPlayer.name）で探す. ルームの外（ソロ）ではローカルのプレイヤーが自分.
	/// </summary>
	public PhotonPlayer FindPhotonPlayer(string userId)
	{
		if (string.IsNullOrEmpty(userId)) {
			return null;
		}
		if (!PhotonNetwork.inRoom) {
			return userId == SingletonMonoBehaviour<UserService>.Instance.Player.Id ? PhotonNetwork.player : null;
		}
		return PhotonNetwork.playerList.FirstOrDefault(player => player.name == userId);
	}

	public void Disconnect()
	{
		PhotonNetwork.Disconnect();
	}

	public IObservable<DisconnectCause> OnConnectionFailAsObservable()
	{
		return connectionFailSubject.AsObservable();
	}

	public IObservable<PhotonPlayer> OnPlayerDisconnectedAsObservable()
	{
		return playerDisconnectedSubject.AsObservable();
	}

	public IObservable<UniRx.Unit> OnLeftRoomAsObservable()
	{
		return leftRoomSubject.AsObservable();
	}

	void Update()
	{
		// 送信先を絞り込まれてもPhotonからのメッセージを受け取れるようにする.
		if (PhotonNetwork.SendMonoMessageTargets != null) {
			PhotonNetwork.SendMonoMessageTargets.Add(gameObject);
		}
	}

	// Photonからのメッセージ.
	void OnConnectionFail(DisconnectCause cause)
	{
		Debug.Log("Photon: connection failed " + cause);
		connectionFailSubject.OnNext(cause);
	}

	void OnFailedToConnectToPhoton(DisconnectCause cause)
	{
		OnConnectionFail(cause);
	}

	void OnPhotonPlayerDisconnected(PhotonPlayer player)
	{
		playerDisconnectedSubject.OnNext(player);
	}

	void OnLeftRoom()
	{
		leftRoomSubject.OnNext(UniRx.Unit.Default);
	}

	// バトル中のルームプロパティはバトルの値に流す.
	void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
	{
		if (Battle.Instance != null) {
			Battle.Instance.RoomPropertyDispatcher.Dispatch(propertiesThatChanged);
		}
	}
}
