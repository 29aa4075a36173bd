/*
 * Renders one dropped item in a result list. Draw takes an icon instance from the anchor, then
 * sets the count, display rarity, new badge and bonus badge from the drop response. It attaches a
 * detail popup to the button when the response allows one, and then shows the object.
 */
using API;
using System;
using System.Collections.Generic;
using UnityEngine;

public class DropItemPart : MonoBehaviour
{
	public enum DropType
	{
		None = 0,
		Normal = 1,
		Host = 2,
		RareMonster = 3
	}

	/// <summary>
	/// Only Host and RareMonster drops have a bonus sprite. None, Normal and any other id are not
	/// in the map, so Draw hides the bonus badge for them.
	/// </summary>
	private static Dictionary<DropItemPart.DropType, string> DROP_TYPE_MAP = new Dictionary<DropItemPart.DropType, string>
	{
		{
			DropItemPart.DropType.Host,
			"HostBonusLabel"
		},
		{
			DropItemPart.DropType.RareMonster,
			"RareMonsterBonusLabel"
		}
	};

	public PrefabAnchor       iconAnchor;
	public ItemIconPart       itemIcon;
	public UILabel            countLabel;
	public UISprite           newSprite;
	public UISprite           bonusSprite;
	[SerializeField]
	private UIButton          button;

	public DropItemPart() : base()
	{
	}

	public void Prepare()
	{
	}

	public void Draw(DropItemResponse dropItemResponse, bool isFirstGet)
	{
		ItemType type = (ItemType)dropItemResponse.TypeId;
		int childMasterId = dropItemResponse.ChildMasterId;
		ItemIconPart.DisplayRarity displayRarity = (ItemIconPart.DisplayRarity)dropItemResponse.DisplayRarityId;
		this.countLabel.text = string.Format("x{0}", dropItemResponse.Count);
		// The icon is taken from the anchor again on every Draw and prepared with the item's type,
		// child master id and params.
		this.itemIcon = this.iconAnchor.GetInstance<ItemIconPart>();
		this.itemIcon.Prepare(type, childMasterId, dropItemResponse.Params);
		if (type != ItemType.Regalia)
		{
			this.itemIcon.SetDisplayRarity(displayRarity);
		}
		this.newSprite.gameObject.SetActive(isFirstGet);
		DropItemPart.DropType dropTypeId = (DropItemPart.DropType)dropItemResponse.DropTypeId;
		if (DropItemPart.DROP_TYPE_MAP.ContainsKey(dropTypeId))
		{
			this.bonusSprite.spriteName = DropItemPart.DROP_TYPE_MAP[dropTypeId];
			this.bonusSprite.gameObject.SetActive(true);
		}
		else
		{
			this.bonusSprite.gameObject.SetActive(false);
		}
		// The click handler is attached only when the response allows a detail view. It starts the
		// popup coroutine on this component with the same rarity the icon was given.
		if (dropItemResponse.IsShowDetail)
		{
			this.button.SetOnClick(delegate
			{
				base.StartCoroutine(ItemDetailPopup.WaitForPopupClose(dropItemResponse, displayRarity));
			});
		}
		base.gameObject.SetActive(true);
	}
}
