/*
 * Builds one reward row from a point-bonus response, or through the two PrepareSimple overloads
 * from a bonus item or a delivery lineup entry. Each path takes the item icon from the anchor,
 * sets its image and its tap detail, and labels the row with the item name and count.
 */
using UnityEngine;

public class EventBonusListItem : ScrollViewPopupItem
{
	[SerializeField]
	private UILabel itemLabel;

	[SerializeField]
	private UILabel scoreLabel;

	[SerializeField]
	private UISprite achivementIconSprite;

	[SerializeField]
	private UISprite separaterSprite;

	[SerializeField]
	private PrefabAnchor iconAnchor;

	private ItemIconPart itemIcon;

	/// <summary>
	/// The list popup reads this after Prepare to find the last achieved row to scroll to.
	/// </summary>
	public bool IsAchivementIconSpriteActive => achivementIconSprite.gameObject.activeSelf;

	public void Prepare(EventContext context, API.PointBonusResponse res)
	{
		itemIcon = iconAnchor.GetInstance<ItemIconPart>();
		itemIcon.Prepare((ItemType)res.ItemTypeId, res.ChildMasterId, res.Params);
		itemLabel.text = string.Format("{0}×{1}", res.Name, res.Count);
		// N0 adds group separators and no decimals, so 12345 becomes "12,345" in an English
		// culture.
		scoreLabel.text = $"必要ポイント:{res.NecessaryPoint.ToString("N0")}pt";
		// The achieved icon shows once the user's points reach the requirement, equality included.
		achivementIconSprite.gameObject.SetActive(res.NecessaryPoint <= context.UserData.Point);
		itemIcon.SetItemDetail((ItemType)res.ItemTypeId, res.ChildMasterId, res.Count, res.Name, res.Params, res.RegaliaDetail);
	}

	public void PrepareSimple(BonusItem item, bool isLast)
	{
		itemIcon = iconAnchor.GetInstance<ItemIconPart>();
		itemIcon.Prepare(item.ItemType, item.ChildMasterId, item.Params);
		itemLabel.text = $"{item.Name}x{item.Count}";
		// The score label, achievement icon and separator are null-checked so prefabs without them
		// still work. The separator is hidden on the last row.
		if (scoreLabel != null)
		{
			scoreLabel.gameObject.SetActive(value: false);
		}
		if (achivementIconSprite != null)
		{
			achivementIconSprite.gameObject.SetActive(value: false);
		}
		if (separaterSprite != null)
		{
			separaterSprite.gameObject.SetActive(!isLast);
		}
		itemIcon.SetItemDetail(item.ItemType, item.ChildMasterId, item.Count, item.Name, item.Params, item.RegaliaDetail);
	}

	public void PrepareSimple(API.DeliveryLineupResponse lineup, bool isLast)
	{
		itemIcon = iconAnchor.GetInstance<ItemIconPart>();
		itemIcon.Prepare((ItemType)lineup.ItemTypeId, lineup.ChildMasterId, lineup.Params);
		itemLabel.text = $"{lineup.Name}x{lineup.Count}";
		if (scoreLabel != null)
		{
			scoreLabel.gameObject.SetActive(value: false);
		}
		if (achivementIconSprite != null)
		{
			achivementIconSprite.gameObject.SetActive(value: false);
		}
		if (separaterSprite != null)
		{
			separaterSprite.gameObject.SetActive(!isLast);
		}
		itemIcon.SetItemDetail((ItemType)lineup.ItemTypeId, lineup.ChildMasterId, lineup.Count, lineup.Name, lineup.Params, lineup.RegaliaDetail);
	}
}
