/*
 * Targets the friend_pending_applications endpoint and sends no parameters, so ToHash returns an
 * empty dictionary.
 */
using System.Collections.Generic;


namespace API
{
	public class FriendPendingApplicationsRequest:Request
	{
		public FriendPendingApplicationsRequest()
		{
			Endpoint = "friend_pending_applications";
		}
		public override Dictionary<string, object> ToHash()
		{
			var result = new Dictionary<string, object>();
			return result;
		}
	}
}
