/*
 * Fills one row of an area's clear-bonus list. It shows the required progress percentage, the item
 * name with its delimited count, and an icon built from the anchor. A check icon appears only when
 * the area already holds this bonus's id.
 */
using UnityEngine;

public class AreaClearBonusListItem : MonoBehaviour
{
    [SerializeField] UILabel emolumentLabel;
    [SerializeField] UILabel itemLabel;
    [SerializeField] UISprite achivementIconSprite;
    [SerializeField] PrefabAnchor icon;

    ItemIconPart    iconPart;

    public bool IsClear { get; private set;}

    public void Prepare(Area area, int index, API.AreaClearBonusResponse areaClearBonus)
    {
        // The row object is named after its index, e.g. index 3 gives a GameObject named "3".
        gameObject.name = index.ToString();

        var item = areaClearBonus.Item;
        IsClear = area.AchievedAreaClearBonusIds.Contains(areaClearBonus.Id);

        emolumentLabel.text = string.Format("達成率{0}%報酬", areaClearBonus.ProgressPercentage);
        itemLabel.text = string.Format("{0}x{1}", item.Name, areaClearBonus.Count.NumberWithDelimiter());
        achivementIconSprite.gameObject.SetActive(IsClear);

        iconPart = icon.GetInstance<ItemIconPart>();
        iconPart.Prepare((ItemType)item.TypeId, item.ChildMasterId, item.Params);
    }
}
