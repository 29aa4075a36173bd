/*
 * Sends the Number string under key "a" to search_player. It is passed as text and is not parsed
 * here.
 */
using System.Collections.Generic;

namespace API
{
	public class SearchPlayerRequest : Request
	{
		public string Number { get; set; }

		public SearchPlayerRequest ()
		{
			Endpoint = "search_player";
		}

		public override Dictionary<string, object> ToHash ()
		{
			var hash = new Dictionary<string, object> ();
			hash.Add ("a", Number);

			return hash;
		}
	}
}
