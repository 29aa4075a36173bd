/*
 * Renders one banner entry in the quest and event lists, with a separate prepare method for each
 * kind of entry. The kinds are week areas, sub-story and trial-tower openers, unlock lists,
 * limited chapters, difficulty stages, events and information banners. Each prepare method first
 * calls SetDefault to hide every optional part and clear the text and banner. It then turns on
 * only what its entry needs, so a reused item carries nothing over from its previous use. The
 * remaining unlock time is refreshed through a frame-throttled subscription held in
 * eventResources, which Teardown and OnDestroy clear.
 */
using System;
using UniLinq;
using UniRx;
using UnityEngine;

public class EventListItem : MonoBehaviour
{
	[SerializeField]
	private UIButton         uiButton;
	[SerializeField]
	private GameObject       waveInformationObject;
	[SerializeField]
	private UILabel          waveInformationLabel;
	[SerializeField]
	private GameObject       staminaInformationObject;
	[SerializeField]
	private UILabel          staminaInformationLabel;
	[SerializeField]
	private GameObject       clearStatusObject;
	[SerializeField]
	private GameObject       newStatusObject;
	[SerializeField]
	private GameObject       completeStatusObject;
	[SerializeField]
	private UI2DSprite       backgroundSprite;
	[SerializeField]
	private UILabel          timeLabel;
	[SerializeField]
	private GameObject       campaignObject;
	[SerializeField]
	private GameObject       lockObject;
	[SerializeField]
	private UISprite         difficultySprite;
	[SerializeField]
	private GameObject       statusBGObject;
	[SerializeField]
	private GameObject       keyObject;
	[SerializeField]
	private UISprite         keySprite;
	[SerializeField]
	private UILabel          keyLabel;
	[SerializeField]
	private GameObject       sessionObject;
	[SerializeField]
	private UILabel          sessionLabel;

	/// <summary>
	/// Holds the subscriptions made by SetUnlockTime. Clear disposes them but leaves the container
	/// usable, so the time label can be subscribed again after Teardown.
	/// </summary>
	private CompositeDisposable eventResources = new CompositeDisposable();

	/// <summary>
	/// Built once by wrapping TimeTools.DATETIME_FORMAT in fixed label text. It is then used as a
	/// custom DateTime format string for the session labels.
	/// </summary>
	private static readonly string DATETIME_FORMAT = string.Format("開催期間 {0}まで", TimeTools.DATETIME_FORMAT);

	/// <summary>
	/// Unity calls Reset when the component is added or reset in the editor. It fills the
	/// serialized fields from the hierarchy under the "Event" child, so these paths must match the
	/// prefab.
	/// </summary>
	private void Reset()
	{
		Transform transform = base.transform.Find("Event");
		this.uiButton = transform.GetComponent<UIButton>();
		this.waveInformationObject = transform.FindGameObject("Battle");
		this.waveInformationLabel = transform.FindComponent<UILabel>("Battle/Label");
		this.staminaInformationObject = transform.FindGameObject("Stamina");
		this.staminaInformationLabel = transform.FindComponent<UILabel>("Stamina/Label");
		this.clearStatusObject = transform.FindGameObject("Clear");
		this.newStatusObject = transform.FindGameObject("New");
		this.completeStatusObject = transform.FindGameObject("Complete");
		this.backgroundSprite = transform.FindComponent<UI2DSprite>("QuestBG");
		this.timeLabel = transform.FindComponent<UILabel>("Time");
		this.campaignObject = transform.FindGameObject("Campaign");
		this.lockObject = transform.FindGameObject("Lock");
		this.difficultySprite = transform.FindComponent<UISprite>("Difficulty");
		this.statusBGObject = transform.FindGameObject("QuestStatusBG");
		this.keyObject = transform.FindGameObject("Key");
		this.keySprite = transform.FindComponent<UISprite>("Key/Icon");
		this.keyLabel = transform.FindComponent<UILabel>("Key/Label");
		this.sessionObject = transform.FindGameObject("Session");
		this.sessionLabel = transform.FindComponent<UILabel>("Session/Label");
	}

	/// <summary>
	/// Restores the neutral state shared by every prepare method. The lock overlay is hidden here
	/// too, so SetLock must be called after a prepare method, not before.
	/// </summary>
	private void SetDefault()
	{
		this.waveInformationObject.SetActive(false);
		this.staminaInformationObject.SetActive(false);
		this.timeLabel.text = string.Empty;
		this.clearStatusObject.SetActive(false);
		this.newStatusObject.SetActive(false);
		this.completeStatusObject.SetActive(false);
		this.backgroundSprite.sprite2D = null;
		this.campaignObject.SetActive(false);
		this.lockObject.SetActive(false);
		this.difficultySprite.spriteName = string.Empty;
		this.statusBGObject.SetActive(false);
		this.keyObject.SetActive(false);
		this.sessionObject.SetActive(false);
	}

	public void PrepareWeekListItem(Area area, bool needkey)
	{
		this.SetDefault();
		// StageMap must hold at least one stage whose master AreaId equals this area's id, because
		// First has no fallback. The first matching stage drives the status badges and the
		// campaign label.
		Stage stage = SingletonMonoBehaviour<UserService>.Instance.StageMap.Values.First<Stage>((Stage _stage) => _stage.Master.AreaId == area.Id);
		this.backgroundSprite.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(area.BannerPath);
		// The three status badges are mutually exclusive, one per stage state. Any other state
		// leaves all three hidden.
		this.completeStatusObject.SetActive(stage.Status == Stage.State.Complete);
		this.clearStatusObject.SetActive(stage.Status == Stage.State.Clear);
		this.newStatusObject.SetActive(stage.Status == Stage.State.Untouch);
		CampaignLabelAnimation component = this.campaignObject.GetComponent<CampaignLabelAnimation>();
		component.InitializeBy(stage);
		if (needkey)
		{
			this.keyObject.SetActive(true);
			this.keySprite.spriteName = area.PlayAreaCondition.KeySpritePath;
			// The unlock label puts the item name directly before the count, followed by fixed
			// unlock text. For a count of 3, the name is immediately followed by "3".
			this.keyLabel.text = string.Format("{0}{1}個で解放", area.PlayAreaCondition.UnlockItemName, area.PlayAreaCondition.UnlockItemCount);
		}
	}

