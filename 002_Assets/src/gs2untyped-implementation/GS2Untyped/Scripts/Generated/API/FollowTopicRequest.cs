using System;
using System.Collections.Generic;

using MsgPack;
using Untyped = GS2.Untyped;
using GS2.Client.Version.Version20150401;
using Protocol = GS2.Core.Protocol;

namespace API
{
	public class FollowTopicRequest:Request
	{
		public FollowTopicRequest()
		{
			Endpoint = "follow_topic";
		}
		public int Index { get; set; }
		public int TopicId { get; set; }
		public override Dictionary<string, object> ToHash()
		{
			var result = new Dictionary<string, object>();
			result.Add("a", Index);
			result.Add("b", TopicId);
			return result;
		}
	}
}
