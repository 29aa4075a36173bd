using API;
using UniRx;
using UnityEngine;

/// <summary>
/// Page holding the ranking and bonus tabs for one stage. Create sets the stage, which OnInitialize
/// passes to both tabs. The other lifecycle overrides forward Prepare and Teardown to the tabs and
/// queue icon bundles.
/// </summary>
public sealed class StageScoreRankingPage : PageBase {
    [SerializeField]
    private StageScoreRankingList rankingList;
    [SerializeField]
    private StageScoreBonusList bonusList;

    private Stage stage;

    public static StageScoreRankingPage Create(Stage stage)
    {
        var page = PreparePagePrefab<StageScoreRankingPage>("Quest/Prefabs", "StageScoreRankingPanel");
        page.stage = stage;
        return page;
    }

    protected override void OnInitialize()
    {
        UseHeader(HeaderPosition.Visible);
        // The page uses the header and the sub-footer, hides the main footer, and keeps the music
        // and background of the page below.
        HideFooter();
        UseSubFooter();
        InheritBGM();
        InheritBackground();

        rankingList.Initialize(stage);
        bonusList.Initialize(stage);
    }

    protected override void OnPrepareAssetBundle()
    {
        // Queues the leader unit's icon bundle plus one degree bundle per ranking entry.
        var masterId = UserService.Instance.Player.LeaderUnit.MasterId;
        ResourceService.Instance.WillFetch(UnitAssetPath.GetIconAssetBundle(masterId));

        foreach (var ranking in stage.ScoreRankings) {
            ResourceService.Instance.WillFetch(new Degree(ranking.Degree).AssetBundlePath);
        }
    }

    protected override void OnPrepare()
    {
        rankingList.Prepare();
        bonusList.Prepare();
    }

    protected override void OnTeardown()
    {
        rankingList.Teardown();
        bonusList.Teardown();
    }

    void OnClickUser(string userId)
    {
        var request = new PlayerDetailRequest {
            Id = userId
        };
        Requester.StartWithAsObservable<PlayerDetailResponse>(request).Subscribe(res => {
            GoToNextPage<PlayerInformationPage>("OtherMenu/Prefabs/Friend", "PlayerInformationPanel").Subscribe(page => {
                var detail = new PlayerDetail(res);
                page.Prepare(detail, true);
            });
        });
    }
}
