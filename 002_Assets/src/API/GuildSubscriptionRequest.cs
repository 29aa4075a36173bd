/*
 * Sends a subscription request to guild_subscription, carrying only the target Id under key "a".
 */
using System.Collections.Generic;

namespace API {
	public class GuildSubscriptionRequest : Request {
		public GuildSubscriptionRequest() {
			this.Endpoint = "guild_subscription";
		}
		
		public int Id { get; set; }
		
		public override Dictionary<string, object> ToHash() 
		{
			Dictionary<string, object> hash = new Dictionary<string, object>();
			hash.Add("a", this.Id);
			return hash;
		}
	}
}
