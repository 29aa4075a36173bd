/*
 * Sends a list of mission ids to "apply_missions" under key "a".
 */
using System.Collections.Generic;

namespace API
{
	public class ApplyMissionsRequest : Request
	{
		public ApplyMissionsRequest()
		{
			base.Endpoint = "apply_missions";
			// Starts empty, so ToHash sends an empty list rather than null unless a caller assigns
			// null.
			this.MissionIds = new List<object>();
		}

		public List<object> MissionIds { get; set; }

		public override Dictionary<string, object> ToHash()
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("a", this.MissionIds);
			return dictionary;
		}
	}
}
