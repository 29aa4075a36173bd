/*
 * Stage list for one area. Prepare picks background and music and waits for assets. It then adds
 * one item per stage of the area, restores the saved scroll position, slides in and may show the
 * tutorial guide. A normal stage pushes QuestSelectPage; a limited-quest stage goes straight to
 * friend selection with its first quest. Stages with score rankings get a detail button that loads
 * rankings and bonuses first.
 */
using System;
using System.Linq;
using API;
using UniRx;
using UnityEngine;

public class StageSelectPage : StageQuestSelectPageBase {
    public static StageSelectPage Create(Battle.GameType gameType, int areaId)
    {
        var page = PreparePagePrefab<StageSelectPage>("Quest/Prefabs", "StageSelect");
        page.gameType = gameType;
        page.area = SingletonMonoBehaviour<UserService>.Instance.AreaMap[areaId];
        return page;
    }

    public void Prepare(Battle.GameType gameType, int areaId)
    {
        this.gameType = gameType;
        area = SingletonMonoBehaviour<UserService>.Instance.AreaMap[areaId];

        Prepare();
    }

    public override void Prepare()
    {
        SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy(this);

        UseSubHeader("クエスト選択");

        if (SingletonMonoBehaviour<UserService>.Instance.IsEventChapter(area.ChapterId)) {
            var ctx = SingletonMonoBehaviour<UserService>.Instance.GetEventByChapter(area.ChapterId);
            UseEventBackground(ctx.EventBackgroundName);
            UseBGM(ctx.EventBgmName);
        } else if (area.IsLimitedQuest) {
            // Limited quests set only a background; the music is left unchanged.
            UseBackground("Quest/TrialTowerBG", false);
        } else {
            UseQuestBackground(area);
            UseBGM(PageBgm.MyPage);
        }

        PrepareCache();
        PreparePart();

        PrepareAssetBundle().Done(() => {
            stageTweenTransform.gameObject.SetActive(true);
            // The solo/multi choice is left to the quest list, so the switch is hidden here.
            areaInformation.soloMultiSwitch.gameObject.SetActive(false); // 非表示化
            PrepareAreaInformation(area, false);
            PrepareQuestList();
            PrepareSoloMultiSwitch();

            Prepared();
            Enable();
            stageGrid.Reposition();
            stageScrollView.ResetPosition();
            // A saved value of 0 is treated as no saved position. It is also skipped when the view
            // does not scroll vertically.
            float position = SingletonMonoBehaviour<UserService>.Instance.AreaSelectPosition(area);
            if (stageScrollView.shouldMoveVertically && position != 0) {
                stageScrollView.MovePositionY(position);
            }

            SlideInPage().Done(() => {
                Page.manager.EnableAllButtons();
                SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this);
            });

            // This runs right after the slide-in starts, not after it ends.
            ShowTutorialGuide();
        });
    }

    public override void PrepareTutorial()
    {
        // The tutorial always opens solo play on area 1.
        Prepare(Battle.GameType.Solo, 1);
    }

    public override void Teardown()
    {
        TeardownStageList();
        SlideOutPage();
    }

    //*************************
    // StageList
    //*************************

    private void PreparePart()
    {
        // 右からのスライド固定
        var part = stageTweenTransform.gameObject;
        // Same slide as the quest list: local x 1000 to 0 at y -115.
        AddPart(part, base.transform.TransformPoint(50f * 20f, -115f, 0f), base.transform.TransformPoint(0f, -115f, 0f));
    }

    private void PrepareQuestList()
    {
        var prefab = Resources.Load<GameObject>("Quest/Prefabs/QuestListItem");
        // Only stages of this area are listed, in the reverse of StageMap's enumeration order.
        var stages = SingletonMonoBehaviour<UserService>.Instance.StageMap.Values.Reverse().Where(stage => stage.Master.AreaId == area.Id);

        stages.ForEachWithIndex((stage, index) =>
        {
            // Grid本体
            var questItemGameObject = NGUITools.AddChild(stageGrid.gameObject, prefab);

            // コールバック設定
            var item = questItemGameObject.GetComponent<QuestListItem>();

            item.Prepare(stage);
            item.SetOnClick(() => {
                // Normal stages open the quest list as a nested page, capturing this stage and
                // area.
                if (!stage.Area.IsLimitedQuest)
                {
                    PushQuestSelectPage<QuestSelectPage>(page => {
                        page.Prepare(gameType, stage.Master.Id, area.Id);
                    });
                }
                else
                {
                    // First throws if the stage has no quests.
                    var quest = stage.Master.Quests.First();

                    // クエスト実行: フレンド編成ページへ
                    // フレンド編成ページへ戻ったときに復帰できるようにスタックへ積む
                    Page.stack.Push(this);

                    Teardown();

                    var anchor = new Page.Anchor(0, 0 + 193, 0, 0 - 193);
                    var friendSelect = PreparePrefab("Quest/Prefabs", "FriendSelect", Page.manager.L2Object, anchor);
                    var page = friendSelect.GetComponent<LimitedQuestFriendSelectPage>();

                    page.Prepare(quest.Id);
                }

                // スクロール位置を保存
                UIScrollBar sb = stageTweenTransform.Find("Scroll Bar").GetComponent<UIScrollBar>();
                // This value is read back through AreaSelectPosition in the next Prepare for this
                // area.
                SingletonMonoBehaviour<UserService>.Instance.SaveAreaSelectPosition(area, sb.value);
            });
            if (stage.HasScoreRanking) {
                item.SetOnClickDetail(() => OnClickDetail(stage));
            }
        });
    }

    private void TeardownStageList()
    {
        var listItems = stageGrid.GetComponentsInChildren<QuestListItem>();
        foreach (var listItem in listItems) {
            listItem.Teardown();
            UnityEngine.Object.Destroy(listItem.gameObject);
        }
    }

    //*************************
    // SoloMultiSwitch
    //*************************

    private void PrepareSoloMultiSwitch()
    {
        areaInformation.soloMultiSwitch.Prepare();

        // The switch is forced to Solo only while IsPrepared is false; otherwise its position is
        // kept.
        if (!IsPrepared)
            areaInformation.soloMultiSwitch.SetPosition(SoloMultiSwitch.Position.Solo);
    }

    private void OnClickDetail(Stage stage)
    {
        var requester = new Requester();
        var rankRequest = new StageScoreRankingsRequest() { StageId = stage.Id };
        // Each response callback stores its result on the stage, which the ranking page then
        // reads.
        requester.Add(rankRequest).Done(res =>
        {
            var re = (StageScoreRankingsResponse)res;
            stage.ScoreRankings = re.Rankings;
        });
        var bonusRequest = new StageScoreBonusesRequest() { StageId = stage.Id };
        requester.Add(bonusRequest).Done(res =>
        {
            var re = (StageScoreBonusesResponse)res;
            stage.ScoreBonuses = re.Bonuses;
        });
        // The ranking page opens only if the combined request completes.
        requester.Start().Done(() =>
        {
            var page = StageScoreRankingPage.Create(stage);
            Page.ChangePageAdditive<StageScoreRankingPage>(page);
        });
    }

    public void ShowTutorialGuide()
    {
        // Outside the tutorial nothing happens.
        if (!SingletonMonoBehaviour<TutorialService>.Instance.IsTutorial()) {
            return;
        }

        var listItems = stageGrid.GetComponentsInChildren<QuestListItem>();
        // First needs at least one stage item, or it throws.
        var firstItem = listItems.First();

        // The message window shows first, then a tap guide on the first stage. When the guide
        // emits, it is hidden and the tutorial advances. AddTo(this) ends the subscription with
        // this component.
        SingletonMonoBehaviour<TutorialService>.Instance.ShowMessageWindow(TutorialMessageId.StageSelect, MessageWindowPosition.Top)
        .SelectMany(_ => TutorialUtility.ShowTapGuide(firstItem.transform))
        .Subscribe(guide =>
        {
            guide.Hide();
            ProgressTutorialStep();
        }).AddTo(this);
    }
}
