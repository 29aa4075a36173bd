/*
 * Builds the body for guild_subscription_without_auth, carrying only the target Id under key "a",
 * just as GuildSubscriptionRequest does.
 */
using System.Collections.Generic;

namespace API {
	public class GuildSubscriptionWithoutAuthRequest : Request {
		public GuildSubscriptionWithoutAuthRequest() {
			this.Endpoint = "guild_subscription_without_auth";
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
