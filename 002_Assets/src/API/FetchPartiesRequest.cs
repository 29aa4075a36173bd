/*
 * Posts the CachedPartyIds list under key a to fetch_parties. The constructor starts the list
 * empty, so an untouched request sends an empty list.
 */
using System.Collections.Generic;


namespace API
{
	public class FetchPartiesRequest:Request
	{
		public FetchPartiesRequest()
		{
			Endpoint = "fetch_parties";
			CachedPartyIds = new List<object>();
		}
		public List<object> CachedPartyIds { get; set; }
		public override Dictionary<string, object> ToHash()
		{
			var result = new Dictionary<string, object>();
			result.Add("a", CachedPartyIds);
			return result;
		}
	}
}
