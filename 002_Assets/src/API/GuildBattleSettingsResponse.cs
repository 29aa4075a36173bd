/*
 * Keeps the lists under a and b as raw List<object> without parsing their elements, so callers
 * must cast each element themselves.
 */
using UnityEngine;
using System.Collections.Generic;

namespace API
{
	public class GuildBattleSettingsResponse : Response
	{
		public GuildBattleSettingsResponse() {}

		public List<object> Phases { get; private set; }
		public List<object> WeekDays { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);

			Phases = (List<object>)(hash["a"]);

			WeekDays = (List<object>)(hash["b"]);
		}
	}
}
