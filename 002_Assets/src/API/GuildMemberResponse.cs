/*
 * Parses one guild member: a Degree from the nested hash under l, a LeaderUnit from the hash under
 * c, and plain values for the rest. Keys j and k are optional and leave the contribution amounts
 * at 0; every other key is required.
 */
using UnityEngine;
using System.Collections.Generic;

namespace API
{
	public class GuildMemberResponse : Response
	{
		public GuildMemberResponse() {}

		public int ContributionAmount { get; private set; }
		public DegreeResponse Degree { get; private set; }
		public long InvestmentAmount { get; private set; }
		public int JoinedAt { get; private set; }
		public UserUnitResponse LeaderUnit { get; private set; }
		public int LoggedAt { get; private set; }
		public string Name { get; private set; }
		public int Rank { get; private set; }
		public int RealmId { get; private set; }
		public int Role { get; private set; }
		public int TotalContributionAmount { get; private set; }
		public string UserId { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);

			if( hash.ContainsKey("j") )
				ContributionAmount = (int)(hash["j"]);

			// Degree and LeaderUnit are always new objects, each filled by its own FromHash.
			Degree = new DegreeResponse();
			Degree.FromHash((Dictionary<string, object>)(hash["l"]));

			// InvestmentAmount goes through ToString and long.Parse, so a boxed int 300 or a boxed
			// long 300 both give 300.
			InvestmentAmount = long.Parse(hash["a"].ToString());

			JoinedAt = (int)(hash["b"]);

			LeaderUnit = new UserUnitResponse();
			LeaderUnit.FromHash((Dictionary<string, object>)(hash["c"]));

			LoggedAt = (int)(hash["d"]);

			Name = (string)(hash["e"]);

			Rank = (int)(hash["f"]);

			RealmId = (int)(hash["g"]);

			Role = (int)(hash["h"]);

			if( hash.ContainsKey("k") )
				TotalContributionAmount = (int)(hash["k"]);

			UserId = (string)(hash["i"]);
		}
	}
}
