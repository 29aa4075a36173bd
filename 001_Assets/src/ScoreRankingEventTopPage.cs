using System;
using System.Linq;
using UniRx;
using UnityEngine;

public class ScoreRankingEventTopPage : EventTopPage<ScoreRankingEvent>
{
	[SerializeField]
	private EventInformation information;

	[SerializeField]
	private EventScoreSummary scoreSummary;

	[SerializeField]
	private EventRankingSummary rankingSummary;

	[SerializeField]
	private EventRankingDistributionView distributionView;

	[SerializeField]
	private UIButton questButton;

	[SerializeField]
	private UILabel cautionLabel;

	[SerializeField]
	private Transform tweenTransform;

	/// <summary>
	/// ページを用意する（表示はしない）. クエスト後に戻る先として積む時に使う.
	/// </summary>
	public static ScoreRankingEventTopPage Create(ScoreRankingEvent context)
	{
		Page.Anchor anchor = new Page.Anchor(0, 0, 0, 0);
		ScoreRankingEventTopPage page = Page.PreparePagePrefab<ScoreRankingEventTopPage>("Event/Prefabs", "ScoreRankingEventTopPanel", Page.manager.L2Object, anchor, false);
		page.Initialize(context);
		return page;
	}

	public static IObservable<ScoreRankingEventTopPage> CreatePage(EventContext context, GameObject parentObject)
	{
		return context.FetchUserStatus()
			.SelectMany(_ => context.FetchRankingBonuses())
			.SelectMany(_ => GoToNextPage<ScoreRankingEventTopPage>("Event/Prefabs", "ScoreRankingEventTopPanel", parentObject))
			.Do(page => page.Prepare(context as ScoreRankingEvent));
	}

	protected override void PrepareOnce()
	{
		UseHeader(Page.HeaderPosition.Visible);
		UseSubFooter();
		PrepareCache();
		PreparePart();
		OnWillFetchResourceAsObservable().Subscribe(delegate
		{
			UseEventBackground(base.Context.EventBackgroundName);
			UseBGM(base.Context.EventBgmName);
			SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(AssetPath.GetQuestStageSelectArea(base.Context.ChapterId));
			API.PointBonusResponse nextPointBonus = base.Context.GetNextPointBonus();
			Item.WillFetchAssetBundle((ItemType)nextPointBonus.ItemTypeId, nextPointBonus.ChildMasterId, nextPointBonus.Params);
			distributionView.Initialize(base.Context);
			distributionView.WillFetchAssetBundles();
		});
		OnActivateAsObservable().Subscribe(delegate
		{
			information.Prepare(base.Context);
			rankingSummary.Prepare(base.Context);
			scoreSummary.Prepare(base.Context);
			distributionView.Prepare();
			questButton.SetEnabled(base.Context.State == EventContext.EventState.Open);
			cautionLabel.text = base.Context.Caution;
		});
		OnSlideInAllAsObservable().Subscribe(delegate
		{
			PrepareEvent();
			if (HowToPlayPopup.IsShow(base.Context))
			{
				StartCoroutine(HowToPlayPopup.WaitForPopupClose(base.Context));
			}
			if (EventResultPopup.IsShow(base.Context))
			{
				StartCoroutine(EventResultPopup.WaitForPopupClose(base.Context));
			}
		});
		OnTeardownAsObservable().Subscribe(delegate
		{
			distributionView.Teardown();
		});
	}

	protected void PreparePart()
	{
		AddPart(tweenTransform.gameObject, base.transform.TransformPoint(new Vector3(1000f, 0f, 0f)), base.transform.TransformPoint(new Vector3(0f, 0f, 0f)));
	}

	protected void PrepareEvent()
	{
		information.OnClickDetailAsObservable().Subscribe(delegate
		{
			OnDetailTap();
		}).DisposeWhenTeardown(this);
		information.OnClickBonusUnitAsObservable().Subscribe(delegate
		{
			OnClickBonusUnit();
		}).DisposeWhenTeardown(this);
		scoreSummary.OnClickPointDetailAsObservable().Subscribe(delegate
		{
			OnClickPointBonus();
		}).DisposeWhenTeardown(this);
		rankingSummary.OnClickRankingAsObservable().Subscribe(delegate
		{
			OnClickRanking();
		}).DisposeWhenTeardown(this);
		questButton.OnClickAsObservable().Subscribe(delegate
		{
			OnClickQuest();
		}).DisposeWhenTeardown(this);
	}

	/// <summary>
	/// エリアが複数あればエリア選択、1つならそのままステージ選択へ.
	/// </summary>
	public void OnClickQuest()
	{
		Page.stack.Push(this);
		Teardown();
		Area[] areas = SingletonMonoBehaviour<UserService>.Instance.AreaMap.Values
			.Where(area => area.ChapterId == base.Context.ChapterId)
			.OrderBy(area => area.Master.DisplayOrder)
			.ToArray();
		if (areas.Length > 1)
		{
			EventAreaSelectPage.Create(base.Context).Prepare();
		}
		else if (areas.Length == 1)
		{
			StageSelectPage.Create(Battle.GameType.Solo, areas[0].Id).Prepare();
		}
	}

	public void OnClickBonusUnit()
	{
		base.Context.FetchPickupBonuses().Subscribe(delegate
		{
			Page.stack.Push(this);
			Teardown();
			EventBonusUnitListPage eventBonusUnitListPage = EventBonusUnitListPage.CreatePage(Page.manager.L2Object);
			eventBonusUnitListPage.Prepare(base.Context);
		});
	}

	public void OnClickRanking()
	{
		base.Context.FetchRankings(1, true).Subscribe(delegate
		{
			Page.stack.Push(this);
			Teardown();
			EventRankingPage eventRankingPage = EventRankingPage.CreatePage(Page.manager.L2Object);
			eventRankingPage.Prepare(base.Context);
		});
	}

	public void OnClickPointBonus()
	{
		base.Context.FetchPointBonuses().Subscribe(delegate
		{
			EventBonusListPopup.ShowPopup(base.Context, Page.manager.L5Object);
		});
	}
}
