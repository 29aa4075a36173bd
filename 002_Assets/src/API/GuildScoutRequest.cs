/*
 * Builds the body for the guild_scout endpoint, sending the Number property under the single key
 * "a".
 */
using System.Collections.Generic;

namespace API {
	public class GuildScoutRequest : Request {
		public GuildScoutRequest() {
			this.Endpoint = "guild_scout";
		}
		
		public int Number { get; set; }
		
		public override Dictionary<string, object> ToHash() 
		{
			Dictionary<string, object> hash = new Dictionary<string, object>();
			hash.Add("a", this.Number);
			return hash;
		}
	}
}
