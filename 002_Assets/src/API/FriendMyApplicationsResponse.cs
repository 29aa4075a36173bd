/*
 * Parses the friend_my_applications reply, building one FriendApplicationResponse per dictionary
 * in the list under key a; the same element type serves the pending applications reply.
 */
using System.Collections.Generic;


namespace API
{
	public class FriendMyApplicationsResponse:Response
	{
		public FriendMyApplicationsResponse()
		{
		}
		public List<FriendApplicationResponse> MyApplications { get; private set; }
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			MyApplications = new List<FriendApplicationResponse>();
			foreach (var myApplication in (List<object>)hash["a"])
			{
				var instance = new FriendApplicationResponse();
				instance.FromHash((Dictionary<string, object>)myApplication);
				MyApplications.Add(instance);
			}
		}
	}
}
