/*
 * Parses one friend application: the integer AppliedAt from key a and player information from the
 * nested dictionary under key b, both required.
 */
using System.Collections.Generic;


namespace API
{
	public class FriendApplicationResponse:Response
	{
		public FriendApplicationResponse()
		{
		}
		public int AppliedAt { get; private set; }
		public PlayerInformationResponse PlayerInformation { get; private set; }
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			AppliedAt = (int)hash["a"];
			PlayerInformation = new PlayerInformationResponse();
			PlayerInformation.FromHash((Dictionary<string, object>)hash["b"]);
		}
	}
}
