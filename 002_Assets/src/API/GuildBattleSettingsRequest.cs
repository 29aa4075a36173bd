/*
 * Names the guild_battle_settings endpoint; the request carries no parameters, so ToHash returns a
 * new empty dictionary.
 */
using System.Collections.Generic;

namespace API
{
	public class GuildBattleSettingsRequest : Request
	{
		public GuildBattleSettingsRequest()
		{
			Endpoint = "guild_battle_settings";
		}

		public override Dictionary<string, object> ToHash()
		{
			Dictionary<string, object> hash = new Dictionary<string, object>();
			return hash;
		}
	}
}
