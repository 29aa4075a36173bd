using System.Collections.Generic;

using MsgPack;
using Untyped = GS2.Untyped;
using GS2.Client.Version.Version20150401;
using Protocol = GS2.Core.Protocol;

namespace API
{
	public class FetchSimpleMessageParagraphRequest:Request
	{
		public FetchSimpleMessageParagraphRequest()
		{
			Endpoint = "fetch_simple_message_paragraph";
		}
		public int ScenarioId { get; set; }
		public override Dictionary<string, object> ToHash()
		{
			var result = new Dictionary<string, object>();
			result.Add("a", ScenarioId);
			return result;
		}
	}
}
