/*
 * Calls follow_topic with Index under key a and TopicId under key b, both sent as ints that
 * default to 0.
 */
using System;
using System.Collections.Generic;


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
