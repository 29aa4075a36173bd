/*
 * Posts a stamp to a topic: ToHash sends LastMessageId, StampId and TopicId under keys a, b and c,
 * with the two integers boxed.
 */
namespace API
{
	using System.Collections.Generic;

	public class PostStampRequest : Request
	{
		public PostStampRequest()
		{
			Endpoint = "post_stamp";
		}

		public string LastMessageId { get; set; }
		public int StampId { get; set; }
		public int TopicId { get; set; }

		public override Dictionary<string, object> ToHash()
		{
			var hash = new Dictionary<string, object>();
			hash.Add("a", LastMessageId);
			hash.Add("b", StampId);
			hash.Add("c", TopicId);
			return hash;
		}
	}
}
