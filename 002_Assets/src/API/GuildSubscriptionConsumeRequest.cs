/*
 * Sends a decision on one guild subscription to guild_subscription_consume: Approval goes under
 * "a" and the subscription Id under "b", both added on every call.
 */
using System.Collections.Generic;

namespace API {
	public class GuildSubscriptionConsumeRequest : Request {
		public GuildSubscriptionConsumeRequest() {
			this.Endpoint = "guild_subscription_consume";
		}
		
		public bool Approval { get; set; }
		public int Id { get; set; }
		
		public override Dictionary<string, object> ToHash() 
		{
			Dictionary<string, object> hash = new Dictionary<string, object>();
			hash.Add("a", this.Approval);
			hash.Add("b", this.Id);
			return hash;
		}
	}
}
