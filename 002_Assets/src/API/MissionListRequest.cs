/*
 * Builds the mission_list request, which carries no parameters.
 */
using System.Collections.Generic;

namespace API
{
	/// <summary>
	/// MissionListRequest
	/// </summary>
	public class MissionListRequest : Request
	{
		/// <summary cref="global::API.MissionListRequest" />
		public MissionListRequest()
		{
			this.Endpoint = "mission_list";
		}

		/// <summary cref="Request.ToHash" />
		public override Dictionary<string, object> ToHash()
		{
			// An empty dictionary, not null, is returned, so the request still produces a hash to
			// send.
			var ret = new Dictionary<string, object>();

			return ret;
		}
	}
}
