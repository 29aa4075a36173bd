/*
 * Parses each dictionary in the list under key a into a TopicMessageResponse, so Messages matches
 * the list's order and length.
 */
namespace API
{
	using System.Collections.Generic;

	public class PostStampResponse : Response
	{
		public PostStampResponse()
		{
		}

		public List<TopicMessageResponse> Messages { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			Messages = new List<TopicMessageResponse>();
			foreach (Dictionary<string, object> item in (List<object>)hash["a"])
			{
				var val = new TopicMessageResponse();
				val.FromHash(item);
				Messages.Add(val);
			}
		}
	}
}
