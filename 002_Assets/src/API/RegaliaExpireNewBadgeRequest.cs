/*
 * Builds the regalia_expire_new_badge payload, sending the RegaliaIds list under "a"; the list is
 * empty unless the caller fills it.
 */
using System.Collections.Generic;

namespace API
{
	public class RegaliaExpireNewBadgeRequest : Request
	{
		public RegaliaExpireNewBadgeRequest()
		{
			Endpoint = "regalia_expire_new_badge";
			RegaliaIds = new List<object>();
		}

		public List<object> RegaliaIds { get; set; }

		public override Dictionary<string, object> ToHash()
		{
			var hash = new Dictionary<string, object>();
			hash.Add("a", RegaliaIds);
			return hash;
		}
	}
}
