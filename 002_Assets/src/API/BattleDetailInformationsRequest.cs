/*
 * Request for "battle_detail_informations" that sends no parameters; ToHash returns a new empty
 * dictionary.
 */
using System.Collections.Generic;

namespace API
{
	public class BattleDetailInformationsRequest : Request
	{
		public BattleDetailInformationsRequest()
		{
			base.Endpoint = "battle_detail_informations";
		}

		public override Dictionary<string, object> ToHash()
		{
			return new Dictionary<string, object>();
		}
	}
}
