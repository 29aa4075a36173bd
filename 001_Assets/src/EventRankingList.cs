/*
 * Drives the event ranking panel: a paged list of player rows, a strip of jump buttons (the
 * player's own position plus one per bonus range), pagination, and arrow buttons that scroll the
 * strip. Initialize supplies the context, Prepare builds the views and subscribes to button
 * events, and Teardown releases them. Each jump or page click asks the context for new rankings,
 * then registers and fetches asset bundles for the new rows before rebuilding the list from
 * Context.RankingList. Clicks on user rows are forwarded through a subject that the page
 * subscribes to.
 */
using System;
using System.Linq;
using UnityEngine;
using UniRx;

public class EventRankingList : MonoBehaviour {
	/// <summary>
	/// One window shared by both the throttling of page clicks and the delay before pagination is
	/// refreshed.
	/// </summary>
	static readonly TimeSpan DISABLE_BUTTON_SECONDS = TimeSpan.FromSeconds(1);

	public EventContext Context { get; private set; }

	[SerializeField]
	VariableScrollView rankingScrollView;
	[SerializeField]
	VariableScrollView bonusRangeScrollView;

	[SerializeField]
	PaginationItem pagination;

	[SerializeField]
	UIButton leftArrowButton;
	[SerializeField]
	UIButton rightArrowButton;

	/// <summary>
	/// Holds the subscriptions made here, including in-flight fetch chains; Teardown clears it,
	/// which disposes them so their callbacks stop.
	/// </summary>
	CompositeDisposable disposables = new CompositeDisposable();

	Subject<string> onClickUserSubject = new Subject<string>();

	public void Initialize(EventContext context) {
		Context = context;
	}

	public void Prepare() {
		PrepareRanking();
		PreparePagination();
		PrepareBonusRange();

		PrepareEvents();
	}

	public void Teardown() {
		rankingScrollView.Teardown();
		bonusRangeScrollView.Teardown();

		Context = null;

		disposables.Clear();
	}
	
	public IObservable<UniRx.Unit> FetchAssetBundles() {
		// Registration happens inside the subscribe callback, so bundles are queued only when the
		// observable is subscribed, just before ResourceService's fetch starts.
		return Observable.Create<UniRx.Unit>((observer) => {
				WillFetchAssetBundles();
				return ResourceService.Instance.FetchAsObservable().Subscribe(observer);
			});
	}

	public void WillFetchAssetBundles() {
		var resourceService = ResourceService.Instance;
		foreach(var ranking in Context.RankingList) {
			var assetBundlePath = UnitAssetPath.GetIconAssetBundle(ranking.LeaderUnitMasterId);
			resourceService.WillFetch(assetBundlePath);

			var degree = new Degree(ranking.Degree);
			var degreeAssetBundlePath = degree.AssetBundlePath;
			resourceService.WillFetch(degreeAssetBundlePath);
		}
	}

	void PrepareRanking() {
		// With no rows, the list is cleared and pagination hidden instead of building anything.
		if(Context.RankingList.IsBlank()) {
			PrepareBlank();
			return;
		}

		var count = Context.RankingList.Count;

		// Rows are built without layout, each wired to forward its user id, and the list is laid
		// out once afterwards.
		rankingScrollView.PrepareWithoutReposition<EventRankingListItem>(count, (i, item) => {
			item.Prepare(Context.RankingList[i]);

			item.SetOnClick(OnClickUser);
		});

		rankingScrollView.Reposition();
	}

	void PrepareBonusRange() {
		// Adds one slot for the own-rank button at index 0, so range k sits at index k + 1; 4
		// ranges give 5 buttons, and button 3 maps to RankingBonusRangeList[2].
		var count = Context.RankingBonusRangeList.Count + 1;
		bonusRangeScrollView.Prepare<LabelButtonListItem>(count, (i, item) => {
			if(i == 0) {
				item.Prepare("自分の順位");
				item.SetOnClick(() => {
					OnClickSelf(item);
				});
			} else {
				var bonusRange = Context.RankingBonusRangeList[i - 1];
				var label = string.Format("{0}位〜\n{1}位", bonusRange.minBorderRank, bonusRange.maxBorderRank);
				item.Prepare(label);
				item.SetOnClick(() => {
					OnClickBonusRange(item, bonusRange);
				});
			}
		});

		// The own-rank button starts out highlighted.
		UpdateButtonSprite(bonusRangeScrollView.ItemList.First().GetComponent<LabelButtonListItem>());
	}

	void PreparePagination() {
		if(pagination == null) {
			return;
		}

		// fromRank is zero-based: a page whose first row is rank 51 passes 50, and an empty list
		// passes 0.
		var fromRank = Context.RankingList.Count <= 0 ? 0 : Context.RankingList[0].Rank - 1;
		var toRank = Context.RankingList.Count;
		var maxRank = Context.RankingsPerPage;
		pagination.gameObject.SetActive(true);
		pagination.Prepare(fromRank, Context.IsLastPage);

		// Moved to the last sibling so it stays after every other child of its parent.
		pagination.transform.SetAsLastSibling();
	}

