/*
 * Request for the "album_infos" endpoint that sends no parameters, so ToHash returns a fresh empty
 * dictionary.
 */
using System.Collections.Generic;

namespace API
{
	public class AlbumInfosRequest : Request
	{
		public AlbumInfosRequest()
		{
			base.Endpoint = "album_infos";
		}

		public override Dictionary<string, object> ToHash()
		{
			return new Dictionary<string, object>();
		}
	}
}
