/*
 * Turns the array under key "a" into GuildResponse objects in the order received.
 */
using System.Collections.Generic;

namespace API {
	public class GuildSubscriptionListForPlayerResponse : Response {
		public GuildSubscriptionListForPlayerResponse() {
		}
		public List<GuildResponse> Guilds { get; private set; }
		
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			// A new list replaces any earlier one, so calling FromHash again does not pile up
			// entries.
			this.Guilds = new List<GuildResponse>();
			foreach(var _item in (List<object>)hash["a"]) {
				var _guildResponse1 = new GuildResponse();
				_guildResponse1.FromHash((Dictionary<string,object>)_item);
				this.Guilds.Add(_guildResponse1);
			}
		}
	}
}
