/*
 * Keeps one indicator per carousel item under a `UIGrid` and highlights the current one. It
 * rebuilds when the item list changes and re-highlights when the carousel index changes.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(UIGrid))]
public class CarouselIndicators : MonoBehaviour {
	[SerializeField]
	private UILoopableCarousel carousel;
	[SerializeField]
	private GameObject indicatorPrefab;
	[HideInInspector]
	[SerializeField]
	private UIGrid grid;

	private List<Indicator> indicatorList = new List<Indicator>();

	private void Awake() {
		carousel.GetComponent<ItemListManager>().onChange += (list) => {
			Initialize(list.Count);
		};

		carousel.onCurrentIndexChanged += (index) => {
			UpdateIndicators(index);
		};
	}

	public void Initialize(int count) {
		// The difference decides the action: positive creates that many indicators, negative
		// removes from the end, and zero returns without repositioning.
		var i = count - indicatorList.Count;
		if (i > 0) {
			for (int j = 0; j < i; j++) {
				GameObject ind = GameObjectUtil.CreateGameObject(indicatorPrefab, gameObject);
				indicatorList.Add(ind.GetComponent<Indicator>());
			}
		} else if (i < 0) {
			for (int j = indicatorList.Count - 1; j >= count; j--) {
				Indicator ind = indicatorList[j];
				Destroy(ind.gameObject);
				// `Destroy` is deferred to the end of the frame, so detaching now keeps the
				// indicator out of `grid.Reposition` below.
				ind.transform.parent = null;
				indicatorList.RemoveAt(j);
			}
		} else {
			return;
		}
		grid.Reposition();
		UpdateIndicators(carousel.CurrentIndex);
	}

	public void UpdateIndicators(int currentIndex) {
		if (indicatorList == null) {
			return;
		}
		for (int i = 0; i < indicatorList.Count; i++) {
			var indicator = indicatorList[i];
			// Only the index equal to `currentIndex` is enabled, so an out-of-range index leaves
			// every indicator disabled.
			if (i == currentIndex) {
				indicator.Enable();
			} else {
				indicator.Disable();
			}
		}
	}
}
