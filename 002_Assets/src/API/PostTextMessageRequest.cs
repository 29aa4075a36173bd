/*
 * Posts text to a topic: ToHash puts LastMessageId under key a, the Message text under key b and
 * TopicId under key c of a new dictionary.
 */
namespace API
{
	using System.Collections.Generic;

	public class PostTextMessageRequest : Request
	{
		public PostTextMessageRequest()
		{
			Endpoint = "post_text_message";
		}

		public string LastMessageId { get; set; }
		public string Message { get; set; }
		public int TopicId { get; set; }

		public override Dictionary<string, object> ToHash()
		{
			var hash = new Dictionary<string, object>();
			hash.Add("a", LastMessageId);
			hash.Add("b", Message);
			hash.Add("c", TopicId);
			return hash;
		}
	}
}
