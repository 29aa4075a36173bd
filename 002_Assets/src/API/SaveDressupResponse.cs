/*
 * Parses two required lists: key "a" into UserUnitResponse objects and key "b" into
 * UpdateInfoResponse objects. Each element is filled through its own FromHash.
 */
using System.Collections.Generic;

namespace API
{
	public class SaveDressupResponse : Response
	{
		public List<UserUnitResponse> UpdatedUnits { get; private set; }

		public List<UpdateInfoResponse> Updates { get; private set; }

		public SaveDressupResponse ()
		{
		}

		public override void FromHash (Dictionary<string,object> hash)
		{
			base.FromHash (hash);

			UpdatedUnits = new List<UserUnitResponse> ();
			// Each element must be a dictionary. A missing key, a non-list value or a
			// non-dictionary element throws here, and Updates then stays null.
			foreach (var updatedUnits in (List<object>)hash["a"]) {
				var t_updatedUnits = new UserUnitResponse ();
				t_updatedUnits.FromHash ((Dictionary<string,object>)updatedUnits);
				UpdatedUnits.Add (t_updatedUnits);
			}

			Updates = new List<UpdateInfoResponse> ();
			foreach (var updates in (List<object>)hash["b"]) {
				var t_updates = new UpdateInfoResponse ();
				t_updates.FromHash ((Dictionary<string,object>)updates);
				Updates.Add (t_updates);
			}
		}
	}
}
