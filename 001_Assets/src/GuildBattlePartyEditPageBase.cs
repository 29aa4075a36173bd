/*
 * Base page that makes sure UserService holds the guild battle party map, fetching parties from
 * the server only while that map is still null.
 */
using UnityEngine;

using API;
using Promises;

public class GuildBattlePartyEditPageBase : Page {
	protected Deferred FetchParties() {
		var deferred = new Deferred();
		
		// Already fetched
		if (SingletonMonoBehaviour<UserService>.Instance.GuildBattlePartyMap != null) {
			return (Deferred)deferred.Resolve();
		}
	
		var request = new BattlePartiesRequest();
		
		API.Requester.StartWith(request)
			.Done(res => {
				// Units are updated before the party map is built from the response's parties.
				var response = (BattlePartiesResponse)res;
				SingletonMonoBehaviour<UserService>.Instance.UpdateUnitsFromResponses(response.Units);
				SingletonMonoBehaviour<UserService>.Instance.PrepareGuildBattlePartyCore(response.Parties);
				deferred.Resolve();
			})
			.Fail(e => deferred.Reject());

		return deferred;
	}
}
