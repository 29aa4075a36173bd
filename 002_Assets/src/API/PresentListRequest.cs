/*
 * Sets the endpoint to present_list, and ToHash returns a new empty dictionary, so no parameters
 * are added.
 */
namespace API
{
	using System.Collections.Generic;

	public class PresentListRequest : Request
	{
		public PresentListRequest()
		{
			Endpoint = "present_list";
		}

		public override Dictionary<string, object> ToHash()
		{
			var hash = new Dictionary<string, object>();
			return hash;
		}
	}
}
