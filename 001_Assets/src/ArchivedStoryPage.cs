/*
 * Shows a four-level browser of archived stories: chapter type, chapter, area, then story. Prepare
 * fetches the full archived list once, and each level is then built from that list by filtering on
 * the ids picked at the levels above. Each list item is named after its id, and the click handler
 * parses UIButton.current.name back into the matching selected field. Moving between levels plays
 * the shared animation and rebuilds the grid by name-based Invoke. The saved scroll offset is
 * stored per level and per parent id.
 */
using System;
using System.Collections.Generic;
using UniLinq;
using Promises;
using UnityEngine;

public class ArchivedStoryPage : ArchivedStoryPageBase
{
	public enum Layer
	{
		CHAPTER_TYPE,
		CHAPTER,
		AREA,
		STORY
	}
	public enum ChapterType
	{
		MAIN_STORY = 1,
		SUB_STORY,
		EVENT_STORY
	}
	#region Variable
	private static readonly string CHAPTER_TYPE_HEADER_LABEL_TEXT = "ストーリータイプ";
	private static readonly string CHAPTER_HEADER_LABEL_TEXT = "チャプター一覧";
	private static readonly string AREA_HEADER_LABEL_TEXT = "エリア一覧";
	private static readonly string STORY_HEADER_LABEL_TEXT = "ストーリー一覧";
	#endregion

	#region Field
	private Layer currentLayer;
	private Layer CurrentLayer {
		get{return currentLayer;}
		set{currentLayer = value;}
	}

	/// <summary>
	/// Looks up the saved scroll offset stored for the current level under its parent selection. An
	/// offset of 0 means nothing was stored, or it was reset by a click.
	/// </summary>
	private float ScrollPosition {
		get{
			return SingletonMonoBehaviour<UserService>.Instance.ArchivedStoryPosition(CurrentLayer, CurrentId);
		}
	}
	/// <summary>
	/// Gives the id of the item picked one level up, used as the key for the scroll offset. The top
	/// level has no parent and uses 0.
	/// </summary>
	private int CurrentId {
		get{
			switch (CurrentLayer){
				case Layer.CHAPTER:
					return selectedChapterTypeId;
				case Layer.AREA:
					return selectedChapterId;
				case Layer.STORY:
					return selectedAreaId;
				default:
					return 0;
			}
		}
	}

	private bool isLocked;
	private List<API.ArchivedStoryResponse> storyList;
	#endregion

	#region Controller
	/// <summary>
	/// Builds the page from the prefab and runs Prepare on it.
	/// </summary>
	public static ArchivedStoryPage Show()
	{
		var content = PreparePrefab("OtherMenu/Prefabs/Story", "StoryLog", manager.L2Object, new Anchor(0, 0, 0, 0), false);
		var component = content.GetComponent<ArchivedStoryPage>();
		component.Prepare();
		return component;
	}

