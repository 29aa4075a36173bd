/*
 * Lists chat rooms as a scrollable grid of items built from a topic list. The static
 * PrepareTopicListPage requests topics from the server, converts them, navigates to the page and
 * hands them to Prepare, which sorts them by OrderNum before the prepare cycle runs. PrepareOnce
 * wires the list a single time. After that, each asset-bundle preparation builds items from the
 * current topicList, and those items are destroyed again when the page slides out, so items from
 * an earlier visit are gone before the next rebuild.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using API;
using UniRx;

/// <summary>
/// チャットのトピック一覧のページ.
/// </summary>
public class TopicListPage : ObservablePage
{
	private List<Topic> topicList;
	/// <summary>
	/// Set by each Prepare call and cleared after the first rebuild, so the scroll position returns
	/// to its start only when a new list arrives.
	/// </summary>
	private bool resetScroll;

	/// <summary>
	/// 準備.
	/// </summary>
	/// <param name="topicList">トピックのリスト.</param>
	public void Prepare(List<Topic> topicList)
	{
		this.topicList = topicList
			.OrderBy(t => t.OrderNum)
			.ToList();
		this.resetScroll = true;

		this.Prepare();
	}

	protected override void PrepareOnce()
	{
		this.PreparePart();

		// ヘッダ
		this.UseSubHeader("ルーム一覧");

		// BGM
		this.UseBGM(PageBgm.MyPage);

		// 背景
		this.UseBackground("MyPage/Common");

		this.PrepareList();

		this.OnWillFetchResourceAsObservable()
			.Subscribe(_ => this.WillFetchResource());

		this.OnSlideInAllAsObservable()
			.Subscribe(_ =>
				IndividualTutorialData.CheckPrefsAndShowStill(IndividualTutorialData.HashKey.RoomTutorial, TutorialMessageId.RoomTutorial)
			);
	}

	/// <summary>
	/// パーツを作る.
	/// </summary>
	private void PreparePart()
	{
		// 画面
		var tr = this.transform.Find("RoomList");
		// Registers the room list as a part, passing a point 1000 units to the right of the page
		// and the page origin, both converted to world space.
		this.AddPart(tr.gameObject, this.transform.TransformPoint(new UnityEngine.Vector3(1000f, 0)), this.transform.TransformPoint(new UnityEngine.Vector3(0, 0)));
	}

	/// <summary>
	/// リストを作る.
	/// </summary>
	private void PrepareList()
	{
		var scrollViewTransform = this.transform.Find("RoomList/Scroll View");
		var gridTransform = scrollViewTransform.Find("grid");

		// クリア
		foreach (var oldItem in gridTransform.Cast<UnityEngine.Transform>().ToList())
		{
			if (oldItem != null)
			{
				UnityEngine.Object.DestroyImmediate(oldItem.gameObject);
			}
		}

		var itemPrefab = UnityEngine.Resources.Load<UnityEngine.GameObject>("Communication/Prefabs/RoomListItem");
		this.OnPrepareAssetBundleAsObservable().Subscribe(_ =>
		{
			var listItemList = new List<UnityEngine.GameObject>();

			this.topicList.ForEach(topic =>
			{
				var itemObj = GameObjectUtil.AddChild(itemPrefab, gridTransform, UnityEngine.Vector3.zero);
				listItemList.Add(itemObj);
				itemObj.AddMissingComponent<TopicListItem>().Prepare(topic);
			});
			gridTransform.GetComponent<UIGrid>().Reposition();

			// Without this flag, every preparation would jump the list back to its start, even
			// when only returning to the page.
			if (this.resetScroll)
			{
				scrollViewTransform.GetComponent<UIScrollView>().ResetPosition();
				this.resetScroll = false;
			}

			// 破棄
			UniRx.Disposable.Create(() =>
			{
				listItemList.ForEach(item => UnityEngine.Object.Destroy(item));
			}).DisposeWhenSlideOutAll(this);
		});
	}

	/// <summary>
	/// リソースの取得をすると呼ばれるメソッド.
	/// </summary>
	private void WillFetchResource()
	{
		SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(TopicListItem.ROOM_ICON_SPRITE_PATH);
	}

	//-----------------------static

	/// <summary>
	/// ルーム一覧ページを準備する.
	/// </summary>
	public static void PrepareTopicListPage()
	{
		Requester
			.StartWith(new TopicListRequest())
			.Done(res =>
			{
				var response = res as TopicListResponse;
				var topicList = response.Topics
					.Select(t => new Topic(t))
					.ToList();

				Page.GoToNextPage<TopicListPage>("Communication/Prefabs", "RoomListPanel")
					.Subscribe(page => page.Prepare(topicList));
			});
	}
}
