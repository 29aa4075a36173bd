/*
 * Targets the guild_status endpoint; ToHash returns a new empty dictionary on every call, so no
 * parameters are sent.
 */
using System.Collections.Generic;

namespace API {
	public class GuildStatusRequest : Request {
		public GuildStatusRequest() {
			this.Endpoint = "guild_status";
		}
		
		
		public override Dictionary<string, object> ToHash() 
		{
			Dictionary<string, object> hash = new Dictionary<string, object>();
			return hash;
		}
	}
}
