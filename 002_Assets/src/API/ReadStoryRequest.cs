/*
 * Builds the read_story payload, which holds only the story id under key "a"; the id is zero
 * unless set.
 */
using System.Collections.Generic;

namespace API
{
	public class ReadStoryRequest : Request
	{
		public ReadStoryRequest() { Endpoint = "read_story"; }

		public int StoryId { get; set; }

		public override Dictionary<string, object> ToHash()
		{
			var hash = new Dictionary<string, object>();
			hash.Add("a", StoryId);
			return hash;
		}
	}
}
