using System.Collections.Generic;

namespace API
{
	/// <summary>
	/// MinMaxGaugeResponse
	/// </summary>
	public class MinMaxGaugeResponse : Response
	{
		/// <summary>
		/// ゲージの最大値
		/// </summary>
		public float MaxValue { get; private set; }

		/// <summary>
		/// ゲージの最小値
		/// </summary>
		public float MinValue { get; private set; }

		/// <summary cref="Response.FromHash" />
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);

			// Values must be boxed floats. A double or int from the decoder makes this unboxing
			// cast throw.
			this.MaxValue = (float)hash["a"];
			this.MinValue = (float)hash["b"];
		}
	}
}
