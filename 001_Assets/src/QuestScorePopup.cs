/*
 * Shows a stage's score result popup with total and best points, a rank sprite, a new-record
 * marker, and grids of basic and special bonus rows. ShowPopupCoroutine drives the whole lifetime.
 * It creates the popup, stores the stage and response, and fetches asset bundles for achievement
 * bonus items. It then fills and opens the popup, waits for the first close, and destroys the
 * popup and unloads the assets registered under its instance ID. Prepare reads both stored fields,
 * so it must run after they are set. On open, any achievement bonuses play once as an animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

/// <summary>
/// クエストスコアのポップアップ
/// </summary>
public class QuestScorePopup : PopupComponent
{
    [SerializeField] UILabel stageNameLabel;
    [SerializeField] UILabel totalPointLabel;
    [SerializeField] UILabel bestPointLabel;
    [SerializeField] UISprite scoreRankSprite;
    [SerializeField] GameObject newRecordObject;
    [SerializeField] UIGrid itemGrid;
    [SerializeField] UIScrollView itemScrollView;
    [SerializeField] GameObject itemPrefab;
    [SerializeField] UIGrid specialBonusGrid;
    [SerializeField] UIScrollView specialBonusScrollView;
    [SerializeField] GameObject specialBonusPrefab;
    [SerializeField] UIButton okButton;
    [SerializeField] GameObject bonusAnimationPrefab;

    Stage stage;
    API.QuestScoreResponse response;

    List<QuestScoreItem> items = new List<QuestScoreItem>();
    List<QuestScoreSpecialBonusItem> specialBonuses = new List<QuestScoreSpecialBonusItem>();

    public static IEnumerator ShowPopupCoroutine(Stage stage, API.QuestScoreResponse response)
    {
        var popup = PreparePopupPrefab<QuestScorePopup>("Quest/Prefabs", "QuestScorePopup");
        popup.stage = stage;
        popup.response = response;

        // The same instance ID goes to AddLoadLevel here and to UnloadAssets after close.
        var instanceId = popup.GetInstanceID();
        SingletonMonoBehaviour<ResourceService>.Instance.AddLoadLevel(instanceId);

        // Bundles are requested and awaited only when there are score bonuses; otherwise the popup
        // opens without a fetch.
        if (EnumerableExtensions.IsPresent(response.ScoreBonuses))
        {
            foreach (var item in response.ScoreBonuses)
            {
                Item.WillFetchAssetBundle((ItemType) item.Item.TypeId, item.Item.ChildMasterId, item.Item.Params);
            }

            yield return SingletonMonoBehaviour<ResourceService>.Instance.FetchAsObservable()
                .ToYieldInstruction();
        }

        popup.Prepare();
        popup.Open();

        // Take(1) ends the wait on the first close; the popup object is then destroyed.
        yield return popup.OnCloseAsObservable().Take(1).ToYieldInstruction();

        Destroy(popup.gameObject);
        SingletonMonoBehaviour<ResourceService>.Instance.UnloadAssets(instanceId);
    }

    /// <summary>
    /// OK closes the popup. The open handler reads the response field, so the response must be set
    /// before the popup opens.
    /// </summary>
    protected override void PrepareOnce()
    {
        this.okButton.OnClickAsObservable()
            .Subscribe(_ => { OnClickOk(); })
            .AddTo(this);
        
        this.OnOpenAsObservable()
            .Subscribe(_ =>
            {
                if (EnumerableExtensions.IsPresent<API.ScoreAchievementBonusResponse>(response.ScoreBonuses))
                {
                    this.StartCoroutine(this.ShowBonusAnimationCoroutine(response.ScoreBonuses));
                }
            });
    }

    void Prepare()
    {
        this.stageNameLabel.text = stage.Master.Name;
        this.totalPointLabel.text = PointFormat(response.TotalPoint);

        var scoreRankSpriteName = Stage.GetScoreRankSpriteName(response.ScoreRank);
        if (!string.IsNullOrEmpty(scoreRankSpriteName))
        {
            this.scoreRankSprite.gameObject.SetActive(true);
            this.scoreRankSprite.spriteName = scoreRankSpriteName;
        }
        else
        {
            this.scoreRankSprite.gameObject.SetActive(false);
        }

        // 今回のスコアがベスト記録を超えていればスコアを更新
        if (response.BestPoint < response.TotalPoint)
        {
            // With a best of 1200 and a total of 1500, the total is shown as the best and the
            // new-record marker appears; equal points keep the stored best without the marker.
            this.bestPointLabel.text = PointFormat(response.TotalPoint);
            this.newRecordObject.SetActive(true);
        }
        else
        {
            this.bestPointLabel.text = PointFormat(response.BestPoint);
            this.newRecordObject.SetActive(false);
        }

        PrepareScoreItems(response);
        PrepareScoreSpecialBonuses(response);
    }

    void PrepareScoreItems(API.QuestScoreResponse response)
    {
        // Adds one row per basic bonus under the grid, names it by its index, and keeps it in
        // items.
        for (int index = 0, maximum = response.BasicBonuses.Count; index < maximum; ++index)
        {
            var scoreItem = response.BasicBonuses[index];
            var gameObject = NGUITools.AddChild(this.itemGrid.gameObject, this.itemPrefab);
            gameObject.name = index.ToString();
            gameObject.SetActive(true);

            var item = gameObject.GetComponent<QuestScoreItem>();
            item.nameLabel.text = scoreItem.Name;
            item.valueLabel.text = scoreItem.ValueText;
            item.pointLabel.text = scoreItem.PointText;

            this.items.Add(item);
        }

        // Grid layout and scroll position are reset once, after all rows exist.
        this.itemGrid.Reposition();
        this.itemScrollView.ResetPosition();
    }

    void PrepareScoreSpecialBonuses(API.QuestScoreResponse response)
    {
        for (int index = 0, maximum = response.SpecialBonuses.Count; index < maximum; ++index)
        {
            var scoreItem = response.SpecialBonuses[index];
            var gameObject = NGUITools.AddChild(this.specialBonusGrid.gameObject, this.specialBonusPrefab);
            gameObject.name = index.ToString();
            gameObject.SetActive(true);

            var item = gameObject.GetComponent<QuestScoreSpecialBonusItem>();
            item.nameLabel.text = scoreItem.Name;
            item.pointLabel.text = scoreItem.PointText;

            this.specialBonuses.Add(item);
        }

        this.specialBonusGrid.Reposition();
        this.specialBonusScrollView.ResetPosition();
    }

    void OnClickOk()
    {
        Close();
    }

    /// <summary>
    /// Appends "pt" to the point value formatted with a delimiter by StringExtensions.
    /// </summary>
    string PointFormat(int point)
    {
        return string.Format("{0}pt", StringExtensions.NumberWithDelimiter(point));
    }

    /// <summary>
    /// 実績で獲得した報酬をアニメーションで表示する。
    /// 1回のみ表示してループはしない。
    /// </summary>
    IEnumerator ShowBonusAnimationCoroutine(List<API.ScoreAchievementBonusResponse> bonusList)
    {
        // The animation object is a child of the popup, so it is destroyed along with the popup.
        var bonusObject = NGUITools.AddChild(base.gameObject, this.bonusAnimationPrefab);
        var bonusItem = bonusObject.GetComponent<MissionBonusItem>();

        foreach (var item in bonusList)
        {
            var itemMaster = item.Item;
            // Requests the bundle for each bonus item, then waits for the fetch before showing
            // them.
            Item.WillFetchAssetBundle(
                (ItemType) itemMaster.TypeId,
                itemMaster.ChildMasterId,
                itemMaster.Params
            );
        }

        yield return SingletonMonoBehaviour<ResourceService>.Instance.FetchAsObservable()
            .ToYieldInstruction();

        // ボーナスアニメーションの表示
        bonusItem.SetBonus(bonusList);
        bonusItem.PlayAnimation();

        // After the animation starts, the coroutine idles until a frame in which the left mouse
        // button goes down, then ends; nothing here closes the popup.
        while (!Input.GetMouseButtonDown(0))
        {
            yield return null;
        }
    }
}
