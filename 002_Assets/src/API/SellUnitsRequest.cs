/*
 * Sends the UnitIds list under key "a" to sell_units.
 */
using System.Collections.Generic;

namespace API
{
	public class SellUnitsRequest : Request
	{
		public List<object> UnitIds { get; set; }

		public SellUnitsRequest ()
		{
			Endpoint = "sell_units";
			// Starts empty so ids can be added in place.
			UnitIds = new List<object> ();
		}

		public override Dictionary<string, object> ToHash ()
		{
			var hash = new Dictionary<string, object> ();
			hash.Add ("a", UnitIds);

			return hash;
		}
	}
}
