/*
 * Parses a full guild record, the shape that the detail, create, invitation and battle field
 * replies nest. Facilities under a, RankName under m, Rating under n and the successive-win counts
 * under o and p are optional; the rest are required, so a missing key throws KeyNotFoundException.
 * The master is parsed from the nested hash under c into a GuildMemberResponse, which in turn
 * parses its own Degree and LeaderUnit.
 */
using UnityEngine;
using System.Collections.Generic;

namespace API
{
	public class GuildResponse : Response
	{
		public GuildResponse() {}

		public int CurrentSuccessiveWinCount { get; private set; }
		public List<GuildFacilityResponse> Facilities { get; private set; }
		public int Id { get; private set; }
		public GuildMemberResponse Master { get; private set; }
		public int MaxSuccessiveWinCount { get; private set; }
		public int MembersCount { get; private set; }
		public string Memo { get; private set; }
		public string Name { get; private set; }
		public int NameUpdatableAt { get; private set; }
		public bool NeedAuth { get; private set; }
		public int PlayStyle { get; private set; }
		public int Rank { get; private set; }
		public string RankName { get; private set; }
		public int Rating { get; private set; }
		public int RealmId { get; private set; }
		public bool Recruiting { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);

			// Optional ints left unset stay 0.
			if( hash.ContainsKey("o") )
				CurrentSuccessiveWinCount = (int)(hash["o"]);

			// Facilities stays null when a is absent; each element present becomes a
			// GuildFacilityResponse with its own optional level rows.
			if( hash.ContainsKey("a") )
			{
				Facilities = new List<GuildFacilityResponse>();
				foreach( var tmp in (List<object>)(hash["a"]) )
				{
					GuildFacilityResponse vv = new GuildFacilityResponse();
					vv.FromHash((Dictionary<string, object>)tmp);
					Facilities.Add(vv);
				}
			}

			Id = (int)(hash["b"]);

			Master = new GuildMemberResponse();
			Master.FromHash((Dictionary<string, object>)(hash["c"]));

			if( hash.ContainsKey("p") )
				MaxSuccessiveWinCount = (int)(hash["p"]);

			MembersCount = (int)(hash["d"]);

			Memo = (string)(hash["e"]);

			Name = (string)(hash["f"]);

			NameUpdatableAt = (int)(hash["l"]);

			NeedAuth = (bool)(hash["g"]);

			PlayStyle = (int)(hash["h"]);

			Rank = (int)(hash["i"]);

			if( hash.ContainsKey("m") )
				RankName = (string)(hash["m"]);

			if( hash.ContainsKey("n") )
				Rating = (int)(hash["n"]);

			RealmId = (int)(hash["j"]);

			Recruiting = (bool)(hash["k"]);
		}
	}
}
