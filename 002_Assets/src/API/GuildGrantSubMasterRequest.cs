/*
 * Builds the guild_grant_sub_master call, sending the Grant flag under a and UserId under b; an
 * unset Grant is sent as false.
 */
using System.Collections.Generic;

namespace API
{
	public class GuildGrantSubMasterRequest : Request
	{
		public GuildGrantSubMasterRequest()
		{
			Endpoint = "guild_grant_sub_master";
		}

		public bool Grant { get; set; }
		public string UserId { get; set; }

		public override Dictionary<string, object> ToHash()
		{
			Dictionary<string, object> hash = new Dictionary<string, object>();
			hash.Add("a", (bool)Grant);
			hash.Add("b", (string)UserId);
			return hash;
		}
	}
}
