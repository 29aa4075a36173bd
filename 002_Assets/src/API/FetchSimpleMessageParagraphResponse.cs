/*
 * Parses the fetch_simple_message_paragraph reply, turning each dictionary in the list under key a
 * into a message paragraph, in the order the list gives them.
 */
using System.Collections.Generic;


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
