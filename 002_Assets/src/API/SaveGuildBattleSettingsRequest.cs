/*
 * Sends Phases under key "a" and WeekDays under key "b" to save_guild_battle_settings as untyped
 * lists.
 */
using System.Collections.Generic;

namespace API
{
	public class SaveGuildBattleSettingsRequest : Request
	{
		public List<object> Phases { get; set; }

		public List<object> WeekDays { get; set; }

		public SaveGuildBattleSettingsRequest ()
		{
			Endpoint = "save_guild_battle_settings";
			// Both lists start empty. Their elements go into the hash as given, with no conversion
			// here.
			Phases = new List<object> ();
			WeekDays = new List<object> ();
		}

		public override Dictionary<string, object> ToHash ()
		{
			var hash = new Dictionary<string, object> ();
			hash.Add ("a", Phases);
			hash.Add ("b", WeekDays);

			return hash;
		}
	}
}
