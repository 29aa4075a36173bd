/*
 * Builds a page for choosing favourite stamps: a favourite panel on top and a grid of every
 * available stamp below. PrepareCache wires the bottom buttons and, once asset bundles are ready,
 * builds both lists and links each available stamp to the favourite slot that holds it. Clicking a
 * stamp and then a different one swaps their slots through the shared availableStampButton map.
 * Save writes the slot order to prefs; reset refills the slots from the available list.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniLinq;
using API;

public class StampSettingPage : ObservablePage, IStampSelectObserver
{
	/// <summary>
	/// Id of the first clicked stamp waiting for a second click, or -1 when nothing is selected.
	/// </summary>
	private int selectStampId = -1;
	/// <summary>
	/// Set when slots change without a save, so leaving the page asks for confirmation first.
	/// </summary>
	bool isSaveStampAlert = false;
	/// <summary>
	/// Keyed by stamp id; filled once the asset bundles are ready, so clicks before then cannot
	/// find their entries.
	/// </summary>
	Dictionary<int, StampIndexData> availableStampButton = new Dictionary<int, StampIndexData>();
	Transform bottom;
	StampSelectModel stampSelectModel;

	protected override void PrepareOnce()
	{
		UseSubHeader("お気に入りスタンプ設定");
		HideSubFooter();
		UseBGM(PageBgm.MyPage);
		UseBackground("MyPage/Common");
		// PrepareCache must run first, because PreparePart reads the bottom transform that it
		// assigns.
		PrepareCache();
		PreparePart();

		this.OnWillFetchResourceAsObservable().Subscribe(_ => {
			WillFetchResource();
		});
	}

	void PreparePart()
	{
		var tweenPanel = transform.Find("Tween").gameObject;
		var bottomPanel = bottom.gameObject;
		// Each panel gets two world points made from local offsets: the tween panel's run from 500
		// above the page to its origin, and the bottom panel's from -500 to -200.
		AddPart(tweenPanel, transform.TransformPoint(new Vector3(0f, 500f, 0f)), transform.TransformPoint(new Vector3(0f, 0f, 0f)));
		AddPart(bottomPanel, transform.TransformPoint(new Vector3(0f, -500f, 0f)), transform.TransformPoint(new Vector3(0f, -200f, 0f)));
	}

	void PrepareCache() {
		bottom = transform.Find("BottomTween");
		UIButton backButton = bottom.transform.Find("Bottom/BackButton/BackButton").GetComponent<UIButton>();
		UIButton saveButton = bottom.transform.Find("Bottom/OKButton/Button").GetComponent<UIButton>();
		UIButton resetButton = bottom.transform.Find("Bottom/ResetButton/Button").GetComponent<UIButton>();
		backButton.SetOnClick(() => {
			if(isSaveStampAlert){
				Popup.Instance.Confirm("変更内容が保存されていませんが\nページを移動しますか？")
				.Done(() => {
					Page.manager.OnBackTap();
				});
			}else{
				Page.manager.OnBackTap();
			}
		});
		saveButton.SetOnClick(() => {
			onSaveClick();
		});
		resetButton.SetOnClick(() => {
			onResetClick();
		});
		selectStampId = -1;
		OnPrepareAssetBundleAsObservable()
		.Subscribe (_ => {
			List<Stamp> availableStampList = UserService.Instance.AvailableStamps;
			Dictionary<int, Stamp> stampMap = UserService.Instance.StampMap;
			//設定対象
			stampSelectModel = StampSelectModel.Create (transform.Find ("Tween/FavoriteStampPanel"), new Vector3 (0f, 0f, 0f));
			stampSelectModel.transform.localPosition = new Vector3 (0f, 0f, 0f);
			stampSelectModel.UseSettingBG (true);
			stampSelectModel.ObserveSelectStamp ()
				.Subscribe (stampItem => {
					OnStampClick(stampItem);
				})
				.AddTo (this);
			stampSelectModel.SetTabEvent(()=>{
				ResetCursor();
			});

			//利用可能なスタンプ
			UIScrollView availableStampScrollView = transform.Find ("BottomTween/AvailableStampListPanel/ScrollView").GetComponent<UIScrollView> ();
			UIGrid availableStampGrid = availableStampScrollView.transform.Find ("Grid").GetComponent<UIGrid> ();
			var gridPrefab = Resources.Load<GameObject>("Battle/Prefabs/Multi/StampSelectGrid");
			// Groups consecutive stamps into rows by dividing their position by the column count,
			// so each run of STAMP_LIST_COLUMN_COUNT stamps becomes one StampSelectGrid.
			var gridGroup = availableStampList.Select((stamp, i) => Tuple.Create(stamp, i / StampSelectModel.STAMP_LIST_COLUMN_COUNT))
				.GroupBy(pair => pair.Item2, pair => pair.Item1);
			var gridList = new List<StampSelectGrid>();
			int gCount = 0;
			foreach (var g in gridGroup) {
				var grid = NGUITools.AddChild(availableStampGrid.gameObject, gridPrefab).GetComponent<StampSelectGrid>();
				grid.Prepare(this, g);
				// Names each grid by its creation order, starting at 0.
				grid.name = "" + gCount;
				gridList.Add(grid);
				gCount++;
			}
			// Drops grid items that have no stamp and indexes the rest by stamp id; the id becomes
			// the key of availableStampButton.
			var availableStampItemList = gridList.SelectMany(grid => grid.ItemList).Where (item => item.Stamp != null).ToDictionary (item => item.Stamp.Id, item => item);
			var settingStampItemList = stampSelectModel.GetStampSelectItems ();
			foreach (KeyValuePair<int, StampSelectItem> item in availableStampItemList) {
				StampIndexData data = new StampIndexData (item.Key, item.Value);
				if (settingStampItemList.ContainsKey (data.id)) {
					StampSelectItem setItem = settingStampItemList [data.id];
					data.settingItem = setItem;
					// The slot index is the position of the matching item in the favourite
					// dictionary's enumeration order.
					data.settingIndex = settingStampItemList.Values.ToList ().IndexOf (setItem);
					UpdateStampButtonUsing (data);
				} else {
					data.settingItem = null;
					data.settingIndex = -1;
				}
				availableStampButton.Add (item.Key, data);
			}
			availableStampGrid.Reposition ();
			availableStampScrollView.ResetPosition ();
			availableStampScrollView.SetDragAmount (0, 0, true);
		});
	}

	void WillFetchResource()
	{
		// Queues the asset path of every stamp in StampMap, not only the available ones.
		var assetPathList = UserService.Instance.StampMap.Values.Select(stamp => stamp.AssetPath);
		ResourceService.Instance.WillFetch(assetPathList, 0);
	}

	void Dispose()
	{
		availableStampButton.Clear();
	}

	public void OnClickStamp(StampSelectItem stampItem)
	{
		OnStampClick (stampItem);
	}

	/// <summary>
	/// Runs in two steps. The first click only records the id and shows a cursor. The second click
	/// on a different stamp swaps the two entries' slot item and index. Both ids must be keys of
	/// availableStampButton.
	/// </summary>
	void OnStampClick(StampSelectItem stampSelectItem)
	{
		if (selectStampId == -1) {

			selectStampId = stampSelectItem.Stamp.Id;
			stampSelectItem.SetCursor (true);

		} else {

			int selectedStampId = stampSelectItem.Stamp.Id;
			int beforeStampId = selectStampId;

			if (selectedStampId != beforeStampId) {
				//クリックしたスタンプと前にクリックされてスタンプのID・位置・画像相互入れ替え
				int beforeStampIndex = availableStampButton [selectedStampId].settingIndex;
				StampSelectItem beforeStampItem = availableStampButton [selectedStampId].settingItem;
				// Before this, the clicked entry's old slot is saved into locals so that the
				// earlier stamp can take it afterwards.
				availableStampButton [selectedStampId].settingItem = availableStampButton [beforeStampId].settingItem;
				availableStampButton [selectedStampId].settingIndex = availableStampButton [beforeStampId].settingIndex;
				// A stamp with no slot holds null, so a swap with an unplaced stamp moves the slot
				// to one side and leaves the other side unplaced.
				if (availableStampButton [selectedStampId].settingItem != null) {
					availableStampButton [selectedStampId].settingItem.SetStamp (availableStampButton [selectedStampId].availableItem.Stamp);
				}
				UpdateStampButtonUsing (availableStampButton [selectedStampId]);
				availableStampButton [beforeStampId].settingItem = beforeStampItem;
				availableStampButton [beforeStampId].settingIndex = beforeStampIndex;
				if (availableStampButton [beforeStampId].settingItem != null) {
					availableStampButton [beforeStampId].settingItem.SetStamp (availableStampButton [beforeStampId].availableItem.Stamp);
				}
				UpdateStampButtonUsing (availableStampButton [beforeStampId]);
				isSaveStampAlert = true;
			}

			// Also ends a click on the same stamp twice, which just deselects it.
			ResetCursor ();
		}
	}

	void UpdateStampButtonUsing(StampIndexData stampIndexData)
	{
		// Marks an available stamp as used: a dimmed sprite plus a label naming its row.
		UI2DSprite usingFrontImage = stampIndexData.availableItem.Sprite;
		if (stampIndexData.settingIndex != -1)
		{
			string[] rowTable = {"A", "B", "C", "D", "E"};
			// The row letter comes from the slot index divided by 10; for example, index 23 gives
			// 2, which is "C".
			stampIndexData.availableItem.SetText(rowTable[stampIndexData.settingIndex / 10] + "にセット中");
			usingFrontImage.color = new Color(0.5F, 0.5F, 0.5F);
		}
		else
		{
			stampIndexData.availableItem.DisableText();
			usingFrontImage.color = Color.white;
		}
	}

	void onSaveClick()
	{
        isSaveStampAlert = false;
		// Keeps only stamps that hold a slot and orders their ids by slot index; this order is
		// what gets stored.
		var favoriteSortedDictionary = availableStampButton.Where(data => data.Value.settingItem != null).OrderBy(data => data.Value.settingIndex).Select(data => (object)data.Key).ToList();
		PrefsUtil.Instance.SaveFavoriteStampData(favoriteSortedDictionary);
		// The request is sent only while the mission flag is unset; the flag is set only when the
		// response reports Result true.
		if (!PrefsUtil.Instance.GetFavoriteStampSettingMissionFlag()) {
			SetFavoriteStampRequest request = new SetFavoriteStampRequest();
			Requester
				.StartWith(request)
				.Done(res => {
					SetFavoriteStampResponse SetFavoriteStampResult = res as SetFavoriteStampResponse;
					if (SetFavoriteStampResult.Result) PrefsUtil.Instance.SetFavoriteStampSettingMissionFlag();
				});
		}
		// Shown at once; it does not wait for the request to finish.
		Popup.Instance.Message("保存しました");
	}

	void onResetClick()
	{
		Popup.Instance.Confirm("初期化します。\nよろしいですか？")
			.Done(() => {
				// After confirmation, the stamp at position i in the available list goes to
				// favourite slot i while such a slot exists. Stamps beyond the slot count are
				// cleared to unplaced.
				List<StampSelectItem> stampFavoriteList = stampSelectModel.GetStampSelectItemsList ();
				List<Stamp> availableStampList = UserService.Instance.AvailableStamps;
				List<int> availableStampIdList = UserService.Instance.AvailableStampIds.TakeWithPadding(StampSelectModel.FAVORITE_STAMP_COUNT, 0).ToList();
				PrefsUtil.Instance.ClearFavoriteStampData();
				for (int i = 0; i < availableStampIdList.Count; i++) {
					if (i < availableStampList.Count) {
						int stampId = availableStampList[i].Id;
						availableStampIdList.Add(stampId);
						if (availableStampButton.ContainsKey(stampId)) {
							if (i < stampFavoriteList.Count) {
								availableStampButton[stampId].settingIndex = i;
								availableStampButton[stampId].settingItem = stampFavoriteList[i];
								availableStampButton[stampId].settingItem.SetStamp(availableStampList[i]);
							} else {
								availableStampButton [stampId].settingIndex = -1;
								availableStampButton [stampId].settingItem = null;
							}
							UpdateStampButtonUsing(availableStampButton[stampId]);
						}
					}
				}
			    isSaveStampAlert = false;
			});
	}

	void ResetCursor()
	{
		// Nothing is selected, so there is no cursor to clear; this also covers tab switches in
		// the favourite panel.
		if (selectStampId == -1) return;
		availableStampButton [selectStampId].availableItem.SetCursor (false);
		if (availableStampButton [selectStampId].settingItem != null) {
			availableStampButton [selectStampId].settingItem.SetCursor (false);
		}
		selectStampId = -1;
	}

	/// <summary>
	/// Links one available-list item to the favourite slot that shows the same stamp. A
	/// settingIndex of -1 with a null settingItem means the stamp is in no slot.
	/// </summary>
	private class StampIndexData {
		public StampIndexData(int id, StampSelectItem availableItem){
			this.id = id;
			this.availableItem = availableItem;
		}
		public int id { get;private set;}
		public StampSelectItem availableItem{ get;private set;}
		public int settingIndex;
		public StampSelectItem settingItem;
	}
}
