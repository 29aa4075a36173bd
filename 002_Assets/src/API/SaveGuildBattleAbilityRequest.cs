/*
 * Sends one ability Id under key "a" to save_guild_battle_ability. An unset Id goes as 0.
 */
using System.Collections.Generic;

namespace API
{
	public class SaveGuildBattleAbilityRequest : Request
	{
		public int Id { get; set; }

		public SaveGuildBattleAbilityRequest ()
		{
			Endpoint = "save_guild_battle_ability";
		}

		public override Dictionary<string, object> ToHash ()
		{
			var hash = new Dictionary<string, object> ();
			hash.Add ("a", Id);

			return hash;
		}
	}
}
