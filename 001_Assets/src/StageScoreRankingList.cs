using API;
using UnityEngine;

/// <summary>
/// Tab showing the player's best score and the stage's ranking list. Initialize must set the stage
/// before Prepare, which fills both parts; the remaining tab callbacks do nothing.
/// </summary>
public class StageScoreRankingList : MonoBehaviour, ITabView {
    [SerializeField]
    private UISprite scoreRankSprite;
    [SerializeField]
    private UILabel scoreLabel;
    [SerializeField]
    private VariableScrollView rankingScrollView;

    private Stage stage;

    public void Initialize(Stage stage)
    {
        this.stage = stage;
    }

    public void Prepare()
    {
        PrepareSelf();
        PrepareRanking();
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

    private void PrepareSelf()
    {
        // N0 adds group separators with no decimals; for example, 123456 becomes "123,456pt" under
        // a culture that uses commas.
        scoreLabel.text = $"{stage.BestScore:N0}pt";
        scoreRankSprite.spriteName = Stage.GetScoreRankSpriteName(stage.BestScoreRank);
    }

    private void PrepareRanking()
    {
        rankingScrollView.Clear();

        for (int i = 0; i < stage.ScoreRankings.Count; i++) {
            var ranking = stage.ScoreRankings[i];
            var gameObject = rankingScrollView.CreateListItemObject();
            // Rows use EventRankingListItem, and a click passes the row's user id to OnClickUser.
            var item = gameObject.GetComponent<EventRankingListItem>();

            item.PrepareScoreRanking(ranking);
            item.SetOnClick(OnClickUser);
        }

        rankingScrollView.UpdateEmptyObject();
        rankingScrollView.Reposition();
    }

    /// <summary>
    /// Requests the player's details; on success it opens the player information page additively
    /// over this one.
    /// </summary>
    void OnClickUser(string userId)
    {
        var request = new PlayerDetailRequest {
            Id = userId
        };
        Requester.StartWith(request).Done(res => {
            var detail = new PlayerDetail((PlayerDetailResponse)res);
            var page = PlayerInformationPage.Create(detail, true);
            Page.ChangePageAdditive(page);
        });
    }
}
