/*
 * Shows a detail popup for an item, a regalia or a quest reward. Each static WaitForPopupClose
 * coroutine instantiates a popup prefab and fills it through an Open overload. It then waits for
 * the first close event and destroys the popup object, so a caller can yield on it until the
 * player dismisses the popup. The Open overloads fill the labels and icon parts from the passed
 * data and from UserService maps, then call Open().
 */
using System.Collections;
using UniRx;
using UnityEngine;

public class ItemDetailPopup : PopupComponent
{
    [SerializeField] RegaliaIconPart itemIconPart;
    [SerializeField] UILabel titleLabel;
    [SerializeField] UILabel descriptionLabel;
    [SerializeField] RegaliaMainEffectPart mainEffectPart;
    [SerializeField] UILabel dateLabel;

    /// <summary>
    /// Set on the first OnPress and never cleared, so later presses on the same popup neither
    /// replay the cancel sound nor call Close again.
    /// </summary>
    bool inCloseAction;

    public static IEnumerator WaitForPopupClose(Item item, API.RegaliaDetailDataResponse regalia)
    {
        var popup = PreparePopupPrefab<ItemDetailPopup>("Quest/Prefabs", "ItemDetailPopup");
        popup.OpenRegalia(item, regalia);
        // Take(1) ends the wait at the first close notification, so Destroy runs right after the
        // popup closes.
        yield return popup.OnCloseAsObservable().Take(1).ToYieldInstruction();
        Destroy(popup.gameObject);
    }

    public static IEnumerator WaitForPopupClose(Item item, ItemIconPart.DisplayRarity displayRarity)
    {
        var popup = PreparePopupPrefab<ItemDetailPopup>("Quest/Prefabs", "ItemDetailPopup");
        popup.OpenItem(item, displayRarity);
        yield return popup.OnCloseAsObservable().Take(1).ToYieldInstruction();
        Destroy(popup.gameObject);
    }

    public static IEnumerator WaitForPopupClose(API.DropItemResponse dropItemResponse, ItemIconPart.DisplayRarity displayRarity)
    {
        var popup = PreparePopupPrefab<ItemDetailPopup>("Quest/Prefabs", "ItemDetailPopup");
        // The raw TypeId is cast to ItemType to decide whether the drop is shown as a regalia or
        // as a plain item.
        var itemType = (ItemType)dropItemResponse.TypeId;

        switch (itemType)
        {
            case ItemType.Regalia:
                // A regalia drop without detail data ends the coroutine at once, before any Open
                // call, so nothing is shown or waited for.
                if (dropItemResponse.RegaliaDetail == null)
                {
                    yield break;
                }
                popup.OpenRegalia(new Regalia(dropItemResponse.RegaliaDetail));
                break;
            default:
                popup.OpenItem(new Item(dropItemResponse), displayRarity);
                break;
        }
        yield return popup.OnCloseAsObservable().Take(1).ToYieldInstruction();
        Destroy(popup.gameObject);
    }

    /// <summary>
    /// isArt only picks which prefab is loaded and which header caption is written into its
    /// Popup/Confirmation label; filling and waiting are the same for both.
    /// </summary>
    public static IEnumerator WaitForPopupClose(API.QuestInfoRewardItemResponse itemResonse, bool isArt = false)
    {
        ItemDetailPopup popup;
        if(isArt)
        {
            popup = PreparePopupPrefab<ItemDetailPopup>("Quest/Prefabs", "QuestInfoArtDetailPopup");
            Transform parent = popup.transform.Find("Popup/Confirmation");
            UILabel label = parent.GetComponent<UILabel>();
            label.text = "アート情報";
        }
        else
        {
            popup = PreparePopupPrefab<ItemDetailPopup>("Quest/Prefabs", "QuestInfoItemDetailPopup");
            Transform parent = popup.transform.Find("Popup/Confirmation");
            UILabel label = parent.GetComponent<UILabel>();
            label.text = "アイテム情報";
        }

        // Regalia rewards need master and quality data, so they go to OpenRegalia; every other
        // type, units included, goes to OpenItem.
        var itemType = (ItemType)itemResonse.ItemMaster.TypeId;

        switch (itemType)
        {
            case ItemType.Regalia:
                popup.OpenRegalia(itemResonse);
                break;
            default:
                popup.OpenItem(itemResonse);
                break;
        }
        // The entry sound plays only in this coroutine; the other WaitForPopupClose overloads open
        // without it.
        SoundEffect.PlaySE(AudioService.Instance, SoundEffect.Key.EnterLarge);
        yield return popup.OnCloseAsObservable().Take(1).ToYieldInstruction();
        Destroy(popup.gameObject);
    }

