/*
 * Turns each dictionary in the required list under key "a" into a GuildResponse, the same element
 * type the guild search reply uses.
 */
using System.Collections.Generic;

namespace API
{
	public class SearchRecommendedGuildsResponse : Response
	{
		public List<GuildResponse> Guilds { get; private set; }

		public SearchRecommendedGuildsResponse ()
		{
		}

		public override void FromHash (Dictionary<string,object> hash)
		{
			base.FromHash (hash);

			Guilds = new List<GuildResponse> ();
			// Elements are parsed in order. One bad element throws and stops the rest.
			foreach (var guilds in (List<object>)hash["a"]) {
				var t_guilds = new GuildResponse ();
				t_guilds.FromHash ((Dictionary<string,object>)guilds);
				Guilds.Add (t_guilds);
			}
		}
	}
}
