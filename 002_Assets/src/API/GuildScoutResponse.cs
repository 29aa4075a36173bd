/*
 * Reads the guild_scout reply, unboxing key "a" as the boolean Result after the base class parses.
 */
using System.Collections.Generic;

namespace API {
	public class GuildScoutResponse : Response {
		public GuildScoutResponse() {
		}
		public bool Result { get; private set; }
		
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			this.Result = (bool)hash["a"];
		}
	}
}
