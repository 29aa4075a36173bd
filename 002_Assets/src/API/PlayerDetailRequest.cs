/*
 * Sends the player_detail request with the Id string under key a of a fresh dictionary. A null Id
 * is added as a null value.
 */
namespace API
{
	using System.Collections.Generic;

	public class PlayerDetailRequest : Request
	{
		public PlayerDetailRequest()
		{
			Endpoint = "player_detail";
		}

		public string Id { get; set; }

		public override Dictionary<string, object> ToHash()
		{
			var hash = new Dictionary<string, object>();
			hash.Add("a", Id);
			return hash;
		}
	}
}
