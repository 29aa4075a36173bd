using System.Collections.Generic;

using MsgPack;
using Untyped = GS2.Untyped;
using GS2.Client.Version.Version20150401;
using Protocol = GS2.Core.Protocol;

namespace API
{
	public class FollowTopicResponse:Response
	{
		public FollowTopicResponse()
		{
		}
		public bool Result { get; private set; }
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			Result = (bool)hash["a"];
		}
	}
}
