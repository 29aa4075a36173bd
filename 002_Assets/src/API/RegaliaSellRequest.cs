/*
 * Builds the "regalia_sell" request, whose hash carries RegaliaIds under key "a".
 */
using System.Collections.Generic;

namespace API
{
	public class RegaliaSellRequest : Request
	{
		public RegaliaSellRequest()
		{
			Endpoint = "regalia_sell";
			RegaliaIds = new List<object>();
		}

		public List<object> RegaliaIds { get; set; }

		public override Dictionary<string, object> ToHash()
		{
			// The hash holds the same list object, not a copy.
			return new Dictionary<string, object>
			{
				{
					"a",
					RegaliaIds
				}
			};
		}
	}
}
