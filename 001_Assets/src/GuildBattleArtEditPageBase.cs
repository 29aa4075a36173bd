/*
 * Fetches the guild art list, loads it into the user service, then resolves the returned deferred;
 * on request failure it rejects without touching the service.
 */
using UnityEngine;
using UniRx;
using API;

public class GuildBattleArtEditPageBase : Page
{
	protected Promises.Deferred FetchGuildBattleArt()
	{
		var deferred = new Promises.Deferred();
		Requester.StartWith(new GuildArtListRequest())
			.Done(res =>
			{
				var response = (GuildArtListResponse)res;
				SingletonMonoBehaviour<UserService>.Instance.PrepareGuildBattleArtCore(response.ArtList);
				SingletonMonoBehaviour<UserService>.Instance.PrepareArtUnitsFromResponses(response.ArtList);
				// Resolved only after both prepare calls, so callers can read the art data once
				// this fires.
				deferred.Resolve();
			})
			.Fail(e =>
			{
				deferred.Reject();
			});
		return deferred;
	}
}
