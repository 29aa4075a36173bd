using System.Linq;
using UnityEngine;

/// <summary>
/// Row for one score bonus: rank, reward item and count, required points, and an achieved mark.
/// </summary>
public class StageScoreBonusListItem : ScrollViewItem {
    [SerializeField]
    private UILabel emolumentLabel;
    [SerializeField]
    private UILabel itemLabel;
    [SerializeField]
    private UISprite achivementIconSprite;
    [SerializeField]
    private PrefabAnchor icon;
    [SerializeField]
    private UILabel pointLabel;

    public void Prepare(Stage stage, API.ScoreAchievementBonusResponse bonus)
    {
        var item = bonus.Item;
        // Counts as achieved only when the bonus Id is in the stage's AchievedScoreBonusIds; the
        // mark is shown only then.
        var isAchieved = stage.AchievedScoreBonusIds.Contains(bonus.Id);

        emolumentLabel.text = $"{bonus.Rank}ランク達成報酬";
        // Formatted as the item name, then x, then the delimited count.
        itemLabel.text = $"{item.Name}x{bonus.Count.NumberWithDelimiter()}";
        pointLabel.text = bonus.NecessaryPointText;
        achivementIconSprite.gameObject.SetActive(isAchieved);

        var itemIcon = icon.GetInstance<ItemIconPart>();
        itemIcon.Prepare((ItemType)item.TypeId, item.ChildMasterId, item.Params);
        itemIcon.SetItemDetail((ItemType)item.TypeId, item.ChildMasterId, bonus.Count, item.Name, item.Params, bonus.RegaliaDetail);
    }
}
