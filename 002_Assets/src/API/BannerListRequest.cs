/*
 * Request for "banner_list" with no parameters; ToHash returns a new empty dictionary on each
 * call.
 */
using System.Collections.Generic;

namespace API
{
	public class BannerListRequest : Request
	{
		public BannerListRequest()
		{
			base.Endpoint = "banner_list";
		}

		public override Dictionary<string, object> ToHash()
		{
			return new Dictionary<string, object>();
		}
	}
}
