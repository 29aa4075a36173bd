/*
 * Request for "battle_consts" with no parameters, returning an empty dictionary from ToHash.
 */
using System.Collections.Generic;

namespace API
{
	public class BattleConstsRequest : Request
	{
		public BattleConstsRequest()
		{
			base.Endpoint = "battle_consts";
		}

		public override Dictionary<string, object> ToHash()
		{
			return new Dictionary<string, object>();
		}
	}
}
