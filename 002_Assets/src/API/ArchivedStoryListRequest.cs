/*
 * Request for "archived_story_list" with no parameters; each ToHash call returns a new empty
 * dictionary.
 */
using System.Collections.Generic;

namespace API
{
	public class ArchivedStoryListRequest : Request
	{
		public ArchivedStoryListRequest()
		{
			base.Endpoint = "archived_story_list";
		}

		public override Dictionary<string, object> ToHash()
		{
			return new Dictionary<string, object>();
		}
	}
}
