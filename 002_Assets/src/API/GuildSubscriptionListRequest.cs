/*
 * Targets guild_subscription_list with no parameters; ToHash returns a new empty dictionary each
 * time.
 */
using System.Collections.Generic;

namespace API {
	public class GuildSubscriptionListRequest : Request {
		public GuildSubscriptionListRequest() {
			this.Endpoint = "guild_subscription_list";
		}
		
		
		public override Dictionary<string, object> ToHash() 
		{
			Dictionary<string, object> hash = new Dictionary<string, object>();
			return hash;
		}
	}
}
