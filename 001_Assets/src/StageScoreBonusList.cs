using UnityEngine;

/// <summary>
/// Tab listing a stage's score bonuses. Initialize must set the stage before Prepare, which clears
/// the list and adds one item per bonus.
/// </summary>
public class StageScoreBonusList : MonoBehaviour, ITabView {
    [SerializeField]
    private VariableScrollView scrollView;

    private Stage stage;

    public void Initialize(Stage stage)
    {
        this.stage = stage;
    }

    public void Prepare()
    {
        scrollView.Clear();

        // Items follow the order of stage.ScoreBonuses.
        for (var i = 0; i < stage.ScoreBonuses.Count; i++) {
            var bonus = stage.ScoreBonuses[i];
            var gameObject = scrollView.CreateListItemObject();
            var item = gameObject.GetComponent<StageScoreBonusListItem>();

            item.Prepare(stage, bonus);
        }

        scrollView.UpdateEmptyObject();
        scrollView.Reposition();
    }

    public void Teardown()
    {
    }

    public void OnActivateTab()
    {
    }

    public void OnDeactivateTab()
    {
    }
}
