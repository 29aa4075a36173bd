/*
 * Sets the endpoint to pool_bonus, and ToHash returns a new empty dictionary, so the request adds
 * no parameters.
 */
namespace API
{
	using System.Collections.Generic;

	public class PoolBonusRequest : Request
	{
		public PoolBonusRequest()
		{
			Endpoint = "pool_bonus";
		}

		public override Dictionary<string, object> ToHash()
		{
			var hash = new Dictionary<string, object>();
			return hash;
		}
	}
}
