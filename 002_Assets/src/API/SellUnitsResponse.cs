/*
 * Reads a sale result: an optional medal reward under "a", the sold ids under "b", the price under
 * "c", the updates under "d" and optional regalia changes under "e". MedalReward and
 * UpdateRegalias stay null when their keys are absent.
 */
using System.Collections.Generic;

namespace API
{
	public class SellUnitsResponse : Response
	{
		public PresentResponse MedalReward { get; private set; }

		public List<object> SellUnitIds { get; private set; }

		public int SellingPrice { get; private set; }

		public List<RegaliaResponse> UpdateRegalias { get; private set; }

		public List<UpdateInfoResponse> Updates { get; private set; }

		public SellUnitsResponse ()
		{
		}

		public override void FromHash (Dictionary<string,object> hash)
		{
			base.FromHash (hash);

			if (hash.ContainsKey ("a")) {
				MedalReward = new PresentResponse ();
				MedalReward.FromHash ((Dictionary<string,object>)hash["a"]);
			}

			// SellUnitIds keeps the raw list without converting its elements. SellingPrice must be
			// boxed as int.
			SellUnitIds = (List<object>)hash["b"];
			SellingPrice = (int)hash["c"];

			if (hash.ContainsKey ("e")) {
				UpdateRegalias = new List<RegaliaResponse> ();
				foreach (var updateRegalias in (List<object>)hash["e"]) {
					var t_updateRegalias = new RegaliaResponse ();
					t_updateRegalias.FromHash ((Dictionary<string,object>)updateRegalias);
					UpdateRegalias.Add (t_updateRegalias);
				}
			}

			Updates = new List<UpdateInfoResponse> ();
			// Key "d" is read after the optional "e" block but is still required. Fields are
			// handled in property order, not key order.
			foreach (var updates in (List<object>)hash["d"]) {
				var t_updates = new UpdateInfoResponse ();
				t_updates.FromHash ((Dictionary<string,object>)updates);
				Updates.Add (t_updates);
			}
		}
	}
}
