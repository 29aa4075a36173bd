/*
 * Parses a required art list from key "a" and an optional update list from key "b" into typed
 * response objects, keeping each list's order.
 */
using System.Collections.Generic;

namespace API
{
	public class SaveGuildArtsResponse : Response
	{
		public List<GuildArtResponse> ArtList { get; private set; }

		public List<UpdateInfoResponse> Updates { get; private set; }

		public SaveGuildArtsResponse ()
		{
		}

		public override void FromHash (Dictionary<string,object> hash)
		{
			base.FromHash (hash);

			ArtList = new List<GuildArtResponse> ();
			foreach (var artList in (List<object>)hash["a"]) {
				var t_artList = new GuildArtResponse ();
				t_artList.FromHash ((Dictionary<string,object>)artList);
				ArtList.Add (t_artList);
			}

			// Key "b" may be absent. Updates then stays null instead of becoming an empty list, so
			// readers must check for null before using it.
			if (hash.ContainsKey ("b")) {
				Updates = new List<UpdateInfoResponse> ();
				foreach (var updates in (List<object>)hash["b"]) {
					var t_updates = new UpdateInfoResponse ();
					t_updates.FromHash ((Dictionary<string,object>)updates);
					Updates.Add (t_updates);
				}
			}
		}
	}
}
