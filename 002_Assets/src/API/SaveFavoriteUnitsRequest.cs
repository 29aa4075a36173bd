/*
 * Sends the Units list under key "a" to save_favorite_units.
 */
using System.Collections.Generic;

namespace API
{
	public class SaveFavoriteUnitsRequest : Request
	{
		public List<object> Units { get; set; }

		public SaveFavoriteUnitsRequest ()
		{
			Endpoint = "save_favorite_units";
			// Starts empty so callers can add unit entries without creating the list.
			Units = new List<object> ();
		}

		public override Dictionary<string, object> ToHash ()
		{
			var hash = new Dictionary<string, object> ();
			hash.Add ("a", Units);

			return hash;
		}
	}
}
