/*
 * Fills one NGUI list row for a stage, a quest difficulty, an area or a chapter, using child
 * widgets found by fixed paths under a "Quest" child. The Prepare overloads and the demo and
 * chapter methods first cache those widgets with PrepareCache. They then reset every element with
 * SetDefault and turn on only what the given data needs, so caching must come before any reset or
 * fill. Optional setters then add a key count, countdown labels and click handlers. Countdown
 * subscriptions are gathered in one CompositeDisposable that Teardown or OnDestroy disposes.
 */
using System;
using System.Linq;
using UnityEngine;
using UniRx;

/// <summary>
/// Quest一覧項目
/// </summary>
public class QuestListItem : MonoBehaviour
{
    /// <summary>
    /// Sprite name that SetDefault loads from the difficulty-level folder for every row, before a
    /// quest row replaces it with its difficulty sprite.
    /// </summary>
    private static string DEFAULT_BG_NAME = "SkillBG01";

    private UIButton uiButton;
    private UILabel titleLabel;

    private GameObject waveInformationObject;
    private UILabel waveInformationLabel;
    private GameObject staminaInformationObject;
    private UILabel staminaInformationLabel;

    private GameObject clearStatusObject;
    private GameObject newStatusObject;
    private GameObject completeStatusObject;
    private UI2DSprite backgroundSprite;
    private UILabel timeLabel;
    private UILabel unlockItemCountLabel;

    private GameObject campaignObject;
    private GameObject keyObject;
    private GameObject animationObject;

    private UISprite bossAttributeSprite;
    private UISprite bossIconSprite;
    private UILabel bossNameLabel;
    private UILabel attentionLabel;
    private Animator attentionAnimator;
    
    // スコアランキング表示用
    private UISprite scoreRankSprite;
    private UIButton detailButton;
    private UIButton informationButton;

    /// <summary>
    /// Holds the throttled countdown subscriptions from SetUnlockTime and SetGuerrillaTime;
    /// PrepareCache creates it and Teardown sets it to null.
    /// </summary>
    private CompositeDisposable eventResources;


    public void Prepare(Stage stage)
    {
        PrepareCache();
        PrepareStageListItem(stage);
    }

    /// <summary>
    /// Quest rows take their background, wave count, stamina cost and badges from the quest's
    /// difficulty rather than from the stage status.
    /// </summary>
    public void Prepare(Stage stage, API.QuestMasterDataResponse quest)
    {
        PrepareCache();
        PrepareQuestListItem(stage, quest);
    }
    

    /// <summary>
    /// Looks up each widget by path under the "Quest" child; a renamed or missing child makes Find
    /// return null, and the following GetComponent or gameObject access then throws. SetDefault and
    /// every fill method dereference these fields, so this must run first.
    /// </summary>
    private void PrepareCache()
    {
        var questObject = transform.Find("Quest");
        this.uiButton = questObject.GetComponent<UIButton>();
        this.titleLabel = questObject.Find("TitleLabel").GetComponent<UILabel>();

        this.waveInformationObject = questObject.Find("Battle").gameObject;
        this.waveInformationLabel = questObject.Find("Battle/Label").GetComponent<UILabel>();
        this.staminaInformationObject = questObject.Find("Stamina").gameObject;
        this.staminaInformationLabel = questObject.Find("Stamina/Label").GetComponent<UILabel>();

        this.clearStatusObject = questObject.Find("Clear").gameObject;
        this.newStatusObject = questObject.Find("New").gameObject;
        this.completeStatusObject = questObject.Find("Complete").gameObject;
        this.backgroundSprite = questObject.Find("QuestBG").GetComponent<UI2DSprite>();
        this.timeLabel = questObject.Find("Time").GetComponent<UILabel>();
        this.unlockItemCountLabel = questObject.Find("Key/Label").GetComponent<UILabel>();

        this.campaignObject = questObject.Find("Campaign").gameObject;
        this.keyObject = questObject.Find("Key").gameObject;

        this.animationObject = questObject.Find("Animation").gameObject;
        this.bossAttributeSprite = questObject.Find("Animation/Enemy/Attribute").GetComponent<UISprite>();
        this.bossIconSprite = questObject.Find("Animation/Enemy/EnemyIcon").GetComponent<UISprite>();
        this.bossNameLabel = questObject.Find("Animation/Enemy/EnemyName").GetComponent<UILabel>();
        this.attentionLabel = questObject.Find("Animation/Attention").GetComponent<UILabel>();
        this.attentionAnimator = questObject.Find("Animation").GetComponent<Animator>();
        // These three come from a project extension that takes a child name; only detailButton is
        // null-checked later, in SetOnClickDetail.
        this.scoreRankSprite = questObject.FindComponent<UISprite>("Rank");
        this.detailButton = questObject.FindComponent<UIButton>("Button");
        this.informationButton = questObject.FindComponent<UIButton>("InfoButton");

        this.eventResources = new CompositeDisposable();
    }

