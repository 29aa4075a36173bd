/*
 * Sends the chosen DegreeId under key "a" to save_player_degree. An unset value goes as 0.
 */
using System.Collections.Generic;

namespace API
{
	public class SavePlayerDegreeRequest : Request
	{
		public int DegreeId { get; set; }

		public SavePlayerDegreeRequest ()
		{
			Endpoint = "save_player_degree";
		}

		public override Dictionary<string, object> ToHash ()
		{
			var hash = new Dictionary<string, object> ();
			hash.Add ("a", DegreeId);

			return hash;
		}
	}
}
