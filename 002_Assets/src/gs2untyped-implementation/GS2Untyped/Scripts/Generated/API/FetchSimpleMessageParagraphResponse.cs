using System.Collections.Generic;

using MsgPack;
using Untyped = GS2.Untyped;
using GS2.Client.Version.Version20150401;
using Protocol = GS2.Core.Protocol;

namespace API
{
	public class FetchSimpleMessageParagraphResponse:Response
	{
		public FetchSimpleMessageParagraphResponse()
		{
		}
		public List<SimpleMessageParagraphResponse> Messages { get; private set; }
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			Messages = new List<SimpleMessageParagraphResponse>();
			foreach (var message in (List<object>)hash["a"])
			{
				var instance = new SimpleMessageParagraphResponse();
				instance.FromHash((Dictionary<string, object>)message);
				Messages.Add(instance);
			}
		}
	}
}
