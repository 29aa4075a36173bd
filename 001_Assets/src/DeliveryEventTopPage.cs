/*
 * Runs the delivery event's top page. It shows the event name, schedule, navigator, score and
 * bonus summaries, plays the opening, how-to-play and ending steps, and lets the player deliver
 * items for rewards. CreatePage fetches the user's delivery status before moving to the page.
 * Resources are queued on fetch and the summaries refresh on each activation. After the slide-in,
 * the story coroutine runs before PrepareEvent subscribes the buttons. A delivery asks for
 * confirmation, executes on the context, fetches and plays its animation, refreshes the summaries
 * and then shows any bonus stories one after another.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using API;

public class DeliveryEventTopPage : EventTopPage<DeliveryEvent>
{
	/// <summary>Information.</summary>
	[SerializeField]
	private DeliveryEventInformation information;

	/// <summary>Navigator.</summary>
	[SerializeField]
	private DeliveryEventNavigator navigator;

	/// <summary>Quest button.</summary>
	[SerializeField]
	private UIButton questButton;

	/// <summary>Name summary.</summary>
	[SerializeField]
	private DeliveryEventNameSummary nameSummary;

	/// <summary>Score summary.</summary>
	[SerializeField]
	private DeliveryScoreSummary scoreSummary;

	/// <summary>Bonus summary.</summary>
	[SerializeField]
	private DeliveryBonusSummary bonusSummary;

	/// <summary>Bottom tween transform.</summary>
	[SerializeField]
	private Transform bottomTweenTransform;

	/// <summary>Top tween transform.</summary>
	[SerializeField]
	private Transform topTweenTransform;

	/// <summary>Unit tween transform.</summary>
	[SerializeField]
	private Transform unitTweenTransform;

	public static IObservable<DeliveryEventTopPage> CreatePage(EventContext context, GameObject parentObject)
	{
		// Page navigation starts only after the delivery status fetch emits, and Do prepares each
		// emitted page. The context is cast with as, so a context that is not a DeliveryEvent
		// reaches Prepare as null.
		return context.FetchUserDeliveryStatus().SelectMany(_ => {
			return Page.GoToNextPage<DeliveryEventTopPage>("CaravanEvent/Prefabs", "CaravanEventTopPanel", parentObject);
		}).Do(page => {
			page.Prepare(context as DeliveryEvent);
		});
	}

	protected override void PrepareOnce()
	{
		this.UseHeader(Page.HeaderPosition.Visible);
		this.UseSubFooter();
		this.PrepareCache();
		this.PreparePart();

		/////////////////////////////////
		// 表示開始時に読み込み
		this.OnWillFetchResourceAsObservable().Subscribe(_ =>
		{
			// Besides the background and BGM, this queues the image, face and position model of
			// every navigator entry, because DeliveryEventNavigator loads them synchronously. It
			// also queues the delivery item icon and, when there is one, the next bonus reward's
			// bundle.
			this.UseEventBackground(this.Context.ChapterId);
			this.UseEventBgm(this.Context.ChapterId);

			// ナビゲーター
			foreach (var navigator in Context.DeliverySummary.NavigatorList)
			{
				SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(AssetPath.StoryImagePath(navigator.ImageId));
				SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(AssetPath.StoryFacePath(navigator.ImageId));
				SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(AssetPath.ImagePositionModelPath(navigator.ImageId));
			}

			SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(AssetPath.DeliveryItemIconAssetBundlePath(Context.DeliverySummary.DeliveryItemId));

			// 特別報酬
			var bonus = Context.GetNextDeliveryBonus();
			if (bonus != null)
			{
				Item.WillFetchAssetBundle((ItemType)bonus.ItemTypeId, bonus.ChildMasterId, bonus.Params);
			}
		});

		/////////////////////////////////
		// 表示される度に実行
		this.OnActivateAsObservable().Subscribe(_ =>
		{
			// イベント名表示.
			this.nameSummary.Prepare(Context);

			// イベント表示.
			this.information.Prepare(Context);

			// ナビゲーター表示.
			this.navigator.Prepare(Context);

			// スコア
			this.scoreSummary.Prepare(Context);

			// 報酬概要
			this.bonusSummary.Prepare(Context);

			// クエストボタン.
			this.questButton.SetEnabled(Context.State == EventContext.EventState.Open);
		});

		// SelectMany waits for the story coroutine to finish, so the buttons wired in PrepareEvent
		// are subscribed only after the stories and the how-to-play popup are done.
		this.OnSlideInAllAsObservable().SelectMany(_ => this.ShowEventTopPageStoryCoroutine()).Subscribe(_ => {
			this.PrepareEvent();
		});
	}

	private IEnumerator ShowEventTopPageStoryCoroutine()
	{
		// 開催前イベントのストーリ表示.
		if (Context.UserDeliveryData.IsOpening)
		{
			var openingStoryId = Context.DeliverySummary.OpeningStory.StoryId;
			yield return this.ShowEventStoryAsync(openingStoryId).ToYieldInstruction();
			// The flag is cleared only after the story completes. The ending below needs both the
			// Closing state and its own flag.
			Context.UserDeliveryData.IsOpening = false;
		}

		// ゲームの遊び方.
		if (HowToPlayPopup.IsShow(Context))
		{
			yield return HowToPlayPopup.WaitForPopupClose(Context);
		}

		// 終了前イベントのストーリ表示.
		if (Context.State == EventContext.EventState.Closing && Context.UserDeliveryData.WillShowEnding)
		{
			var endingStoryId = Context.DeliverySummary.EndingStory.StoryId;
			yield return this.ShowEventStoryAsync(endingStoryId).ToYieldInstruction();
			Context.UserDeliveryData.WillShowEnding = false;
		}
	}

	/// <summary>PreparePart.</summary>
	protected void PreparePart()
	{
		// 下アニメーション.
		var bottomAnchor = this.transform.Find("BottomAnchor");
		// Offsets are given in each anchor's local space and converted with TransformPoint, so the
		// tween points follow where the anchors sit.
		this.AddPart(this.bottomTweenTransform.gameObject,
			bottomAnchor.TransformPoint(new Vector3(0, -800, 0)),
			bottomAnchor.TransformPoint(new Vector3(0, 0, 0)));

		// 上アニメーション.
		var topAnchor = this.transform.Find("TopAnchor");
		this.AddPart(this.topTweenTransform.gameObject,
			topAnchor.TransformPoint(new Vector3(0, 0, 0)),
			topAnchor.TransformPoint(new Vector3(0, -250, 0)));

		// キャラ.
		this.AddPart(this.unitTweenTransform.gameObject,
			this.transform.TransformPoint(new Vector3(900, 0, 0)),
			this.transform.TransformPoint(new Vector3(0, 0, 0)));
	}

	/// <summary>キャッシュの生成.</summary>
	protected override void PrepareCache()
	{
		base.PrepareCache();
	}

	/// <summary>イベント情報表示の準備.</summary>
	protected void PrepareEvent()
	{
		// PrepareEvent runs after every slide-in, so each subscription is tied to the page's
		// teardown with DisposeWhenTeardown.
		this.information.OnClickDetailAsObservable().Subscribe(_ => {
			// 詳細を表示.
			OnDetailTap();
		}).DisposeWhenTeardown(this);

		// 限定ユニットボタン
		this.information.OnClickBonusUnitAsObservable().Subscribe(_ => {
			this.OnClickBonusUnit();
		}).DisposeWhenTeardown(this);

		// 報酬一覧をタップするとき.
		this.bonusSummary.OnClickDeliveryDetailAsObservable().Subscribe(_ => {
			this.OnClickDeliveryBonus();
		}).DisposeWhenTeardown(this);

		// ガチャ詳細一覧.
		this.information.OnClickGachaDetailAsObservable().Subscribe(_ => {
			this.OnClickDeliveryGachaDetail();
		}).DisposeWhenTeardown(this);

		// 現在の納品可能回数分納品を実行する.
		this.bonusSummary.OnClickSingleDeliveryAsObservable().Subscribe(_ => {
			this.OnClickSingleDelivery();
		}).DisposeWhenTeardown(this);

		// 納品可能回数分複数納品回数分納品を実行する.
		this.bonusSummary.OnClickMultiDeliveryAsObservable().Subscribe(_ => {
			this.OnClickMultiDelivery();
		}).DisposeWhenTeardown(this);
	}

	public void OnClickQuest()
	{
		Page.manager.OnQuestTap();
	}

	/// <summary>ボーナスユニットをタップする.</summary>
	public void OnClickBonusUnit()
	{
		var task = this.Context.FetchPickupBonuses();
		task.Subscribe(_ => {
			// Only after the pickup bonuses arrive is the page pushed onto the page stack and torn
			// down; the list page is then created under the manager's L2 object.
			Page.stack.Push(this);
			this.Teardown();

			// ボーナスユニット一覧.
			var page = EventBonusUnitListPage.CreatePage(Page.manager.L2Object);
			page.Prepare(Context);
		});
	}

	/// <summary>報酬一覧をタップする</summary>
	public void OnClickDeliveryBonus()
	{
		var task = this.Context.FetchDeliveryBonuses();
		task.Subscribe(_ => {
			DeliveryEventBonusListPopup.ShowPopup(this.Context, Page.manager.L5Object);
		});
	}

	/// <summary>ガチャ詳細一覧をタップする</summary>
	public void OnClickDeliveryGachaDetail()
	{
		var task = this.Context.FetchDeliveryGachaDetail();
		task.Subscribe(_ => {
			// Follows the same order as OnClickBonusUnit: fetch first, then push and tear down,
			// then create the page under L2.
			Page.stack.Push(this);
			this.Teardown();

			var page = DeliveryEventGachaDetailListPage.CreatePage(Page.manager.L2Object);
			page.Prepare(Context);
		});
	}

	/// <summary>現在の納品可能回数分納品を実行する.</summary>
	public void OnClickSingleDelivery()
	{
		// Single and multi delivery differ only in which executable count they read from the bonus
		// summary.
		var executableCount = this.bonusSummary.singleExecutableCount;
		this.ExecuteDeliveryCore(executableCount);
	}

	/// <summary>納品可能回数分複数納品回数分納品を実行する.</summary>
	public void OnClickMultiDelivery()
	{
		var executableCount = this.bonusSummary.multiExecutableCount;
		this.ExecuteDeliveryCore(executableCount);
	}

	/// <summary>Executes the delivery core.</summary>
	public void ExecuteDeliveryCore(int count)
	{
		// The shown cost is DeliveryCost times count. For example, a cost of 10 with count 3 asks
		// to spend 30 items for 3 deliveries.
		var items = this.Context.UserDeliveryData.DeliveryCost * count;
		var message = "{0}{1}を消費して\n{2}回納品しますか？".F(items, Context.DeliverySummary.DeliveryitemUnitName, count);
		// The parameter is passed to ExecuteDelivery and read afterwards both to build the
		// animation and for BonusStoryIdQueue.
		var animationParameter = new DeliveryEventAnimation.Parameter();
		Popup.Instance.Confirm(message).Done(() => {
			this.Context.ExecuteDelivery(count, animationParameter).Subscribe(_ => {
				var deliveryAnimation = new DeliveryEventAnimation(animationParameter);

				// The next bonus bundle and the animation resources are fetched before playback,
				// and the summaries refresh only once the animation has ended.
				var bonus = this.Context.GetNextDeliveryBonus();
				if (bonus != null)
				{
					Item.WillFetchAssetBundle((ItemType)bonus.ItemTypeId, bonus.ChildMasterId, bonus.Params);
				}

				deliveryAnimation.WillFetchDeliveryAnimationResouce();

				SingletonMonoBehaviour<ResourceService>.Instance.Fetch().Done(() => {
					this.PlayAnimation(deliveryAnimation).Subscribe(__ => {
						this.bonusSummary.Prepare(Context);
						this.scoreSummary.Prepare(Context);
						this.ShowEventStory(animationParameter.BonusStoryIdQueue);
					});
				});
			});
		});
	}

	/// <summary>Plays the animation.</summary>
	public IObservable<UniRx.Unit> PlayAnimation(DeliveryEventAnimation deliveryAnimation)
	{
		// Prepares and runs the animation coroutine when subscribed, then emits a single Unit and
		// completes after the coroutine ends.
		return Observable.Create<UniRx.Unit>(observer => {
			deliveryAnimation.Prepare(Context);
			Observable.FromCoroutine(deliveryAnimation.Play).Subscribe(_ => {
				observer.OnNext(UniRx.Unit.Default);
				observer.OnCompleted();
			});
			return null;
		});
	}

	private IObservable<UniRx.Unit> ShowEventStoryAsync(int storyId)
	{
		return this.Context.ShowEventStoryAsync(storyId);
	}

	public void ShowEventStory(Queue<int> storyIdQueue)
	{
		// Stories play one at a time: each call dequeues one id and recurses only after that story
		// resolves. An empty queue returns at once.
		if (storyIdQueue.Count <= 0)
		{
			return;
		}

		var storyId = storyIdQueue.Dequeue();
		this.ShowEventStoryCore(storyId).Done(() => {
			this.ShowEventStory(storyIdQueue);
		});
	}

	private Promises.Promise ShowEventStoryCore(int storyId)
	{
		// Turns the story observable into a promise that resolves when the observable emits.
		var promises = new Promises.Deferred();
		this.Context.ShowEventStoryAsync(storyId).Subscribe(_ => {
			promises.Resolve();
		});
		return promises;
	}
}
