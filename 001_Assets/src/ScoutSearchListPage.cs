/*
 * Shows a scrollable list of scouting candidates held in a PlayerDetail list that the caller
 * supplies. Prepare(players) must run first, so that details is set before the list-building
 * callbacks use it. PrepareOnce sets up the header, the sliding part, the list and the resource
 * prefetch. Rows are built from the prefab when asset bundles are prepared, and UpdatePlayer and
 * RemovePlayer edit the same list that PrepareMessage checks to toggle the empty message.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class ScoutSearchListPage : ObservablePage
{
	private List<PlayerDetail> details;

	public ScoutSearchListPage() : base()
    {
    }

	public void Prepare(List<PlayerDetail> players)
	{
		// Stored by reference, so UpdatePlayer and RemovePlayer also change the caller's list.
		this.details = players;
		Prepare();
	}

	protected override void PrepareOnce()
	{
		UseGuildHeader(false);
		UseGuildSubHeader("スカウト");

		OnPrepareAsObservable().Subscribe(_ => {
			UseRealmBackground(true);
		});

		PreparePart();
		PrepareList();

		OnWillFetchResourceAsObservable().Subscribe(_ => {
			WillFetchResource();
		});
	}

	private void PreparePart()
	{
		var part = this.transform.Find("ScoutSearchList").gameObject;
		// Maps a local x offset to a world point, so the part is given points at 1000 and at 0
		// along local x.
		Func<float, Vector3> posX = x => this.transform.TransformPoint(new Vector3(x, 0f, 0f));
		this.AddPart(part, posX(1000f), posX(0f));
	}

	private void PrepareList()
	{
		var scrollViewTransform = this.transform.Find("ScoutSearchList/Scroll View");
		var gridTransform = scrollViewTransform.Find("grid");

		// Walks backwards because DestroyImmediate removes each child at once, which shifts the
		// indices of the later children.
		for (int i = gridTransform.childCount - 1; i >= 0; i--) {
			Transform transform = gridTransform.GetChild(i);
			if (transform != null) {
				DestroyImmediate(transform.gameObject);
			}
		}

		var scoutSearchListItemPrefab = Resources.Load<GameObject>("Realm/Prefabs/ScoutListItem");

		OnPrepareAssetBundleAsObservable().Subscribe(_ => {
			var scoutSearchListItemList = new List<GameObject>();
			this.details.ForEach(player => {
				var scoutSearchListItem = GameObjectUtil.AddChild(scoutSearchListItemPrefab, gridTransform, Vector3.zero, false, true);
				scoutSearchListItemList.Add(scoutSearchListItem);
				scoutSearchListItem.AddMissingComponent<ScoutSearchListItem>().Prepare(this, player);
			});
			gridTransform.GetComponent<UIGrid>().Reposition();
			scrollViewTransform.GetComponent<UIScrollView>().ResetPosition();

			// Destroys exactly the rows created in this pass once DisposeWhenSlideOutAll fires for
			// this page.
			Disposable.Create(() => {
				scoutSearchListItemList.ForEach(item => {
					UnityEngine.Object.Destroy(item);
				});
			}).DisposeWhenSlideOutAll(this);

			this.PrepareMessage();
		});
	}

	public void UpdatePlayer(PlayerDetail newDetail)
	{
		PlayerDetail playerDetail;
		playerDetail = this.details.Find((PlayerDetail detail) => detail.PlayerInformation.Id == newDetail.PlayerInformation.Id);
		if (playerDetail != null)
		{
			// The replacement goes to the end of the list, so the order changes; an unknown Id
			// leaves the list as it was.
			this.details.Remove(playerDetail);
			this.details.Add(newDetail);
		}
	}

	public void RemovePlayer(PlayerDetail detail)
	{
		this.details.Remove(detail);
	}

	private void WillFetchResource()
	{
		this.details.ForEach(delegate(PlayerDetail player)
		{
			Unit leaderUnit;
			leaderUnit = player.PlayerInformation.LeaderUnit;
			SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(leaderUnit.IconAssetBundlePath, 0, false);
			SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(player.PlayerInformation.Degree.AssetBundlePath, 0, false);
		});
	}

	public void PrepareMessage()
	{
		// The message shows only when no players remain, for example after RemovePlayer has
		// emptied the list.
		bool flag = this.details.Count > 0;
		base.transform.Find("ScoutSearchList/Message").gameObject.SetActive(!flag);
	}
}