    /// <summary>
    /// Looks up description text from master data at the path AssetPath gives for the item type,
    /// keyed by itemId.
    /// </summary>
    string GetItemDescription(int itemType, int itemId)
    {
        var dataPath = AssetPath.GetItemDescription((ItemType)itemType);
        var description = ResourceService.Instance.LoadFromMaster(dataPath, itemId);
        return description;
    }

   /// <summary>
   /// Fills the popup from a quest reward entry with a Normal background, and with the rarity
   /// badge, evolution label and main-effect part hidden.
   /// </summary>
   public void OpenItem(API.QuestInfoRewardItemResponse itemResonse)
    {
        titleLabel.text = itemResonse.ItemMaster.Name;
        mainEffectPart.gameObject.SetActive(false);
        itemIconPart.rarityIconPart.gameObject.SetActive(false);
        itemIconPart.evolutionLabel.gameObject.SetActive(false);
        itemIconPart.iconBackgroundSprite.spriteName = ItemIconPart.GetDisplayRarityPath(ItemIconPart.DisplayRarity.Normal);
        // Stays 0 when the player owns none, so the label shows a count of 0 rather than being
        // hidden.
        var count = 0;
        if(itemResonse.ItemMaster.TypeId != (int)ItemType.Unit)
        {
            // Non-unit items are counted through ItemMap, keyed by the sequence id built from type
            // and child master id; a missing key keeps the count at 0.
            var itemId = Item.GetSeqId((ItemType)itemResonse.ItemMaster.TypeId, itemResonse.ItemMaster.ChildMasterId);

            if (UserService.Instance.ItemMap.ContainsKey(itemId))
            {
                count = UserService.Instance.ItemMap[itemId].Count;
            }
            descriptionLabel.text = Item.GetDescription((ItemType)itemResonse.ItemMaster.TypeId, itemResonse.ItemMaster.ChildMasterId);
            itemIconPart.iconSprite.LazyLoad(Item.FindSpritePath(
                                      (ItemType)itemResonse.ItemMaster.TypeId,
                                      itemResonse.ItemMaster.ChildMasterId,
                                      itemResonse.ItemMaster.Params
                                  ));
        }
        else
        {
            // Units are counted as separate owned instances: two owned units whose master id
            // equals ChildMasterId give a count of 2.
            foreach(var unit in UserService.Instance.UnitMap)
            {
                if(unit.Value.Master.Id == itemResonse.ItemMaster.ChildMasterId)
                {
                    count += 1;
                }
            }
            descriptionLabel.text = string.Empty;
            // The icon is always looked up as a Hero unit icon, and the item background is hidden
            // for units.
            itemIconPart.iconSprite.LazyLoad(Unit.GetIconPath(
                                      UnitType.Hero,
                                      itemResonse.ItemMaster.ChildMasterId
                                  ));
            itemIconPart.iconBackgroundSprite.SetActiveSafe(false);
        }

        // Written without NumberWithDelimiter, unlike the counts formatted by ItemCountFormat.
        dateLabel.text = $"所持数×{count}";
        Open();
    }

