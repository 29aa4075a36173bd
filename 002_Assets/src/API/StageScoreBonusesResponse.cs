/*
 * Turns each dictionary in the required list under key "a" into a ScoreAchievementBonusResponse,
 * keeping order.
 */
using System.Collections.Generic;

namespace API
{
	public class StageScoreBonusesResponse : Response
	{
		public List<ScoreAchievementBonusResponse> Bonuses { get; private set; }

		public StageScoreBonusesResponse ()
		{
		}

		public override void FromHash (Dictionary<string,object> hash)
		{
			base.FromHash (hash);

			Bonuses = new List<ScoreAchievementBonusResponse> ();
			// An empty list gives an empty Bonuses list. A non-dictionary element throws partway
			// through the loop.
			foreach (var bonuses in (List<object>)hash["a"]) {
				var t_bonuses = new ScoreAchievementBonusResponse ();
				t_bonuses.FromHash ((Dictionary<string,object>)bonuses);
				Bonuses.Add (t_bonuses);
			}
		}
	}
}
