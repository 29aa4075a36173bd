/*
 * Describes one subscription entry, an element of GuildSubscriptionListResponse: an integer Id
 * under "a" and a nested player record under "b".
 */
using System.Collections.Generic;

namespace API {
	public class GuildSubscriptionInformationResponse : Response {
		public GuildSubscriptionInformationResponse() {
		}
		public int Id { get; private set; }
		public PlayerInformationResponse Player { get; private set; }
		
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			this.Id = (int)hash["a"];
			// Key "b" is required, and its value must be a dictionary for this cast to succeed.
			this.Player = new PlayerInformationResponse();
			this.Player.FromHash((Dictionary<string,object>)hash["b"]);
		}
	}
}
