/*
 * Sets the endpoint to player_information and sends UserId as the only entry, under key a of the
 * returned dictionary.
 */
namespace API
{
	using System.Collections.Generic;

	public class PlayerInformationRequest : Request
	{
		public PlayerInformationRequest()
		{
			Endpoint = "player_information";
		}

		public string UserId { get; set; }

		public override Dictionary<string, object> ToHash()
		{
			var hash = new Dictionary<string, object>();
			hash.Add("a", UserId);
			return hash;
		}
	}
}