    /// <summary>
    /// Hides or blanks every optional element, so a row shows only what the following fill step
    /// turns back on.
    /// </summary>
    private void SetDefault()
    {
        this.titleLabel.text = string.Empty;

        this.waveInformationObject.SetActive(false);
        this.staminaInformationObject.SetActive(false);

        this.timeLabel.text = string.Empty;
        this.unlockItemCountLabel.text = string.Empty;

        this.clearStatusObject.SetActive(false);
        this.newStatusObject.SetActive(false);
        this.completeStatusObject.SetActive(false);

        this.backgroundSprite.sprite2D = LoadDefaultSprite(DEFAULT_BG_NAME);

        this.campaignObject.SetActive(false);
        this.keyObject.SetActive(false);

        this.animationObject.SetActive(false);
        this.bossAttributeSprite.spriteName = string.Empty;
        this.bossIconSprite.spriteName = string.Empty;
        this.bossNameLabel.text = string.Empty;
        this.attentionLabel.text = string.Empty;
        this.scoreRankSprite.gameObject.SetActive(false);
        this.detailButton.gameObject.SetActive(false);
        this.informationButton.gameObject.SetActive(false);
        // The attention animator stays off unless PrepareStageListItem finds a play condition.
        this.attentionAnimator.enabled = false;
    }

    public void PrepareDemoListItem(Area area)
    {
        this.PrepareCache();
        this.SetDefault();

        this.titleLabel.text = area.Master.Name;
        this.clearStatusObject.SetActive(area.Status == Area.State.Clear);
        this.newStatusObject.SetActive(area.Status == Area.State.Untouch);
    }

    private void PrepareStageListItem(Stage stage)
    {
        this.SetDefault();

        // Looks up the attribute for the boss attribute id; its SpriteName is read without a null
        // check.
        var attributeForByBossAttribute = Unit.Attribute.Find(stage.Master.BossAttributeId);
        this.titleLabel.text = stage.Master.Name;

        this.animationObject.SetActive(true);
        this.bossAttributeSprite.spriteName = attributeForByBossAttribute.SpriteName;
        // The icon name and the name colour depend only on whether the stage has a nonzero
        // DropArtId.
        this.bossIconSprite.spriteName = stage.Master.DropArtId != 0 ? "EnemyIcon2" : "EnemyIcon1";
        this.bossNameLabel.color = stage.Master.DropArtId != 0 
            ? new Color(0.92f, 0.37f, 0.33f)
            : new Color(0.43f, 0.41f, 0.80f);
        this.bossNameLabel.text = stage.Master.BossName;

        // Without a play condition, attentionLabel keeps the empty text from SetDefault.
        if (stage.HasPlayCondition)
        {
            this.attentionAnimator.enabled = true;
            this.attentionLabel.text = stage.AttentionMessage;
        }
        else
        {
            this.attentionAnimator.enabled = false;
        }

        // At most one of the new, clear and complete badges is shown; any other status hides all
        // three.
        switch (stage.Status)
        {
            case Stage.State.Untouch:
                this.newStatusObject.SetActive(true);
                this.clearStatusObject.SetActive(false);
                this.completeStatusObject.SetActive(false);
                break;
            case Stage.State.Clear:
                this.newStatusObject.SetActive(false);
                this.clearStatusObject.SetActive(true);
                this.completeStatusObject.SetActive(false);
                break;
            case Stage.State.Complete:
                this.newStatusObject.SetActive(false);
                this.clearStatusObject.SetActive(false);
                this.completeStatusObject.SetActive(true);
                break;
            default:
                this.newStatusObject.SetActive(false);
                this.clearStatusObject.SetActive(false);
                this.completeStatusObject.SetActive(false);
                break;
        }

        // Needs a CampaignLabelAnimation on the campaign object, which is initialised from the
        // stage even though SetDefault left that object inactive.
        var campaignLabelAnimation = this.campaignObject.GetComponent<CampaignLabelAnimation>();
        campaignLabelAnimation.InitializeBy(stage);

        // Both steps only add elements when the stage's matching flag is set.
        SetScoreRanking(stage);
        SetLimitedQuest(stage);
    }

