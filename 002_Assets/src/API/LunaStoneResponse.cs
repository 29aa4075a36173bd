using System.Collections.Generic;

namespace API
{
	/// <summary>
	/// LunaStoneResponse
	/// </summary>
	public class LunaStoneResponse : Response
	{
		/// <summary>
		/// アセットパス
		/// </summary>
		public string AssetPath { get; private set; }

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
		/// ID
		/// </summary>
		public int Id { get; private set; }

		/// <summary>
		/// 識別子
		/// </summary>
		public string Identifier { get; private set; }

		/// <summary>
		/// 期間限定フラグ
		/// </summary>
		public bool Limited { get; private set; }

		/// <summary>
		/// 名前
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// 値段
		/// </summary>
		public int Price { get; private set; }

		/// <summary>
		/// 並び順
		/// </summary>
		public int SortOrder { get; private set; }

		/// <summary cref="Response.FromHash" />
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);

			// "j" and "i" are optional. When they are absent, AssetPath and Description stay null
			// on a new object. Every other key is required and throws if missing.
			if (hash.ContainsKey("j"))
			{
				this.AssetPath = (string)hash["j"];
			}
			this.BeginAt = (int)hash["f"];
			if (hash.ContainsKey("i"))
			{
				this.Description = (string)hash["i"];
			}
			this.EndAt = (int)hash["g"];
			this.Id = (int)hash["a"];
			this.Identifier = (string)hash["b"];
			// Limited must arrive as a boxed bool. A numeric 0 or 1 will not cast.
			this.Limited = (bool)hash["h"];
			this.Name = (string)hash["c"];
			this.Price = (int)hash["d"];
			this.SortOrder = (int)hash["e"];
		}
	}
}
