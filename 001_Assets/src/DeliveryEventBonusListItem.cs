/*
 * Fills one row of a bonus list. Prepare shows a delivery bonus with its required delivery count,
 * an achieved mark and a story marker. PrepareSimple shows a plain item, hiding the score and the
 * achieved mark, and hiding the separator on the last row. Both set up the item icon and its
 * detail dialog.
 */
using UnityEngine;
using UniLinq;

public class DeliveryEventBonusListItem : ScrollViewPopupItem
{
    [SerializeField] private UILabel itemLabel;
    [SerializeField] private UILabel scoreLabel;
    [SerializeField] private UISprite achivementIconSprite;
    [SerializeField] private UISprite separaterSprite;
    [SerializeField] private GameObject storyObject;
    [SerializeField] private PrefabAnchor iconAnchor;

    private ItemIconPart itemIcon;

    /// <summary>
    /// Read by DeliveryEventBonusListPopup after Prepare to find achieved rows.
    /// </summary>
    public bool IsAchivementIconSpriteActive { get { return achivementIconSprite.gameObject.activeSelf; } }

    public void Prepare(EventContext context, API.PointBonusResponse res)
    {
        itemIcon = iconAnchor.GetInstance<ItemIconPart>();
        itemIcon.Prepare((ItemType)res.ItemTypeId, res.ChildMasterId, res.Params);

        itemLabel.text = string.Format("{0}×{1}", res.Name, res.Count);
        var necessaryPoint = res.NecessaryPoint;

        // リザルト補正
        if (!context.UserDeliveryData.IsFirstRound) {
            // Same cumulative threshold as the summary panel, e.g. in round 3: 100 + 50 × 1 + 20 =
            // 170.
            necessaryPoint =
                context.DeliveryBonusByFirstRound().Last().NecessaryPoint +
                context.DeliveryBonusByMultipleRound().Last().NecessaryPoint * (context.UserDeliveryData.Round - 2) +
                res.NecessaryPoint;
        }

        scoreLabel.text = string.Format("必要納品回数:{0}回", necessaryPoint.ToString("N0"));
        // Achieved once the delivered count reaches the threshold, e.g. 170 of 170.
        achivementIconSprite.gameObject.SetActive(necessaryPoint <= context.UserDeliveryData.DeliveredCount);

        // ストーリーの有無
        var storyDisplay = context.DeliverySummary.EventStoryList.Exists(story => story.TriggerBonusId == res.Id);
        storyObject.SetActive(storyDisplay);

        // ダイアログボタン
        itemIcon.SetItemDetail((ItemType)res.ItemTypeId, res.ChildMasterId, res.Count,
            res.Name, res.Params, res.RegaliaDetail);
    }

    public void PrepareSimple(BonusItem item, bool isLast)
    {
        itemIcon = iconAnchor.GetInstance<ItemIconPart>();
        itemIcon.Prepare(item.ItemType, item.ChildMasterId, item.Params);

        itemLabel.text = string.Format("{0}x{1}", item.Name, item.Count);
        // These references are optional in this layout, so each is checked for null.
        if (scoreLabel != null) {
            scoreLabel.gameObject.SetActive(false);
        }
        if (achivementIconSprite != null) {
            achivementIconSprite.gameObject.SetActive(false);
        }

        if (separaterSprite != null) {
            separaterSprite.gameObject.SetActive(!isLast);
        }

        itemIcon.SetItemDetail(item.ItemType, item.ItemId, item.Count,
            item.Name, item.Params, item.RegaliaDetail);
    }
}
