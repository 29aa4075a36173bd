/*
 * Asks the server for parties while sending the ids UserService already holds. The returned units
 * and parties are merged into UserService before the Deferred resolves, and any failure rejects
 * it.
 */
using UniLinq;
using Promises;
using API;

public class PartySelectPageBase : Page
{
  protected Deferred FetchParties()
  {
    Deferred d = new Deferred();

    var currentPartyIds = UniLinq.Enumerable.ToList(
      SingletonMonoBehaviour<UserService>.Instance.PartyMap.Keys.Select(id => (object) id));

    var request = new FetchPartiesRequest();
    request.CachedPartyIds = currentPartyIds;

    Requester.StartWith (request).Done (res => {
      var response = (FetchPartiesResponse) res;
      SingletonMonoBehaviour<UserService>.Instance.UpdateUnitsFromResponses(response.Units);
      SingletonMonoBehaviour<UserService>.Instance.UpdatePartiesFromResponses(response.Parties);
      d.Resolve();
    }).Fail(e => {
      d.Reject();
    });
    return d;
  }
}