	/// <summary>
	/// Energy is taken here and given back only once the fade-in is done, or right after slide-in
	/// when returning with the back button.
	/// </summary>
	public override void Prepare()
	{
		SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy(this);
		UseBackground("MyPage/Common");
		UseSubHeader(CHAPTER_TYPE_HEADER_LABEL_TEXT);
		PreparePrefab();
		PrepareCache();
		ResetAnimationBgColor();
		PrepareBackButton();
		Prepared();

		API.Requester.StartWith(new API.ArchivedStoryListRequest())
			.Done(res => {
				API.ArchivedStoryListResponse response = res as API.ArchivedStoryListResponse;
				archivedStoryList = response.ArchivedStoryList;
				// Only the first story that needs an unlock item has that item's asset bundle
				// queued, before PrepareAssetBundle waits on it.
				API.ArchivedStoryResponse unlockSty = archivedStoryList.FirstOrDefault(story => 
					story.UnlockItem != null);
				if (unlockSty != null) {
					API.ItemMasterResponse item = unlockSty.UnlockItem.Item;
					Item.WillFetchAssetBundle((ItemType)item.TypeId, item.ChildMasterId, null);
				}
				PrepareAssetBundle().Done(() => {
					Enable();
					PrepareChapterTypeList();
					SlideInAll();
					if (!IsBackButtonClicked) {
						FadeIn().Done(() => {
							SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this);
						});
					} else {
						SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this);
					}
				});
			});
	}

	#region Backbutton
	/// <summary>
	/// Steps back up one level with the reverse animation. From the top level it hands control to
	/// the manager's own back handling.
	/// </summary>
	private void OnBackButtonTap()
	{
		switch (CurrentLayer) {
			case Layer.CHAPTER:
				PlayAnimationCore("StoryPageReverse", CHAPTER_TYPE_HEADER_LABEL_TEXT, "ShowChapterTypePage");
				break;
			case Layer.AREA:
				PlayAnimationCore("StoryPageReverse", CHAPTER_HEADER_LABEL_TEXT, "ShowChapterPage");
				break;
			case Layer.STORY:
				PlayAnimationCore("StoryPageReverse", AREA_HEADER_LABEL_TEXT, "ShowAreaPage");
				break;
			case Layer.CHAPTER_TYPE:
			default:
				manager.OnBackKey();
				break;
		}
	}
	/// <summary>
	/// Moves both the on-screen button and the hardware back key from the manager to this page.
	/// RestoreBackButton undoes this at teardown, so the two must stay paired.
	/// </summary>
	private void PrepareBackButton()
	{
		var eventDelegate = new EventDelegate(this, "OnBackButtonTap");
		BackButton.onClick.Clear();
		BackButton.onClick.Add(eventDelegate);

		BackButton.GetComponent<SoundEffectComponent>().AddMissingEvent();
		SingletonMonoBehaviour<BackKeyService>.Instance.RemoveHandler(manager.OnBackKey);
		SingletonMonoBehaviour<BackKeyService>.Instance.AddHandler(OnBackButtonTap);
	}
	private void RestoreBackButton()
	{
		var eventDelegate = new EventDelegate(manager, "OnBackTap");
		BackButton.onClick.Clear();
		BackButton.onClick.Add(eventDelegate);

		BackButton.GetComponent<SoundEffectComponent>().AddMissingEvent();
		SingletonMonoBehaviour<BackKeyService>.Instance.RemoveHandler(OnBackButtonTap);
		SingletonMonoBehaviour<BackKeyService>.Instance.AddHandler(manager.OnBackKey);
	}
	#endregion

	#region Layer 0
	public void PrepareChapterTypeList()
	{
		CurrentLayer = Layer.CHAPTER_TYPE;
		// Groups keep the order in which each type first appears in the list, because there is no
		// sort at this level.
		var grouped = archivedStoryList.GroupBy(archivedStory => archivedStory.ChapterTypeId).ToList();
		foreach (var chapterTypePart in grouped) {
			var chapterTypeId = chapterTypePart.Key;
			var listItem = NGUITools.AddChild(listTransform.gameObject, chapterPartPrefab);
			listItem.name = chapterTypeId.ToString();
			var listItemTransform = listTransform.Find(chapterTypeId.ToString());
			// The title is rewritten for every story in the group, so the last story's
			// ChapterTypeName is the one shown.
			foreach (var archivedStory in chapterTypePart) {
				var labelComponent = listItemTransform.Find("Title").GetComponent<UILabel>();
				labelComponent.text = archivedStory.ChapterTypeName;
				labelComponent.alignment = NGUIText.Alignment.Center;
			}
			var eventDelegate = new EventDelegate(this, "OnChapterTypeClick");
			var button = listItemTransform.GetComponent<UIButton>();
			button.onClick.Clear();
			button.onClick.Add(eventDelegate);
			listItemTransform.GetComponent<SoundEffectComponent>().AddMissingEvent();
		}
		ResetItemListPosition();
	}

	public void PrepareChapterList()
	{
		CurrentLayer = Layer.CHAPTER;
		var filtered = archivedStoryList.FindAll(archivedStory => archivedStory.ChapterTypeId == selectedChapterTypeId);
		// Sorting descending before GroupBy makes the groups come out in descending ChapterId
		// order, because GroupBy keeps first-seen order. For example, ids 1, 3, 2 become rows 3,
		// 2, 1.
		var grouped = filtered.OrderByDescending(archivedStory => archivedStory.ChapterId).GroupBy(archivedStory => archivedStory.ChapterId).ToList();
		foreach (var chapterPart in grouped) {
			var chapterId = chapterPart.Key;
			var listItem = NGUITools.AddChild(listTransform.gameObject, chapterPartPrefab);
			listItem.name = chapterId.ToString();
			var listItemTransform = listTransform.Find(chapterId.ToString());
			foreach (var archivedStory in chapterPart) {
				var labelComponent = listItemTransform.Find("Title").GetComponent<UILabel>();
				labelComponent.text = string.Format("{0}{1}", archivedStory.ChapterNamePrefix, archivedStory.ChapterName);
				labelComponent.alignment = NGUIText.Alignment.Left;
			}
			var eventDelegate = new EventDelegate(this, "OnChapterClick");
			var button = listItemTransform.GetComponent<UIButton>();
			button.onClick.Clear();
			button.onClick.Add(eventDelegate);
			listItemTransform.GetComponent<SoundEffectComponent>().AddMissingEvent();
		}
		ResetItemListPosition();
	}
	#endregion

	#region Layer 1
	/// <summary>
	/// Same pattern as the chapter list, narrowed by both the chosen chapter type and the chosen
	/// chapter.
	/// </summary>
	public void PrepareAreaList()
	{
		CurrentLayer = Layer.AREA;
		var filtered = archivedStoryList.FindAll(archivedStory =>
			archivedStory.ChapterTypeId == selectedChapterTypeId
			&& archivedStory.ChapterId == selectedChapterId);
		var grouped = filtered.OrderByDescending(archivedStory => archivedStory.AreaId).GroupBy(archivedStory => archivedStory.AreaId).ToList();

		foreach (var areaPart in grouped) {
			var areaId = areaPart.Key;
			var listItem = NGUITools.AddChild(listTransform.gameObject, chapterPartPrefab);
			listItem.name = areaId.ToString();
			var listItemTransform = listTransform.Find(areaId.ToString());
			foreach (var archivedStory in areaPart) {
				var labelComponent = listItemTransform.Find("Title").GetComponent<UILabel>();
				labelComponent.text = string.Format("{0}{1}", archivedStory.AreaNamePrefix, archivedStory.AreaName);
				labelComponent.alignment = NGUIText.Alignment.Left;
			}
			var eventDelegate = new EventDelegate(this, "OnAreaClick");
			var button = listItemTransform.GetComponent<UIButton>();
			button.onClick.Clear();
			button.onClick.Add(eventDelegate);
			listItemTransform.GetComponent<SoundEffectComponent>().AddMissingEvent();
		}
		ResetItemListPosition();
	}
	#endregion

	#region Layer 2
	public void PrepareStoryList()
	{
		CurrentLayer = Layer.STORY;
		var filtered = archivedStoryList.FindAll(archivedStory =>
			archivedStory.ChapterTypeId == selectedChapterTypeId
			&& archivedStory.ChapterId == selectedChapterId
			&& archivedStory.AreaId == selectedAreaId);

		// The descending order is kept in storyList because ShowStoryCore uses index positions in
		// it to find the story to offer next.
		storyList = filtered.OrderByDescending(archivedStory => archivedStory.StoryId).ToList();

		foreach (var archivedStory in storyList) {
			var storyId = archivedStory.StoryId;
			var listItem = NGUITools.AddChild(listTransform.gameObject, storyPartPrefab);
			listItem.name = storyId.ToString();
			var storyItem = listItem.transform.GetComponent<ArchivedStoryStoryItem>();
			storyItem.Prepare(archivedStory, OnStoryClick);
		}
		ResetItemListPosition();
	}
	#endregion

	#region Teardown
	public override void Teardown()
	{
		TeardownCore();
	}
	/// <summary>
	/// Items are removed and the back button is handed back only after the fade-out finishes.
	/// </summary>
	public void TeardownCore()
	{
		SlideOutAll();
		FadeOut().Done(() => {
			TeardownPartListItem();
			Disable();
			RestoreBackButton();
		});
	}
	/// <summary>
	/// DestroyImmediate removes the old items at once, so a later listTransform.Find by the same id
	/// name cannot match an item left over from the previous level.
	/// </summary>
	public void TeardownPartListItem()
	{
		foreach (var scroll in listTransform.GetComponentsInChildren<UIDragScrollView>()) {
			scroll.gameObject.SetActive(false);
			UnityEngine.Object.DestroyImmediate(scroll.gameObject);
		}
	}
	#endregion

	#region Event
	public void OnChapterTypeClick()
	{
		// On a failed parse, TryParse writes 0 into the selected field before returning.
		if (!int.TryParse(UIButton.current.name, out selectedChapterTypeId)) return;
		SingletonMonoBehaviour<UserService>.Instance.SaveArchivedStoryPosition(Layer.CHAPTER, selectedChapterTypeId, 0);
		PlayAnimationCore("StoryPage", CHAPTER_HEADER_LABEL_TEXT, "ShowChapterPage");
	}
	public void OnChapterClick()
	{
		// Saves this level's scroll offset under its own key before the new selection replaces it.
		// The child level is then reset to 0 so it opens at the top.
		SingletonMonoBehaviour<UserService>.Instance.SaveArchivedStoryPosition(Layer.CHAPTER, selectedChapterTypeId, scrollBar.value);
		if (!int.TryParse(UIButton.current.name, out selectedChapterId)) return;
		SingletonMonoBehaviour<UserService>.Instance.SaveArchivedStoryPosition(Layer.AREA, selectedChapterId, 0);
		PlayAnimationCore("StoryPage", AREA_HEADER_LABEL_TEXT, "ShowAreaPage");
	}
	public void OnAreaClick()
	{
		SingletonMonoBehaviour<UserService>.Instance.SaveArchivedStoryPosition(Layer.AREA, selectedChapterId, scrollBar.value);
		if (!int.TryParse(UIButton.current.name, out selectedAreaId)) return;
		SingletonMonoBehaviour<UserService>.Instance.SaveArchivedStoryPosition(Layer.STORY, selectedAreaId, 0);
		PlayAnimationCore("StoryPage", STORY_HEADER_LABEL_TEXT, "ShowStoryPage");
	}
	/// <summary>
	/// A locked story first checks the owned unlock item count against the needed count. If there
	/// are enough, it asks for confirmation, sends the unlock request, replaces the whole archived
	/// list, rebuilds the story rows, and then plays the story.
	/// </summary>
	public void OnStoryClick(ArchivedStoryStoryItem item)
	{
		SingletonMonoBehaviour<UserService>.Instance.SaveArchivedStoryPosition(Layer.STORY, selectedAreaId, scrollBar.value);
		if (item.IsLocked) {
			int itemCount = SingletonMonoBehaviour<UserService>.Instance.GetItemCount (ItemType.UnlockStoryItem, item.Response.UnlockItem.Item.ChildMasterId);
			if (item.Response.UnlockItem.Count > itemCount) {
				string title = "注意";
				string message = string.Format ("{0}が不足しています。\n所持数 {1}\n必要数 {2}", item.Response.UnlockItem.Item.Name, itemCount, item.Response.UnlockItem.Count);
				Popup.Instance.Message (message, title);
				return;
			}
			string text = string.Format ("{0}を{1}個使ってストーリーを解放します。\n\nよろしいですか？\n所持数 {2}", item.Response.UnlockItem.Item.Name, item.Response.UnlockItem.Count, itemCount);
			Popup.Instance.Confirm (text).Done(() => {
				API.UnlockReleasedStoryRequest request = new API.UnlockReleasedStoryRequest();
				request.StoryId = item.StoryId;
				request.StageId = item.StageId;
				API.Requester.StartWith(request)
					.Done(res => {
						API.UnlockReleasedStoryResponse response = (API.UnlockReleasedStoryResponse)res;
						archivedStoryList = response.ArchivedStoryList;
						SingletonMonoBehaviour<UserService>.Instance.UpdateFromResponse(response.Updates);
						TeardownPartListItem();
						PrepareStoryList();
						ShowStory(item.StoryId);
					});
			});
			return;
		}
		ShowStory(item.StoryId);
	}
	/// <summary>
	/// isLocked stops a second story from starting while one is loading or playing. It is cleared
	/// when playback ends.
	/// </summary>
	void ShowStory(int storyId)
	{
		if (isLocked) {
			return;
		}
		Lock ();
		ShowStoryCore(storyId);
	}
	/// <summary>
	/// Runs this order: show the loading screen, fetch the story, prepare it, fetch tips, hide
	/// loading, lock the back key, play, then unlock. Afterwards it may offer the story just before
	/// this one in storyList.
	/// </summary>
	public void ShowStoryCore(int storyId)
	{
		var requester = new API.Requester();

		var request = new API.ReadStoryRequest();
		SingletonMonoBehaviour<LoadingManager>.Instance.Show(LoadingType.Scene);
		request.StoryId = storyId;
		requester.Add(request)
			.Done(res => {
				var response = (API.ReadStoryResponse)res;
				SingletonMonoBehaviour<StoryService>.Instance.Prepare(response.Story);
				SingletonMonoBehaviour<ResourceService>.Instance.Fetch(LoadingManager.Param.Tips).Done(() => {
					SingletonMonoBehaviour<LoadingManager>.Instance.Hide();
					SingletonMonoBehaviour<BackKeyService>.Instance.Lock(BackKeyLayer.Loading);
					SingletonMonoBehaviour<StoryService>.Instance.Play().Done(() => {
						Unlock ();
						UseBGM(PageBgm.MyPage);
						SingletonMonoBehaviour<BackKeyService>.Instance.Unlock(BackKeyLayer.Loading);

						// storyList is in descending id order, so current - 1 is the next higher
						// StoryId. With ids [5, 4, 3], reading 4 offers 5. Reading 5 gives index
						// -1, and ElementAtOrDefault returns null, so nothing is offered.
						int current = storyList.FindIndex(story => story.StoryId == storyId);
						API.ArchivedStoryResponse nextStory = storyList.ElementAtOrDefault(current - 1);
						// Stories that need an unlock item are never offered in a row.
						if (nextStory != null && nextStory.UnlockItem == null) {
							string text = string.Format("「{0}」を続けて読みますか？", nextStory.Title);
							Popup.Instance.Confirm(text).Done(() => {
								// This call goes around ShowStory's guard, so it sets the lock
								// itself.
								Lock ();
								ShowStoryCore(nextStory.StoryId);
							});
						}
					});
				});
			});
		requester.Start();
	}
	#endregion

	#region Animation
	/// <summary>
	/// The list for the new level is rebuilt by Invoke after a fixed 0.6 seconds, which does not
	/// wait for the animation. The header text and panel alphas change only when the animation
	/// promise resolves.
	/// </summary>
	private void PlayAnimationCore(string animationState, string headerLabelText, string method)
	{
		SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy(this);
		chapterTransform.gameObject.SetActive(true);
		PlayAnimation(animationState).Done(() => {
			chapterTransform.GetComponent<AnimatedAlpha>().alpha = 1.0f;
			storyTransform.GetComponent<AnimatedAlpha>().alpha = 0;
			storyTransform.gameObject.SetActive(false);
			UpdateSubHeaderLabelText(headerLabelText);
			SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this);
		});
		Invoke(method, 0.6f);
	}

	private void ShowChapterTypePage()
	{
		TeardownPartListItem();
		PrepareChapterTypeList();
		ResetItemListPosition();
	}
	private void ShowChapterPage()
	{
		TeardownPartListItem();
		PrepareChapterList();
		ResetItemListPosition();
	}
	private void ShowAreaPage()
	{
		TeardownPartListItem();
		PrepareAreaList();
		ResetItemListPosition();
	}
	private void ShowStoryPage()
	{
		TeardownPartListItem();
		PrepareStoryList();
		ResetItemListPosition();
	}

	/// <summary>
	/// Reposition lays out the new rows, and ResetPosition scrolls to the start. A saved offset is
	/// applied only when it is nonzero and the content actually scrolls vertically.
	/// </summary>
	private void ResetItemListPosition()
	{
		listTransform.GetComponent<UIGrid>().Reposition();
		scrollView.ResetPosition();
		if (ScrollPosition != 0 && scrollView.shouldMoveVertically) {
			scrollBar.value = ScrollPosition;
		}
	}

	private void UpdateSubHeaderLabelText(string text)
	{
		SubHeaderLabel.text = text;
	}
	#endregion


	private void Lock()
	{
		isLocked = true;
	}

	private void Unlock()
	{
		isLocked = false;
	}
	#endregion
}
