/*
 * Builds the multi_unit_list request, sending the user ID list under key "a".
 */
using System.Collections.Generic;

namespace API
{
	/// <summary>
	/// マルチユニットリストリクエスト
	/// </summary>
	public class MultiUnitListRequest : Request
	{
		/// <summary cref="global::API.MultiUnitListRequest" />
		public MultiUnitListRequest()
		{
			this.Endpoint = "multi_unit_list";
			// UserIds starts as an empty list, so ToHash sends an empty list rather than null
			// unless a caller assigns null.
			this.UserIds = new List<object>();
		}

		/// <summary>
		/// ユーザーIDリスト
		/// </summary>
		public List<object> UserIds { get; set; }

		/// <summary cref="Request.ToHash" />
		public override Dictionary<string, object> ToHash()
		{
			var ret = new Dictionary<string, object>();

			// The list is placed into the hash by reference, so later changes to UserIds also show
			// in a hash that was already built.
			ret.Add("a", this.UserIds);

			return ret;
		}
	}
}
