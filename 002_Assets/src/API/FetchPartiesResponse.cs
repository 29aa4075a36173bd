/*
 * Parses the fetch_parties reply into a list of parties from key a and a list of user units from
 * key b, building one child response per dictionary element.
 */
using System.Collections.Generic;


namespace API
{
	public class FetchPartiesResponse:Response
	{
		public FetchPartiesResponse()
		{
		}
		public List<PartyResponse> Parties { get; private set; }
		public List<UserUnitResponse> Units { get; private set; }
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			Parties = new List<PartyResponse>();
			foreach (var party in (List<object>)hash["a"])
			{
				var instance = new PartyResponse();
				instance.FromHash((Dictionary<string, object>)party);
				Parties.Add(instance);
			}
			// Units are parsed after parties, and both lists are replaced wholesale on each call.
			Units = new List<UserUnitResponse>();
			foreach (var unit in (List<object>)hash["b"])
			{
				var instance = new UserUnitResponse();
				instance.FromHash((Dictionary<string, object>)unit);
				Units.Add(instance);
			}
		}
	}
}
