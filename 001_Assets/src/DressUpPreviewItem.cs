/*
 * One position's icon slot in the preview. PrepareCache binds its child widgets and position,
 * PrepareView hides the overlay, and SetItem shows the item's sprite or hides the icon when the
 * item is null.
 */
using UnityEngine;

public class DressUpPreviewItem : MonoBehaviour
{
    DressupPositionType positionType;

    // DressupItem
    UI2DSprite itemIcon;

    // Overlay
    GameObject overlayObject;
    UILabel overlayLabel;

    public void PrepareCache(DressupPositionType positionType)
    {
        this.positionType = positionType;

        itemIcon = this.transform.Find("Icon").GetComponent<UI2DSprite>();
        overlayObject = this.transform.Find("Overlay").gameObject;
        // The path lookup reaches the label inside the Overlay child.
        overlayLabel = this.transform.Find("Overlay/DisabledLabel").GetComponent<UILabel>();
    }

    public void PrepareView()
    {
        overlayObject.SetActive(false);
    }

    public void SetItem(DressupItem item)
    {
        itemIcon.gameObject.SetActive(item != null);
        if (item != null)
        {
            var sprite = Item.FindSprite(ItemType.DressupItem, item.Id, null);
            itemIcon.sprite2D = sprite;
        }
    }
}
