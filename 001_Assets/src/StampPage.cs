/*
 * Lets the player choose a stamp and post it to the topic passed to Prepare(Topic), which must be
 * set before any post. A single tap previews a stamp in the selected slot, and tapping that slot
 * posts it; a double tap posts at once. After a successful post the page tears down, and the stamp
 * moves to the front of a history of up to eight ids kept in prefs under keys "1" to "8", which
 * the history row reads back. The full list is built as rows of four from
 * UserService.AvailableStamps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

public class StampPage : ObservablePage {
	private static int STAMP_LIST_COLUMN_COUNT = 4;
	private static int STAMP_HISTORY_COUNT = 8;
	public static string STAMP_HISTORY_KEY = "StampHistory";
	/// <summary>
	/// Empty fallback used when no history is saved. It is only read and never written into.
	/// </summary>
	private static Dictionary<string, int> DEFAULT_STAMP_HISTORY = new Dictionary<string, int>{ };

	private Topic topic;
	private UIButton selectedStampButton;
	private Transform labelTransform;
	private Stamp selectedStamp;

	public void Prepare(Topic topic) {
		this.topic = topic;
		Prepare ();
	}

	protected override void PrepareOnce() {
		HideHeader ();
		HideSubHeader ();
		PreparePart ();
		PrepareCloseButton ();
		PrepareStamp ();
		PrepareBackKey ();
		OnWillFetchResourceAsObservable().Subscribe (_ => WillFetchResource ());
	}

	private void PreparePart() {
		var stampTransform = transform.Find ("Stamp");
		AddPart (stampTransform.gameObject, transform.TransformPoint (new Vector3 (0, -1200)), transform.TransformPoint (new Vector3 (0, -289)));
	}

	private void PrepareCloseButton() {
		var button = transform.Find ("Stamp/Close/Button").GetComponent<UIButton> ();
		button.OnClickAsObservable ().Subscribe (_ => Teardown ());
	}

	private void PrepareStamp() {
		var stampTransform = transform.Find ("Stamp");
		var selectedStampTransform = stampTransform.Find ("Stamp");
		labelTransform = stampTransform.Find ("Label");
		selectedStampButton = selectedStampTransform.GetComponent<UIButton> ();
		// Posts whatever OnStampClick last stored in selectedStamp. The history update runs only
		// after PostStamp completes.
		selectedStampButton.OnClickAsObservable ().Subscribe (_ => topic.PostStamp (selectedStamp).Done(()=> {Teardown(); UpdateStampHistory(selectedStamp);}));

		OnPrepareAsObservable().Subscribe(_  => {
			// Each prepare hides the preview slot and shows the hint label until a stamp is
			// tapped.
			selectedStampTransform.gameObject.SetActive(false);
			labelTransform.gameObject.SetActive(true);
		});

		PrepareStampHistory ();
		PrepareStampList ();
	}

	private void PrepareStampHistory() {
		var stampHistoryTransform = transform.Find ("Stamp/List/StampHistory");
		OnPrepareAssetBundleAsObservable().Subscribe(_ => {
			var stampHistory = Singleton<PrefsUtil>.Instance.GetDictionary<int>(STAMP_HISTORY_KEY) ?? DEFAULT_STAMP_HISTORY;
			// Slot i shows the stamp saved under key i, and slots with no saved id are hidden.
			Enumerable.Range(1, STAMP_HISTORY_COUNT).ForEach(i => {
				var buttonTransform = stampHistoryTransform.Find(string.Format("{0}/Stamp", i));
				var key = i.ToString();
				if(stampHistory.ContainsKey(key)) {
					PrepareStampButton(buttonTransform, Stamp.getStamp(stampHistory[key]));
					buttonTransform.gameObject.SetActive(true);
				}
				else {
					buttonTransform.gameObject.SetActive(false);
				}
			});
		});
	}

	private void PrepareBackKey() {
		// The handler is removed once the page slides out, so the back key no longer tears this
		// page down.
		SingletonMonoBehaviour<BackKeyService>.Instance.AddHandler(PressBackKey);
		OnSlideOutAllAsObservable().Subscribe(_ => {
			SingletonMonoBehaviour<BackKeyService>.Instance.RemoveHandler(PressBackKey);
		});
	}

	private void UpdateStampHistory(Stamp stamp) {
		var oldStampHistory = Singleton<PrefsUtil>.Instance.GetDictionary<int>(STAMP_HISTORY_KEY) ?? DEFAULT_STAMP_HISTORY;
		var stampHistory = new Dictionary<string, int> ();
		// The new history is the posted id followed by the old ids with that id removed, capped at
		// eight. For example, old {"1":5,"2":7,"3":9} with 7 posted gives the old list [5,9] and
		// the result {"1":7,"2":5,"3":9}. With eight old ids that do not include the new one,
		// Min(8,7) keeps seven and drops the last.
		var oldStampList = Enumerable.Range(1, STAMP_HISTORY_COUNT)
			.Select(i => i.ToString()).Where(i => oldStampHistory.ContainsKey(i))
			.Select(i => oldStampHistory[i])
			.Where(stampId => stampId != stamp.Id).ToList();
		stampHistory["1"] = stamp.Id;
		Enumerable.Range (2, Mathf.Min(oldStampList.Count, STAMP_HISTORY_COUNT - 1)).ForEach (i => {
			stampHistory[i.ToString()] = oldStampList [i - 2];
		});
		Singleton<PrefsUtil>.Instance.Set<int> (STAMP_HISTORY_KEY, stampHistory);
		Singleton<PrefsUtil>.Instance.Save();
	}

	private void PrepareStampList() {
		var gridTransform = transform.Find("Stamp/List/Scroll View/grid");
		var scrollViewTransform = transform.Find("Stamp/List/Scroll View");
		var scrollView = scrollViewTransform.GetComponent<UIScrollView>();
		var grid = gridTransform.GetComponent<UIGrid>();
		// Existing children are snapshotted into a list so destroying them does not disturb the
		// enumeration. They are destroyed immediately so they are gone before the new rows are
		// added.
		foreach (Transform gridChildTransform in gridTransform.Cast<Transform>().ToList()) {
			if (gridChildTransform != null) {
				DestroyImmediate(gridChildTransform.gameObject);
			}
		}
		var stampListRowPrefab = Resources.Load<GameObject>("Communication/Prefabs/StampListRow");
		OnPrepareAssetBundleAsObservable().Subscribe(_ => {
			var stampList = SingletonMonoBehaviour<UserService>.Instance.AvailableStamps;
			// The row count is the ceiling of stamps divided by four. For example, 10 stamps give
			// 3 rows, and the last row's buttons for indices 10 and 11 are hidden. ToList forces
			// the lazy Select so the rows are created now.
			var rowObjectList = Enumerable.Range(0, Mathf.CeilToInt((float)stampList.Count / (float)STAMP_LIST_COLUMN_COUNT)).Select(row => {
				var stampListRow = NGUITools.AddChild(gridTransform.gameObject, stampListRowPrefab);
				var widget = stampListRow.GetComponent<UIWidget>();
				widget.leftAnchor.target = scrollViewTransform;
				widget.rightAnchor.target = scrollViewTransform;
				Enumerable.Range(0, 4).ForEach(column => {
					var buttonTransform = stampListRow.transform.Find(string.Format("{0}/Stamp", column + 1));
					var index = row * STAMP_LIST_COLUMN_COUNT + column;
					if(index < stampList.Count) {
						PrepareStampButton(buttonTransform, stampList[index]);
					}
					else {
						buttonTransform.gameObject.SetActive(false);
					}
				});
				return stampListRow;
			}).ToList();
			grid.Reposition();
			scrollView.ResetPosition();
			// Rows built here are destroyed when the page slides out.
			ObservablePageExtensions.DisposeWhenSlideOutAll(Disposable.Create(() => {
				rowObjectList.ForEach(gameObject => Destroy(gameObject));
			}), this);
		});
	}

	private void PrepareStampButton(Transform buttonTransform, Stamp stamp) {
		var button = buttonTransform.GetComponent<UIButton>();
		button.normalSprite2D = stamp.Sprite;
		var onClickObservable = button.OnClickAsObservable();
		// Clicks are buffered until 500 ms pass without another click. Two or more in a burst post
		// the stamp directly, and exactly one shows the preview, so a single tap takes effect only
		// after that pause. Both subscriptions are disposed on teardown.
		var dobuleObservable = onClickObservable.Buffer (onClickObservable.Throttle (TimeSpan.FromMilliseconds (500)));
		dobuleObservable.Where(a => a.Count >= 2).Subscribe(_ => {
			selectedStamp = stamp;
			topic.PostStamp(selectedStamp).Done(()=> {Teardown(); UpdateStampHistory(selectedStamp);});
		}).DisposeWhenTeardown(this);
		dobuleObservable.Where(a => a.Count == 1).Subscribe(_ => OnStampClick(stamp)).DisposeWhenTeardown(this);
	}

	private void OnStampClick(Stamp stamp) {
		selectedStampButton.gameObject.SetActive (true);
		selectedStampButton.normalSprite2D = stamp.Sprite;
		labelTransform.gameObject.SetActive (false);
		selectedStamp = stamp;
	}

	private void WillFetchResource() {
		// Queues every stamp in StampMap, not only the available ones, for resource fetching.
		var stampPaths = SingletonMonoBehaviour<UserService>.Instance.StampMap.Values.Select(stamp => stamp.AssetPath);
		SingletonMonoBehaviour<ResourceService>.Instance.WillFetch (stampPaths, 0);
	}

	private void PressBackKey() {
		Teardown();
	}

}
