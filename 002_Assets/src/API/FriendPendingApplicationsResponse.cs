/*
 * Parses the friend_pending_applications reply into PendingApplications, with one
 * FriendApplicationResponse per dictionary under key a. A missing key throws, and an empty list
 * gives an empty result.
 */
using System.Collections.Generic;


namespace API
{
	public class FriendPendingApplicationsResponse:Response
	{
		public FriendPendingApplicationsResponse()
		{
		}
		public List<FriendApplicationResponse> PendingApplications { get; private set; }
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			PendingApplications = new List<FriendApplicationResponse>();
			foreach (var pendingApplication in (List<object>)hash["a"])
			{
				var instance = new FriendApplicationResponse();
				instance.FromHash((Dictionary<string, object>)pendingApplication);
				PendingApplications.Add(instance);
			}
		}
	}
}
