using System.Collections.Generic;

using MsgPack;
using Untyped = GS2.Untyped;
using GS2.Client.Version.Version20150401;
using Protocol = GS2.Core.Protocol;

namespace API
{
	public class FetchTopicsRequest:Request
	{
		public FetchTopicsRequest()
		{
			Endpoint = "fetch_topics";
			TopicMap = new Dictionary<string, object>();
		}
		public Dictionary<string, object> TopicMap { get; set; }
		public override Dictionary<string, object> ToHash()
		{
			var result = new Dictionary<string, object>();
			result.Add("a", TopicMap);
			return result;
		}
	}
}
