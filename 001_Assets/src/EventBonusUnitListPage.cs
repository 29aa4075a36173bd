/*
 * Page that lists the event's pickup bonus units. Prepare stores the context before the page's own
 * preparation runs, and the one-time subscriptions read it later. The resource fetch queues each
 * unit's illustration bundle, activation rebuilds the list, and slide-in applies the chapter
 * background and music.
 */
using System;
using UniRx;
using UnityEngine;

public class EventBonusUnitListPage : EventPageBase
{
	[SerializeField]
	private VariableScrollView scrollView;

	public EventContext Context
	{
		get;
		private set;
	}

	public static EventBonusUnitListPage CreatePage(GameObject parentObject)
	{
		Page.Anchor anchor = new Page.Anchor(0, 0, 0, 0);
		Transform transform = Page.PreparePrefab("Event/Prefabs", "EventBonusUnitListPanel", parentObject, anchor);
		return transform.GetComponent<EventBonusUnitListPage>();
	}

	public void Prepare(EventContext context)
	{
		Context = context;
		Prepare();
	}

	protected override void PrepareOnce()
	{
		UseHeader(Page.HeaderPosition.Hidden);
		UseSubFooter();
		PrepareCache();
		PreparePart();
		OnWillFetchResourceAsObservable().Subscribe(delegate
		{
			ResourceService instance = SingletonMonoBehaviour<ResourceService>.Instance;
			foreach (API.PickupBonusResponse pickupBonus in Context.PickupBonusList)
			{
				string illustAssetBundlePath = Unit.GetIllustAssetBundlePath(UnitType.Hero, pickupBonus.Unit.Id);
				instance.WillFetch(illustAssetBundlePath);
			}
		});
		OnActivateAsObservable().Subscribe(delegate
		{
			PrepareList();
		});
		OnSlideInAllAsObservable().Subscribe(delegate
		{
			UseEventBackground(Context.ChapterId);
			UseEventBgm(Context.ChapterId);
		});
	}

	protected void PreparePart()
	{
		GameObject gameObject = base.transform.Find("Tween/Scroll View").gameObject;
		// The scroll view slides horizontally from x 1000 to 0 at y -80. These points are given in
		// the page's local space and converted to world points.
		AddPart(gameObject, base.transform.TransformPoint(new Vector3(1000f, -80f, 0f)), base.transform.TransformPoint(new Vector3(0f, -80f, 0f)));
	}

	protected void PrepareCache()
	{
	}

	protected void PrepareList()
	{
		// Creates one row per PickupBonusList entry and fills each row from the entry at its
		// index.
		scrollView.Prepare<EventBonusUnitListItem>(Context.PickupBonusList.Count, delegate(int i, EventBonusUnitListItem Unit)
		{
			Unit.Prepare(Context.PickupBonusList[i]);
		});
	}
}
