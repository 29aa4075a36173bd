/*
 * Targets the friend_my_applications endpoint and sends no parameters, so ToHash returns an empty
 * dictionary.
 */
using System.Collections.Generic;


namespace API
{
	public class FriendMyApplicationsRequest:Request
	{
		public FriendMyApplicationsRequest()
		{
			Endpoint = "friend_my_applications";
		}
		public override Dictionary<string, object> ToHash()
		{
			var result = new Dictionary<string, object>();
			return result;
		}
	}
}
