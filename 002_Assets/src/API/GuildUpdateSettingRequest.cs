/*
 * Sends guild settings to guild_update_setting. All five properties are written under keys "a" to
 * "e" in declaration order.
 */
using System.Collections.Generic;

namespace API {
	public class GuildUpdateSettingRequest : Request {
		public GuildUpdateSettingRequest() {
			this.Endpoint = "guild_update_setting";
		}
		
		public string Memo { get; set; }
		public string Name { get; set; }
		public bool NeedAuth { get; set; }
		public int PlayStyle { get; set; }
		public bool Recruiting { get; set; }
		
		public override Dictionary<string, object> ToHash() 
		{
			Dictionary<string, object> hash = new Dictionary<string, object>();
			// Memo and Name are added even when they are null, so the key is present with a null
			// value rather than left out.
			hash.Add("a", this.Memo);
			hash.Add("b", this.Name);
			hash.Add("c", this.NeedAuth);
			hash.Add("d", this.PlayStyle);
			hash.Add("e", this.Recruiting);
			return hash;
		}
	}
}