    /// <summary>
    /// Does not call PrepareCache, so the widget fields must already be cached, as the two-argument
    /// Prepare does.
    /// </summary>
    public void PrepareQuestListItem(Stage stage, API.QuestMasterDataResponse quest)
    {
        this.SetDefault();

        // The numeric difficulty id is cast to Stage.Difficulty; its enum name serves as the
        // background sprite name, and the value is the key for the new and cleared checks.
        var difficulty = (Stage.Difficulty)quest.DifficultTypeId;
        this.backgroundSprite.sprite2D = LoadDefaultSprite(difficulty.ToString());

        this.waveInformationObject.SetActive(true);
        this.waveInformationLabel.text = quest.WaveCount.ToString();
        this.staminaInformationObject.SetActive(true);
        this.staminaInformationLabel.text = this.ComputeCost(stage, quest).ToString();

        this.newStatusObject.SetActive(stage.IsUntouchQuest(difficulty));
        this.clearStatusObject.SetActive(stage.IsClearedQuest(difficulty));

        this.informationButton.gameObject.SetActive(true);
        this.informationButton.SetOnClick(() => this.OnInfoButtonClick(quest));
    }

    public void PrepareChapterListItem(Chapter chapter)
    {
        this.PrepareCache();
        this.SetDefault();

        this.titleLabel.text = chapter.Master.Name;
        this.clearStatusObject.SetActive(chapter.Status == ChapterState.Clear);
        this.newStatusObject.SetActive(chapter.Status == ChapterState.Untouch);
    }

    /// <summary>
    /// Halves the cost, rounding up, when any valid campaign for the stage's chapter type is a
    /// half-stamina campaign; otherwise the cost is returned unchanged. A cost of 15 gives
    /// CeilToInt(7.5) = 8, a cost of 1 stays 1, and 0 stays 0.
    /// </summary>
    public int ComputeCost(Stage stage, API.QuestMasterDataResponse quest)
    {
        var chapterType = stage.Area.Chapter.Type;
        var campaigns = SingletonMonoBehaviour<CampaignService>.Instance.GetValidQuestCampaigns(chapterType);
        var halfCampaign = campaigns.FirstOrDefault(campaign =>
            campaign.Type == QuestCampaignType.HalfConsumeStamina);
        if (halfCampaign != null)
        {
            return Mathf.CeilToInt(quest.Cost / 2f);
        }

        return quest.Cost;
    }

    /// <summary>
    /// Shows the key element with the count; SetDefault hides it again on the next prepare.
    /// </summary>
    public void SetUnlockItemCount(int unlockItemCount)
    {
        this.keyObject.SetActive(true);
        this.unlockItemCountLabel.text = unlockItemCount.ToString();
    }

