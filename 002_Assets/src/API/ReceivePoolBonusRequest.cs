/*
 * Builds the receive_pool_bonus payload, which has no parameters, so ToHash returns an empty
 * dictionary.
 */
using System.Collections.Generic;

namespace API
{
	public class ReceivePoolBonusRequest : Request
	{
		public ReceivePoolBonusRequest() { Endpoint = "receive_pool_bonus"; }

		public override Dictionary<string, object> ToHash()
		{
			var hash = new Dictionary<string, object>();
			return hash;
		}
	}
}
