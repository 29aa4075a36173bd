/*
 * Builds the guild_members call with the guild Id under key a; each ToHash call builds a new
 * dictionary.
 */
using System.Collections.Generic;

namespace API
{
	public class GuildMembersRequest : Request
	{
		public GuildMembersRequest()
		{
			Endpoint = "guild_members";
		}

		public int Id { get; set; }

		public override Dictionary<string, object> ToHash()
		{
			Dictionary<string, object> hash = new Dictionary<string, object>();
			hash.Add("a", (int)Id);
			return hash;
		}
	}
}
