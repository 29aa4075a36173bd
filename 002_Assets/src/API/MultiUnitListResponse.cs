/*
 * Decodes the multi unit list reply: each hash in the list under key "a" becomes a
 * MultiUserResponse, which parses its own units and its optional degree and guild.
 */
using System.Collections.Generic;

namespace API
{
	/// <summary>
	/// マルチユニットリストレスポンス
	/// </summary>
	public class MultiUnitListResponse : Response
	{
		/// <summary>
		/// マルチユーザーリスト
		/// </summary>
		public List<MultiUserResponse> MultiUsers { get; private set; }

		/// <summary cref="Response.FromHash" />
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);

			// A fresh list is made on each call, and an empty source list leaves MultiUsers empty,
			// not null.
			this.MultiUsers = new List<MultiUserResponse>();
			foreach (var v in (List<object>)hash["a"])
			{
				var res = new MultiUserResponse();
				res.FromHash((Dictionary<string, object>)v);
				this.MultiUsers.Add(res);
			}
		}
	}
}
