/*
 * Request for "available_bg_music_items" with no parameters; ToHash returns a new empty dictionary
 * on each call.
 */
using System.Collections.Generic;

namespace API
{
	public class AvailableBgMusicItemsRequest : Request
	{
		public AvailableBgMusicItemsRequest()
		{
			base.Endpoint = "available_bg_music_items";
		}

		public override Dictionary<string, object> ToHash()
		{
			return new Dictionary<string, object>();
		}
	}
}
