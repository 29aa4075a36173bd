/*
 * Decodes the mission list reply: each element of the list under key "a" becomes a MissionResponse
 * parsed by its own FromHash.
 */
using System.Collections.Generic;

namespace API
{
	/// <summary>
	/// MissionListResponse
	/// </summary>
	public class MissionListResponse : Response
	{
		/// <summary>
		/// ミッション情報
		/// </summary>
		public List<MissionResponse> Missions { get; private set; }

		/// <summary cref="Response.FromHash" />
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);

			// A new list on each call keeps repeated parsing from appending to earlier results.
			this.Missions = new List<MissionResponse>();
			foreach (var v in (List<object>)hash["a"])
			{
				var res = new MissionResponse();
				res.FromHash((Dictionary<string, object>)v);
				this.Missions.Add(res);
			}
		}
	}
}
