using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 図鑑(ユニット・モンスター)
/// 図鑑番号順の項目と、手に入れた(出会った)かどうか
/// </summary>
public class Album
{
	/// <summary>
	/// 図鑑の種類(値はサーバーの種類ID)
	/// </summary>
	public enum ContentType
	{
		Unit = 1,
		Monster = 2,
	}

	/// <summary>
	/// 図鑑の項目一つ
	/// </summary>
	public class AlbumContent
	{
		public AlbumContent(ContentType contentType, API.FilterDataResponse filterData, bool isUnlocked)
		{
			FilterData = filterData;
			IsUnlocked = isUnlocked;
			var unitType = contentType == ContentType.Monster ? UnitType.Monster : UnitType.Hero;
			var parameter = new Unit.Parameter();
			parameter.masterId = filterData.Id;
			AlbumUnit = new Unit(string.Format("album_{0}", filterData.Id), unitType, parameter);
		}

		/// <summary>マスターID</summary>
		public int Id
		{
			get { return FilterData.Id; }
		}

		/// <summary>図鑑番号</summary>
		public int AlbumIndex
		{
			get { return FilterData.AlbumIndex; }
		}

		/// <summary>手に入れた(出会った)か</summary>
		public bool IsUnlocked { get; private set; }

		/// <summary>絞り込みに使う情報</summary>
		public API.FilterDataResponse FilterData { get; private set; }

		/// <summary>詳細を出すためのユニット</summary>
		public Unit AlbumUnit { get; private set; }
	}

	public Album(ContentType contentType, API.UserAlbumResponse response)
	{
		Type = contentType;
		Contents = new List<AlbumContent>();
		if (response == null) {
			return;
		}
		var unlockedIds = new HashSet<int>(response.ContentIds.Select(id => System.Convert.ToInt32(id)));
		Contents = response.FilterDatas
			.OrderBy(filterData => filterData.AlbumIndex)
			.Select(filterData => new AlbumContent(contentType, filterData, unlockedIds.Contains(filterData.Id)))
			.ToList();
	}

	public ContentType Type { get; private set; }

	public List<AlbumContent> Contents { get; private set; }
}
