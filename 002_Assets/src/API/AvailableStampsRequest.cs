/*
 * Request for "available_stamps" that sends no parameters, so ToHash returns an empty dictionary.
 */
using System.Collections.Generic;

namespace API
{
	public class AvailableStampsRequest : Request
	{
		public AvailableStampsRequest()
		{
			base.Endpoint = "available_stamps";
		}

		public override Dictionary<string, object> ToHash()
		{
			return new Dictionary<string, object>();
		}
	}
}
