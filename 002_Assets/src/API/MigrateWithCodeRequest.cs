using System.Collections.Generic;

namespace API
{
	/// <summary>
	/// MigrateWithCodeRequest
	/// </summary>
	public class MigrateWithCodeRequest : Request
	{
		/// <summary cref="global::API.MigrateWithCodeRequest" />
		public MigrateWithCodeRequest()
		{
			this.Endpoint = "migrate_with_code";
		}

		/// <summary>
		/// クライアントID
		/// </summary>
		public string ClientId { get; set; }

		/// <summary>
		/// 引き継ぎコード
		/// </summary>
		public string Code { get; set; }

		/// <summary>
		/// デバイスID
		/// </summary>
		public string DeviceId { get; set; }

		/// <summary>
		/// デバイスタイプID
		/// </summary>
		public int DeviceTypeId { get; set; }

		/// <summary>
		/// ハッシュ済みパスワード
		/// </summary>
		public string HashedPassword { get; set; }

		/// <summary>
		/// プラットフォームID
		/// </summary>
		public string PlatformId { get; set; }

		/// <summary cref="Request.ToHash" />
		public override Dictionary<string, object> ToHash()
		{
			var ret = new Dictionary<string, object>();

			// All six keys are always sent, null strings included. Dictionary.Add throws on a
			// repeated key, so each letter must stay unique.
			ret.Add("a", this.ClientId);
			ret.Add("b", this.Code);
			ret.Add("c", this.DeviceId);
			// Boxed as int, so 0 is sent when DeviceTypeId was never set.
			ret.Add("d", this.DeviceTypeId);
			ret.Add("e", this.HashedPassword);
			ret.Add("f", this.PlatformId);

			return ret;
		}
	}
}