    /// <summary>
    /// Fills the popup from a regalia quest reward using the regalia master entry for ChildMasterId
    /// and the reward's quality, with the main-effect part hidden.
    /// </summary>
    public void OpenRegalia(API.QuestInfoRewardItemResponse itemResonse)
    {
        var regaliaMasterData = UserService.Instance.RegaliaMasterMap[itemResonse.ItemMaster.ChildMasterId];

        itemIconPart.PrepareSimple(regaliaMasterData, itemResonse.QualityTypeId);
        titleLabel.text = regaliaMasterData.TitleLabel(itemResonse.QualityTypeId);
        descriptionLabel.text = regaliaMasterData.Description;
        mainEffectPart.gameObject.SetActive(false);

        // Only owned regalia matching both master id and quality are counted; the same regalia at
        // another quality does not add to the count.
        var regaliaCount = 0;
        foreach(var regalia in UserService.Instance.RegaliaMap)
        {
            if(regalia.Value.MasterId == itemResonse.ItemMaster.ChildMasterId
                 && regalia.Value.QualityId == itemResonse.QualityTypeId)
            {
                regaliaCount++;
            }
        }
        dateLabel.text = $"所持数×{regaliaCount}";

        Open();
    }



    /// <summary>
    /// Loads the icon synchronously and uses displayRarity for the background. The count label is
    /// hidden for collection-type items, shows player totals for currencies, and otherwise shows
    /// the ItemMap count for SeqId.
    /// </summary>
    public void OpenItem(Item item, ItemIconPart.DisplayRarity displayRarity)
    {
        titleLabel.text = item.Name;
        itemIconPart.iconSprite.sprite2D = Item.FindSprite(item.ItemType, item.Id, item.Params);
        descriptionLabel.text = item.Description;
        mainEffectPart.gameObject.SetActive(false);
        itemIconPart.rarityIconPart.gameObject.SetActive(false);
        itemIconPart.evolutionLabel.gameObject.SetActive(false);
        itemIconPart.iconBackgroundSprite.spriteName = ItemIconPart.GetDisplayRarityPath(displayRarity);
        switch ((ItemType)item.ItemType)
        {
        case ItemType.BgImageItem:
        case ItemType.BgMusicItem:
        case ItemType.EvolutionMaterial:
        case ItemType.DressupItem:
        case ItemType.Unit:
        case ItemType.Stamp:
        case ItemType.GuildBattleAbilityItem:
        case ItemType.Regalia:
            dateLabel.gameObject.SetActive(false);
            break;

        case ItemType.LunaStone:
            dateLabel.text = ItemCountFormat(UserService.Instance.Player.Wallet.Count);
            break;

        case ItemType.Zeru:
            dateLabel.text = ItemCountFormat(UserService.Instance.Player.Coin);
            break;

        case ItemType.FreeGachaPoint:
            dateLabel.text = ItemCountFormat(UserService.Instance.Player.FreeGachaPoint);
            break;

        case ItemType.Degree:
            dateLabel.gameObject.SetActive(false);
            break;

        default:
            var count = 0;
            if (UserService.Instance.ItemMap.ContainsKey(item.SeqId))
            {
                count = UserService.Instance.ItemMap[item.SeqId].Count;
            }
            dateLabel.text = ItemCountFormat(count);
            break;
        }
        Open();
    }

    string ItemCountFormat(int count)
    {
        return $"所持数×{count.NumberWithDelimiter()}";
    }


    /// <summary>
    /// Fills the popup from an owned Regalia, taking title, description and main effect from it and
    /// hiding the count label.
    /// </summary>
    public void OpenRegalia(Regalia regalia)
    {
        itemIconPart.Prepare(regalia);
        titleLabel.text = regalia.TitleLabel();
        descriptionLabel.text = regalia.Master.Description;
        mainEffectPart.Prepare(regalia);
        dateLabel.gameObject.SetActive(false);
        Open();
    }

    public void OpenRegalia(Item item, API.RegaliaDetailDataResponse regalia)
    {
        itemIconPart.Prepare(regalia, item.Params);
        titleLabel.text = item.Name;
        descriptionLabel.text = regalia.Description;
        mainEffectPart.Prepare(regalia);
        dateLabel.gameObject.SetActive(false);
        Open();
    }

    /// <summary>
    /// Bound to the close control; the guard keeps the cancel sound and Close to a single call per
    /// popup.
    /// </summary>
    public void OnPress()
    {
        if (!inCloseAction)
        {
            SoundEffect.PlaySE(AudioService.Instance, SoundEffect.Key.Cancel);
            inCloseAction = true;
            Close();
        }
    }
}
