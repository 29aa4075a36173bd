using System.Collections.Generic;

namespace API
{
	/// <summary>
	/// MonsterMasterDataResponse
	/// </summary>
	public class MonsterMasterDataResponse : Response
	{
		/// <summary>
		/// 図鑑番号
		/// </summary>
		public int AlbumIndex { get; private set; }

		/// <summary>
		/// 敵アトリビュート
		/// </summary>
		public int AttributeId { get; private set; }

		/// <summary>
		/// 説明
		/// </summary>
		public string Description
		{
			get
			{
				// The value is not stored: each access performs a lookup keyed by Id, so it is
				// only meaningful after FromHash has set Id.
				return this.LoadFromMaster("masters/monster_description", this.Id);
			}
		}

		/// <summary>
		/// 敵ID
		/// </summary>
		public int Id { get; private set; }

		/// <summary>
		/// 敵の名前
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// 敵耐性
		/// </summary>
		public Dictionary<string, object> ResistAilmentRates { get; private set; }

		/// <summary>
		/// 大中小
		/// </summary>
		public int SizeTypeId { get; private set; }

		/// <summary>
		/// 技関連
		/// </summary>
		public List<object> UseEffectNames { get; private set; }

		/// <summary cref="Response.FromHash" />
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);

			this.AlbumIndex = (int)hash["a"];
			this.AttributeId = (int)hash["b"];
			this.Id = (int)hash["d"];
			this.Name = (string)hash["e"];
			// ResistAilmentRates and UseEffectNames are kept as the raw decoded objects. Their
			// element types are not checked here, so callers must cast entries themselves.
			this.ResistAilmentRates = (Dictionary<string, object>)hash["f"];
			this.SizeTypeId = (int)hash["g"];
			this.UseEffectNames = (List<object>)hash["h"];
		}
	}
}
