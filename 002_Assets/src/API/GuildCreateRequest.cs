/*
 * Builds the guild_create call, sending Name under a and RealmId under b in a new dictionary on
 * each ToHash call.
 */
using System.Collections.Generic;

namespace API
{
	public class GuildCreateRequest : Request
	{
		public GuildCreateRequest()
		{
			Endpoint = "guild_create";
		}

		public string Name { get; set; }
		public int RealmId { get; set; }

		public override Dictionary<string, object> ToHash()
		{
			Dictionary<string, object> hash = new Dictionary<string, object>();
			hash.Add("a", (string)Name);
			hash.Add("b", (int)RealmId);
			return hash;
		}
	}
}
