/*
 * Shows the player's units as a scrolling grid and runs one of several modes chosen through
 * Prepare: plain list, party edit, sell, composite, evolution, partner, awake, partner unlock,
 * dress-up, chat icon, and three guild battle modes. Prepare fetches all units once per process,
 * queues icon asset bundles, caches transforms, sets up footer, sort, slide parts and clip region,
 * builds rows of five, and slides everything in. ListItemHook greys out items that the current
 * mode cannot use. OnUnitClick then routes taps by mode. Sell mode keeps an ordered, capped list
 * of unit ids, and multiple party edit works on a cloned party that OK copies back. Sort popup
 * choices are held as button GameObjects, saved to prefs, and reapplied on every list rebuild.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using API;
using Promises;
using UniLinq;
using UniRx;
using UnityEngine;

/// <summary>
/// Subclasses fill the empty virtual hooks, such as ShowDetailPage, UpdateUnitCount, RemoveMembers
/// and the single-edit item hooks. This class keeps the mode dispatch and the state that the hooks
/// share.
/// </summary>
public class ListPage : ListPageBase
{
	/// <summary>
	/// Static, so it is shared by every instance. It is set after the first successful
	/// FetchAllUnitsRequest, and later FetchUnits calls resolve at once without a request.
	/// </summary>
	public static bool IsAllUnitsFetched;
	/// <summary>
	/// Written by Teardown from the scroll bar and read back by Prepare when resetScroll is false,
	/// so returning to the page restores the scroll position.
	/// </summary>
	public static float LastScrollBarPosition;

	/// <summary>
	/// Serialized so Unity can store a mode on the component, but Prepare(Action, ...) overwrites
	/// it before each use.
	/// </summary>
	[SerializeField]
	protected Action mode;
	/// <summary>
	/// Working copy of the party during multiple edit. It stays null until
	/// PrepareFunctionFooterByMultipleEdit clones it, and TeardownMultipleEdit sets it back to null
	/// so the next edit starts from the shared party again.
	/// </summary>
	protected Party editingPartyByMultipleEditMode;
	/// <summary>
	/// Ids picked for sale, in tap order. A unit's position in this list drives its badge number.
	/// PrepareSellMode creates it, so it only exists after sell mode has been prepared.
	/// </summary>
	protected List<string> sellMemberIds;
	protected Page.Part unitSellAnchorsPart;
	/// <summary>
	/// AddToSellUnitList ignores taps once this many units are picked, and the footer shows the
	/// count as "n / 10".
	/// </summary>
	protected readonly static int MAX_SELL_MEMBER_NUM = 10;
	/// <summary>
	/// The chosen sort options are stored as their popup button objects. ReflectCurrentSortOrder
	/// turns each button's name into a mode through the name maps.
	/// </summary>
	protected GameObject currentSortByButtonObject;
	protected GameObject currentSortOrderButtonObject;
	protected GameObject currentRefineButtonObject;

	// Store firstObject!
	protected GameObject firstSortByButtonObject;
	/// <summary>
	/// Snapshots taken when the popup opens. When the popup is cancelled, OnSortClick puts these
	/// back into the current fields.
	/// </summary>
	protected GameObject firstSortOrderButtonObject;
	protected GameObject firstRefineButtonObject;
	protected Transform scrollViewTransform;
	protected Transform listTransform;
	protected UIScrollView scrollView;
	protected UIScrollBar scrollBar;
	/// <summary>
	/// Consumed once by Prepare, which scrolls to the top when it is true and then clears it.
	/// </summary>
	protected bool willResetScroll = false;
	protected Transform messageTransform;
	/// <summary>
	/// Item checked in awake mode. A unit can only be awakened while the user holds at least one of
	/// it.
	/// </summary>
	protected Item usedItem;

	/// <summary>
	/// Defaults to units. Subclasses may return Art.
	/// </summary>
	protected virtual Type UnitType
	{
		get {
			return Type.Unit;
		}
	}

	public Action Mode
	{
		get {
			return this.mode;
		}
		set {
			this.mode = value;
		}
	}

	public bool IsShowMode
	{
		get {
			return this.Mode == Action.LIST;
		}
	}

	public bool IsEditMode
	{
		get {
			return this.Mode == Action.EDIT;
		}
	}

	public bool IsSellMode
	{
		get {
			return this.Mode == Action.SELL;
		}
	}

	public bool IsCompositeMode
	{
		get {
			return this.Mode == Action.COMPOSITE;
		}
	}

	public bool IsEvolutionMode
	{
		get {
			return this.Mode == Action.EVOLUTION;
		}
	}

	public bool IsPartnerMode
	{
		get {
			return this.Mode == Action.PARTNER;
		}
	}

	public bool IsAwakeMode
	{
		get {
			return this.Mode == Action.AWAKE;
		}
	}

	public bool IsUnlockPartnerMode
	{
		get {
			return this.Mode == Action.UNLOCK_PARTNER;
		}
	}

	public bool IsDressUpMode
	{
		get {
			return this.Mode == Action.DRESS_UP;
		}
	}

	public bool IsChatMode
	{
		get {
			return this.Mode == Action.CHAT;
		}
	}
	
	public bool IsGuildBattleArtEditMode
	{
		get {
			return this.Mode == Action.GUILD_BATTLE_ART_EDIT;
		}
	}

	public bool IsGuildBattleArtSelectMode
	{
		get {
			return this.Mode == Action.GUILD_BATTLE_ART_SELECT;
		}
	}

	public bool IsGuildBattlePartyEditMode
	{
		get {
			return this.Mode == Action.GUILD_BATTLE_PARTY_EDIT;
		}
	}

	/// <summary>
	/// Groups the three guild battle modes. Prepare, PreparePart and PrepareScrollView use it to
	/// switch to the guild header, guild background, a lowered list and a different clip region.
	/// </summary>
	private bool IsGuildBattleTransition
	{
		get {
			return IsGuildBattleArtEditMode || IsGuildBattlePartyEditMode || IsGuildBattleArtSelectMode;
		}
	}

	/// <summary>
	/// Reads the static edit mode of PartyEditPage rather than this page's Mode, so callers combine
	/// it with IsEditMode or a guild mode.
	/// </summary>
	public bool IsSingleEditMode
	{
		get {
			return PartyEditPage.editMode == PartyEditPage.EditMode.SINGLE;
		}
	}

	public bool IsMultipleEditMode
	{
		get {
			return PartyEditPage.editMode == PartyEditPage.EditMode.MULTIPLE;
		}
	}
	
	/// <summary>
	/// Five slots normally and six in guild battle party edit, set on every Prepare.
	/// </summary>
	protected int MaxUnitCount { get; private set; }
	
	
	/// <summary>
	/// Decides whether CreateListRow puts a dummy "leave" cell first. Art modes allow it only when
	/// an art is currently set, partner mode always allows it, and single party edit allows it
	/// unless the slot holds the leader. Multiple edit and all other modes never allow it.
	/// </summary>
	protected override bool CanRemove {
		get {
			if (this.IsGuildBattleArtEditMode
				|| this.IsGuildBattleArtSelectMode) {
				return ChangeablePage.guildBattleArtChange.currentArt != null;
			}
			if (this.IsPartnerMode) {
				return true;
			}
			if (this.IsEditMode
				|| this.IsGuildBattlePartyEditMode) {
				if (this.IsSingleEditMode) {
					return !ChangeablePage.singlePartyChange.isLeaderUnit;
				} else if (this.IsMultipleEditMode) {
					return false;
				}
			}
			return false;
		}
	}
	
	/// <summary>
	/// Subtitle for the sub header (or the guild sub header). Subclasses override it per mode.
	/// </summary>
	protected virtual string SubTitleByMode {
		get {
			return "一覧";
		}
	}
	
	protected virtual string BackgroundPath {
		get {
			return "MyPage/Main";
		}
	}

	/// <summary>
	/// Every overload ends in Prepare(mode, resetScroll, usedItem). The shorter forms reset the
	/// scroll and pass no item.
	/// </summary>
	public void Prepare(Action mode)
	{
		this.Prepare(mode, null);
	}

	public void Prepare(Action mode, Item usedItem)
	{
		this.Prepare(mode, true, usedItem);
	}

	public void Prepare(Action mode, bool resetScroll, Item usedItem)
	{
		this.Mode = mode;
		this.willResetScroll = resetScroll;
		this.usedItem = usedItem;
		this.Prepare();
	}

	/// <summary>
	/// Sets headers first, then chains: FetchUnits, then asset bundles, then the layout steps in
	/// order. PrepareCache must run before the other layout steps because they use its cached
	/// transforms. If the fetch or bundle load fails, the chain stops and the page is never shown.
	/// </summary>
	public override void Prepare()
	{
		SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy(this);

		if (IsGuildBattleTransition) {
			UseGuildHeader(false, SingletonMonoBehaviour<UserService>.Instance.Guild);
			UseBackground("Mypage/GuildCategoryBG_1");
			IsUsingGuildSubHeader = true;
			GuildSubHeaderText = SubTitleByMode;
		} else {
			UseBackground("MyPage/UnitBG");
			UseSubHeader(this.SubTitleByMode);
		}

		// Guild battle party edit uses six slots; every other mode uses five.
		this.MaxUnitCount = (!this.IsGuildBattlePartyEditMode) ? 5 : 6;

		this.FetchUnits().Done(() => {
			this.PrepareAssetBundle().Done(() => {
				this.PrepareCache();
				this.PrepareFunctionFooter();
				this.PrepareSort();
				this.PreparePart();
				this.PrepareMessage();
				this.PrepareScrollView();

				// The page is marked prepared and enabled before the list is built, so the items
				// are created on an active page.
				this.Prepared();
				this.Enable();
				
				this.PrepareList(0.0f);

				// PrepareList has already scrolled to the top. This call may move the bar to the
				// saved position instead.
				if (this.willResetScroll) {
					this.ResetScroll(0.0f);
				} else {
					this.ResetScroll(LastScrollBarPosition);				// scrollする
				}
				this.willResetScroll = false;

				// Runs after PrepareList and PrepareFunctionFooter because it wires the Sell
				// footer buttons and reads the empty selection.
				if (this.IsSellMode) {
					this.PrepareSellMode();
				}

				// Multiple edit needs the working party and footer slots, and the list badges
				// refreshed from that party.
				if (this.IsEditMode || this.IsGuildBattleTransition) {
					if (this.IsMultipleEditMode) {
						this.PrepareFunctionFooterByMultipleEdit();
						this.UpdateUnitListByMultipleEdit();
					}
				}

				// Buttons are enabled only once the slide-in finishes. In edit and partner modes
				// the page manager's buttons stay as they were, but list items are still enabled.
				// Each tutorial still is shown through the prefs check.
				this.SlideInAll().Done(() => {
					if (!(this.IsEditMode || this.IsPartnerMode)) {
						Page.manager.EnableAllButtons();
					}
					this.EnableListItemButtons();
					if (this.IsCompositeMode) {
						IndividualTutorialData.CheckPrefsAndShowStill(IndividualTutorialData.HashKey.UnitTutorial3, TutorialMessageId.UnitTutorial3);
					}
					if (this.IsEvolutionMode) {
						IndividualTutorialData.CheckPrefsAndShowStill(IndividualTutorialData.HashKey.UnitTutorial5, TutorialMessageId.UnitTutorial5);
					}
					if (this.IsSellMode) {
						IndividualTutorialData.CheckPrefsAndShowStill(IndividualTutorialData.HashKey.UnitTutorial6, TutorialMessageId.UnitTutorial6);
					}
					if (this.IsDressUpMode) {
						IndividualTutorialData.CheckPrefsAndShowStill(IndividualTutorialData.HashKey.UnitTutorial7, TutorialMessageId.UnitTutorial7);
					}
					if (this.IsGuildBattleArtSelectMode) {
						if (ChangeablePage.guildBattleArtChange.IsSetOnBase) {
							Popup.Instance.Message("現在設定されているアートが\n防衛アートに設定されています。\n\n※アートを変更すると防衛アートの設定が解除されます", "注意");
						}
					}
					// Balances the WasteEnergy call made at the start of Prepare. It is only
					// reached when the whole chain succeeds.
					SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this);
				});
			});
		});
	}

	/// <summary>
	/// Art modes use a separate prefs key, so their sort settings are stored apart from the unit
	/// list. Popup objects are initialized again only when the popup differs from the previous one.
	/// </summary>
	private void PrepareSortPopupSetting()
	{
		PrepareSortPrefsKey(IsGuildBattleArtEditMode || IsGuildBattleArtSelectMode);

		if (!SortPopup.Instance.IsSamePopUpObjectAsPrev) {
			SortPopup.Instance.InitializeAllObjects();
		}
	}

	/// <summary>
	/// Returns a deferred that resolves after the user's units are refreshed from a single full
	/// fetch. It rejects on request failure without setting the flag, so a later call retries.
	/// </summary>
	protected Deferred FetchUnits()
	{
		Deferred deferred = new Deferred();

		if (IsAllUnitsFetched) {
			deferred.Resolve();
			return deferred;
		}

		Requester.StartWith(new FetchAllUnitsRequest()).Done(res => {
			FetchAllUnitsResponse fetchAllUnitsResponse = (FetchAllUnitsResponse)res;
			SingletonMonoBehaviour<UserService>.Instance.UpdateUnitsFromResponses(fetchAllUnitsResponse.Units);
			IsAllUnitsFetched = true;
			deferred.Resolve();
		}).Fail(e => {
			deferred.Reject();
		});

		return deferred;
	}

	/// <summary>
	/// The paths must match the page prefab. A missing child makes Find return null, and the next
	/// member access throws.
	/// </summary>
	protected void PrepareCache()
	{
		this.scrollViewTransform = base.transform.Find("list/Scroll View");
		this.listTransform = this.scrollViewTransform.Find("grid");
		this.messageTransform = base.transform.Find("list/Message");
		this.scrollView = this.scrollViewTransform.GetComponent<UIScrollView>();
		this.scrollBar = base.transform.Find("list/Scroll Bar").GetComponent<UIScrollBar>();
	}

	/// <summary>
	/// Multiple edit gets the Edit footer, or the GuildBattlePartyEdit footer in guild party edit;
	/// sell mode gets the Sell footer. Other modes get no function footer, which PrepareScrollView
	/// reads through IsUsingFunctionFooter.
	/// </summary>
	protected void PrepareFunctionFooter()
	{
		if (this.IsEditMode && this.IsMultipleEditMode) {
			this.UseFunctionFooter(Page.FunctionFooterMode.Edit);
		}
		if (this.IsGuildBattlePartyEditMode && this.IsMultipleEditMode) {
			this.UseFunctionFooter(Page.FunctionFooterMode.GuildBattlePartyEdit);
		}
		if (this.IsSellMode) {
			this.UseFunctionFooter(Page.FunctionFooterMode.Sell);
		}
	}

	/// <summary>
	/// Dress-up mode resets stored sort settings before loading them. Each loaded button object is
	/// routed to its current field by key, then applied so the sort button label and the sort modes
	/// match.
	/// </summary>
	protected void PrepareSort()
	{
		this.PrepareSortPopupSetting();
		if (this.IsDressUpMode) {
			this.ResetSortSettings();
		}
		this.currentSetting = this.LoadFromPrefs();

		currentSetting.Keys.ToList().ForEach(key => {
			if (key == SETTING_SORT_BY_KEY) {
				this.currentSortByButtonObject = currentSetting[key];
			} else if (key == SETTING_SORT_ORDER_KEY) {
				this.currentSortOrderButtonObject = currentSetting[key];
			} else if (key == SETTING_REFINE_KEY) {
				this.currentRefineButtonObject = currentSetting[key];
			}
		});

		this.ReflectCurrentSortOrder();
	}

	/// <summary>
	/// The scroll position is saved first so it survives both exits. If asset bundles never loaded,
	/// the page is torn down at once, without the slide-out or the new-badge request. Otherwise new
	/// badges are reported, and the list is destroyed only after the slide-out ends.
	/// </summary>
	public override void Teardown()
	{
		LastScrollBarPosition = this.scrollBar.value;

		if (!this.IsAssetBundleLoaded) {
			this.ForceTeardownAssetBundle();
			this.Disable();

			return;
		}

		this.WatchedUnitNewBadge();

		this.SlideOutAll().Done(() => {
			this.TeardownList();
			this.Disable();
		});
	}

	/// <summary>
	/// Each part slides from its first position to its second. The list enters from 1000 units to
	/// the right, and in guild modes it sits 95 units lower. The count panel rises from -620 to
	/// -406.
	/// </summary>
	private void PreparePart()
	{
		GameObject view = base.transform.Find("list").gameObject;
		if (this.IsGuildBattleTransition) {
			this.AddPart(
				view,
				base.transform.TransformPoint(new Vector3(1000.0f, -95.0f, 0.0f)),
				base.transform.TransformPoint(new Vector3(0.0f, -95.0f, 0.0f)));
		} else {
			this.AddPart(
				view,
				base.transform.TransformPoint(new Vector3(1000.0f, 0.0f, 0.0f)),
				base.transform.TransformPoint(Vector3.zero));
		}

		GameObject count = base.transform.Find("count").gameObject;
		this.AddPart(
			count,
			base.transform.TransformPoint(new Vector3(0.0f, -620.0f, 0.0f)),
			base.transform.TransformPoint(new Vector3(0.0f, -406.0f, 0.0f)));
	}

	private void PrepareMessage()
	{
		this.messageTransform.gameObject.SetActive(false);
	}

	/// <summary>
	/// Clip regions are center x, center y, width, height. Without a footer the list shows 640 by
	/// 766. With a footer it is raised 50 and cut to 670, or raised 100 and cut to 560 in guild
	/// multiple edit. Guild single edit overrides both with 60 and 660.
	/// </summary>
	private void PrepareScrollView()
	{
		UIPanel panel = this.scrollViewTransform.GetComponent<UIPanel>();
		var clipRegion = new Vector4(0.0f, 0.0f, 640.0f, 766.0f);
		if (this.IsUsingFunctionFooter) {
			if (this.IsGuildBattlePartyEditMode && this.IsMultipleEditMode) {
				clipRegion = new Vector4(0.0f, 100.0f, 640.0f, 560.0f);
			} else {
				clipRegion = new Vector4(0.0f, 50.0f, 640.0f, 670.0f);
			}
		}
		if (IsGuildBattleTransition && IsSingleEditMode) {
			clipRegion = new Vector4(0.0f, 60.0f, 640.0f, 660.0f);
		}
		panel.baseClipRegion = clipRegion;
	}
	
	/// <summary>
	/// Queues the icon bundle of every unit in the map plus the dummy icon, which the leave cell
	/// and empty party slots display.
	/// </summary>
	protected override void PrepareAssetBundleCore()
	{
		foreach (Unit unit in this.UnitMap.Values) {
			SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(unit.IconAssetBundlePath);
		}
		SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(Unit.DummyIconPath);
	}
	
	/// <summary>
	/// Builds the items, shows the empty message if nothing was built, refreshes the count hook,
	/// then repositions the grid at the given scroll value.
	/// </summary>
	protected void PrepareList(float scrollValue)
	{
		int displayUnitCount = this.PrepareListCore(this.listTransform);
		this.ShowMessage(displayUnitCount);
		this.UpdateUnitCount();
		this.ResetScroll(scrollValue);
	}

	protected void PrepareGuildArtList(float scrollValue)
	{
		int displayUnitCount = this.PrepareListCore(this.listTransform);
		this.ShowMessage(displayUnitCount);
		this.UpdateUnitCount();
		this.ResetScroll(scrollValue);
	}

	/// <summary>
	/// Sorts all units, drops those that evolution or dress-up mode cannot use, and packs the rest
	/// into rows of five. For example, with CanRemove true and 7 units, row one is dummy plus 4
	/// units and row two holds 3. With no units the result is one empty row.
	/// </summary>
	protected override List<List<Unit>> CreateListRows()
	{
		List<List<Unit>> rows = new List<List<Unit>>();
		
		rows.Add(new List<Unit>());

		foreach (Unit unit in this.Sort(this.UnitMap.Values.ToList<Unit>())) {
			if (this.IsEvolutionMode && !unit.IsEvolutionable) {
				continue;
			}
			
			if (this.IsDressUpMode && !unit.CanDressup) {
				continue;
			}

			this.CreateListRow(rows, unit);
		}

		return rows;
	}

	/// <summary>
	/// The dummy is added only to the very first, still empty row, so it always takes the first
	/// cell. A row is closed once it holds five entries, and the dummy counts toward those five.
	/// </summary>
	private void CreateListRow(List<List<Unit>> rows, Unit unit)
	{
		List<Unit> currentRow = rows[rows.Count - 1];

		if (rows.Count == 1 && currentRow.Count == 0 && this.CanRemove) {
			currentRow.Add(DummyUnit.SharedUnit);
		}

		if (currentRow.Count >= 5) {
			currentRow = new List<Unit>();
			rows.Add(currentRow);
		}

		currentRow.Add(unit);
	}

	/// <summary>
	/// The grid is repositioned before the scroll view resets so the bounds reflect the current
	/// items. The bar value is then applied and the view updated to that value.
	/// </summary>
	protected void ResetScroll(float scrollBarValue)
	{
		this.listTransform.GetComponent<UIGrid>().Reposition();
		this.scrollView.ResetPosition();
		this.scrollBar.value = scrollBarValue;
		this.scrollView.UpdatePosition();
	}

	protected void TeardownList()
	{
		NGUITools.DestroyChildren(this.listTransform);
	}

	/// <summary>
	/// Returns false after putting a blocking overlay label on an item; true leaves it as is. The
	/// checks run in a fixed order and the first match wins. In sell mode, party membership
	/// outranks guild art, then partner, then favorite, and any other unsellable unit gets the
	/// generic label.
	/// </summary>
	protected override bool ListItemHook(Unit unit, GameObject itemObject)
	{
		if (this.IsSellMode) {
			if (!unit.IsSellable || unit.IsPartyMember || unit.IsFavorite || unit.IsPartner || unit.IsGuildBattleArt) {
				if (unit.IsPartyMember) {
					this.AddUnitListItemOverlay(itemObject, "パーティー");
				} else if (unit.IsGuildBattleArt) {
					this.AddUnitListItemOverlay(itemObject, "防衛アート");
				} else if (unit.IsPartner) {
					this.AddUnitListItemOverlay(itemObject, "パートナー");
				} else if (unit.IsFavorite) {
					this.AddUnitListItemOverlay(itemObject, "お気に入り");
				} else {
					this.AddUnitListItemOverlay(itemObject, "売却不可");
				}
				return false;
			}
		}
		if (this.IsCompositeMode && !unit.IsAddSellPriceEmpty) {
			this.AddUnitListItemOverlay(itemObject, "強化不可");
			return false;
		}
		if (this.IsEvolutionMode && !unit.IsEvolutionable) {
			this.AddUnitListItemOverlay(itemObject, "進化不可");
			return false;
		}
		// Units already in a party or already a partner are blocked, as is the unit whose partner
		// slot is being changed.
		if (this.IsPartnerMode) {
			switch (unit.BelongingStatus)
			{
			case Unit.BelongingType.PARTY:
				this.AddUnitListItemOverlay(itemObject, "パーティ");
				return false;
			case Unit.BelongingType.PARTNER:
				this.AddUnitListItemOverlay(itemObject, "パートナー");
				return false;
			default:
				bool currentUnitCheck = (unit.Id == ChangeablePage.partnerChange.unitId);
				if (currentUnitCheck) {
					this.AddUnitListItemOverlay(itemObject, "設定不可");
					return false;
				}
				break;
			}
		}
		if (this.IsAwakeMode && unit.IsAwakeLimit) {
			this.AddUnitListItemOverlay(itemObject, "覚醒不可");
			return false;
		}
		if (this.IsUnlockPartnerMode && !unit.CanUnlockPartner) {
			this.AddUnitListItemOverlay(itemObject, "解放不可");
			return false;
		}
		// Single edit delegates to an overridable hook. Multiple edit falls through to the
		// remaining checks.
		if (this.IsEditMode || IsGuildBattlePartyEditMode) {
			if (this.IsSingleEditMode) {
				return ListItemHookBySingleEditMode(itemObject, unit);
			}
		}
		if (IsGuildBattleArtEditMode) {
			return ListItemHookByBaseArtSingleEditMode(itemObject, unit);
		}
		if (IsGuildBattleArtSelectMode) {
			return ListItemHookByArtSingleEditMode(itemObject, unit);
		}
		if (this.IsDressUpMode && !unit.CanDressup) {
			this.AddUnitListItemOverlay(itemObject, "変更不可");
			return false;
		}

		return true;
	}
	
	protected virtual bool ListItemHookBySingleEditMode(GameObject itemObject, Unit unit)
	{
		return true;
	}
	
	protected virtual bool ListItemHookByArtSingleEditMode(GameObject itemObject, Unit unit)
	{
		return true;
	}
	
	protected virtual bool ListItemHookByBaseArtSingleEditMode(GameObject itemObject, Unit unit)
	{
		return true;
	}
	
	/// <summary>
	/// Overridden with an empty body, so this class sets up no long-tap behavior on list items.
	/// </summary>
	protected override void PrepareLongTap (Unit unit, GameObject itemObject)
	{
		
	}

	protected virtual void UpdateUnitCount()
	{
	}

	/// <summary>
	/// Only acts when nothing was displayed. It never hides the message, so callers rebuilding the
	/// list call PrepareMessage first to hide a stale one.
	/// </summary>
	protected void ShowMessage(int displayUnitCount)
	{
		if (displayUnitCount > 0) {
			return;
		}

		this.messageTransform.GetComponent<UILabel>().text = this.MessageByMode();
		this.messageTransform.gameObject.SetActive(true);
	}

	/// <summary>
	/// Only evolution mode has text. Every other mode shows an empty label.
	/// </summary>
	protected string MessageByMode()
	{
		string message = string.Empty;

		if (this.IsEvolutionMode) {
			message = "進化可能なユニットがいません";
		}

		return message;
	}

	/// <summary>
	/// List items are named by unit id under a child named "UnitListRow". Returns null when no such
	/// item is found.
	/// </summary>
	protected Transform FindUnitListItemTransform(string unitId)
	{
		string path = "UnitListRow/" + unitId.ToString();
		Transform transform = this.listTransform.Find(path);

		return transform;
	}

	/// <summary>
	/// The tapped item's name is a unit id, or "dummy" for the leave cell. Modes are checked in
	/// order, and each branch sets its own sound effect key before playing it.
	/// </summary>
	public void OnUnitClick(GameObject itemObject)
	{
		SoundEffectComponent soundEffectComponent = itemObject.GetComponent<SoundEffectComponent>();

		if (this.IsShowMode) {
			this.ShowDetailPage(itemObject);
			soundEffectComponent.soundEffectKey = SoundEffect.Key.EnterLarge;
			soundEffectComponent.PlaySE();
			return;
		}

		if (this.IsSellMode) {
			this.ToggleSellUnitList(itemObject);
			this.UpdateUnitSellAmount();
			this.UpdateUnitSellPick();
			this.UpdateSellButtonEnabled();
			soundEffectComponent.soundEffectKey = SoundEffect.Key.EnterSmall;
			soundEffectComponent.PlaySE();
			return;
		}

		if (this.IsCompositeMode) {
			this.ShowCompositionPage(itemObject);
			soundEffectComponent.soundEffectKey = SoundEffect.Key.EnterLarge;
			soundEffectComponent.PlaySE();
			return;
		}

		if (this.IsEvolutionMode) {
			this.ShowEvolutionPage(itemObject);
			soundEffectComponent.soundEffectKey = SoundEffect.Key.EnterLarge;
			soundEffectComponent.PlaySE();
			return;
		}

		// The partner is changed, the mode drops back to LIST, and the page goes back. The leave
		// cell plays no sound.
		if (this.IsPartnerMode) {
			this.ChangePartner(itemObject);
			this.TeardownPartnerMode();
			Page.manager.OnBackTap();

			soundEffectComponent.soundEffectKey = (IsClickedLeaveButton(itemObject.name)) ? SoundEffect.Key.None : SoundEffect.Key.ChangeParty;
			soundEffectComponent.PlaySE();
			return;
		}

		// With the item in stock, a confirmation runs AwakeUnit. Without it, the current page is
		// pushed on the stack and the unit detail page opens for the tapped unit instead.
		if (this.IsAwakeMode) {
			if (SingletonMonoBehaviour<UserService>.Instance.GetItemCount(this.usedItem) > 0) {
				String confirmMessage = String.Format("{0}を覚醒させますか？", SingletonMonoBehaviour<UserService>.Instance.UnitMap[itemObject.name].Master.Name);
				Popup.Instance.Confirm(confirmMessage).Done(() => {
					this.AwakeUnit(itemObject);
				});
				
				soundEffectComponent.soundEffectKey = SoundEffect.Key.EnterLarge;
				soundEffectComponent.PlaySE();
			} else {
				Page.stack.Push(Page.current);
				Page.current.Teardown();
				Page.Anchor anchor = new Page.Anchor(0, 0, 0, 0);
				Transform prefab = Page.PreparePrefab("Units/Prefabs", "UnitDetail", Page.manager.L2Object, anchor, false);
				UnitDetailPage prefabPage = prefab.GetComponent<UnitDetailPage>();
				Unit unit = SingletonMonoBehaviour<UserService>.Instance.UnitMap[itemObject.name];
				prefabPage.LongTapPrepare(unit);
			}
			return;
		}

		if (this.IsUnlockPartnerMode) {
			string confirmMessage = "パートナー枠を解放しますか？";
			Popup.Instance.Confirm(confirmMessage).Done(() => {
				this.UnlockPartner(itemObject);
			});
			
			soundEffectComponent.soundEffectKey = SoundEffect.Key.EnterLarge;
			soundEffectComponent.PlaySE();
			return;
		}

		// Single edit writes the slot and leaves at once. Multiple edit only toggles the unit in
		// the working party.
		if (this.IsEditMode) {
			if (this.IsSingleEditMode) {
				this.ChangePartyUnit(itemObject);
				this.TeardownEditMode();
				Page.manager.OnBackTap();
				
				soundEffectComponent.soundEffectKey = (IsClickedLeaveButton(itemObject.name)) ? SoundEffect.Key.None : SoundEffect.Key.ChangeParty;
				soundEffectComponent.PlaySE();
				return;
			} else if (this.IsMultipleEditMode) {
				this.SelectPartyUnit(itemObject);
				
				soundEffectComponent.soundEffectKey = SoundEffect.Key.EnterSmall;
				soundEffectComponent.PlaySE();
				return;
			}
		}

		if (this.IsDressUpMode) {
			this.ShowDressUpPage(itemObject);
			soundEffectComponent.soundEffectKey = SoundEffect.Key.EnterLarge;
			soundEffectComponent.PlaySE();
			return;
		}
		
		if (this.IsChatMode) {
			Unit unit = SingletonMonoBehaviour<UserService>.Instance.UnitMap[itemObject.name];
			String confirmMessage = String.Format("{0}を\nチャットアイコンに設定しますか？", unit.Master.Name);
			Popup.Instance.Confirm(confirmMessage).Done(() => {
				this.UpdateChatUnit(unit);
			});
			
			soundEffectComponent.soundEffectKey = SoundEffect.Key.EnterLarge;
			soundEffectComponent.PlaySE();
			return;
		}
		
		// Guild single edit routes to art select, base art edit, or a party slot change, then goes
		// back. Guild multiple edit shares the party toggle.
		if (this.IsGuildBattleTransition) {
			if (IsSingleEditMode) {
				if (this.IsGuildBattleArtSelectMode) {
					ChangeSelectedArt(itemObject);
				} else if (this.IsGuildBattleArtEditMode) {
					ChangeGuildBaseArt(itemObject);
				} else {
					ChangePartyUnit(itemObject);
				}
				Page.manager.OnBackTap();

				soundEffectComponent.soundEffectKey = (IsClickedLeaveButton(itemObject.name)) ? SoundEffect.Key.None : SoundEffect.Key.ChangeParty;
				soundEffectComponent.PlaySE();
				return;
			} else if (this.IsMultipleEditMode) {
				SelectPartyUnit(itemObject);

				soundEffectComponent.soundEffectKey = SoundEffect.Key.EnterSmall;
				soundEffectComponent.PlaySE();
				return;
			}
		}
	}

	protected virtual void ShowDetailPage(GameObject itemObject)
	{
	}

	protected virtual void ShowCompositionPage(GameObject itemObject)
	{
	}

	protected virtual void ShowEvolutionPage(GameObject itemObject)
	{
	}

	protected virtual void ShowDressUpPage(GameObject itemObject)
	{
	}
	
	protected virtual void UpdateChatUnit(Unit unit)
	{
	}

	/// <summary>
	/// The leave cell's item object is named "dummy", so a name comparison is enough to recognize
	/// it.
	/// </summary>
	protected bool IsClickedLeaveButton(string clickedUnitId)
	{
		return clickedUnitId.Equals("dummy");
	}

	/// <summary>
	/// Footer slots are named "1", "2", and so on, in party order. The working party is cloned only
	/// the first time, so a later call keeps in-progress edits. The OK and Reset handlers are
	/// cleared before being added, so repeated calls do not stack them.
	/// </summary>
	protected void PrepareFunctionFooterByMultipleEdit()
	{
		string functionName = (!IsGuildBattlePartyEditMode) ? "Edit" : "GuildBattlePartyEdit";
		Transform editTransform = Page.FunctionFooterObject.transform.Find(functionName);
		Party party = this.editingPartyByMultipleEditMode != null ? this.editingPartyByMultipleEditMode : ChangeablePage.multiplePartyChange.editingParty;
		List<Unit> units = party.Units;
		for (int i = 0; i < units.Count; i++) {
			Transform unitTransform = editTransform.Find((i + 1).ToString());
			this.SetUpFunctionFooterEditingPartyUnit(unitTransform, units[i]);
		}

		if (this.editingPartyByMultipleEditMode == null) {
			this.editingPartyByMultipleEditMode = party.Clone();
		}

		{
			// OKボタン
			string functionOKName = "OK";
			EventDelegate evtBtnOKClick = new EventDelegate(this, "OnOKMultiplePartyEdit");
			UIButton btnOK = Page.FunctionFooterObject.transform.Find(functionName + "/" + functionOKName).GetComponent<UIButton>();
			btnOK.onClick.Clear();
			btnOK.onClick.Add(evtBtnOKClick);
			
			btnOK.gameObject.AddMissingComponent<SoundEffectComponent>().AddMissingEvent();
		}
		
		{
			// Resetボタン
			string functionResetName = "Reset";
			EventDelegate evtBtnResetClick = new EventDelegate(this, "OnResetMultiplePartyEdit");
			UIButton btnReset = Page.FunctionFooterObject.transform.Find(functionName + "/" + functionResetName).GetComponent<UIButton>();
			btnReset.onClick.Clear();
			btnReset.onClick.Add(evtBtnResetClick);
			
			btnReset.gameObject.AddMissingComponent<SoundEffectComponent>().AddMissingEvent();
		}
	}
	
	/// <summary>
	/// Redraws the footer slots from the working copy, which must already exist.
	/// </summary>
	protected void UpdateFunctionFooterByMultipleEdit()
	{
		string functionName = (!IsGuildBattlePartyEditMode) ? "Edit" : "GuildBattlePartyEdit";
		Transform editTransform = Page.FunctionFooterObject.transform.Find(functionName);
		List<Unit> units = this.editingPartyByMultipleEditMode.Units;
		for (int i = 0; i < units.Count; i++) {
			Transform unitTransform = editTransform.Find((i + 1).ToString());
			this.SetUpFunctionFooterEditingPartyUnit(unitTransform, units[i]);
		}
	}

	protected virtual void UpdateUnitListByMultipleEdit()
	{
	}
	
	/// <summary>
	/// An empty leader slot blocks saving with a warning. Otherwise the working party is copied
	/// into the shared party and edit mode ends.
	/// </summary>
	protected void OnOKMultiplePartyEdit()
	{
		if (this.editingPartyByMultipleEditMode.Leader.IsDummy) {
			string warningMessage = "リーダーを選択してください";
			Popup.Instance.Warn(warningMessage);
			return;
		}

		this.ReplaceParty();
		this.TeardownMultipleEdit();
	}
	
	/// <summary>
	/// Every slot becomes the dummy unit, and the list badge is hidden for each real unit that was
	/// assigned. The list hook and footer are then refreshed.
	/// </summary>
	protected void OnResetMultiplePartyEdit()
	{
		Unit dummyUnit = DummyUnit.SharedUnit;
		this.editingPartyByMultipleEditMode.Units.ForEachWithIndex((Unit unit, int i) => {
			this.editingPartyByMultipleEditMode.Swap(i, dummyUnit);

			if (unit.IsDummy) {
				return;
			}
			
			Transform listItemTransform = this.FindUnitListItemTransform(unit.Id);
			if (listItemTransform != null) {
				UnitListItem unitListItem = listItemTransform.GetComponent<UnitListItem>();
				GameObject badgeObject = unitListItem.badgeObject;
				badgeObject.SetActive(false);
			}
		});

		this.UpdateUnitListByMultipleEdit();
		this.UpdateFunctionFooterByMultipleEdit();
	}

	/// <summary>
	/// Fills one footer slot with the unit's attribute sprite, background color, icon (loaded from
	/// its icon path and sized 56 by 56), icon tint and level text.
	/// </summary>
	protected void SetUpFunctionFooterEditingPartyUnit(Transform unitTransform, Unit unit)
	{
		unitTransform.Find("attribute").GetComponent<UISprite>().spriteName = unit.Attr.SpriteName;
		unitTransform.Find("background").GetComponent<UISprite>().color = unit.Attr.BaseColor;
		UI2DSprite iconImage = unitTransform.Find("icon").GetComponent<UI2DSprite>();
		iconImage.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(unit.IconPath);
		iconImage.SetDimensions(56, 56);
		iconImage.color = unit.IconColor;
		unitTransform.Find("label").GetComponent<UILabel>().text = unit.LevelText;
	}

	/// <summary>
	/// A name missing from UnitMap, such as the leave cell's "dummy", puts the dummy unit in the
	/// slot and so clears it. Both flags mark the party as changed and to be saved.
	/// </summary>
	private void ChangePartyUnit(GameObject itemObject)
	{
		ChangeablePage.PartyChange partyChange = ChangeablePage.singlePartyChange;

		Party party = partyChange.editingParty;
		int partyIndex = partyChange.partyIndex;

		Unit unit = DummyUnit.SharedUnit;
		string itemObjectName = itemObject.name;
		if (this.UnitMap.ContainsKey(itemObjectName)) {
			unit = this.UnitMap[itemObjectName];
		}

		party.Swap(partyIndex, unit);

		PartyEditPage.isEdited = true;
		PartyEditPage.willSave = true;
	}

	/// <summary>
	/// The base art slot becomes null when the tapped name is not in the art unit map, which is how
	/// the leave cell clears it.
	/// </summary>
	private void ChangeGuildBaseArt(GameObject itemObject)
	{
		int baseArtIndex = ChangeablePage.guildBattleArtChange.baseIndex;

		GuildBattleArt guildtBattleArt = null;
		string itemObjectName = itemObject.name;
		if (SingletonMonoBehaviour<UserService>.Instance.ArtUnitMap.ContainsKey(itemObjectName)) {
			guildtBattleArt = SingletonMonoBehaviour<UserService>.Instance.GuildBattleArtMap[itemObjectName];
		}

		ChangeablePage.guildBattleArtChange.baseArtList[baseArtIndex] = guildtBattleArt;
		GuildBattleArtEditPage.isEdited = true;
	}

	/// <summary>
	/// Stores the tapped name directly, so the leave cell stores "dummy" in the selected slot.
	/// </summary>
	private void ChangeSelectedArt(GameObject itemObject)
	{
		ChangeablePage.GuildBattleArtChange artChange = ChangeablePage.guildBattleArtChange;

		int artIndex = artChange.selectedArtIndex;

		string itemObjectName = itemObject.name;
		artChange.selectedArtIdList[artIndex] = itemObjectName;
		GuildBattleArtEditPage.isEdited = true;
	}

	/// <summary>
	/// Toggles a unit in the working party. An empty party puts the unit in slot 0, the leader. An
	/// assigned unit is swapped out for the dummy, and a new unit fills the first dummy slot. For
	/// example, [A, -, -, -, -] plus B gives [A, B, -, -, -], and tapping A again gives [-, B, -,
	/// -, -], which OK then refuses.
	/// </summary>
	private void SelectPartyUnit(GameObject itemObject)
	{
		Unit defaultUnit = DummyUnit.SharedUnit;
		Unit newUnit = this.UnitMap[itemObject.name];
		List<Unit> assignedUnits = this.editingPartyByMultipleEditMode.AssignedUnits;
		if (assignedUnits.Count == 0) {
			this.editingPartyByMultipleEditMode.Swap(0, newUnit);
		} else {
			int index = this.editingPartyByMultipleEditMode.Units.FindIndex(unit => unit.Id == newUnit.Id);
			bool alreadyAssigned = index != -1;
			if (alreadyAssigned) {
				newUnit = defaultUnit;
				this.RemoveFromEditUnitList(itemObject);
			} else {
				index = this.editingPartyByMultipleEditMode.Units.FindIndex(Unit => Unit.IsDummy);
			}
			this.editingPartyByMultipleEditMode.Swap(index, newUnit);
		}

		this.UpdateUnitListByMultipleEdit();
		this.UpdateFunctionFooterByMultipleEdit();
	}

	protected void RemoveFromEditUnitList(GameObject itemObject)
	{
		UnitListItem unitListItem = itemObject.GetComponent<UnitListItem>();
		unitListItem.RemoveFromEditUnitList();
	}
	
	/// <summary>
	/// num is both the edit-list position and the badge label.
	/// </summary>
	protected void AddToEditUnitList(int num, GameObject itemObject)
	{
		UnitListItem unitListItem = itemObject.GetComponent<UnitListItem>();
		unitListItem.AddToEditUnitList(num);
		unitListItem.UpdateUnitBadgeLabel(num);
	}

	/// <summary>
	/// Copies slot by slot with Swap, so the shared editing party object is updated in place rather
	/// than replaced.
	/// </summary>
	private void ReplaceParty()
	{
		for (int i = 0; i < this.editingPartyByMultipleEditMode.Units.Count; i++) {
			ChangeablePage.multiplePartyChange.editingParty.Swap(i, this.editingPartyByMultipleEditMode.Units[i]);
		}

		PartyEditPage.isEdited = true;
		PartyEditPage.willSave = true;
	}

	/// <summary>
	/// Clearing the working copy comes first, so the next multiple edit clones fresh from the
	/// shared party.
	/// </summary>
	private void TeardownMultipleEdit()
	{
		this.editingPartyByMultipleEditMode = null;
		this.TeardownEditMode();
		Page.manager.OnBackTap();
	}

	private void TeardownEditMode()
	{
		Page.manager.EnableAllButtons();
		this.Mode = Action.LIST;
	}

	/// <summary>
	/// Passing true includes buttons on inactive children, so hidden items are enabled as well.
	/// </summary>
	protected void EnableListItemButtons()
	{
		UIGrid grid = this.listTransform.GetComponent<UIGrid>();
		UIButton[] buttons = grid.GetComponentsInChildren<UIButton>(true);
		foreach (UIButton button in buttons) {
			button.enabled = true;
		}
	}

	/// <summary>
	/// A fresh list is made each time, dropping any earlier selection. The OK button starts
	/// disabled and is re-evaluated by UpdateSellButtonEnabled.
	/// </summary>
	protected void PrepareSellMode()
	{
		this.sellMemberIds = new List<string>(MAX_SELL_MEMBER_NUM);

		Transform sellTransform = Page.FunctionFooterObject.transform.Find("Sell");
		
		UIButton btnSell = sellTransform.Find("OK").GetComponent<UIButton>();
		EventDelegate evtBtnSellClick = new EventDelegate(this, "OnSellClick");
		btnSell.onClick.Clear();
		btnSell.onClick.Add(evtBtnSellClick);
		btnSell.gameObject.GetComponent<SoundEffectComponent>().AddMissingEvent();
		btnSell.isEnabled = false;

		UIButton btnReset = sellTransform.Find("Reset").GetComponent<UIButton>();
		EventDelegate evtBtnResetClick = new EventDelegate(this, "OnResetClick");
		btnReset.onClick.Clear();
		btnReset.onClick.Add(evtBtnResetClick);
		btnReset.gameObject.GetComponent<SoundEffectComponent>().AddMissingEvent();

		this.UpdateUnitSellAmount();
		this.UpdateUnitSellPick();
		this.UpdateSellButtonEnabled();
	}

	protected void ToggleSellUnitList(GameObject itemObject)
	{
		if (this.sellMemberIds.Contains(itemObject.name)) {
			this.RemoveFromSellUnitList(itemObject);
		} else {
			this.AddToSellUnitList(itemObject);
		}
	}

	/// <summary>
	/// Ignores names not in UnitMap, such as the dummy, and taps past the cap. The badge gets the
	/// zero-based position while its label gets the new count, which is that position plus one.
	/// </summary>
	protected void AddToSellUnitList(GameObject itemObject)
	{
		string unitId = itemObject.name;
		if (!this.UnitMap.ContainsKey(unitId)) {
			return;
		}

		if (this.sellMemberIds.Count >= MAX_SELL_MEMBER_NUM) {
			return;
		}

		this.sellMemberIds.Add(unitId);

		UnitListItem unitListItem = itemObject.GetComponent<UnitListItem>();
		int index = this.sellMemberIds.FindIndex(memberId => memberId == unitId);
		unitListItem.ActivateUnitSellBadge(index);
		unitListItem.UpdateUnitBadgeLabel(this.sellMemberIds.Count);
	}

	/// <summary>
	/// After removal the remaining picks are renumbered from one. For example, [a, b, c] minus b
	/// labels a as 1 and c as 2.
	/// </summary>
	protected void RemoveFromSellUnitList(GameObject itemObject)
	{
		string unitId = itemObject.name;
		if (!this.UnitMap.ContainsKey(unitId)) {
			return;
		}

		this.sellMemberIds.Remove(unitId);
		
		UnitListItem unitListItem = itemObject.GetComponent<UnitListItem>();
		unitListItem.DeativateUnitSellBadge();

		this.sellMemberIds.ForEachWithIndex((memberId, index) => {
			Transform listItemTransform = this.FindUnitListItemTransform(memberId);
			UnitListItem memberUnitListItem = listItemTransform.GetComponent<UnitListItem>();
			memberUnitListItem.UpdateUnitBadgeLabel(index + 1);
		});
	}

	protected void UpdateUnitSellAmount()
	{
		Transform sellTransform = Page.FunctionFooterObject.transform.Find("Sell");
		string amountString = StringExtensions.NumberWithDelimiter(this.GetCurrentSellingPrice());
		UILabel amountLabel = sellTransform.Find("Amount/Number").GetComponent<UILabel>();
		amountLabel.text = amountString;
	}

	protected void UpdateUnitSellPick()
	{
		Transform sellTransform = Page.FunctionFooterObject.transform.Find("Sell");
		string amountString = string.Format("{0} / {1}", this.sellMemberIds.Count.ToString(), MAX_SELL_MEMBER_NUM);
		UILabel pickLabel = sellTransform.Find("Pick/Number").GetComponent<UILabel>();
		pickLabel.text = amountString;
	}

	protected void UpdateSellButtonEnabled()
	{
		Transform sellTransform = Page.FunctionFooterObject.transform.Find("Sell");
		
		Transform okTransform = sellTransform.Find("OK");
		bool enabled = this.sellMemberIds.Count > 0;
		// The NGUI color tag greys the label while nothing is picked.
		string buttonLabel = (!enabled) ? "[8C8C8C]OK" : "OK";
		okTransform.GetComponent<UIButton>().SetEnabled(enabled);
		okTransform.Find("Label").GetComponent<UILabel>().text = buttonLabel;
	}

	/// <summary>
	/// Sums the selling price of each picked unit. An empty selection gives zero.
	/// </summary>
	protected int GetCurrentSellingPrice()
	{
		int totalSellingPrice = 0;

		foreach( var sellMemberId in this.sellMemberIds ) {
			Unit sellingUnit = this.UnitMap[sellMemberId];
			int sellingPrice = sellingUnit.SellingPrice;
			totalSellingPrice += sellingPrice;
		}

		return totalSellingPrice;
	}

	protected int GetCurrentSellingMedalPrice()
	{
		int totalSellingMedalPrice = 0;
		
		foreach( var sellMemberId in this.sellMemberIds ) {
			Unit sellingUnit = this.UnitMap[sellMemberId];
			totalSellingMedalPrice += sellingUnit.SellingMedalPrice;
		}
		
		return totalSellingMedalPrice;
	}

	/// <summary>
	/// Clears every badge before emptying the list, then refreshes the amount, the pick count and
	/// the OK button.
	/// </summary>
	public void OnResetClick()
	{
		foreach( var sellMemberId in this.sellMemberIds ) {
			Unit sellingUnit = this.UnitMap[sellMemberId];

			Transform listItemTransform = this.FindUnitListItemTransform(sellMemberId);
			UnitListItem unitListItem = listItemTransform.GetComponent<UnitListItem>();
			unitListItem.DeativateUnitSellBadge();
		}
		this.sellMemberIds.Clear();

		this.UpdateUnitSellAmount();
		this.UpdateUnitSellPick();
		this.UpdateSellButtonEnabled();
	}

	/// <summary>
	/// The confirmation shows both totals and warns when any pick has rarity 3 or more and is not
	/// an add-sell-price unit. The popup's OK sound is switched to the sell sound for this popup
	/// only and restored in Always, whichever way it closes.
	/// </summary>
	public void OnSellClick()
	{
		int totalSellingPrice = this.GetCurrentSellingPrice();
		int totalSellingMedalPrice = this.GetCurrentSellingMedalPrice();
		string totalSellingPriceString = StringExtensions.NumberWithDelimiter(totalSellingPrice);
		string totalSellingMedalPriceString = StringExtensions.NumberWithDelimiter(totalSellingMedalPrice);
		string message = string.Format("選択したユニットを売却して\n{0}ゼルとメダル{1}枚\nを獲得します。\n本当に売却しますか？", totalSellingPriceString, totalSellingMedalPriceString);
		bool exitsHighRarity = false;

		foreach (string unitId in sellMemberIds) {
			Unit unit = SingletonMonoBehaviour<UserService>.Instance.UnitMap[unitId];
			if (unit.RarityId >= 3 && !unit.IsAddSellPriceUnit) {
				exitsHighRarity = true;
				break;
			}
		}
		if (exitsHighRarity) {
			string confirmMessage = "\n[FA5541]★3以上のユニットが含まれています。[-]";
			message += confirmMessage;
		}
		
		UIButton okButton = Popup.Instance.GetButton(Popup.ButtonType.OK);
		SoundEffectComponent okSoundEffect = okButton.gameObject.GetComponent<SoundEffectComponent>();
		okSoundEffect.soundEffectKey = SoundEffect.Key.Sell;

		Popup.Instance.Open(message).Done(this.OnExecuteSellingUnitsClick).Always(() => {
			okSoundEffect.soundEffectKey = SoundEffect.Key.EnterLarge;
		});
	}

	/// <summary>
	/// On success, the user updates are applied, the subclass removes the sold ids, the list is
	/// rebuilt at the current scroll, and the selection is cleared. On failure the error is only
	/// logged and the selection stays.
	/// </summary>
	public void OnExecuteSellingUnitsClick()
	{
		Requester requester = new Requester();

		SellUnitsRequest sellUnitsRequest = new SellUnitsRequest();
		foreach( var sellingUnitId in this.sellMemberIds ) {
			sellUnitsRequest.UnitIds.Add(sellingUnitId);
		}

		requester.Add(sellUnitsRequest).Done(res => {
			SellUnitsResponse sellRes = (SellUnitsResponse)res;
			SingletonMonoBehaviour<UserService>.Instance.UpdateFromResponse(sellRes.Updates);

			var targetIds = sellRes.SellUnitIds;
			this.RemoveMembers(targetIds);

			this.TeardownList();
			this.PrepareList(this.scrollBar.value);

			this.sellMemberIds.Clear();
			this.UpdateUnitSellAmount();
			this.UpdateUnitSellPick();
			this.UpdateSellButtonEnabled();
		}).Fail(res => {
			Debug.Log (((ErrorResponse)res).Message);
		});

		requester.Start();
	}

	/// <summary>
	/// Receives the sold ids as reported by the server, boxed as objects.
	/// </summary>
	protected virtual void RemoveMembers(List<object> sellMemberIds)
	{
	}

	/// <summary>
	/// The previous partner is first reset to OWN. The leave cell removes the partner at the index
	/// only when the index is in range. Otherwise a NEW change appends the unit and any other
	/// change overwrites the index, and the unit is marked as PARTNER.
	/// </summary>
	private void ChangePartner(GameObject itemObject)
	{
		Dictionary<string, Unit> unitMap = SingletonMonoBehaviour<UserService>.Instance.UnitMap;
		Page parentPage = Page.stack.Peek();
		ChangeablePage.PartnerChange partnerChange = ChangeablePage.partnerChange;
		
		string unitId = itemObject.name;
		Unit baseUnit = unitMap[partnerChange.unitId];
		int partnerIdsIndex = partnerChange.partnerIdsIndex;
		string beforePartnerId = partnerChange.partnerId;

		if (unitMap.ContainsKey(beforePartnerId)) {
			Unit befUnit = unitMap[beforePartnerId];
			befUnit.BelongingStatus = Unit.BelongingType.OWN;
		}

		if (IsClickedLeaveButton(unitId)) {
			if (baseUnit.PartnerIds.Count > partnerIdsIndex) {
				baseUnit.PartnerIds.RemoveAt(partnerIdsIndex);
				partnerChange.isChanged = true;
			}
		} else {
			if (partnerChange.changeType == ChangeablePage.PartnerChange.Type.NEW) {
				baseUnit.PartnerIds.Add(unitId);
			} else {
				baseUnit.PartnerIds[partnerIdsIndex] = unitId;
			}

			Unit targetUnit = SingletonMonoBehaviour<UserService>.Instance.UnitMap[unitId];
			targetUnit.BelongingStatus = Unit.BelongingType.PARTNER;

			partnerChange.isChanged = true;
		}
	}

	private void TeardownPartnerMode()
	{
		Page.manager.EnableAllButtons();
		this.Mode = Action.LIST;
	}

	/// <summary>
	/// After the server applies the item, buttons are locked while the illustration and awake
	/// bundles load. The page then hides its sub header and footer, slides out, and plays the awake
	/// display. When that emits, the list is rebuilt at the same scroll and the page returns.
	/// </summary>
	private void AwakeUnit(GameObject itemObject)
	{
		string unitId = itemObject.name;

		Requester requester = new Requester();
		UseUnitExceedLimitItemRequest request = new UseUnitExceedLimitItemRequest();
		request.UnitId = unitId;
		
		requester.Add(request).Done(res => {
			UseUnitExceedLimitItemResponse useUnitExceedLimitItemResponse = (UseUnitExceedLimitItemResponse)res;
			SingletonMonoBehaviour<UserService>.Instance.UpdateFromResponse(useUnitExceedLimitItemResponse.Updates);
			SingletonMonoBehaviour<UserService>.Instance.UpdateUnitFromResponse(useUnitExceedLimitItemResponse.UpdateUnit);

			Page.manager.DisableAllButtons();
			
			Unit unit = SingletonMonoBehaviour<UserService>.Instance.UnitMap[unitId];
			SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(unit.IllustAssetBundlePath);
			SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(MyPageManager.AWAKE_ASSET_BUNDLE_PATH);
			SingletonMonoBehaviour<ResourceService>.Instance.Fetch().Done(delegate() {
				this.HideSubHeader();
				this.HideSubFooter();
				this.SlideOutAll().Done(() => {
					Page.manager.ShowAwake(unit.MasterId).Subscribe(_ => {
						this.TeardownList();
						this.PrepareList(this.scrollBar.value);
						Page.manager.HideAwake();
						Page.manager.EnableAllButtons();
						this.UseSubHeader();
						this.UseSubFooter();
						this.SlideInAll();
					});
				});
			});
		});

		requester.Start();
	}

	/// <summary>
	/// Taps are ignored while the animation still plays. Afterwards this page is torn down and the
	/// previous page on the stack is prepared again.
	/// </summary>
	public void OnAnimationClick()
	{
		Script_SpriteStudio_Root subScript_SpriteStudio_Root = base.gameObject.GetComponentInChildren<Script_SpriteStudio_Root>();
		if (subScript_SpriteStudio_Root.AnimationCheckPlay()) {
			return;
		}

		subScript_SpriteStudio_Root.AnimationStop();
		this.Teardown();
		Page page = Page.stack.Pop();
		page.Prepare();
		Page.manager.EnableAllButtons();
	}

	/// <summary>
	/// On success a popup names the unit, and closing it goes back a page. On failure the error is
	/// only logged.
	/// </summary>
	private void UnlockPartner(GameObject itemObject)
	{
		string unitId = itemObject.name;
		Unit unit = SingletonMonoBehaviour<UserService>.Instance.UnitMap[unitId];

		Requester requester = new Requester();
		UseUnlockPartnerItemRequest request = new UseUnlockPartnerItemRequest();
		request.UnitId = unitId;
		
		requester.Add(request).Done(res => {
			UseUnlockPartnerItemResponse useUnlockPartnerItemResponse = (UseUnlockPartnerItemResponse)res;
			SingletonMonoBehaviour<UserService>.Instance.UpdateFromResponse(useUnlockPartnerItemResponse.Updates);
			
			string message = string.Format("{0}のパートナー枠が解放されました", unit.Master.Name);
			Popup.Instance.Open(message).Done(() => {
				Page.manager.OnBackTap();
			});
		}).Fail(res => {
			Debug.Log (((ErrorResponse)res).Message);
		});

		requester.Start();
	}

	/// <summary>
	/// Highlights the current options, wires the popup, and waits. OK reapplies the sort and
	/// rebuilds from the top, then restores multiple edit badges or sell badges. Cancel restores
	/// the snapshot. Either way, the settings are written back, saved and the popup closed.
	/// </summary>
	public void OnSortClick()
	{
		this.PrepareSortPopup();
		this.PreparePopupSortButtons();
		this.ConfirmSortOptions()
			.Done(() => {
				this.PrepareMessage();
				this.ReflectCurrentSortOrder();
				this.TeardownList();
				this.PrepareList(0.0f);

				if (this.IsEditMode || this.IsGuildBattlePartyEditMode) {
					if (this.IsMultipleEditMode) {
						this.UpdateUnitListByMultipleEdit();
					}
				} else if (this.IsSellMode) {
					this.sellMemberIds.ForEachWithIndex((memberId, index) => {
						Transform listItemTransform = this.FindUnitListItemTransform(memberId);
						if (listItemTransform != null) {
							UnitListItem unitListItem = listItemTransform.GetComponent<UnitListItem>();
							unitListItem.ActivateUnitSellBadge(index + 1);
						}
					});
				}
			})
		.Fail(() => {
			this.currentSortByButtonObject = firstSortByButtonObject;
			this.currentSortOrderButtonObject = firstSortOrderButtonObject;
			this.currentRefineButtonObject = firstRefineButtonObject;
		})
		.Always(() => {
			this.currentSetting[SETTING_SORT_BY_KEY] = this.currentSortByButtonObject;
			this.currentSetting[SETTING_SORT_ORDER_KEY] = this.currentSortOrderButtonObject;
			this.currentSetting[SETTING_REFINE_KEY] = this.currentRefineButtonObject;
			
			this.SaveSortSettings();
			SortPopup.Instance.Close();
		});
	}

	/// <summary>
	/// Each button's name must be a key in its name map; the sort button shows the chosen option's
	/// label text.
	/// </summary>
	private void ReflectCurrentSortOrder()
	{
		this.Order = this.sortOrderNameMap[this.currentSortOrderButtonObject.name];
		this.SortMode = this.sortByNameMap[this.currentSortByButtonObject.name];
		this.RefineMode = this.refineNameMap[this.currentRefineButtonObject.name];
		string sortByName = this.currentSortByButtonObject.transform.Find("Label").GetComponent<UILabel>().text;
		this.UseSortButton(sortByName, this.OnSortClick);
	}

	/// <summary>
	/// Re-enables every order, sort and refine button and sets their default color to the same
	/// grey, so only the buttons disabled afterwards stand out as chosen.
	/// </summary>
	private void ResetAllPopupSortButtons()
	{
		GameObject ascendingOrderObject = SortPopup.Instance.AscendingOrderObject;
		GameObject descendingOrderObject = SortPopup.Instance.DescendingOrderObject;
		Transform sortByTransform = SortPopup.Instance.SortByTransform;
		Transform refineTransform = SortPopup.Instance.RefineTransform;

		UpdatePopupSortButtonDisabled(ascendingOrderObject, false);
		UpdatePopupSortButtonDisabled(descendingOrderObject, false);
		
		IEnumerable<UIButton> sortByButtons = sortByTransform.Cast<Transform>().Select(t => t.GetComponent<UIButton>());
		foreach (UIButton button in sortByButtons) {
			UpdatePopupSortButtonDisabled(button.gameObject, false);
		}
		UIButton[] refineButtons = refineTransform.GetComponentsInChildren<UIButton>();
		foreach (UIButton button in refineButtons) {
			UpdatePopupSortButtonDisabled(button.gameObject, false);
		}

		ascendingOrderObject.GetComponent<UIButtonColor>().defaultColor = new Color(0.6f, 0.6f, 0.6f);
		descendingOrderObject.GetComponent<UIButtonColor>().defaultColor = new Color(0.6f, 0.6f, 0.6f);
		
		UIButtonColor[] sortButtonColors = sortByTransform.GetComponentsInChildren<UIButtonColor>();
		foreach (UIButtonColor buttonColor in sortButtonColors) {
			buttonColor.defaultColor = new Color(0.6f, 0.6f, 0.6f);
		}
		
		UIButtonColor[] refineButtonColors = refineTransform.GetComponentsInChildren<UIButtonColor>();
		foreach (UIButtonColor buttonColor in refineButtonColors) {
			buttonColor.defaultColor = new Color(0.6f, 0.6f, 0.6f);
		}
	}

	/// <summary>
	/// The chosen button is disabled to mark it, and the previous choice is enabled again. The same
	/// pattern serves sort-by and refine.
	/// </summary>
	public void OnSortOrderButtonClick()
	{
		GameObject buttonGameObject = UIButton.current.gameObject;
		GameObject oldButtonGameObject = this.currentSortOrderButtonObject;
		this.currentSortOrderButtonObject = buttonGameObject;
		
		this.UpdatePopupSortButtonDisabled(oldButtonGameObject, false);
		this.UpdatePopupSortButtonDisabled(buttonGameObject, true);
	}

	public void OnSortByButtonClick()
	{
		GameObject buttonGameObject = UIButton.current.gameObject;
		GameObject oldButtonGameObject = this.currentSortByButtonObject;
		this.currentSortByButtonObject = buttonGameObject;

		this.UpdatePopupSortButtonDisabled(oldButtonGameObject, false);
		this.UpdatePopupSortButtonDisabled(buttonGameObject, true);
	}

	public void OnRefineButtonClick()
	{
		GameObject buttonGameObject = UIButton.current.gameObject;
		GameObject oldButtonGameObject = this.currentRefineButtonObject;
		this.currentRefineButtonObject = buttonGameObject;
		
		this.UpdatePopupSortButtonDisabled(oldButtonGameObject, false);
		this.UpdatePopupSortButtonDisabled(buttonGameObject, true);
	}

	/// <summary>
	/// Must run before the popup opens. It marks the three current choices and stores them as the
	/// snapshot that Cancel restores.
	/// </summary>
	private void PrepareSortPopup()
	{
		this.ResetAllPopupSortButtons();
		this.UpdatePopupSortButtonDisabled(this.currentSortOrderButtonObject, true);
		this.UpdatePopupSortButtonDisabled(this.currentSortByButtonObject, true);
		this.UpdatePopupSortButtonDisabled(this.currentRefineButtonObject, true);

		this.firstSortByButtonObject = currentSortByButtonObject;
		this.firstSortOrderButtonObject = currentSortOrderButtonObject;
		this.firstRefineButtonObject = currentRefineButtonObject;
	}

	/// <summary>
	/// One EventDelegate per group is shared by all its buttons. The handler reads UIButton.current
	/// to know which button was pressed.
	/// </summary>
	private void PreparePopupSortButtons()
	{
		UIButton sortOrderAscendingButton = SortPopup.Instance.AscendingOrderObject.GetComponent<UIButton>();
		UIButton sortOrderDescendingButton = SortPopup.Instance.DescendingOrderObject.GetComponent<UIButton>();
		IEnumerable<UIButton> sortByButtons = SortPopup.Instance.SortByTransform.Cast<Transform>().Select(t => t.GetComponent<UIButton>());
		IEnumerable<UIButton> refineButtons = SortPopup.Instance.RefineTransform.Cast<Transform>().Select(t => t.GetComponent<UIButton>());

		var sortOrderButtonClickEvent = new EventDelegate(this, "OnSortOrderButtonClick");
		
		sortOrderAscendingButton.onClick.Clear();
		sortOrderAscendingButton.onClick.Add(sortOrderButtonClickEvent);
		sortOrderAscendingButton.gameObject.GetComponent<SoundEffectComponent>().AddMissingEvent();

		sortOrderDescendingButton.onClick.Clear();
		sortOrderDescendingButton.onClick.Add(sortOrderButtonClickEvent);
		sortOrderDescendingButton.gameObject.GetComponent<SoundEffectComponent>().AddMissingEvent();

		var sortByButtonClickEvent = new EventDelegate(this, "OnSortByButtonClick");
		foreach (UIButton button in sortByButtons) {
			button.onClick.Clear();
			button.onClick.Add(sortByButtonClickEvent);
			button.gameObject.GetComponent<SoundEffectComponent>().AddMissingEvent();
		}
		
		var refineButtonClickEvent = new EventDelegate(this, "OnRefineButtonClick");
		foreach (UIButton button in refineButtons) {
			button.onClick.Clear();
			button.onClick.Add(refineButtonClickEvent);
			button.gameObject.GetComponent<SoundEffectComponent>().AddMissingEvent();
		}
	}

	private void UpdatePopupSortButtonDisabled(GameObject selectedObject, bool disabled)
	{
		UIButton selectedButton = selectedObject.GetComponent<UIButton>();
		selectedButton.isEnabled = !disabled;
	}

	/// <summary>
	/// Resolves on OK and rejects on Cancel. Handlers are cleared first, so only the deferred from
	/// the latest open is settled.
	/// </summary>
	private Promise ConfirmSortOptions()
	{
		SortPopup.Instance.Open();

		Deferred deffered = new Deferred();

		UIButton okButton = SortPopup.Instance.OKButton;
		EventDelegate okClickEvent = new EventDelegate(() => {
			deffered.Resolve();
		});
		okButton.onClick.Clear();
		okButton.onClick.Add(okClickEvent);
		okButton.gameObject.GetComponent<SoundEffectComponent>().AddMissingEvent();

		UIButton cancelButton = SortPopup.Instance.CancelButton;
		EventDelegate cancelClickEvent = new EventDelegate(() => {
			deffered.Reject();
		});
		cancelButton.onClick.Clear();
		cancelButton.onClick.Add(cancelClickEvent);
		cancelButton.gameObject.GetComponent<SoundEffectComponent>().AddMissingEvent();

		return deffered.Promise();
	}

	/// <summary>
	/// In list mode only, reports every unit showing a new badge and refreshes those units from the
	/// response. The returned deferred resolves in every case, including failure and when there is
	/// nothing to report.
	/// </summary>
	public Deferred WatchedUnitNewBadge()
	{
		Deferred deferred = new Deferred();

		var unitIds = UnitMap.Values.Where(unit => unit.DisplayNewBadge).Select(unit => unit.Id).ToList();
		if (!this.IsShowMode || unitIds.Count == 0) {
			deferred.Resolve();
			return deferred;
		}

		var request = new WatchedUnitNewBadgeRequest();
		request.UnitIds = unitIds.Select(unitId => (object)unitId).ToList();

		var requester = Requester.StartWith(request)
			.Done(res => {
				var response = (res as WatchedUnitNewBadgeResponse);
				SingletonMonoBehaviour<UserService>.Instance.UpdateUnitsFromResponses(response.UpdateUnits);
			})
			.Always(() => deferred.Resolve());

		return deferred;
	}
	
	/// <summary>
	/// Page modes. Each Is...Mode property tests Mode against one of these.
	/// </summary>
	public enum Action
	{
		LIST,
		EDIT,
		SELL,
		COMPOSITE,
		EVOLUTION,
		PARTNER,
		AWAKE,
		UNLOCK_PARTNER,
		DRESS_UP,
		CHAT,
		GUILD_BATTLE_ART_EDIT,
		GUILD_BATTLE_ART_SELECT,
		GUILD_BATTLE_PARTY_EDIT,
	}

	/// <summary>
	/// Returned by UnitType. Unit is the default.
	/// </summary>
	public enum Type
	{
		Unit,
		Art,
	}
}
