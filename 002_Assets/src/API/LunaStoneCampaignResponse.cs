using System.Collections.Generic;

namespace API
{
	/// <summary>
	/// LunaStoneCampaignResponse
	/// </summary>
	public class LunaStoneCampaignResponse : Response
	{
		/// <summary>
		/// 開始時間
		/// </summary>
		public int BeginAt { get; private set; }

		/// <summary>
		/// 説明
		/// </summary>
		public string Description { get; private set; }

		/// <summary>
		/// 終了時間
		/// </summary>
		public int EndAt { get; private set; }

		/// <summary>
		/// 名前
		/// </summary>
		public string Name { get; private set; }

		/// <summary cref="Response.FromHash" />
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);

			// Unboxing needs a boxed int exactly, so a long or double under "a" or "c" throws
			// InvalidCastException even when the number fits.
			this.BeginAt = (int)hash["a"];
			this.Description = (string)hash["b"];
			this.EndAt = (int)hash["c"];
			this.Name = (string)hash["d"];
		}
	}
}
