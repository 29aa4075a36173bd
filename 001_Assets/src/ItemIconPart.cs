/*
 * Fills an item icon. The icon sprite is lazily loaded from Item.FindSpritePath, regalia get a
 * rarity badge and background from their parameters, and other items have the badge and dressup
 * marker hidden. It also maps DisplayRarity to background sprite names and wires the icon button
 * to open ItemDetailPopup.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemIconPart : MonoBehaviour
{
    [SerializeField]
    public UI2DSprite iconSprite;

    [SerializeField]
    public UISprite iconBackgroundSprite;

    [SerializeField]
    public UnitRarityIcon rarityIconPart;

    [SerializeField]
    public UISprite dressupTypeSprite;

    [SerializeField]
    public UIButton iconButton;

    [SerializeField]
    public BoxCollider boxCollider;

    /// <summary>
    /// Used by ItemDetailPopup and SetDisplayRarity to pick the icon background.
    /// </summary>
    public enum DisplayRarity
    {
        Normal = 1,
        Silver = 2,
        Gold = 3,
    }

    public void Prepare(Item item)
    {
        Prepare(item.ItemType, item.Id, item.Params);
    }

    public void Prepare(ItemType itemType, int childMasterId, Dictionary<string, object> parameters)
    {
        var spritePath = Item.FindSpritePath(itemType, childMasterId, parameters);
        iconSprite.LazyLoad(spritePath);
        if (itemType == ItemType.Regalia)
        {
            PrepareRegalia(parameters);
        }
        else
        {
            SetDefault();
        }
    }

    /// <summary>
    /// Reads "rarity_id" from the parameters with 0 as default. A positive id shows the badge set
    /// to that rarity; 0 or below hides it, and the background is still taken from RegaliaUtil with
    /// that id. Null parameters fall back to SetDefault and leave the background unchanged.
    /// </summary>
    void PrepareRegalia(Dictionary<string, object> parameters)
    {
        if (parameters == null)
        {
            SetDefault();
            return;
        }

        var rarityId = parameters.CastGetValue("rarity_id", 0);
        if (rarityId > 0)
        {
            rarityIconPart.gameObject.SetActive(true);
            rarityIconPart.SetRarity(rarityId);
        }
        else
        {
            rarityIconPart.gameObject.SetActive(false);
        }
        iconBackgroundSprite.spriteName = RegaliaUtil.GetIconBackgroundSprite(rarityId);
    }

    void SetDefault()
    {
        rarityIconPart.SetActiveSafe(false);
        dressupTypeSprite.SetActiveSafe(false);
    }

    /// <summary>
    /// Clears and disables the icon sprite so iconSprite draws nothing.
    /// </summary>
    public void SetBlank()
    {
        iconSprite.sprite2D = null;
        iconSprite.enabled = false;
        SetDefault();
    }

    public void SetDisplayRarity(DisplayRarity displayRarity)
    {
        iconBackgroundSprite.spriteName = GetDisplayRarityPath(displayRarity);
    }

    public void SetDressupEquipableType(DressupEquipableType dressupType)
    {
        if (dressupTypeSprite != null)
        {
            dressupTypeSprite.gameObject.SetActive(true);
            dressupTypeSprite.spriteName = DressupItem.GetIconName(dressupType);
        }
    }

    /// <summary>
    /// Any value outside the three members falls back to the Normal background.
    /// </summary>
    public static string GetDisplayRarityPath(DisplayRarity displayRarity)
    {
        switch (displayRarity)
        {
            case DisplayRarity.Normal:
                return "ItemBGN";
            case DisplayRarity.Silver:
                return "ItemBGR";
            case DisplayRarity.Gold:
                return "ItemBGSR";
            default:
                return "ItemBGN";
        }
    }

    /// <summary>
    /// Enables the collider and button, then binds a click that starts the popup coroutine on this
    /// component. It opens the regalia popup when detail data is given for a Regalia, and otherwise
    /// the plain item popup with a Normal background.
    /// </summary>
    public void SetItemDetail(ItemType type, int id, int count, string name, Dictionary<string, object> parameter, API.RegaliaDetailDataResponse regaliaDetailDataResponse = null)
    {
        boxCollider.enabled = true;
        iconButton.enabled = true;
        if (type == ItemType.Regalia && regaliaDetailDataResponse != null)
        {
            var item = new Item(type, id, count, name, parameter);
            iconButton.SetOnClick(() =>
            {
                StartCoroutine(ItemDetailPopup.WaitForPopupClose(item, regaliaDetailDataResponse));
            });
        }
        else
        {
            var item = new Item(type, id, count, name, parameter);
            iconButton.SetOnClick(() =>
            {
                StartCoroutine(ItemDetailPopup.WaitForPopupClose(item, DisplayRarity.Normal));
            });
        }
    }
}
