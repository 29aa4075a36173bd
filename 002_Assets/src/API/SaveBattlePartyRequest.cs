/*
 * Builds the save_battle_party payload, with the Parties list under key "a" and PrimaryPartyId
 * under key "b".
 */
using System.Collections.Generic;

namespace API
{
	public class SaveBattlePartyRequest : Request
	{
		public List<object> Parties { get; set; }

		public int PrimaryPartyId { get; set; }

		public SaveBattlePartyRequest ()
		{
			Endpoint = "save_battle_party";
			// Starts empty so callers can add parties in place; ToHash puts this same list into
			// the hash.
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
