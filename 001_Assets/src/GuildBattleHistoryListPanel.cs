/*
 * Shows a scrollable list of guild-battle history rows, taking rows from ObjectPoolService.
 * Prepare must run before ShowPanel, because both read the history list. Prepare disposes the
 * previous resource set, which hides and returns the last list's rows to the pool. It then clears
 * the grid, switches between the list and the Empty placeholder, and builds one row per entry.
 * Finally it registers a disposable that hands the new rows back to the pool. OnDestroy releases
 * the tracked rows and disposes that set.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;

public class GuildBattleHistoryListPanel : MonoBehaviour
{
	/// <summary>
	/// Holds the release callback for the rows built by the latest PrepareList; it is replaced on
	/// every Prepare.
	/// </summary>
	private CompositeDisposable eventResources;

	private Transform scrollViewTransform;
	private Transform gridTransform;

	private List<GuildBattleHistoryData> history;
	private List<GameObject> itemList = new List<GameObject>();

	public Transform ScrollViewTransform
	{
		get
		{
			if (scrollViewTransform == null)
			{
				scrollViewTransform = transform.Find("Scroll View");
			}
			return scrollViewTransform;
		}
	}

	public Transform GridTransform
	{
		get
		{
			if (gridTransform == null)
			{
				gridTransform = ScrollViewTransform.Find("grid");
			}
			return gridTransform;
		}
	}

	public void Prepare(List<GuildBattleHistoryData> history)
	{
		// Disposing first runs the earlier list's release callback, so old rows go back to the
		// pool before new ones are taken.
		if (eventResources != null)
		{
			eventResources.Dispose();
		}
		eventResources = new CompositeDisposable();

		this.history = history;
		PrepareList();
	}

	private void PrepareList()
	{
		// アイテム開放
		ReleaseListItem();

		// 中身削除
		foreach (var obj in GridTransform.GetComponentsInChildren<UIDragScrollView>())
		{
			// Unity reports a component as null once its object is destroyed, so a child already
			// removed earlier in this loop is skipped.
			if (obj != null)
			{
				// Immediate destruction takes the objects out of the grid now. A deferred Destroy
				// would leave them in place until the end of the frame, and Reposition would still
				// count them.
				DestroyImmediate(obj.gameObject);
			}
		}

		PrepareEmpty();
		var guildBattleHistoryListItemPrefab = Resources.Load<GameObject>("Realm/Prefabs/GuildBattleHistoryListItem");
		ScrollViewTransform.gameObject.SetActive(true);
		List<GuildBattleHistoryListItem> guildBattleHistoryItemList = new List<GuildBattleHistoryListItem>();
		history.ForEach(history =>
		{
			// Each row is parented to the grid, so UIGrid.Reposition below lays them out in
			// history order.
			var instance = SingletonMonoBehaviour<ObjectPoolService>.Instance.GetGameObject(guildBattleHistoryListItemPrefab, GridTransform, Vector3.zero);
			var listItem = instance.GetComponent<GuildBattleHistoryListItem>();
			listItem.Prepare(history);
			itemList.Add(instance);
			guildBattleHistoryItemList.Add(listItem);
		});
		GridTransform.GetComponent<UIGrid>().Reposition();
		ScrollViewTransform.GetComponent<UIScrollView>().ResetPosition();

		{
			// The closure keeps its own row list, so disposing an older set releases only that
			// set's rows.
			var disposable = Disposable.Create(() =>
			{
				guildBattleHistoryItemList.ForEach(i =>
				{
					i.gameObject.SetActive(false);
					SingletonMonoBehaviour<ObjectPoolService>.Instance.ReleaseGameObject(i.gameObject);
				});
			});
			eventResources.Add(disposable);
		}
	}

	public void ShowPanel()
	{
		PrepareEmpty();
		GridTransform.GetComponent<UIGrid>().Reposition();
		ScrollViewTransform.GetComponent<UIScrollView>().ResetPosition();
	}

	private void PrepareEmpty()
	{
		var bar = transform.Find("Scroll Bar");
		var empty = transform.Find("Empty");
		// A null history throws here, so ShowPanel called before Prepare fails. An empty list
		// hides the scroll view and bar and shows Empty instead.
		if (history.Count <= 0)
		{
			ScrollViewTransform.gameObject.SetActive(false);
			bar.gameObject.SetActive(false);
			empty.gameObject.SetActive(true);
		}
		else
		{
			ScrollViewTransform.gameObject.SetActive(true);
			bar.gameObject.SetActive(true);
			empty.gameObject.SetActive(false);
		}
	}

	private void OnDestroy()
	{
		ReleaseListItem();

		if (eventResources != null)
		{
			eventResources.Dispose();
		}
	}

	public void ReleaseListItem()
	{
		// Clearing afterwards makes a second call, such as the one in OnDestroy, do nothing.
		itemList.ForEach(listItem =>
		{
			SingletonMonoBehaviour<ObjectPoolService>.Instance.ReleaseGameObject(listItem);
		});
		itemList.Clear();
	}
}
