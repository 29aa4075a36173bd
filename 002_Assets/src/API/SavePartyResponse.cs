/*
 * Converts each dictionary in the required list under key "a" into an UpdateInfoResponse, keeping
 * order.
 */
using System.Collections.Generic;

namespace API
{
	public class SavePartyResponse : Response
	{
		public List<UpdateInfoResponse> Updates { get; private set; }

		public SavePartyResponse ()
		{
		}

		public override void FromHash (Dictionary<string,object> hash)
		{
			base.FromHash (hash);

			Updates = new List<UpdateInfoResponse> ();
			// An empty list gives an empty Updates list. A non-dictionary element throws partway
			// through the loop.
			foreach (var updates in (List<object>)hash["a"]) {
				var t_updates = new UpdateInfoResponse ();
				t_updates.FromHash ((Dictionary<string,object>)updates);
				Updates.Add (t_updates);
			}
		}
	}
}
