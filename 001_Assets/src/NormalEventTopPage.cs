/*
 * The top page for a normal event. CreatePage fetches the user's event status, loads the
 * NormalEventTopPanel prefab and prepares it with the context. PrepareOnce then hooks the page
 * lifecycle in three stages. The resource-fetch stage queues the background, BGM, stage-select and
 * next-bonus assets, and activation fills the information and score panels. After slide-in, the
 * click handlers are wired and the how-to-play and result popups start if due. Going to the quest,
 * bonus-unit or ranking pages first pushes this page on Page.stack and tears it down.
 */
using System;
using UniRx;
using UnityEngine;

public class NormalEventTopPage : EventTopPage<NormalEvent>
{
	[SerializeField]
	private EventInformation information;

	[SerializeField]
	private EventScoreSummary scoreSummary;

	[SerializeField]
	private UIButton questButton;

	[SerializeField]
	private UILabel cautionLabel;

	[SerializeField]
	private Transform tweenTransform;

	public static IObservable<NormalEventTopPage> CreatePage(EventContext context, GameObject parentObject)
	{
		// The as cast yields null when the context is not a NormalEvent.
		return context.FetchUserStatus()
			.SelectMany(_ => GoToNextPage<NormalEventTopPage>("Event/Prefabs", "NormalEventTopPanel", parentObject))
			.Do(page => page.Prepare(context as NormalEvent));
	}

	protected override void PrepareOnce()
	{
		UseHeader(Page.HeaderPosition.Visible);
		UseSubFooter();
		PrepareCache();
		PreparePart();
		OnWillFetchResourceAsObservable().Subscribe(delegate
		{
			UseEventBackground(base.Context.ChapterId);
			UseEventBgm(base.Context.ChapterId);
			// Queues the chapter's area asset and the next bonus item's asset bundle alongside the
			// background and BGM.
			SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(AssetPath.GetQuestStageSelectArea(base.Context.ChapterId));
			API.PointBonusResponse nextPointBonus = base.Context.GetNextPointBonus();
			Item.WillFetchAssetBundle((ItemType)nextPointBonus.ItemTypeId, nextPointBonus.ChildMasterId, nextPointBonus.Params);
		});
		OnActivateAsObservable().Subscribe(delegate
		{
			information.Prepare(base.Context);
			scoreSummary.Prepare(base.Context);
			// The quest button is enabled only while the event state is Open.
			questButton.SetEnabled(base.Context.State == EventContext.EventState.Open);
			cautionLabel.text = base.Context.Caution;
		});
		OnSlideInAllAsObservable().Subscribe(delegate
		{
			PrepareEvent();
			// The two popups are checked independently, so both coroutines can start in the same
			// slide-in.
			if (HowToPlayPopup.IsShow(base.Context))
			{
				StartCoroutine(HowToPlayPopup.WaitForPopupClose(base.Context));
			}
			if (EventResultPopup.IsShow(base.Context))
			{
				StartCoroutine(EventResultPopup.WaitForPopupClose(base.Context));
			}
		});
	}

	protected void PreparePart()
	{
		AddPart(tweenTransform.gameObject, base.transform.TransformPoint(new Vector3(1000f, 0f, 0f)), base.transform.TransformPoint(new Vector3(0f, 0f, 0f)));
	}

	protected override void PrepareCache()
	{
		base.PrepareCache();
	}

	protected void PrepareEvent()
	{
		// Each subscription is tied to Teardown, which the navigation methods call before leaving
		// the page.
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
		questButton.OnClickAsObservable().Subscribe(delegate
		{
			OnClickQuest();
		}).DisposeWhenTeardown(this);
	}

	public void OnClickQuest()
	{
		Page.stack.Push(this);
		Teardown();
		Page.Anchor anchor = new Page.Anchor(0, 193, 0, -193);
		Transform transform = Page.PreparePrefab("Quest/Prefabs", "StageSelect", Page.manager.L2Object, anchor);
		EventAreaSelectPage component = transform.GetComponent<EventAreaSelectPage>();
		component.Prepare(base.Context);
	}

	public void OnClickBonusUnit()
	{
		// Navigation waits until the pickup bonuses arrive before it pushes and tears down this
		// page.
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
		base.Context.FetchSelfRankings(true).Subscribe(delegate
		{
			Page.stack.Push(this);
			Teardown();
			EventRankingPage eventRankingPage = EventRankingPage.CreatePage(Page.manager.L2Object);
			eventRankingPage.Prepare(base.Context);
		});
	}

	public void OnClickPointBonus()
	{
		// The bonus list opens as a popup on the L5 layer, so this page is neither pushed nor torn
		// down.
		base.Context.FetchPointBonuses().Subscribe(delegate
		{
			EventBonusListPopup.ShowPopup(base.Context, Page.manager.L5Object);
		});
	}
}
