/*
 * Parses the scout candidate list under the required key a into PlayerDetailResponse entries, one
 * per element in list order; Players is always a new list.
 */
using UnityEngine;
using System.Collections.Generic;

namespace API
{
	public class GuildScoutListResponse : Response
	{
		public GuildScoutListResponse() {}

		public List<PlayerDetailResponse> Players { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);

			Players = new List<PlayerDetailResponse>();
			foreach( var tmp in (List<object>)(hash["a"]) )
			{
				PlayerDetailResponse vv = new PlayerDetailResponse();
				vv.FromHash((Dictionary<string, object>)tmp);
				Players.Add(vv);
			}
		}
	}
}
