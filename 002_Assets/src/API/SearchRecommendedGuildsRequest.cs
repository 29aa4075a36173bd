/*
 * Calls search_recommended_guilds with no parameters, so ToHash returns a new empty dictionary on
 * each call.
 */
using System.Collections.Generic;

namespace API
{
	public class SearchRecommendedGuildsRequest : Request
	{
		public SearchRecommendedGuildsRequest ()
		{
			Endpoint = "search_recommended_guilds";
		}

		public override Dictionary<string, object> ToHash ()
		{
			var hash = new Dictionary<string, object> ();

			return hash;
		}
	}
}
