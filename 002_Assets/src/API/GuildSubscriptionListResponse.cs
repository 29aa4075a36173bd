/*
 * Turns the array under "a" into GuildSubscriptionInformationResponse objects, each of which
 * parses an Id and a nested player record.
 */
using System.Collections.Generic;

namespace API {
	public class GuildSubscriptionListResponse : Response {
		public GuildSubscriptionListResponse() {
		}
		public List<GuildSubscriptionInformationResponse> Subscriptions { get; private set; }
		
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			this.Subscriptions = new List<GuildSubscriptionInformationResponse>();
			// An empty array gives an empty, non-null Subscriptions list; a missing key throws
			// KeyNotFoundException, and a non-dictionary element throws on the cast.
			foreach(var _item in (List<object>)hash["a"]) {
				var _guildSubscriptionInformationResponse2 = new GuildSubscriptionInformationResponse();
				_guildSubscriptionInformationResponse2.FromHash((Dictionary<string,object>)_item);
				this.Subscriptions.Add(_guildSubscriptionInformationResponse2);
			}
		}
	}
}
