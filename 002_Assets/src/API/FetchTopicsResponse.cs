/*
 * Parses the fetch_topics reply by turning each dictionary in the list under key a into a topic,
 * rebuilding Topics on every call.
 */
using System.Collections.Generic;


namespace API
{
	public class FetchTopicsResponse:Response
	{
		public FetchTopicsResponse()
		{
		}
		public List<TopicResponse> Topics { get; private set; }
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			Topics = new List<TopicResponse>();
			foreach (var topic in (List<object>)hash["a"])
			{
				var instance = new TopicResponse();
				instance.FromHash((Dictionary<string, object>)topic);
				Topics.Add(instance);
			}
		}
	}
}
