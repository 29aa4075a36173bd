/*
 * Parses the guild_subscription_without_auth reply into a guild and GuildJoinableAt.
 */
using System.Collections.Generic;

namespace API {
	public class GuildSubscriptionWithoutAuthResponse : Response {
		public GuildSubscriptionWithoutAuthResponse() {
		}
		public GuildResponse Guild { get; private set; }
		public int GuildJoinableAt { get; private set; }
		
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			// Unlike GuildStatusResponse, the guild under "a" is required here, and so is "b";
			// either one missing throws.
			this.Guild = new GuildResponse();
			this.Guild.FromHash((Dictionary<string,object>)hash["a"]);
			this.GuildJoinableAt = (int)hash["b"];
		}
	}
}
