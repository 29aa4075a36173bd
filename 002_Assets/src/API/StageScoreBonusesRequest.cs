/*
 * Sends StageId under key "a" to stage_score_bonuses. An unset StageId goes as 0.
 */
using System.Collections.Generic;

namespace API
{
	public class StageScoreBonusesRequest : Request
	{
		public int StageId { get; set; }

		public StageScoreBonusesRequest ()
		{
			Endpoint = "stage_score_bonuses";
		}

		public override Dictionary<string, object> ToHash ()
		{
			var hash = new Dictionary<string, object> ();
			hash.Add ("a", StageId);

			return hash;
		}
	}
}
