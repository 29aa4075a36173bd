/*
 * Parses one friend entry: the integer HelpedAt from key a and player information from the nested
 * dictionary under key b, both required.
 */
using System.Collections.Generic;


namespace API
{
	public class FriendResponse:Response
	{
		public FriendResponse()
		{
		}
		public int HelpedAt { get; private set; }
		public PlayerInformationResponse PlayerInformation { get; private set; }
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			HelpedAt = (int)hash["a"];
			PlayerInformation = new PlayerInformationResponse();
			PlayerInformation.FromHash((Dictionary<string, object>)hash["b"]);
		}
	}
}
