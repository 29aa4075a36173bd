/*
 * One row of the evolution material list, bound to the base regalia and one required item. A
 * regalia requirement shows a select button and the count of eligible owned regalias, and it
 * becomes valid once a regalia is picked through UpdateRegalia. Other items hide the button and
 * are valid when the owned count covers the required count. Regalia requirement names get a
 * quality tag taken from the base regalia.
 */
using System.Linq;
using UnityEngine;

public class RegaliaEvolutionMaterialListRow : ScrollViewItem
{
	/// <summary>
	/// 各素材の表示
	/// </summary>
	[SerializeField] RegaliaSelectableIconPart iconPart;
	[SerializeField] UILabel                   nameLabel;
	/// <summary>
	/// アイテムの所持個数と必要数
	/// </summary>
	[SerializeField] UILabel                   numberLabel;
	[SerializeField] UIButton                  selectButton;

	/// <summary>
	/// Arguments are the color code, the owned count and the required count. The owned part is
	/// wrapped in an NGUI color tag that [-] closes.
	/// </summary>
	const string NUMBER_FORMAT = "[{0}]所持数 {1}[-] / 必要数 {2}";
	const string OK_COLOR_CODE = "46fda6";
	const string NG_COLOR_CODE = "fa9696";

	public Regalia BaseRegalia {
		get;
		private set;
	}

	public Item RequiredItem {
		get;
		private set;
	}

	/// <summary>
	/// 素材選択で選択されたレガリアを保持しておく
	/// </summary>
	public Regalia SelectRegalia {
		get;
		private set;
	}

	public UIButton SelectButton {
		get {
			return selectButton;
		}
	}

	public void Prepare(Regalia baseRegalia, Item requiredItem)
	{
		/// <summary>
		/// 進化ベースとなったレガリアとQualityなどを比較するため
		/// </summary>
		BaseRegalia      = baseRegalia;
		RequiredItem     = requiredItem;

		if(requiredItem.ItemType == ItemType.Regalia) {
			PrepareRegalia();
		} else {
			PrepareItem();
		}
	}

	/// <summary>
	/// レガリア素材がセットされた場合の表示準備
	/// </summary>
	private void PrepareRegalia()
	{
		selectButton.gameObject.SetActive(true);
		numberLabel.gameObject.SetActive(true);
		numberLabel.text  = RequireLabel(RegaliaStockCount);
		iconPart.Prepare(RequiredItem, false);
		nameLabel.text    = GetTitleLabelByBaseRegaliaQuality(RequiredItem);

		// Starts with no pick, showing the placeholder icon and name.
		UpdateRegalia(null);
	}

	/// <summary>
	/// レガリア素材ではない場合の表示準備
	/// </summary>
	private void PrepareItem()
	{
		/// レガリア以外のアイテムは選択ボタンも表示しない
		selectButton.gameObject.SetActive(false);
		numberLabel.gameObject.SetActive(true);
		numberLabel.text = RequireLabel(StockCount);
		iconPart.Prepare(RequiredItem, true);
		nameLabel.text    = GetTitleLabelByBaseRegaliaQuality(RequiredItem);
		iconPart.SetBlank(false, true);
	}

	/// <summary>
	/// レガリアが選択された時の表示切替
	/// </summary>
	/// <param name="regalia">Regalia.</param>
	public void UpdateRegalia(Regalia regalia)
	{
		SelectRegalia = regalia;
		if(regalia != null) {
			iconPart.SetIconSprite(regalia.IconPath);
			iconPart.SetBlank (false, true);
			nameLabel.text = regalia.TitleLabel ();
		} else {
			// With nothing picked, the icon falls back to a quality-specific regalia icon or to
			// the item's own sprite.
			iconPart.SetIconSprite(GetSpritePathByBaseRegalia(RequiredItem));
			iconPart.SetBlank(true, RequiredItem.ItemType != ItemType.Regalia);
			nameLabel.text = GetTitleLabelByBaseRegaliaQuality(RequiredItem);
		}
	}

	/// <summary>
	/// 進化ベースの品質を付けた素材名を取得
	/// </summary>
	/// <returns>The label by base regalia quality.</returns>
	/// <param name="item">Item.</param>
	string GetTitleLabelByBaseRegaliaQuality(Item item)
	{
		var name = item.Name;
		if(item.ItemType == ItemType.Regalia && BaseRegalia.QualityType != null) {
			// Prefixes the name with the base regalia's quality name, wrapped in that quality's
			// color tag; this only happens for regalia requirements, and only when the base has a
			// quality type.
			name = "[" + BaseRegalia.QualityType.ColorCode + "][" + BaseRegalia.QualityType.Name + "][-] " + name;
		}

		return name;
	}

	/// <summary>
	/// アイテムが素材であればレガリア、一般アイテムかを判定してパスを取得
	/// </summary>
	/// <returns>SpritePath.</returns>
	/// <param name="item">Item.</param>
	SpritePath GetSpritePathByBaseRegalia(Item item)
	{
		// A regalia requirement's icon comes from the type_id in its params combined with the base
		// regalia's quality. Without those, the required item's own sprite is used.
		if(item.ItemType == ItemType.Regalia && BaseRegalia.QualityType != null && item.Params != null) {
			// 素材となっているレガリアのタイプ
			var type_id = item.Params.CastGetValue<int>("type_id");
			return RegaliaUtil.GetIconPath(type_id, BaseRegalia.QualityId);
		}
		return RequiredItem.SpritePath;
	}

	/// <summary>
	/// この素材行が有効かどうかを調べる
	/// </summary>
	/// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
	public bool IsValid {
		get {
			// A regalia requirement needs a pick, and the counts are not checked. Other items need
			// an owned count at least equal to the required count.
			if(RequiredItem.ItemType == ItemType.Regalia) {
				return SelectRegalia != null;
			} else {
				return RequiredItem.Count <= StockCount;
			}
		}
	}

	/// <summary>
	/// 所持アイテム数
	/// </summary>
	/// <value>The count.</value>
	public int StockCount {
		get {
			var itemList = UserService.Instance.ItemList;
			// Finds the owned stack that matches both type and id; if there is none, the count is
			// 0.
			var count = itemList.Find(x => {
				return x.ItemType == RequiredItem.ItemType && x.Id == RequiredItem.Id;
			});

			if (count!=null)
				return count.Count;
			return 0;
			
		}
	}
	/// <summary>
	/// 所持しているレガリア数
	/// </summary>
	/// <value>The regalia count.</value>
	public int RegaliaStockCount {
		get {
			// Counts owned regalias of the required master, other than the base itself, whose
			// quality is at least the base's. These are the same rules the picker uses for
			// visibility.
			var regaliaList = UserService.Instance.RegaliaMap.Values.Where(x => {
				return 
					x.MasterId == RequiredItem.Id && 
					// 進化するレガリアそのもの、同じレガリアは除外
					x.Id != BaseRegalia.Id && 
					// Qualityが進化対象以上の場合はtrue
					x.QualityId >= BaseRegalia.QualityId;
			}).ToList<Regalia>();

			if(regaliaList != null)
				return regaliaList.Count;
			return 0;
		}
	}

	/// <summary>
	/// 所持数と必要数の表示
	/// </summary>
	private string RequireLabel(int count) {
		// Example: owning 1 of 2 required selects the NG color, while owning 2 or more selects the
		// OK color.
		string color = count >= RequiredItem.Count ? OK_COLOR_CODE : NG_COLOR_CODE;
		return string.Format(NUMBER_FORMAT, color, count, RequiredItem.Count );
	}
}
