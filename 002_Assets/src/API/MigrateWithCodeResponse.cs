using System.Collections.Generic;

namespace API
{
	/// <summary>
	/// MigrateWithCodeResponse
	/// </summary>
	public class MigrateWithCodeResponse : Response
	{
		/// <summary>
		/// クライアントID
		/// </summary>
		public string ClientId { get; private set; }

		/// <summary>
		/// シークレット
		/// </summary>
		public string Secret { get; private set; }

		/// <summary cref="Response.FromHash" />
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);

			// Both keys are required. A null value yields a null string rather than an error.
			this.ClientId = (string)hash["a"];
			this.Secret = (string)hash["b"];
		}
	}
}
