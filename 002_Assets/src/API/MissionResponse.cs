using System.Collections.Generic;

namespace API
{
	/// <summary>
	/// MissionResponse
	/// </summary>
	public class MissionResponse : Response
	{
		/// <summary>
		/// 開始時間
		/// </summary>
		public int BeginAt { get; private set; }

		/// <summary>
		/// 基礎マスタID
		/// </summary>
		public int Border { get; private set; }

		/// <summary>
		/// 子基礎マスタID
		/// </summary>
		public int ChildMasterId { get; private set; }

		/// <summary>
		/// 達成数
		/// </summary>
		public int Count { get; private set; }

		/// <summary>
		/// 説明
		/// </summary>
		public string Description
		{
			get
			{
				// The value is not stored: each access looks it up by Id, so it only matches "g"
				// after FromHash has run. Before that, Id is 0.
				return this.LoadFromMaster("masters/mission_description", this.Id);
			}
		}

		/// <summary>
		/// 終了時間
		/// </summary>
		public int EndAt { get; private set; }

		/// <summary>
		/// ミッションID
		/// </summary>
		public int Id { get; private set; }

		/// <summary>
		/// 期間限定フラグ
		/// </summary>
		public bool IsLimited { get; private set; }

		/// <summary>
		/// 新しいフラグ
		/// </summary>
		public bool IsNew { get; private set; }

		/// <summary>
		/// ユニット固有のミッションフラグ
		/// </summary>
		public bool IsUnitMission { get; private set; }

		/// <summary>
		/// 報酬数
		/// </summary>
		public int ItemCount { get; private set; }

		/// <summary>
		/// 報酬ID
		/// </summary>
		public int ItemId { get; private set; }

		/// <summary>
		/// 報酬名前
		/// </summary>
		public string ItemName { get; private set; }

		/// <summary>
		/// 報酬追加情報
		/// </summary>
		public Dictionary<string, object> ItemParams { get; private set; }

		/// <summary>
		/// 報酬タイプID
		/// </summary>
		public int ItemTypeId { get; private set; }

		/// <summary>
		/// ミッション種類
		/// </summary>
		public int MissionType { get; private set; }

		/// <summary>
		/// 残り時間
		/// </summary>
		public string RemainTime { get; private set; }

		/// <summary>
		/// 並び順
		/// </summary>
		public int SortOrder { get; private set; }

		/// <summary cref="Response.FromHash" />
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);

			// Keys "a", "f", "p", "q" and "r" are optional and keep their defaults when absent.
			// The times and MissionType stay 0, and ItemParams and RemainTime stay null.
			if (hash.ContainsKey("a"))
			{
				this.BeginAt = (int)hash["a"];
			}
			this.Border = (int)hash["b"];
			this.ChildMasterId = (int)hash["c"];
			this.Count = (int)hash["d"];
			if (hash.ContainsKey("f"))
			{
				this.EndAt = (int)hash["f"];
			}
			this.Id = (int)hash["g"];
			this.IsLimited = (bool)hash["h"];
			this.IsNew = (bool)hash["i"];
			this.IsUnitMission = (bool)hash["j"];
			this.ItemCount = (int)hash["k"];
			this.ItemId = (int)hash["l"];
			this.ItemName = (string)hash["m"];
			if (hash.ContainsKey("p"))
			{
				// The decoded map is kept as the same reference, so later changes to it show
				// through ItemParams.
				this.ItemParams = (Dictionary<string, object>)hash["p"];
			}
			this.ItemTypeId = (int)hash["n"];
			if (hash.ContainsKey("q"))
			{
				this.MissionType = (int)hash["q"];
			}
			if (hash.ContainsKey("r"))
			{
				this.RemainTime = (string)hash["r"];
			}
			// Statements here do not follow key order. Each read is independent, so their order
			// carries no meaning.
			this.SortOrder = (int)hash["o"];
		}
	}
}
