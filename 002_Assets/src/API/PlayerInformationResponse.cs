/*
 * Parses a player's profile from a response dictionary in two groups. The degree, guild fields and
 * helper unit are optional and are read only when their keys exist. The id, leader unit, login
 * time, message, name, number, play style, rank and realm are required.
 */
namespace API
{
	using System.Collections.Generic;

	public class PlayerInformationResponse : Response
	{
		public PlayerInformationResponse()
		{
		}

		public DegreeResponse Degree { get; private set; }
		public int GuildId { get; private set; }
		public int GuildJoinedAt { get; private set; }
		public string GuildName { get; private set; }
		public int GuildRank { get; private set; }
		public string GuildRankName { get; private set; }
		public UserUnitResponse HelperUnit { get; private set; }
		public string Id { get; private set; }
		public UserUnitResponse LeaderUnit { get; private set; }
		public int LoggedAt { get; private set; }
		public string Message { get; private set; }
		public string Name { get; private set; }
		public string Number { get; private set; }
		public int PlayStyle { get; private set; }
		public int Rank { get; private set; }
		public int RealmId { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			// Without key o, Degree stays null, so any code that reads Degree must allow for a
			// player who has none.
			if (hash.ContainsKey("o"))
			{
				Degree = new DegreeResponse();
				Degree.FromHash((Dictionary<string, object>)hash["o"]);
			}
			// Each guild field is checked on its own, so a response may carry some of keys a, b,
			// c, d and p and not others. Missing integers stay 0 and missing strings stay null.
			if (hash.ContainsKey("a"))
			{
				GuildId = (int)hash["a"];
			}
			if (hash.ContainsKey("b"))
			{
				GuildJoinedAt = (int)hash["b"];
			}
			if (hash.ContainsKey("c"))
			{
				GuildName = (string)hash["c"];
			}
			if (hash.ContainsKey("d"))
			{
				GuildRank = (int)hash["d"];
			}
			if (hash.ContainsKey("p"))
			{
				GuildRankName = (string)hash["p"];
			}
			if (hash.ContainsKey("n"))
			{
				HelperUnit = new UserUnitResponse();
				HelperUnit.FromHash((Dictionary<string, object>)hash["n"]);
			}
			// From here on, every key is required. A missing key throws KeyNotFoundException and
			// leaves the properties read so far already set on this object.
			Id = (string)hash["e"];
			LeaderUnit = new UserUnitResponse();
			LeaderUnit.FromHash((Dictionary<string, object>)hash["f"]);
			LoggedAt = (int)hash["g"];
			Message = (string)hash["h"];
			Name = (string)hash["i"];
			Number = (string)hash["j"];
			PlayStyle = (int)hash["k"];
			Rank = (int)hash["l"];
			RealmId = (int)hash["m"];
		}
	}
}
