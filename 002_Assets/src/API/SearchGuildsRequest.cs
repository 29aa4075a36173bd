/*
 * Packs the guild search filters, Name and four integer fields, into keys "a" through "e" for
 * search_guilds.
 */
using System.Collections.Generic;

namespace API
{
	public class SearchGuildsRequest : Request
	{
		public string Name { get; set; }

		public int NeedAuth { get; set; }

		public int PlayStyle { get; set; }

		public int Rank { get; set; }

		public int Realm { get; set; }

		public SearchGuildsRequest ()
		{
			Endpoint = "search_guilds";
		}

		public override Dictionary<string, object> ToHash ()
		{
			// All five keys are always sent, so unset integers go as 0 and an unset Name goes as
			// null.
			var hash = new Dictionary<string, object> ();
			hash.Add ("a", Name);
			hash.Add ("b", NeedAuth);
			hash.Add ("c", PlayStyle);
			hash.Add ("d", Rank);
			hash.Add ("e", Realm);

			return hash;
		}
	}
}
