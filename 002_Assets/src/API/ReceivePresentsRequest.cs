/*
 * Builds the receive_presents payload. PresentIds starts as an empty list, and that same list
 * object is sent under "a".
 */
using System.Collections.Generic;

namespace API
{
	public class ReceivePresentsRequest : Request
	{
		public ReceivePresentsRequest()
		{
			Endpoint = "receive_presents";
			PresentIds = new List<object>();
		}

		public List<object> PresentIds { get; set; }

		public override Dictionary<string, object> ToHash()
		{
			var hash = new Dictionary<string, object>();
			hash.Add("a", PresentIds);
			return hash;
		}
	}
}
