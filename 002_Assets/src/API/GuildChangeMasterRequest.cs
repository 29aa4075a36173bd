/*
 * Builds the guild_change_master call with UserId under key a; an unset UserId is sent as a null
 * value.
 */
using System.Collections.Generic;

namespace API
{
	public class GuildChangeMasterRequest : Request
	{
		public GuildChangeMasterRequest()
		{
			Endpoint = "guild_change_master";
		}

		public string UserId { get; set; }

		public override Dictionary<string, object> ToHash()
		{
			Dictionary<string, object> hash = new Dictionary<string, object>();
			hash.Add("a", (string)UserId);
			return hash;
		}
	}
}
