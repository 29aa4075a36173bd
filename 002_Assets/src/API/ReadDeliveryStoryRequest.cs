/*
 * Builds the read_delivery_story payload, sending the event id under "a" and the story id under
 * "b". Both are zero unless set.
 */
using System.Collections.Generic;

namespace API
{
	public class ReadDeliveryStoryRequest : Request
	{
		public ReadDeliveryStoryRequest() { Endpoint = "read_delivery_story"; }

		public int EventId { get; set; }
		public int StoryId { get; set; }

		public override Dictionary<string, object> ToHash()
		{
			var hash = new Dictionary<string, object>();
			hash.Add("a", EventId);
			hash.Add("b", StoryId);
			return hash;
		}
	}
}
