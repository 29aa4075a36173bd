/*
 * Sends the Parties list under key "a" and PrimaryPartyId under key "b" to save_party, the same
 * layout the battle party request uses.
 */
using System.Collections.Generic;

namespace API
{
	public class SavePartyRequest : Request
	{
		public List<object> Parties { get; set; }

		public int PrimaryPartyId { get; set; }

		public SavePartyRequest ()
		{
			Endpoint = "save_party";
			// Empty by default so parties can be added in place.
			Parties = new List<object> ();
		}

		public override Dictionary<string, object> ToHash ()
		{
			var hash = new Dictionary<string, object> ();
			hash.Add ("a", Parties);
			hash.Add ("b", PrimaryPartyId);

			return hash;
		}
	}
}
