/*
 * Builds the mission_apply request, whose hash sends only the mission ID under key "a".
 */
using System.Collections.Generic;

namespace API
{
	/// <summary>
	/// MissionApplyRequest
	/// </summary>
	public class MissionApplyRequest : Request
	{
		/// <summary cref="global::API.MissionApplyRequest" />
		public MissionApplyRequest()
		{
			this.Endpoint = "mission_apply";
		}

		/// <summary>
		/// ミッションID
		/// </summary>
		public int MissionId { get; set; }

		/// <summary cref="Request.ToHash" />
		public override Dictionary<string, object> ToHash()
		{
			var ret = new Dictionary<string, object>();

			// The int is boxed as it is, and ToHash returns a new dictionary on every call.
			ret.Add("a", this.MissionId);

			return ret;
		}
	}
}
