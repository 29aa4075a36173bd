/*
 * Parses one facility level row; EnhanceRate needs a boxed float, and IconId and Level need boxed
 * ints.
 */
using UnityEngine;
using System.Collections.Generic;

namespace API
{
	public class GuildFacilityMasterResponse : Response
	{
		public GuildFacilityMasterResponse() {}

		public float EnhanceRate { get; private set; }
		public int IconId { get; private set; }
		public int Level { get; private set; }
		public long TillNextLevel { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);

			EnhanceRate = (float)(hash["a"]);

			IconId = (int)(hash["b"]);

			Level = (int)(hash["c"]);

			// Parsing the text form accepts a boxed int or long alike, so 5 or 5L both give 5.
			TillNextLevel = long.Parse(hash["d"].ToString());
		}
	}
}
