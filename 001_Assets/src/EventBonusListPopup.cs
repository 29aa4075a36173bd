/*
 * Shows the event's visible point bonuses in a scrolling popup. The popup stays hidden while the
 * asset bundles for the bonus item icons are fetched. It then becomes visible, builds its rows and
 * scrolls to the last achieved bonus. The same ListVisible filter feeds both the fetch and the
 * list, so every icon shown was requested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

public class EventBonusListPopup : ScrollViewPopupBase<EventBonusListItem>
{
	public static void ShowPopup(EventContext context, GameObject parentObject)
	{
		EventBonusListPopup eventBonusListPopup = CreatePopup<EventBonusListPopup>("Event/Prefabs/EventBonusListPopUp", parentObject);
		eventBonusListPopup.Prepare(context);
	}

	/// <summary>
	/// Reuses a child named EventBonusListPopUp under the parent and instantiates prefabPath only
	/// when that child is absent. In both cases the object is activated before T is read from it.
	/// </summary>
	public static T CreatePopup<T>(string prefabPath, GameObject parentObject)
	{
		string name = "EventBonusListPopUp";
		Transform transform = parentObject.transform.Find(name);
		if (transform == null)
		{
			GameObject original = Resources.Load(prefabPath) as GameObject;
			GameObject gameObject = NGUITools.AddChild(parentObject, original);
			gameObject.name = name;
			transform = gameObject.transform;
		}
		transform.gameObject.SetActive(value: true);
		return transform.GetComponent<T>();
	}

	public void Prepare(EventContext context)
	{
		base.gameObject.SetActive(value: false);
		FetchAssetBundles(context).Subscribe(delegate
		{
			base.gameObject.SetActive(value: true);
			PrepareList(context);
			Show();
		});
	}

	protected override void OnOpened()
	{
	}

	public IObservable<UniRx.Unit> FetchAssetBundles(EventContext context)
	{
		// Create defers the work, so the asset requests are queued only when a subscriber arrives,
		// right before the fetch whose results go to that observer.
		return UniRx.Observable.Create(delegate(IObserver<UniRx.Unit> observer)
		{
			WillFetchAssetBundles(context);
			return SingletonMonoBehaviour<ResourceService>.Instance.FetchAsObservable().Subscribe(observer);
		});
	}

	private void WillFetchAssetBundles(EventContext context)
	{
		ResourceService instance = SingletonMonoBehaviour<ResourceService>.Instance;
		foreach (API.PointBonusResponse item in VisiblePointBonuses(context))
		{
			Item.WillFetchAssetBundle((ItemType)item.ItemTypeId, item.ChildMasterId, item.Params);
		}
	}

	private void PrepareList(EventContext context)
	{
		int index = 0;
		List<API.PointBonusResponse> pointBonuses = VisiblePointBonuses(context);
		PrepareList(pointBonuses.Count, delegate(int i, EventBonusListItem item)
		{
			item.Prepare(context, pointBonuses[i]);
			if (item.IsAchivementIconSpriteActive)
			{
				index = i;
			}
		});
		// index keeps the i of the last callback whose row showed the achieved icon. It stays 0
		// when no row is achieved or only the first one is, and then nothing scrolls.
		if (index != 0 && scrollView.shouldMoveVertically)
		{
			scrollView.MoveIndexRow(index);
		}
	}

	private List<API.PointBonusResponse> VisiblePointBonuses(EventContext context)
	{
		return (from bonus in context.PointBonusList
			where bonus.ListVisible
			select bonus).ToList();
	}
}
