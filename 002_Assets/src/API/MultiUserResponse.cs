/*
 * Decodes one multi-player user: an optional degree, guild and realm ID, the required list of
 * units under key "a", and the user ID string under key "b".
 */
using System.Collections.Generic;

namespace API
{
	/// <summary>
	/// マルチユーザー
	/// </summary>
	public class MultiUserResponse : Response
	{
		/// <summary>
		/// 称号
		/// </summary>
		public DegreeResponse Degree { get; private set; }

		/// <summary>
		/// 所属ギルド
		/// </summary>
		public GuildResponse Guild { get; private set; }

		/// <summary>
		/// 土俵レルムID
		/// </summary>
		public int RealmId { get; private set; }

		/// <summary>
		/// ユニットリスト
		/// </summary>
		public List<UserUnitResponse> Units { get; private set; }

		/// <summary>
		/// ユーザーID
		/// </summary>
		public string UserId { get; private set; }

		/// <summary cref="Response.FromHash" />
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);

			// Degree and guild are each built only when their key is present; otherwise the
			// properties keep their previous value, which is null on a new object.
			if (hash.ContainsKey("e"))
			{
				this.Degree = new DegreeResponse();
				this.Degree.FromHash((Dictionary<string, object>)hash["e"]);
			}
			if (hash.ContainsKey("c"))
			{
				this.Guild = new GuildResponse();
				this.Guild.FromHash((Dictionary<string, object>)hash["c"]);
			}
			// RealmId stays 0 when key "d" is absent, so a reply carrying 0 looks the same as one
			// without the key.
			if (hash.ContainsKey("d"))
			{
				this.RealmId = (int)hash["d"];
			}

			this.Units = new List<UserUnitResponse>();
			foreach (var v in (List<object>)hash["a"])
			{
				var res = new UserUnitResponse();
				res.FromHash((Dictionary<string, object>)v);
				this.Units.Add(res);
			}

			this.UserId = (string)hash["b"];
		}
	}
}
