/*
 * Unpacks one ranking row for a player: name, points, rank, level, realm and leader unit, plus a
 * nested degree parsed through its own FromHash.
 */
using System.Collections.Generic;

namespace API
{
	public class RankingResponse : Response
	{
		public RankingResponse() : base() { }

		public DegreeResponse Degree { get; private set; }
		public int LeaderUnitMasterId { get; private set; }
		public int Level { get; private set; }
		public string Name { get; private set; }
		public int Point { get; private set; }
		public int Rank { get; private set; }
		public int RealmId { get; private set; }
		public string UserId { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			Degree = new DegreeResponse();
			// All eight keys are required. "i" must hold a dictionary, and the numeric keys must
			// hold boxed ints.
			Degree.FromHash((Dictionary<string, object>)hash["i"]);
			LeaderUnitMasterId = (int)hash["f"];
			Level = (int)hash["g"];
			Name = (string)hash["b"];
			Point = (int)hash["c"];
			Rank = (int)hash["d"];
			RealmId = (int)hash["h"];
			UserId = (string)hash["e"];
		}
	}
}
