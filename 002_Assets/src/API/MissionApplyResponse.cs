using System.Collections.Generic;

namespace API
{
	/// <summary>
	/// MissionApplyResponse
	/// </summary>
	public class MissionApplyResponse : Response
	{
		/// <summary>
		/// 結果
		/// </summary>
		public bool Result { get; private set; }

		/// <summary cref="Response.FromHash" />
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);

			// Required, and the value must be a boxed bool, not a number.
			this.Result = (bool)hash["a"];
		}
	}
}
