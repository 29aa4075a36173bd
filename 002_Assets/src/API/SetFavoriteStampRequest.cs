/*
 * Calls set_favorite_stamp, and ToHash sends an empty dictionary.
 */
using System.Collections.Generic;

namespace API
{
	public class SetFavoriteStampRequest : Request
	{
		public SetFavoriteStampRequest ()
		{
			Endpoint = "set_favorite_stamp";
		}

		public override Dictionary<string, object> ToHash ()
		{
			var hash = new Dictionary<string, object> ();

			return hash;
		}
	}
}
