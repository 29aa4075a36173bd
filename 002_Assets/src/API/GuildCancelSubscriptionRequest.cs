/*
 * Builds the guild_cancel_subscription call, sending Id under key a in a new dictionary; an unset
 * Id goes out as 0.
 */
using System.Collections.Generic;

namespace API
{
	public class GuildCancelSubscriptionRequest : Request
	{
		public GuildCancelSubscriptionRequest()
		{
			Endpoint = "guild_cancel_subscription";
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
