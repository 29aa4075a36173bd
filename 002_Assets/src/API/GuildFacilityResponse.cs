/*
 * Parses a guild facility: its CurrentPoint, its Id and an optional list of level rows under c,
 * each parsed into a GuildFacilityMasterResponse.
 */
using UnityEngine;
using System.Collections.Generic;

namespace API
{
	public class GuildFacilityResponse : Response
	{
		public GuildFacilityResponse() {}

		public long CurrentPoint { get; private set; }
		public int Id { get; private set; }
		public List<GuildFacilityMasterResponse> Masters { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);

			// Going through ToString lets a boxed int or a boxed long both become a long.
			CurrentPoint = long.Parse(hash["a"].ToString());

			Id = (int)(hash["b"]);

			// Masters stays null when c is absent.
			if( hash.ContainsKey("c") )
			{
				Masters = new List<GuildFacilityMasterResponse>();
				foreach( var tmp in (List<object>)(hash["c"]) )
				{
					GuildFacilityMasterResponse vv = new GuildFacilityMasterResponse();
					vv.FromHash((Dictionary<string, object>)tmp);
					Masters.Add(vv);
				}
			}
		}
	}
}