	void PrepareEvents() {
		// ページネーション
		if(pagination != null) {
			// Each page click is handled twice: the throttled handlers below start the fetch
			// immediately, and these delayed ones refresh pagination one second later.
			pagination.OnClickBackAsObservable()
				.Delay(DISABLE_BUTTON_SECONDS)
				.Subscribe(_ => {
					PreparePagination();
				})
				.AddTo(disposables);

			pagination.OnClickNextAsObservable()
				.Delay(DISABLE_BUTTON_SECONDS)
				.Subscribe(_ => {
					PreparePagination();
				})
				.AddTo(disposables);

			// ThrottleFirst passes the first click and drops the rest for one second, so rapid
			// taps start only one fetch.
			pagination.OnClickBackAsObservable()
				.ThrottleFirst(DISABLE_BUTTON_SECONDS)
				.Subscribe(_ => {
					OnClickBack();
				})
				.AddTo(disposables);

			pagination.OnClickNextAsObservable()
				.ThrottleFirst(DISABLE_BUTTON_SECONDS)
				.Subscribe(_ => {
					OnClickNext();
				})
				.AddTo(disposables);
		}

		// ランキングブロック選択
		if(leftArrowButton != null) {
			leftArrowButton.OnClickAsObservable()
				.Subscribe(_ => {
					OnClickLeftArrow();
				})
				.AddTo(disposables);
		}

		if(rightArrowButton != null) {
			rightArrowButton.OnClickAsObservable()
				.Subscribe(_ => {
					OnClickRightArrow();
				})
				.AddTo(disposables);
		}
	}

	void UpdateButtonSprite(LabelButtonListItem selectedItem) {
		foreach(var item in bonusRangeScrollView.ItemList) {
			var button = item.GetComponent<UIButton>();
			// Only the selected strip button gets the highlighted sprite; all others get the off
			// sprite.
			button.normalSprite = (selectedItem == item ? "EventPageButton" : "EventPageButtonOff");
		}
	}

	void PrepareBlank() {
		rankingScrollView.Clear();
		if(pagination != null) {
			pagination.gameObject.SetActive(false);
		}
	}

	public void OnClickUser(string userId) {
		onClickUserSubject.OnNext(userId);
	}

	public IObservable<string> OnClickUserAsObservable() {
		return onClickUserSubject.AsObservable();
	}

	public void OnClickSelf(LabelButtonListItem selectedItem) {
		UpdateButtonSprite(selectedItem);
		FetchSelfRankings();
	}

	public void OnClickBonusRange(LabelButtonListItem selectedItem, RankingBonusRange bonusRange) {
		UpdateButtonSprite(selectedItem);
		FetchRankings(bonusRange.minBorderRank);
	}

	public void OnClickLeftArrow() {
		// Equal steps in opposite directions for the left and right arrows.
		bonusRangeScrollView.ScrollView.Scroll(-2f);
	}

	public void OnClickRightArrow() {
		bonusRangeScrollView.ScrollView.Scroll(2f);
	}

	public void OnClickBack() {
		if(Context.RankingList.Count == 0) {
			return;
		}

		// A page that already starts at rank 1 has no earlier page.
		if(Context.RankingList[0].Rank == 1) {
			return;
		}

		pagination.DisableButtons();

		// Steps back one page, clamped at rank 1: a first rank of 31 with 20 per page gives
		// max(11, 1) = 11, and a first rank of 11 gives max(-9, 1) = 1.
		var nextRank = Mathf.Max(Context.RankingList[0].Rank - Context.RankingsPerPage, 1);
		FetchRankings(nextRank);
	}

	public void OnClickNext() {
		if(Context.RankingList.Count == 0) {
			return;
		}

		// A page shorter than a full page is treated as the last one, so Next does nothing.
		if(Context.RankingList.Count < Context.RankingsPerPage) {
			return;
		}

		pagination.DisableButtons();

		// A first rank of 21 with 20 per page requests from rank 41.
		var nextRank = Context.RankingList[0].Rank + Context.RankingsPerPage;
		FetchRankings(nextRank);
	}

	void FetchSelfRankings() {
		FetchRankingsCore(() => {
			return Context.FetchSelfRankings(false);
		});
	}

	void FetchRankings(int rank) {
		FetchRankingsCore(() => {
			return Context.FetchRankings(rank, false);
		});
	}

	/// <summary>
	/// SelectMany chains the ranking fetch and then the asset-bundle fetch, so rows are rebuilt
	/// only after both have emitted.
	/// </summary>
	void FetchRankingsCore(Func<IObservable<EventContext>> fetchAsObservable) {
		fetchAsObservable()
			.SelectMany(_ => FetchAssetBundles())
			.Subscribe(_ => {
				PrepareRanking();
			})
			.AddTo(disposables);
	}
}
