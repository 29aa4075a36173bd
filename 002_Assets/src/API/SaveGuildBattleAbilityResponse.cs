/*
 * Builds a list of UserGuildBattleAbilityResponse objects from the dictionaries in the required
 * list under key "a", in list order.
 */
using System.Collections.Generic;

namespace API
{
	public class SaveGuildBattleAbilityResponse : Response
	{
		public List<UserGuildBattleAbilityResponse> UserGuildBattleAbilities { get; private set; }

		public SaveGuildBattleAbilityResponse ()
		{
		}

		public override void FromHash (Dictionary<string,object> hash)
		{
			base.FromHash (hash);

			UserGuildBattleAbilities = new List<UserGuildBattleAbilityResponse> ();
			// The list is assigned before the loop, so an element that is not a dictionary throws
			// and leaves the list partly filled.
			foreach (var userGuildBattleAbilities in (List<object>)hash["a"]) {
				var t_userGuildBattleAbilities = new UserGuildBattleAbilityResponse ();
				t_userGuildBattleAbilities.FromHash ((Dictionary<string,object>)userGuildBattleAbilities);
				UserGuildBattleAbilities.Add (t_userGuildBattleAbilities);
			}
		}
	}
}
