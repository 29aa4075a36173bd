/*
 * Parses one weekly bonus master row with the same key layout as the successive-win bonus row.
 * Keys c and h are optional, leaving Id at 0 and Params null; a, b, d, e, f and g are required.
 * Params keeps the hash from h itself.
 */
using UnityEngine;
using System.Collections.Generic;

namespace API
{
	public class GuildBattleWeeklyBonusMasterDataResponse : Response
	{
		public GuildBattleWeeklyBonusMasterDataResponse() {}

		public int ChildMasterId { get; private set; }
		public int Count { get; private set; }
		public int Id { get; private set; }
		public int ItemId { get; private set; }
		public int ItemTypeId { get; private set; }
		public string Name { get; private set; }
		public Dictionary<string, object> Params { get; private set; }
		public string Type { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);

			ChildMasterId = (int)(hash["a"]);

			Count = (int)(hash["b"]);

			if( hash.ContainsKey("c") )
				Id = (int)(hash["c"]);

			ItemId = (int)(hash["d"]);

			ItemTypeId = (int)(hash["e"]);

			Name = (string)(hash["f"]);

			if( hash.ContainsKey("h") )
				Params = (Dictionary<string, object>)(hash["h"]);

			Type = (string)(hash["g"]);
		}
	}
}
