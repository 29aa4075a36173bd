/*
 * Sets the endpoint to player_degree_list, and ToHash returns a new empty dictionary on each call.
 */
namespace API
{
	using System.Collections.Generic;

	public class PlayerDegreeListRequest : Request
	{
		public PlayerDegreeListRequest()
		{
			Endpoint = "player_degree_list";
		}

		public override Dictionary<string, object> ToHash()
		{
			var hash = new Dictionary<string, object>();
			return hash;
		}
	}
}
