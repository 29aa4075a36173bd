/*
 * Shows one entry of a dress-up item list and turns taps on it into equipment changes. Prepare
 * caches the child widgets, then shows one of two views. The take-off view's tap calls
 * UnsetEquipment for the model's position. The item view's tap calls SetEquipment with the item.
 * The item view's overlay and "count/total" label are worked out from the item and from
 * DressUpModel's saved and current maps. UpdateView works both out again from the stored unit and
 * model after equipment changes.
 */
using API;
using UniLinq;
using UnityEngine;

public class DressUpListItem : DressUpController
{
    /// <summary>
    /// Stored by Prepare so UpdateView can work out the overlay and count again without arguments.
    /// </summary>
    public Unit unit;
    public DressUpListItemModel listItemModel;

    /// <summary>
    /// Prepare leaves exactly one of these two child views active, chosen by the model's IsTakeOff
    /// flag.
    /// </summary>
    GameObject listItemObject;
    GameObject removeItemObject;
    // ListItem---
    UISprite equipableTypeIcon;
    UI2DSprite itemIcon;
    UILabel numberLabel;
    GameObject overlayObject;
    UILabel otherUnitUsedLabel;
    UILabel cantUseLabel;
    // --------
    UIButton button;

    /// <summary>
    /// Must run before UpdateView, because it fills the stored fields and the widget cache that
    /// every other method reads.
    /// </summary>
    public void Prepare(Unit unit, DressUpListItemModel model)
    {
        this.unit = unit;
        this.listItemModel = model;
        PrepareCache();
        if (model.IsTakeOff)
        {
            // 外す処理
            listItemObject.SetActive(false);
            // Take-off entries are built with a null Entity, so the item view is never filled for
            // them.
            removeItemObject.SetActive(true);

            button.SetOnClick(() =>
            {
                var target = model.TakeOffTarget;
                UnsetEquipment(target);
            });
        }
        else
        {
            listItemObject.SetActive(true);
            removeItemObject.SetActive(false);

            PrepareView(unit, model);

            button.SetOnClick(() =>
            {
                // 装着中のものは除外
                if (DressUpModel.IsEquipped(model.Entity)) { return; }

                SetEquipment(model.Entity);
            });
        }
    }

    void PrepareCache()
    {
        // Transform.Find returns null for a missing child, so a renamed child in the prefab makes
        // these lookups throw on .gameObject or GetComponent.
        listItemObject = transform.Find("ListItem").gameObject;
        removeItemObject = transform.Find("RemoveItem").gameObject;
        button = transform.GetComponent<UIButton>();

        var listItemTransform = listItemObject.transform;
        equipableTypeIcon = listItemTransform.Find("Type").GetComponent<UISprite>();
        itemIcon = listItemTransform.Find("Icon").GetComponent<UI2DSprite>();
        numberLabel = listItemTransform.Find("Number").GetComponent<UILabel>();
        overlayObject = listItemTransform.Find("Overlay").gameObject;
        otherUnitUsedLabel = overlayObject.transform.Find("OverlayLabel").GetComponent<UILabel>();
        cantUseLabel = overlayObject.transform.Find("DisabledLabel").GetComponent<UILabel>();
    }

    void PrepareView(Unit unit, DressUpListItemModel model)
    {
        equipableTypeIcon.spriteName = model.Entity.IconName;
        var sprite = Item.FindSprite(ItemType.DressupItem, model.Entity.Id, null);
        itemIcon.sprite2D = sprite;

        var overlayType = CurrentOverlayType(unit, model);
        SetOverlay(overlayType);

        SetNumberLabel(unit, model);
    }

    /// <summary>
    /// Keeps the icon set by PrepareView and refreshes only the overlay and count. It needs an
    /// entry with an Entity, since a take-off entry's null Entity would fail at CanEquip.
    /// </summary>
    public void UpdateView()
    {
        var overlayType = CurrentOverlayType(unit, listItemModel);
        SetOverlay(overlayType);
        SetNumberLabel(unit, listItemModel);
    }

    enum OverlayType
    {
        None,
        Used,
        OtherUnitUsed,
        CantEquip,
        FullFace,
    }

    /// <summary>
    /// Checks run in priority order. An item the unit cannot equip shows CantEquip even when it is
    /// equipped. Used covers the current map. OtherUnitUsed needs the item to be absent from this
    /// unit's saved loadout and a ReservedCount of zero.
    /// </summary>
    OverlayType CurrentOverlayType(Unit unit, DressUpListItemModel model)
    {
        var canEquip = model.Entity.CanEquip(unit);
        if (!canEquip)
        {
            return OverlayType.CantEquip;
        }
        else if (DressUpModel.IsEquipped(model.Entity))
        {
            return OverlayType.Used;
        }
        else if (!DressUpModel.IsBeforeEquipped(model.Entity) && model.Entity.ReservedCount == 0)
        {
            // 他ユニット使用中
            return OverlayType.OtherUnitUsed;
        }

        return OverlayType.None;
    }

    /// <summary>
    /// None hides the whole overlay. Each other case shows the overlay and exactly one of its two
    /// labels, with the matching text.
    /// </summary>
    void SetOverlay(OverlayType overlayType)
    {
        switch (overlayType)
        {
            case OverlayType.None:
                overlayObject.SetActive(false);
                break;
            case OverlayType.Used:
                otherUnitUsedLabel.text = "使用中";
                otherUnitUsedLabel.gameObject.SetActive(true);
                cantUseLabel.gameObject.SetActive(false);
                overlayObject.SetActive(true);
                break;
            case OverlayType.OtherUnitUsed:
                // 単語分割のため改行を挿入
                otherUnitUsedLabel.text = "他ユニット\n使用中";
                otherUnitUsedLabel.gameObject.SetActive(true);
                cantUseLabel.gameObject.SetActive(false);
                overlayObject.SetActive(true);
                break;
            case OverlayType.CantEquip:
                otherUnitUsedLabel.gameObject.SetActive(false);
                cantUseLabel.text = "使用不可";
                cantUseLabel.gameObject.SetActive(true);
                overlayObject.SetActive(true);
                break;
            case OverlayType.FullFace:
                otherUnitUsedLabel.gameObject.SetActive(false);
                cantUseLabel.text = "フルフェイスと併用できません";
                cantUseLabel.gameObject.SetActive(true);
                overlayObject.SetActive(true);
                break;
        }
    }

    // number/count
    void SetNumberLabel(Unit unit, DressUpListItemModel model)
    {
        // WebAPIより取得したReservedCountを参照する
        var reservedCount = model.Entity.ReservedCount;
        // The shown count is adjusted for this unit's unsaved change. With ReservedCount 2 and
        // Count 5, an item worn before and now removed shows 3/5. An item newly put on shows 1/5.
        // An unchanged item shows 2/5.
        var isBeforeEquipped = DressUpModel.IsBeforeEquipped(model.Entity);
        var isEquipped = DressUpModel.IsEquipped(model.Entity);
        if ((isBeforeEquipped && !isEquipped))
        {
            // 装着しているのが今回外す場合
            reservedCount++;
        }
        else if (!isBeforeEquipped)
        {
            // 装着してないものを今回装着する場合
            if (isEquipped)
            {
                reservedCount--;
            }
        }
        numberLabel.text = string.Format("{0}/{1}", reservedCount, model.Entity.Count);
    }
}
