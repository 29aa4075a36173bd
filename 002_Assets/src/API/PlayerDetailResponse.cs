/*
 * Reads five relationship flags and a nested player information block from a response dictionary.
 */
namespace API
{
	using System.Collections.Generic;

	public class PlayerDetailResponse : Response
	{
		public PlayerDetailResponse()
		{
		}

		public bool IsApplicant { get; private set; }
		public bool IsApplied { get; private set; }
		public bool IsFriend { get; private set; }
		public bool IsScouted { get; private set; }
		public bool IsWaitingScout { get; private set; }
		public PlayerInformationResponse PlayerInformation { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			IsApplicant = (bool)hash["a"];
			IsApplied = (bool)hash["b"];
			IsFriend = (bool)hash["c"];
			// The flags use keys a, b, c, e and f. Key d is left out among them because it holds
			// the nested player information dictionary parsed below.
			IsScouted = (bool)hash["e"];
			IsWaitingScout = (bool)hash["f"];
			PlayerInformation = new PlayerInformationResponse();
			PlayerInformation.FromHash((Dictionary<string, object>)hash["d"]);
		}
	}
}
