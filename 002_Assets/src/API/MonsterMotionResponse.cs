using System.Collections.Generic;

namespace API
{
	/// <summary>
	/// MonsterMotionResponse
	/// </summary>
	public class MonsterMotionResponse : Response
	{
		/// <summary>
		/// 攻撃範囲
		/// </summary>
		public int AtkRange { get; private set; }

		/// <summary>
		/// 攻撃倍率マル
		/// </summary>
		public List<object> AtkRates { get; private set; }

		/// <summary>
		/// リーチ
		/// </summary>
		public int AtkReach { get; private set; }

		/// <summary>
		/// ステータス変化
		/// </summary>
		public List<object> BaseParamMap { get; private set; }

		/// <summary>
		/// ID
		/// </summary>
		public int Id { get; private set; }

		/// <summary>
		/// モーションID
		/// </summary>
		public string MotionId { get; private set; }

		/// <summary>
		/// 名前
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// 対象者
		/// </summary>
		public int TargetId { get; private set; }

		/// <summary cref="Response.FromHash" />
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);

			this.AtkRange = (int)hash["a"];
			// AtkRates and BaseParamMap stay untyped lists. Element types are not checked here and
			// are left to the reader.
			this.AtkRates = (List<object>)hash["b"];
			this.AtkReach = (int)hash["c"];
			this.BaseParamMap = (List<object>)hash["d"];
			this.Id = (int)hash["e"];
			this.MotionId = (string)hash["f"];
			// Name comes from "h" and TargetId from "g". The letters do not follow property order,
			// so keep this mapping when reordering lines.
			this.Name = (string)hash["h"];
			this.TargetId = (int)hash["g"];
		}
	}
}
