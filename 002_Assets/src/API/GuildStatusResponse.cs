/*
 * Parses the guild_status reply. The nested guild under "a" is optional, while "c" and "b" are
 * required and cast directly, so a missing one throws.
 */
using System.Collections.Generic;

namespace API {
	public class GuildStatusResponse : Response {
		public GuildStatusResponse() {
		}
		public GuildResponse Guild { get; private set; }
		public int GuildJoinableAt { get; private set; }
		public List<object> SubscriptionGuildIds { get; private set; }
		
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			// Guild stays null when "a" is absent, so callers must check it before use.
			if(hash.ContainsKey("a")) {
			this.Guild = new GuildResponse();
			this.Guild.FromHash((Dictionary<string,object>)hash["a"]);
			}
			this.GuildJoinableAt = (int)hash["c"];
			this.SubscriptionGuildIds = (List<object>)hash["b"];
		}
	}
}
