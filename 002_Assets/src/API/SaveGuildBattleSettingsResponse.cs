/*
 * Keeps the values under keys "a" and "b" as untyped lists, without converting their elements.
 */
using System.Collections.Generic;

namespace API
{
	public class SaveGuildBattleSettingsResponse : Response
	{
		public List<object> Phases { get; private set; }

		public List<object> WeekDays { get; private set; }

		public SaveGuildBattleSettingsResponse ()
		{
		}

		public override void FromHash (Dictionary<string,object> hash)
		{
			base.FromHash (hash);

			// Both keys are required, and each must hold a List<object> or the cast throws.
			Phases = (List<object>)hash["a"];
			WeekDays = (List<object>)hash["b"];
		}
	}
}
