/*
 * Builds the receive_assist_bonus payload, which carries no fields, so ToHash returns a new empty
 * dictionary.
 */
using System.Collections.Generic;

namespace API
{
	public class ReceiveAssistBonusRequest : Request
	{
		public ReceiveAssistBonusRequest() { Endpoint = "receive_assist_bonus"; }

		public override Dictionary<string, object> ToHash()
		{
			var hash = new Dictionary<string, object>();
			return hash;
		}
	}
}
