/*
 * Fills a delivery-event summary panel from an EventContext: the player's point total, the next
 * delivery bonus with progress toward it, and the single and multi delivery buttons. Prepare must
 * run before anything reads singleExecutableCount or multiExecutableCount, because it stores the
 * context, loads the delivery icon sprite once and then calls PrepareDeliveryButton, which reuses
 * both. The three observable methods only expose button clicks; what a click does is left to the
 * subscriber.
 */
using UniLinq;
using UniRx;
using UnityEngine;
using System;
using API;

public class DeliveryBonusSummary : MonoBehaviour
{
    [SerializeField] private UILabel pointLabel;
    [SerializeField] private UI2DSprite deliveryItemIconSprite;
    [SerializeField] private PrefabAnchor nextBonusItemIconAnchor;
    [SerializeField] private UILabel nextBonusItemNameLabel;
    [SerializeField] private UILabel nextBonusNumberLabel;
    [SerializeField] private UISlider nextBonusSlider;
    [SerializeField] private UILabel currentDeliveryCountLabel;
    [SerializeField] private UIButton detailButton;
    [SerializeField] private UIButton singleDeliveryButton;
    [SerializeField] private UI2DSprite singleDeliveryItemIconSprite;
    [SerializeField] private UILabel singleDeliveryTitleLabel;
    [SerializeField] private UILabel singleDeliveryBodyLabel;
    [SerializeField] private UIButton multiDeliveryButton;
    [SerializeField] private UI2DSprite multiDeliveryItemIconSprite;
    [SerializeField] private UILabel multiDeliveryTitleLabel;
    [SerializeField] private UILabel multiDeliveryBodyLabel;

    /// <summary>
    /// Upper bound on how many deliveries the multi button offers in one go.
    /// </summary>
    static readonly int MAX_DELIVERY_COUNT = 10;

    /// <summary>
    /// Set by PrepareDeliveryButton: 1 when at least one delivery is affordable, otherwise 0.
    /// </summary>
    public int singleExecutableCount;
    /// <summary>
    /// Affordable deliveries, capped at MAX_DELIVERY_COUNT; the multi button is enabled only when
    /// this exceeds 1.
    /// </summary>
    public int multiExecutableCount;

    private EventContext context;
    private Sprite deliveryIconSprite;

    public void Prepare(EventContext context)
    {
        this.context = context;

        deliveryIconSprite = ResourceService.Instance.LoadSprite(AssetPath.DeliveryItemIconPath(this.context.DeliverySummary.DeliveryItemId));

        pointLabel.text = context.UserDeliveryData.Point.ToString("N0");
        deliveryItemIconSprite.sprite2D = deliveryIconSprite;

        // 納品報酬の表示
        var nextBonusItem = context.GetNextDeliveryBonus();
        // With no next bonus, the icon is blanked, the slider is shown full and the target is
        // shown as a dash.
        if (nextBonusItem != null) {
            var itemIcon = nextBonusItemIconAnchor.GetInstance<ItemIconPart>();
            itemIcon.Prepare((ItemType)nextBonusItem.ItemTypeId, nextBonusItem.ChildMasterId, nextBonusItem.Params);
            nextBonusItemNameLabel.text = string.Format("{0}×{1}", nextBonusItem.Name, nextBonusItem.Count);
            var necessaryPoint = nextBonusItem.NecessaryPoint;

            // リザルト補正
            if (!context.UserDeliveryData.IsFirstRound) {
                // After the first round the threshold becomes cumulative: the last first-round
                // threshold, plus the last repeat-round threshold once for each round beyond the
                // second, plus this bonus's own threshold. Example in round 4: 100 + 50 × (4 − 2)
                // + 20 = 220.
                necessaryPoint =
                    context.DeliveryBonusByFirstRound().Last().NecessaryPoint +
                    context.DeliveryBonusByMultipleRound().Last().NecessaryPoint * (context.UserDeliveryData.Round - 2) +
                    nextBonusItem.NecessaryPoint;
            }

            nextBonusNumberLabel.text = string.Format("{0}回", necessaryPoint.ToString("N0"));
            // Progress fraction, e.g. 55 delivered of 220 needed gives 0.25.
            nextBonusSlider.value = (float)context.UserDeliveryData.DeliveredCount / necessaryPoint;
            currentDeliveryCountLabel.text = string.Format("{0}/{1}", context.UserDeliveryData.DeliveredCount, necessaryPoint);
        } else {
            var itemIcon = nextBonusItemIconAnchor.GetInstance<ItemIconPart>();
            itemIcon.SetBlank();
            nextBonusItemNameLabel.text = string.Empty;
            nextBonusNumberLabel.text = "- 回";
            nextBonusSlider.value = 1;
            currentDeliveryCountLabel.text = string.Format("{0}/ -", context.UserDeliveryData.DeliveredCount);
        }

        PrepareDeliveryButton();
    }

    public IObservable<UniRx.Unit> OnClickSingleDeliveryAsObservable()
    {
        return singleDeliveryButton.OnClickAsObservable ();
    }

    public IObservable<UniRx.Unit> OnClickMultiDeliveryAsObservable()
    {
        return multiDeliveryButton.OnClickAsObservable ();
    }

    public IObservable<UniRx.Unit> OnClickDeliveryDetailAsObservable()
    {
        return detailButton.OnClickAsObservable ();
    }

    private void PrepareDeliveryButton()
    {
        // Reads cost, unit name and points from the context stored by Prepare, so this must not
        // run before Prepare.
        var cost = context.UserDeliveryData.DeliveryCost;
        var unitName = context.DeliverySummary.DeliveryitemUnitName;
        var playerPoints = context.UserDeliveryData.Point;

        // 実行可能回数計算
        int canDeliveredCount = playerPoints / cost;
        // Integer division floors the affordable count, e.g. 1000 points at cost 300 gives 3; 5000
        // points would give 16, which is capped to 10.
        if (canDeliveredCount > MAX_DELIVERY_COUNT) {
            canDeliveredCount = MAX_DELIVERY_COUNT;
        }
        singleExecutableCount = (canDeliveredCount <= 0) ? 0 : 1;
        multiExecutableCount = canDeliveredCount;

        // 単発納品
        {
            singleDeliveryItemIconSprite.sprite2D = deliveryIconSprite;
            singleDeliveryTitleLabel.text = "納品";
            singleDeliveryBodyLabel.text = string.Format("{0}{1}で1回納品", cost, unitName);
            var executable = singleExecutableCount > 0;
            singleDeliveryButton.SetEnabled(executable);
        }

        // 複数納品
        {
            multiDeliveryItemIconSprite.sprite2D = deliveryIconSprite;
            // The multi button needs at least two affordable deliveries; e.g. a count of 3 shows
            // cost × 3 for 3 deliveries.
            if (multiExecutableCount > 1) {
                multiDeliveryTitleLabel.text = string.Format("{0}回納品", multiExecutableCount);
                multiDeliveryBodyLabel.text = string.Format("{0}{1}で{2}回納品", cost * multiExecutableCount, unitName, multiExecutableCount);
                multiDeliveryButton.SetEnabled(true);
            } else {
                // Below two, the labels still describe a two-delivery purchase at cost × 2, but
                // the button is disabled.
                multiDeliveryTitleLabel.text = string.Format("{0}回納品", 2);
                multiDeliveryBodyLabel.text = string.Format("{0}{1}で{2}回納品", cost * 2, unitName, 2);
                multiDeliveryButton.SetEnabled(false);
            }
        }
    }
}
