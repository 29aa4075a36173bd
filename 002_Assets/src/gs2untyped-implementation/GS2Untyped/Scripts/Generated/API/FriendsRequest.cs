using System.Collections.Generic;

using MsgPack;
using Untyped = GS2.Untyped;
using GS2.Client.Version.Version20150401;
using Protocol = GS2.Core.Protocol;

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
