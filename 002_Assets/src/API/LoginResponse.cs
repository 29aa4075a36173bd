/*
 * Decodes the login reply from a hash keyed by single letters into typed properties. FromHash
 * reads the list keys "b", "c", "e", "g" and "h" and builds one child response per element by
 * calling that child's own FromHash. It reads the string keys "d" and "f" directly, and parses the
 * nested user hash under "i" once. Every key read here is required: a missing key throws
 * KeyNotFoundException, and a value of another type throws InvalidCastException.
 */
using System.Collections.Generic;

namespace API
{
	/// <summary>
	/// LoginResponse
	/// </summary>
	public class LoginResponse : Response
	{
		/// <summary>
		/// エリア情報
		/// </summary>
		public List<UserAreaResponse> Areas { get; private set; }

		/// <summary>
		/// チャプター情報
		/// </summary>
		public List<UserChapterResponse> Chapters { get; private set; }

		/// <summary>
		/// 引き継ぎコード
		/// </summary>
		public string MigrationCode { get; private set; }

		/// <summary>
		/// 編成情報
		/// </summary>
		public List<PartyResponse> Parties { get; private set; }

		/// <summary>
		/// サーバーバージョン
		/// </summary>
		public string ServerVersion { get; private set; }

		/// <summary>
		/// ステージ情報
		/// </summary>
		public List<UserStageResponse> Stages { get; private set; }

		/// <summary>
		/// 所持ユニット情報
		/// </summary>
		public List<UserUnitResponse> Units { get; private set; }

		/// <summary>
		/// ユーザー情報
		/// </summary>
		public UserResponse User { get; private set; }

		/// <summary cref="Response.FromHash" />
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);

			// Each list is replaced with a fresh one before filling, so calling FromHash again on
			// the same object does not append to earlier results; an empty list under the key
			// leaves an empty list.
			this.Areas = new List<UserAreaResponse>();
			foreach (var v in (List<object>)hash["b"])
			{
				var res = new UserAreaResponse();
				res.FromHash((Dictionary<string, object>)v);
				this.Areas.Add(res);
			}

			this.Chapters = new List<UserChapterResponse>();
			foreach (var v in (List<object>)hash["c"])
			{
				var res = new UserChapterResponse();
				res.FromHash((Dictionary<string, object>)v);
				this.Chapters.Add(res);
			}

			this.MigrationCode = (string)hash["d"];

			this.Parties = new List<PartyResponse>();
			foreach (var v in (List<object>)hash["e"])
			{
				var res = new PartyResponse();
				res.FromHash((Dictionary<string, object>)v);
				this.Parties.Add(res);
			}

			this.ServerVersion = (string)hash["f"];

			this.Stages = new List<UserStageResponse>();
			foreach (var v in (List<object>)hash["g"])
			{
				var res = new UserStageResponse();
				res.FromHash((Dictionary<string, object>)v);
				this.Stages.Add(res);
			}

			this.Units = new List<UserUnitResponse>();
			foreach (var v in (List<object>)hash["h"])
			{
				var res = new UserUnitResponse();
				res.FromHash((Dictionary<string, object>)v);
				this.Units.Add(res);
			}

			// The user entry is a single nested hash, not a list, so it is parsed once into a new
			// UserResponse.
			this.User = new UserResponse();
			this.User.FromHash((Dictionary<string, object>)hash["i"]);
		}
	}
}
