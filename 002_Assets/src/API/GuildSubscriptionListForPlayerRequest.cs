/*
 * Targets guild_subscription_list_for_player with no parameters; ToHash builds a new empty
 * dictionary on each call.
 */
using System.Collections.Generic;

namespace API {
	public class GuildSubscriptionListForPlayerRequest : Request {
		public GuildSubscriptionListForPlayerRequest() {
			this.Endpoint = "guild_subscription_list_for_player";
		}
		
		
		public override Dictionary<string, object> ToHash() 
		{
			Dictionary<string, object> hash = new Dictionary<string, object>();
			return hash;
		}
	}
}