	public void PrepareOpenSubStoryItem()
	{
		this.SetDefault();
		this.backgroundSprite.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite("Sprites/Quest/Banner/SubStoryBanner");
	}

	public void PrepareOpenTrialTowerItem()
	{
		this.SetDefault();
		this.backgroundSprite.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite("Sprites/Quest/Banner/TrialTowerBanner");
	}

	public void PrepareOpenUnlockListItem()
	{
		this.SetDefault();
		this.backgroundSprite.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite("Sprites/Quest/Banner/KeyListBanner");
	}

	public void PrepareOpenLimitedQuestListItem(Chapter chapter)
	{
		this.SetDefault();
		// Chapter banners follow the pattern "Sprites/Quest/Banner/Chapter{id}", so chapter 12
		// loads "Sprites/Quest/Banner/Chapter12".
		string path = string.Format("Sprites/Quest/Banner/Chapter{0}", chapter.Id);
		this.backgroundSprite.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(path);
	}

	public void PrepareOpenUnlockDifficultyItem(Stage stage)
	{
		this.SetDefault();
		// Difficulty banners are looked up by the raw stage id, without the Chapter prefix.
		string path = string.Format("Sprites/Quest/Banner/{0}", stage.Id);
		this.backgroundSprite.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(path);
		this.completeStatusObject.SetActive(stage.Status == Stage.State.Complete);
		this.clearStatusObject.SetActive(stage.Status == Stage.State.Clear);
		this.newStatusObject.SetActive(stage.Status == Stage.State.Untouch);
	}

	public void PrepareSubStoryChapterItem(Chapter chapter)
	{
		this.SetDefault();
		string path = string.Format("Sprites/Quest/Banner/Chapter{0}", chapter.Id);
		this.backgroundSprite.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(path);
		this.completeStatusObject.SetActive(false);
		this.clearStatusObject.SetActive(false);
		this.newStatusObject.SetActive(false);
	}

	public void PrepareEventListItem(EventContext context)
	{
		this.SetDefault();
		string path = string.Format("Sprites/Quest/Banner/Chapter{0}", context.ChapterId);
		this.backgroundSprite.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(path);
		this.completeStatusObject.SetActive(false);
		this.clearStatusObject.SetActive(false);
		this.newStatusObject.SetActive(false);
		// A current term in the event cycle takes precedence over the event's own end time. An end
		// time equal to TimeTools.Default leaves the session label hidden.
		DateTime endAt = (context.EventCycle.CurrentTerm == null) ? context.EndAt : context.EventCycle.CurrentTerm.EndAt;
		if (endAt != TimeTools.Default)
		{
			this.sessionObject.SetActive(true);
			this.sessionLabel.text = endAt.ToString(EventListItem.DATETIME_FORMAT);
		}
	}

	public void PrepareInformationListItem(Banner banner)
	{
		this.SetDefault();
		this.backgroundSprite.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(banner.ListViewBannerPath);
		if (banner.HasEndAt)
		{
			this.sessionObject.SetActive(true);
			// The banner's end value is converted with TimeTools.TimeAt before it is formatted.
			// The event path, by contrast, already holds a DateTime.
			this.sessionLabel.text = TimeTools.TimeAt(banner.EndAt).ToString(EventListItem.DATETIME_FORMAT);
		}
	}

	private string SpriteNameByDifficulty(Stage.Difficulty difficulty)
	{
		// Maps each known difficulty to its label sprite name; any other value gives an empty
		// name.
		switch (difficulty)
		{
		case Stage.Difficulty.Standard:
			return "StandardLabel";
		case Stage.Difficulty.Expert:
			return "ExpertLabel";
		case Stage.Difficulty.Ultimate:
			return "UltimateLabel";
		case Stage.Difficulty.Lunatic:
			return "LunaticLabel";
		default:
			return string.Empty;
		}
	}

	public void SetUnlockTime()
	{
		// Each emitted value re-reads the remaining unlock time from the player's
		// UnlockQuestInformation. The subscription lasts until eventResources is cleared.
		this.UpdateLabelAsObservable().Subscribe(delegate(long _)
		{
			this.timeLabel.text = SingletonMonoBehaviour<UserService>.Instance.Player.UnlockQuestInformation.GetRemainTime();
		}).AddTo(this.eventResources);
	}

	private IObservable<long> UpdateLabelAsObservable()
	{
		// ThrottleFirstFrame passes one update tick and then ignores ticks for the next 60 frames.
		// The label therefore refreshes about once a second at 60 fps.
		return Observable.ThrottleFirstFrame<long>(Observable.EveryUpdate(), 60, FrameCountType.Update);
	}

	public void Teardown()
	{
		this.eventResources.Clear();
	}

	public void SetOnClick(Action action)
	{
		this.uiButton.SetOnClick(action);
		this.uiButton.GetComponent<SoundEffectComponent>().AddMissingEvent();
	}

	public void SetLock(bool isActive)
	{
		this.lockObject.SetActive(isActive);
	}

	private void OnDestroy()
	{
		this.eventResources.Clear();
	}
}
