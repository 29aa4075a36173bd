/*
 * Base for popups that edit the viewer's profile: Open stores the player to edit, and
 * UpdatePlayerInformation sends the new name and message each time the result is subscribed. On
 * success the cached User changes only in the fields that differ, a name change also storing the
 * new name-update time, and one Unit is emitted before completion. A failed request only logs the
 * error message.
 */
using UnityEngine;
using UniRx;
using System;
using Promises;

public class PlayerInformationPopupBase : PopupComponent
{
	protected PlayerInformation playerInformation;
	
	public Promise Open(PlayerInformation playerInformation) {
		this.playerInformation = playerInformation;
		return Open();
	}
	
	protected IObservable<UniRx.Unit> UpdatePlayerInformation(string newName, string newMessage) {
		return Observable.Create<UniRx.Unit>(observer => {
			API.UpdatePlayerInformationRequest request = new API.UpdatePlayerInformationRequest();
			request.Name = newName;
			request.Message = newMessage;
			
			API.Requester requester = new API.Requester();
            requester.Add(request).Done(res => {
				API.UpdatePlayerInformationResponse response = (API.UpdatePlayerInformationResponse)res;
				User user = SingletonMonoBehaviour<UserService>.Instance.Player;
				if (user.Name != newName) {
					user.Name = newName;
					user.NameUpdatableAt = response.NameUpdatableAt;
				}
				if (user.Message != newMessage) {
					user.Message = newMessage;
				}
				
				observer.OnNext(UniRx.Unit.Default);
                observer.OnCompleted();
			}).Fail(res => {
				Debug.Log(((API.ErrorResponse)res).Message);
			});
			requester.Start();
			return null;
		});
	}
}
