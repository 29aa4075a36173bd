/*
 * Lays out tradeable items as a horizontally flicked carousel of rows, ten items per row.
 * PrepareCache must run first to look up the scroll view, grid, centering component and arrow
 * buttons. Prepare then builds rows named "1", "2" and so on, and wires the flick sound, the
 * centering callback and the arrows. The row names double as page numbers: centering, arrow clicks
 * and FocusItemTrade all parse or search them, and currentCenteredObject tracks the row last
 * centered.
 */
using System.Collections.Generic;
using UniLinq;
using UniRx;
using UnityEngine;

public class BoutiqueCarousel : MonoBehaviour
{
	static readonly int LIST_ITEM_COUNT = 10;

	/// <summary>リストのプレハブ</summary>
	GameObject listRowPrefab;
	List<ItemTrade> itemTradeList;

	/// <summary>スクロールビュー</summary>
	UIScrollView carouselScrollView;

	/// <summary>グリッド</summary>
	UIGrid carouselGrid;

	/// <summary>CenterOnChildオブジェクト</summary>
	UICenterOnChild carouselCenterOnChild;

	UIButton rightArrowButton;
	UIButton leftArrowButton;

	GameObject currentCenteredObject;

	public void PrepareCache()
	{
		carouselScrollView      = transform.Find("Scroll View").GetComponent<UIScrollView>();
		carouselGrid            = transform.Find("Scroll View/grid").GetComponent<UIGrid>();
		carouselCenterOnChild   = transform.Find("Scroll View/grid").GetComponent<UICenterOnChild>();
		rightArrowButton        = transform.Find("listArrow/R/arrowR").GetComponent<UIButton>();
		leftArrowButton         = transform.Find("listArrow/L/arrowL").GetComponent<UIButton>();

		listRowPrefab = Resources.Load<GameObject>("ShoppingMall/Prefabs/BoutiqueListRow");

		rightArrowButton.gameObject.SetActive(false);
		leftArrowButton.gameObject.SetActive(false);
	}

	public void Prepare(IBoutiqueListItemSelectObserver observer, List<ItemTrade> itemTradeList)
	{
		this.itemTradeList = itemTradeList;

		var empty = transform.Find("Empty").gameObject;
		// Items are grouped by position divided by LIST_ITEM_COUNT. For 23 items this gives groups
		// 0, 1 and 2 holding 10, 10 and 3 items, which become rows "1", "2" and "3".
		var itemRows = itemTradeList
			.Select((itemTrade, i) => Tuple.Create(itemTrade, i / LIST_ITEM_COUNT))
			.GroupBy(pair => pair.Item2, pair => pair.Item1);

		Transform focusTarget = null;
		int itemIndex = 1;
		foreach (var itemRow in itemRows)
		{
			var row = NGUITools.AddChild(carouselGrid.gameObject, listRowPrefab).GetComponent<BoutiqueListRow>();
			row.transform.SetParent(carouselGrid.transform, false);

			row.Prepare(observer, itemRow);

			row.name = itemIndex.ToString();
			row.gameObject.SetActive(true);

			itemIndex++;
			if (focusTarget == null)
			{
				focusTarget = row.transform;
			}
		}

		carouselGrid.Reposition();
		empty.SetActive(itemTradeList.Count <= 0);

		FlickCarouselComponent carousel = carouselGrid.gameObject.AddMissingComponent<FlickCarouselComponent>();
		carousel.Prepare(carouselCenterOnChild, 0);
		carousel.onFlick = (FlickComponent.Direction _) => {
			SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.SwipeNormal);
		};

		// Centering updates the arrows from the row's name and remembers the row, which
		// OnArrowClick reads as its starting page.
		carouselCenterOnChild.onCenter = (GameObject centeredObject) =>
		{
			if (centeredObject == null)
			{
				return;
			}
			UpdateArrow(int.Parse(centeredObject.name));
			currentCenteredObject = centeredObject;
		};

		UIButtonExtensions.SetOnClick(leftArrowButton, () => { OnArrowClick(leftArrowButton.gameObject); });
		UIButtonExtensions.SetOnClick(rightArrowButton, () => { OnArrowClick(rightArrowButton.gameObject); });

		if (focusTarget != null)
		{
			carouselCenterOnChild.CenterOn(focusTarget);
		}
	}

	#region LeftRight Arrow

	public void OnArrowClick(GameObject gameObject)
	{		
		string name = gameObject.name;
		int currentNumber = int.Parse(currentCenteredObject.name);
		// The page is clamped between 1 and the number of rows, so clicking left on row 1 or right
		// on the last row re-centers the same row.
		if (name == "arrowL" && currentNumber > 1)
		{
			currentNumber -= 1;
		}
		if (name == "arrowR" && currentNumber < carouselGrid.GetChildList().Count)
		{
			currentNumber += 1;
		}
		var nextRow = carouselGrid.transform.Find(currentNumber.ToString());
		carouselCenterOnChild.CenterOn(nextRow);
	}

	#endregion

	public void DestroyItems()
	{
		// Destroy is deferred to the end of the frame, so the children are also detached right
		// away to leave the grid empty at once.
		foreach (Transform child in carouselGrid.transform)
		{
			carouselGrid.RemoveChild(child);
			GameObject.Destroy(child.gameObject);
		};
		carouselGrid.transform.DetachChildren();

		rightArrowButton.gameObject.SetActive(false);
		leftArrowButton.gameObject.SetActive(false);
	}

	public Transform FocusItemTrade(ItemTrade itemTrade)
	{
		if (itemTradeList.Count <= 0 || itemTrade == null)
		{
			return null;
		}

		int index = itemTradeList.IndexOf(itemTrade);
		// For index 12, the page is 12 / 10 + 1 = 2 and the slot within that row is 12 % 10 = 2.
		int page = (index / LIST_ITEM_COUNT) + 1;

		// Pageが1始まりなので合わせる
		int itemIndex = index % LIST_ITEM_COUNT;

		var listRowObject = carouselGrid.transform.Find(page.ToString());
		if(listRowObject == null) {	return null; }

		var row = listRowObject.GetComponent<BoutiqueListRow>();

		carouselCenterOnChild.CenterOn(listRowObject);
		var item = row.FindItemByIndex(itemIndex);

		return item;
	}


	public void TabSelect()
	{
		gameObject.SetActive(true);
		carouselGrid.Reposition();
	}

	public void UpdateArrow(int nextIndex)
	{

		// With no rows, both arrows hide. Otherwise the left arrow hides on the first page and the
		// right arrow on the last, so a single row shows neither.
		if(carouselGrid.GetChildList().Count <= 0 )
		{
			rightArrowButton.gameObject.SetActive(false);
			leftArrowButton.gameObject.SetActive(false);
			return;
		}

		rightArrowButton.gameObject.SetActive(true);
		leftArrowButton.gameObject.SetActive(true);

		if (nextIndex == 1)
		{
			leftArrowButton.gameObject.SetActive(false);
		}
		if (nextIndex == carouselGrid.GetChildList().Count)
		{
			rightArrowButton.gameObject.SetActive(false);
		}
	}
}
