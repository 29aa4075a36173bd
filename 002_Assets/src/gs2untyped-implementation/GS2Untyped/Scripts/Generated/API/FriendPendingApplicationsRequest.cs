using System.Collections.Generic;

using MsgPack;
using Untyped = GS2.Untyped;
using GS2.Client.Version.Version20150401;
using Protocol = GS2.Core.Protocol;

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
