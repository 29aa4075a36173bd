/*
 * Parses the battle schedule: ExpiredAt under a is required, while the schedule list under b is
 * optional.
 */
using UnityEngine;
using System.Collections.Generic;

namespace API
{
	public class GuildBattleScheduleResponse : Response
	{
		public GuildBattleScheduleResponse() {}

		public int ExpiredAt { get; private set; }
		public List<GuildBattleJoinedShedulesResponse> Schedules { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);

			ExpiredAt = (int)(hash["a"]);

			// When b is absent Schedules stays null rather than empty, so callers must check for
			// null before iterating.
			if( hash.ContainsKey("b") )
			{
				Schedules = new List<GuildBattleJoinedShedulesResponse>();
				foreach( var tmp in (List<object>)(hash["b"]) )
				{
					GuildBattleJoinedShedulesResponse vv = new GuildBattleJoinedShedulesResponse();
					vv.FromHash((Dictionary<string, object>)tmp);
					Schedules.Add(vv);
				}
			}
		}
	}
}
