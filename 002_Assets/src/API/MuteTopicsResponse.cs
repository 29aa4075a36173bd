using System.Collections.Generic;

namespace API
{
	/// <summary>
	/// MuteTopicsResponse
	/// </summary>
	public class MuteTopicsResponse : Response
	{
		/// <summary>
		/// 実行結果
		/// </summary>
		public bool Result { get; private set; }

		/// <summary cref="Response.FromHash" />
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);

			// Required, and the value must be a boxed bool.
			this.Result = (bool)hash["a"];
		}
	}
}
