/*
 * Fills one carousel row's fixed set of item slots from a group of trades. Slot clicks are
 * reported to the observer along with the trade and the slot's transform.
 */
using System.Collections.Generic;
using UniLinq;
using UnityEngine;

public class BoutiqueListRow : MonoBehaviour
{
	[SerializeField]
	List<Transform> itemList;

	IBoutiqueListItemSelectObserver observer;

	public void Prepare(IBoutiqueListItemSelectObserver observer, IGrouping<int, ItemTrade> itemTrades)
	{
		this.observer = observer;

		// Slots beyond the group's size get null and are hidden; a group of 3 in a row of 10 slots
		// hides slots 3 through 9.
		for (int index = 0; index < itemList.Count; index++)
		{
			var target = itemList[index];
			var itemTrade = itemTrades.ElementAtOrDefault(index);

			PrepareItem(target, itemTrade);
		}
	}

	public void PrepareItem(Transform target, ItemTrade itemTrade)
	{
		if (itemTrade == null)
		{
			target.gameObject.SetActive(false);
			return;
		}

		var partTypeSprite = target.Find("Type").GetComponent<UISprite>();
		var itemIconSprite = target.Find("IconBG/Sprite").GetComponent<UI2DSprite>();
		var overlay = target.Find("Overlay").gameObject;
		var button = target.GetComponent<UIButton>();

		// The part type comes from the item master's params dictionary under parts_type, so a
		// missing key throws.
		var partsType = (DressupEquipableType)(int)((Dictionary<string, object>)itemTrade.ItemMaster.Params)["parts_type"];
		partTypeSprite.spriteName = DressupItem.GetIconName(partsType);

		var sprite = Item.FindSprite(ItemType.DressupItem, itemTrade.Item.ChildMasterId, null);
		itemIconSprite.sprite2D = sprite;
		overlay.SetActive(false);

		UIButtonExtensions.SetOnClick(button, () => {
			observer.OnListItemClick(itemTrade, target);
		});
	}

	public Transform FindItemByIndex(int index)
	{
		// Indexes past the last slot give null.
		if (index >= itemList.Count)
		{
			return null;
		}

		return itemList[index];
	}
}
