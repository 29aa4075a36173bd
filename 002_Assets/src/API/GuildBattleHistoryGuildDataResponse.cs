/*
 * Reads one guild's side of a battle history entry; all seven keys a to g are required, and each
 * int cast is an unboxing that throws InvalidCastException unless the stored value is a boxed int.
 */
using UnityEngine;
using System.Collections.Generic;

namespace API
{
	public class GuildBattleHistoryGuildDataResponse : Response
	{
		public GuildBattleHistoryGuildDataResponse() {}

		public int Gp { get; private set; }
		public int Gr { get; private set; }
		public int GuildId { get; private set; }
		public string GuildName { get; private set; }
		public int RankId { get; private set; }
		public string RankName { get; private set; }
		public int UnitId { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);

			Gp = (int)(hash["a"]);

			Gr = (int)(hash["b"]);

			GuildId = (int)(hash["c"]);

			GuildName = (string)(hash["d"]);

			RankId = (int)(hash["e"]);

			RankName = (string)(hash["f"]);

			UnitId = (int)(hash["g"]);
		}
	}
}
