/*
 * Calls the friends endpoint with Count under key a; an unset Count goes out as 0.
 */
using System.Collections.Generic;


namespace API
{
	public class FriendsRequest:Request
	{
		public int Count { get; set; }
		public FriendsRequest()
		{
			Endpoint = "friends";
		}
		public override Dictionary<string, object> ToHash()
		{
			var result = new Dictionary<string, object>();
			result.Add("a", Count);
			return result;
		}
	}
}
