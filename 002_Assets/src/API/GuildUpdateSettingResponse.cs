/*
 * Reads the guild_update_setting reply: Result from "a" and NameUpdatableAt from "b"; both keys
 * are required.
 */
using System.Collections.Generic;

namespace API {
	public class GuildUpdateSettingResponse : Response {
		public GuildUpdateSettingResponse() {
		}
		public int NameUpdatableAt { get; private set; }
		public bool Result { get; private set; }
		
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			this.NameUpdatableAt = (int)hash["b"];
			this.Result = (bool)hash["a"];
		}
	}
}
