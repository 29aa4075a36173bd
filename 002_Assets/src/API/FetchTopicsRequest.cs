/*
 * Sends TopicMap under key a to fetch_topics. The map starts empty, and ToHash adds the same
 * dictionary instance rather than a copy.
 */
using System.Collections.Generic;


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