    /// <summary>
    /// Rewrites the time label from the player's unlock-quest information at the throttled rate
    /// until eventResources is disposed.
    /// </summary>
    public void SetUnlockTime()
    {
        UpdateLabelAsObservable()
            .Subscribe(_ =>
            {
                this.timeLabel.text = SingletonMonoBehaviour<UserService>.Instance.Player.UnlockQuestInformation.GetRemainTime();
            })
            .AddTo(eventResources);
    }

    /// <summary>
    /// Same refresh as SetUnlockTime, but it reads the remaining time from the given table element,
    /// which the subscription keeps referenced.
    /// </summary>
    public void SetGuerrillaTime(GuerrillaTableElement tableElement)
    {
        UpdateLabelAsObservable()
            .Subscribe(_ =>
            {
                this.timeLabel.text = tableElement.GetRemainTime();
            })
            .AddTo(eventResources);
    }
    
    /// <summary>
    /// Emits on the first frame, then ignores frames until 60 have passed, so a label is rewritten
    /// about once every 60 frames instead of every frame.
    /// </summary>
    private IObservable<long> UpdateLabelAsObservable()
    {
        // 更新頻度を抑えてラベル更新時の負荷を軽減する
        return Observable.EveryUpdate().ThrottleFirstFrame(60);
    }

    /// <summary>
    /// Stops all countdown subscriptions; the null lets OnDestroy skip a second disposal.
    /// </summary>
    public void Teardown()
    {
        this.eventResources.Dispose();
        this.eventResources = null;
    }

    public void SetOnClick(Action action)
    {
        this.uiButton.SetOnClick(action);
        // After binding the action, this asks the button's SoundEffectComponent to add its missing
        // event; the component must sit on the same object as the button.
        this.uiButton.GetComponent<SoundEffectComponent>().AddMissingEvent();
    }

    public void SetOnClickDetail(Action action)
    {
        // The check allows rows whose hierarchy has no "Button" child.
        if (this.detailButton != null)
        {
            this.detailButton.SetOnClick(action);
        }
    }

    void OnInfoButtonClick(API.QuestMasterDataResponse quest)
    {
        var popup = QuestInfoPopup.OpenByQuestId(quest);
        popup.OnCloseAsObservable().Subscribe(_ => { });
    }

    void OnDestroy()
    {
        // Null when Teardown has already run.
        if (this.eventResources != null)
        {
            this.eventResources.Dispose();
        }
    }

    Sprite LoadDefaultSprite(string spriteName)
    {
        return SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(
            "Sprites/Quest/StageSelect/DifficultyLevel",
            spriteName
        );
    }

    /// <summary>
    /// Only for limited-quest areas: shows the information button, moves it to local y 0 while
    /// keeping x and z, and binds it to the stage's first quest. If there are no quests, the button
    /// is shown but no action is bound here.
    /// </summary>
    private void SetLimitedQuest(Stage stage)
    {
        if (!stage.Area.IsLimitedQuest)
        {
            return;
        }

        this.informationButton.gameObject.SetActive(true);
        var position = this.informationButton.transform.localPosition;
        this.informationButton.transform.localPosition = new Vector3(position.x, 0, position.z);

        var quest = stage.Master.Quests.FirstOrDefault();
        if (quest != null)
        {
            this.informationButton.SetOnClick(() => this.OnInfoButtonClick(quest));
        }
    }

    /// <summary>
    /// Shows the best-score rank sprite and the detail button only for stages with score ranking;
    /// the detail action comes from SetOnClickDetail.
    /// </summary>
    void SetScoreRanking(Stage stage)
    {
        if (!stage.HasScoreRanking)
        {
            return;
        }

        this.scoreRankSprite.gameObject.SetActive(true);
        this.scoreRankSprite.spriteName = Stage.GetScoreRankSpriteName(stage.BestScoreRank);
        this.detailButton.gameObject.SetActive(true);
    }
}
