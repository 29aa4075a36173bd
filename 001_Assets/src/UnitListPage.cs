/*
 * A unit list screen whose single `mode` value decides which units are listed, which items are
 * overlaid or blocked, what a tap does, and which header, footer and clip region are used.
 * `Prepare(Action, Item)` stores the mode and the used item, then loads sort and filter settings
 * and the header before handing over to the base page, which receives the mode-specific list, item
 * decoration and display-update overrides defined here. A tap either opens another page, writes
 * the choice into static state on `ChangeablePage`, `PartyEditPage` or `GuildBattleArtEditPage`
 * and goes back, or sends an API request and copies the response into `UserService`. Sell mode
 * gathers up to ten picked items in `sellUnitListItems`. Multiple party editing works on a cloned
 * party that is copied back only when OK is pressed. The scroll bar value is saved on a tap or
 * teardown and restored after the displayed list is rebuilt.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UniLinq;
using UniRx;
using Promises;

public class UnitListPage : UnitListPageBase 
{
    /// <summary>
    /// Every page behaviour branches on one of these values. Unity stores a serialized enum field
    /// as its integer, so renumbering a member changes what existing prefabs and scenes load into
    /// `mode`.
    /// </summary>
    public enum Action 
    {
        LIST = 0,
        EDIT = 1,
        SELL = 2,
        COMPOSITE = 3,
        EVOLUTION = 4,
        PARTNER = 5,
        AWAKE = 6,
        UNLOCK_PARTNER = 7,
        DRESS_UP = 8,
        CHAT = 9,
        GUILD_BATTLE_ART_EDIT = 10,
        GUILD_BATTLE_ART_SELECT = 11,
        GUILD_BATTLE_PARTY_EDIT = 12,
        REGALIA_EQUIP = 13,
        UNLOCK_REGALIA = 14,
        LEADER_EDIT = 15,
        HELPER_EDIT = 16,
    }

    /// <summary>
    /// Cap on how many units can be picked for one sale. `AddToSellUnitList` refuses any pick
    /// beyond it, and the footer shows it as the denominator, as in "3 / 10".
    /// </summary>
    protected static readonly int MAX_SELL_MEMBER_NUM = 10;

    /// <summary>
    /// Serialized so a prefab can set a starting mode. `Prepare(Action, Item)` overwrites it, and
    /// `TeardownEditMode` and `TeardownPartnerMode` reset it to `LIST`.
    /// </summary>
    [SerializeField]
    protected Action mode = Action.LIST;

    /// <summary>
    /// Working copy of the party during multiple editing. Null means no copy exists yet, so
    /// `PrepareFunctionFooterByMultipleEdit` clones the shared party into it.
    /// `TeardownMultipleEdit` sets it back to null, so the next session starts again from the
    /// shared party.
    /// </summary>
    protected Party editingPartyByMultipleEditMode = null;
    /// <summary>
    /// Items picked for sale, in pick order; an item's index + 1 is the number shown on its badge.
    /// The list is created lazily in `PrepareSellMode` and is only cleared by Reset or a successful
    /// sale, so picks survive the page being re-enabled.
    /// </summary>
    protected List<UnitListItem> sellUnitListItems = null;
    protected Page.Part unitSellAnchorsPart = null;
    /// <summary>
    /// The item passed to `Prepare`. Awake mode casts it to `UnitExceedLimitItem` and
    /// unlock-regalia mode casts it to `RegaliaUnlockItem`, so callers of those modes must pass the
    /// matching type or the cast throws.
    /// </summary>
    protected Item usedItem = null;

    /// <summary>
    /// Scroll bar value saved by a tap or by `Teardown`; 0 means nothing to restore. It is never
    /// reset after restoring, so later list refreshes scroll back to it again.
    /// </summary>
    private float scrollPosition = 0;

    public Action Mode 
    {
        get 
        { 
            return mode; 
        } 
        set 
        { 
            mode = value; 
        } 
    }

    /// <summary>
    /// Each predicate compares `Mode` with one value, so at most one of them is true at a time.
    /// </summary>
    public bool IsShowMode { get { return Mode == Action.LIST; } }
    public bool IsEditMode { get { return Mode == Action.EDIT; } }
    public bool IsSellMode { get { return Mode == Action.SELL; } }
    public bool IsCompositeMode { get { return Mode == Action.COMPOSITE; } }
    public bool IsEvolutionMode { get { return Mode == Action.EVOLUTION; } }
    public bool IsPartnerMode { get { return Mode == Action.PARTNER; } }
    public bool IsAwakeMode { get { return Mode == Action.AWAKE; } }
    public bool IsUnlockPartnerMode { get { return Mode == Action.UNLOCK_PARTNER; } }
    public bool IsDressUpMode { get { return Mode == Action.DRESS_UP; } }
    public bool IsChatMode { get { return Mode == Action.CHAT; } }
    public bool IsGuildBattleArtEditMode { get { return Mode == Action.GUILD_BATTLE_ART_EDIT; } }
    public bool IsGuildBattleArtSelectMode { get { return Mode == Action.GUILD_BATTLE_ART_SELECT; } }
    public bool IsGuildBattlePartyEditMode { get { return Mode == Action.GUILD_BATTLE_PARTY_EDIT; } }
    public bool IsRegaliaEquipMode { get { return Mode == Action.REGALIA_EQUIP; } }
    public bool IsUnlockRegaliaMode { get { return Mode == Action.UNLOCK_REGALIA; } }
    public bool IsLeaderEditMode { get { return Mode == Action.LEADER_EDIT; } }
    public bool IsHelperEditMode { get { return Mode == Action.HELPER_EDIT; } }

    /// <summary>
    /// The three guild battle modes share the guild header, background, a list shifted down by 95
    /// and one tap branch.
    /// </summary>
    bool IsGuildBattleTransition { get { return IsGuildBattleArtEditMode || IsGuildBattlePartyEditMode || IsGuildBattleArtSelectMode; } }

    /// <summary>
    /// These read the static edit mode on `PartyEditPage`, not this page's mode, so they keep their
    /// value in every mode. Callers therefore pair them with an edit-mode check.
    /// </summary>
    public bool IsSingleEditMode { get { return PartyEditPage.editMode == PartyEditPage.EditMode.SINGLE; } }
    public bool IsMultipleEditMode { get { return PartyEditPage.editMode == PartyEditPage.EditMode.MULTIPLE; } }

    /// <summary>
    /// Decides whether a remove icon is offered. Art modes answer true only when an art is
    /// currently set; otherwise they fall through to false, because they match none of the later
    /// branches. Partner mode always allows removal. Regalia equip allows it only while the regalia
    /// is equipped. Single party editing allows it only for a non-leader slot whose previous unit
    /// id is not "dummy".
    /// </summary>
    protected override bool CanRemove
    {
        get
        {
            if (IsGuildBattleArtEditMode || IsGuildBattleArtSelectMode)
            {
                if (ChangeablePage.guildBattleArtChange.currentArt != null)
                {
                    return true;
                }
            }
        
            if (IsPartnerMode)
            {
                return true;
            }
            else if (IsRegaliaEquipMode)
            {
                var regaliaId = ChangeablePage.regaliaChange.regaliaId;
                // The regalia id comes from the page that opened this one and must be present in
                // `RegaliaMap`; the same lookup is repeated in the list building and equip paths.
                var regalia = SingletonMonoBehaviour<UserService>.Instance.RegaliaMap[regaliaId];
                if (regalia.IsEquip)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (IsEditMode || IsGuildBattlePartyEditMode)
            {
                if(IsSingleEditMode == true && ChangeablePage.singlePartyChange.isLeaderUnit == false && ChangeablePage.singlePartyChange.beforeUnitId != "dummy")
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Sub-header title per mode. `LIST`, `UNLOCK_PARTNER`, `CHAT` and `REGALIA_EQUIP` have no
    /// branch and fall through to the default list title.
    /// </summary>
    protected string SubTitleByMode
    {
        get
        {
            if (IsEditMode) { return "ユニット選択"; }
            else if (IsSellMode) { return "ユニット売却"; }
            else if (IsCompositeMode) { return "ベース選択"; }
            else if (IsEvolutionMode) { return "ユニット進化"; }
            else if (IsPartnerMode) { return "パートナー選択"; }
            else if (IsAwakeMode) { return "ユニット選択"; }
            else if (IsDressUpMode) { return "着せ替え選択"; }
            else if(IsGuildBattleArtSelectMode || IsGuildBattleArtEditMode) { return "防衛アート設定"; }
            else if(IsGuildBattlePartyEditMode) { return "パーティ編成"; }
            else if(IsUnlockRegaliaMode) { return "ユニット選択"; }
            else if( IsLeaderEditMode ) { return "リーダーユニット選択";  }
            else if( IsHelperEditMode ) { return "助っ人ユニット選択";  }

            return "ユニット一覧";
        }
    }

    /// <summary>
    /// Title of the count label: shared arts in art edit mode, owned arts in art select mode, owned
    /// units otherwise.
    /// </summary>
    protected override string CountTitleLabelText
    {
        get
        {
            if (IsGuildBattleArtEditMode)
            {
                return "共有アート数";
            }

            if(IsGuildBattleArtSelectMode)
            {
                return "所持アート数";
            }    
            
            return "所持ユニット数";
        }
    }

    /// <summary>
    /// The numerator is the displayed count after filtering. The cap is the guild's shared-art
    /// limit in art edit mode and the player's unit limit in every other mode, including art
    /// select; for example, 120 shown against a cap of 300 reads "120/300".
    /// </summary>
    protected override string CountLabelText 
    {
        get 
        {
            if (IsGuildBattleArtEditMode)
            {
                return DisplayUnitCount + "/" + SingletonMonoBehaviour<UserService>.Instance.Guild.MaxArtShareCount;
            }
            else
            {
                return DisplayUnitCount + "/" + SingletonMonoBehaviour<UserService>.Instance.Player.MaxUnit;
            }
        }
    }

    protected override string BackgroundPath
    {
        get
        {
            if(IsGuildBattleTransition)
            {
                return "Mypage/GuildCategoryBG_1";
            }

           return "MyPage/UnitBG";
        }
    }

    /// <summary>
    /// Party size at which multiple editing treats the party as full: 6 for guild battle parties, 5
    /// otherwise. `UpdateUnitListByMultipleEdit` compares `AssignedUnits.Count` against it to block
    /// further picks.
    /// </summary>
    protected int MaxUnitCount
    {
        get
        {
            if(IsGuildBattlePartyEditMode)
            {
                return 6;
            }

            return 5;
        }
    }

    public void PrepareAwakeMode(UnitExceedLimitItem item)
    {
        Prepare(Action.AWAKE, item);
    }

    public void PrepareUnlockRegaliaMode(RegaliaUnlockItem item)
    {
        Prepare(Action.UNLOCK_REGALIA, item);
    }

    /// <summary>
    /// Mode and item must be stored before the parameterless `Prepare` runs, because that method
    /// reads `Mode` to choose the settings and the header. Omitting `usedItem` clears any item left
    /// from an earlier call.
    /// </summary>
    public void Prepare(Action mode, Item usedItem = null)
    {
        Mode = mode;
        this.usedItem = usedItem;
        Prepare();
    }

    /// <summary>
    /// Chooses art or unit sort and filter settings so the art modes keep their own saved order,
    /// then calls `Load` on both. Guild modes get the guild header with the mode title as its
    /// sub-header text. `base.Prepare()` runs last, so the base page starts with the settings and
    /// header already in place.
    /// </summary>
    public override void Prepare()
    {
        if (IsGuildBattleArtEditMode || IsGuildBattleArtSelectMode)
        {
            CurrentSortSetting = ArtSortPopup.SortSetting;
            CurrentFilterSetting = ArtSortPopup.FilterSetting;
        }
        else
        {
            CurrentSortSetting = UnitSortPopup.SortSetting;
            CurrentFilterSetting = UnitSortPopup.FilterSetting;
        }

        CurrentSortSetting.Load();
        CurrentFilterSetting.Load();

        if(IsGuildBattleTransition)
        {
            UseGuildHeader(false, SingletonMonoBehaviour<UserService>.Instance.Guild);
            IsUsingGuildSubHeader = true;
            GuildSubHeaderText = SubTitleByMode;
        }
        else
        {
            UseSubHeader(SubTitleByMode);
        }

        base.Prepare();
    }

    /// <summary>
    /// Parts are added before the clip region is set.
    /// </summary>
    protected override void PreparePageView()
    {
        PreparePart();
        PrepareScrollView();
    }

    /// <summary>
    /// Runs each time the page is enabled. Sell mode rewires its footer, and multiple party editing
    /// fills the footer slots and list badges, before the slide-in starts.
    /// </summary>
    protected override void OnPageEnable()
    {
        if (IsSellMode) 
        {
            PrepareSellMode();
        }

        if( IsEditMode  || IsGuildBattlePartyEditMode)
        {
            if( IsMultipleEditMode )
            {
                PrepareFunctionFooterByMultipleEdit();
                UpdateUnitListByMultipleEdit();
            }
        }

        // After the slide-in, buttons are re-enabled in every mode except edit and partner, whose
        // teardown methods re-enable them on leaving. Mode-specific tutorial stills are then
        // checked against their prefs keys, and art select warns when the current art is set on
        // the base.
        SlideInAll().Done (() =>
        {
            if( IsEditMode == false && IsPartnerMode == false)
            {
                Page.manager.EnableAllButtons();
            }

            if (IsCompositeMode)
            {
                IndividualTutorialData.CheckPrefsAndShowStill(IndividualTutorialData.HashKey.UnitTutorial3, TutorialMessageId.UnitTutorial3);
            }
            if (IsEvolutionMode)
            {
                IndividualTutorialData.CheckPrefsAndShowStill(IndividualTutorialData.HashKey.UnitTutorial5, TutorialMessageId.UnitTutorial5);
            }
            if (IsSellMode)
            {
                IndividualTutorialData.CheckPrefsAndShowStill(IndividualTutorialData.HashKey.UnitTutorial6, TutorialMessageId.UnitTutorial6);
            }
            if (IsDressUpMode)
            {
                IndividualTutorialData.CheckPrefsAndShowStill(IndividualTutorialData.HashKey.UnitTutorial7, TutorialMessageId.UnitTutorial7);
            }
            if(IsGuildBattleArtSelectMode && ChangeablePage.guildBattleArtChange.IsSetOnBase)
            {
                Popup.Instance.Message("現在設定されているアートが\n防衛アートに設定されています。\n\n※アートを変更すると防衛アートの設定が解除されます", "注意");
            }

            SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this);
        });
    }

    /// <summary>
    /// Only multiple party editing (normal or guild) and sell mode get a function footer; every
    /// other mode has none. Because `Mode` holds one value, at most one of these footers is
    /// requested.
    /// </summary>
    protected override void PrepareFunctionFooter()
    {
        if (IsEditMode && IsMultipleEditMode)
        {
            UseFunctionFooter(Page.FunctionFooterMode.Edit);
        }

        if (IsGuildBattlePartyEditMode && IsMultipleEditMode)
        {
            UseFunctionFooter(Page.FunctionFooterMode.GuildBattlePartyEdit);
        }

        if (IsSellMode)
        {
            UseFunctionFooter(Page.FunctionFooterMode.Sell);
        }
    }

    /// <summary>
    /// Rebuilds the sort button text from the current setting and binds it to `OnSortClick`. It
    /// runs again after every sort popup change so the label matches the new order.
    /// </summary>
    protected void UpdateSortLabel() 
    {
        string label = CurrentSortSetting.GetLabel ();

        UseSortButton(label, OnSortClick);
    }

    protected override void PrepareSort() 
    {
        UpdateSortLabel ();
    }

    protected override UnitListPageBase.SortByLabel GetSortByLabel () 
    {
        return CurrentSortSetting.GetSortByLabel ();
    }

    /// <summary>
    /// The scroll position is saved before leaving so a return can restore it. When the asset
    /// bundle is not loaded yet, the page skips the new-badge request and the slide-out and
    /// disables at once. Otherwise the new-badge request starts without being awaited, and
    /// `Disable` runs only after the slide-out finishes.
    /// </summary>
    public override void Teardown()
    {
        scrollPosition = scrollView.shouldMoveVertically ? scrollBar.value : 0;

        if( IsAssetBundleLoaded == false )
        {
            ForceTeardownAssetBundle();   
            Disable();
            return;
        }

        WatchedUnitNewBadge ();
        SlideOutAll().Done(() =>
        {
            Disable();            
        });

    }

    /// <summary>
    /// Each part is given two points converted from page-local to world space with
    /// `TransformPoint`. The list uses x=1000 and x=0, lowered by 95 in guild modes to clear the
    /// guild header; the count part uses y=-620 and y=-406.
    /// </summary>
    void PreparePart()
    {
        GameObject listPart = transform.Find("list").gameObject;

        if(IsGuildBattleTransition)
        {
            AddPart(listPart, 
                transform.TransformPoint(new Vector3(1000, -95, 0)),
                transform.TransformPoint(new Vector3(0, -95, 0))
           );
        }
        else
        {
            AddPart(listPart, 
	                transform.TransformPoint(new Vector3(1000, 0 , 0)),
	                transform.TransformPoint(Vector3.zero)
	           );
        }

        GameObject countPart = transform.Find("count").gameObject;
        AddPart(countPart, 
                transform.TransformPoint(new Vector3(0, -620, 0)), 
                transform.TransformPoint(new Vector3(0, -406, 0))
           );

    }

    /// <summary>
    /// NGUI's `baseClipRegion` is (centre x, centre y, width, height). The default view is 600×766.
    /// A function footer shrinks it to 670 high, centred 50 higher, or to 560 high, centred 100
    /// higher, for guild multiple editing. Guild single editing then overrides both with 660 at
    /// y=60, because its check runs last.
    /// </summary>
    void PrepareScrollView()
    {
        UIPanel panel = scrollView.panel;
        Vector4 baseClipRegion = new Vector4 (0, 0, 600, 766);

        if(IsUsingFunctionFooter)
        {
            if(IsGuildBattlePartyEditMode && IsMultipleEditMode)
            {
                baseClipRegion = new Vector4 (0, 100, 600, 560);
            }
            else
            {
                baseClipRegion = new Vector4 (0, 50, 600, 670);
            }
        }

        if(IsGuildBattleTransition && IsSingleEditMode)
        {
            baseClipRegion = new Vector4 (0, 60, 600, 660);
        }

        panel.baseClipRegion = baseClipRegion;
    }

    /// <summary>
    /// Queues the dummy icon whenever empty slots may be drawn: the remove option shows one, and
    /// multiple editing fills vacant footer slots with dummy units.
    /// </summary>
    protected override void PrepareAssetBundleCore()
    {
        if (CanRemove || IsMultipleEditMode)
        {
            SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(Unit.DummyIconPath, 0);
        }
    }

    /// <summary>
    /// Builds the source list per mode before filtering and sorting. Evolution lists only evolvable
    /// units, awake delegates to the item's own filter, art select lists owned arts, and art edit
    /// lists the guild's `ArtUnitMap` instead of `UnitMap`. Regalia equip lists units the regalia
    /// accepts, and unlock regalia lists non-art units of the item's rarity. Every other mode uses
    /// the base list.
    /// </summary>
    protected override List<Unit> PrepareUnitListCore()
    {
        List<Unit> unitList;

        if( IsEvolutionMode )
        {
            unitList = SingletonMonoBehaviour<UserService>.Instance.UnitMap.Values.Where(u => u.IsEvolutionable).ToList();
        }
        else if( IsAwakeMode )
        {
            var item = (UnitExceedLimitItem)usedItem;
            unitList = item.FilterUnitList();
        }
        else if(IsGuildBattleArtSelectMode)
        {
            unitList = SingletonMonoBehaviour<UserService>.Instance.UnitMap.Values.Where(u => u.IsArt).ToList();
        }
        else if(IsGuildBattleArtEditMode)
        {
            unitList = SingletonMonoBehaviour<UserService>.Instance.ArtUnitMap.Values.ToList();
        }
        else if(IsRegaliaEquipMode)
        {
            var regaliaId = ChangeablePage.regaliaChange.regaliaId;
            var regalia = SingletonMonoBehaviour<UserService>.Instance.RegaliaMap[regaliaId];
            var equipableIds = SingletonMonoBehaviour<UserService>.Instance.UnitMap.Values.Where(u => regalia.IsEquipable(u));
            unitList = equipableIds.ToList();
        }
        else if(IsUnlockRegaliaMode)
        {
            var item = (RegaliaUnlockItem)usedItem;
            var unlockableUnitList = PrepareUnitListByRarity(item.RarityId);

            unitList = unlockableUnitList.Where(u=> u.IsArt == false).ToList();
        }
        else
        {
            unitList = base.PrepareUnitListCore();
        }

        return unitList;
    }

    /// <summary>
    /// Exact match on `RarityId`; returns an empty list when no owned unit has that rarity.
    /// </summary>
    protected List<Unit> PrepareUnitListByRarity(int rarityId)
    {
        return SingletonMonoBehaviour<UserService>.Instance.UnitMap.Values.Where(u => u.RarityId == rarityId).ToList();
    }

    /// <summary>
    /// After base setup, adds a mode-specific overlay and may block selection. Several modes only
    /// label an item and leave it selectable; the tap handler decides what happens for those.
    /// </summary>
    protected override void PrepareUnitListItem(UnitListItem unitListItem, Unit unit)
    {
        base.PrepareUnitListItem(unitListItem, unit);

        switch (Mode)
        {
        // Branches are exclusive, so only the first matching reason is shown, checked in this
        // order: leader, helper, party, defence art, partner, favourite, unsellable. A unit that
        // is both leader and favourite shows only the leader label.
        case Action.SELL:
            if (unit.IsLeader) 
            {
                unitListItem.AddOverlay ("リーダー");
                unitListItem.IsSelectable = false;
            }
            else if( unit.IsHelper )
            {
                unitListItem.AddOverlay ("助っ人");
                unitListItem.IsSelectable = false;
            }
            else if (unit.IsPartyMember) 
            {
                unitListItem.AddOverlay ("パーティ");
                unitListItem.IsSelectable = false;
            }
            else if(unit.IsGuildBattleArt)
            {
                unitListItem.AddOverlay("防衛アート");
                unitListItem.IsSelectable = false;
            }
            else if (unit.IsPartner) 
            {
                unitListItem.AddOverlay ("パートナー");
                unitListItem.IsSelectable = false;
            }
            else if( unit.IsFavorite )
            {
                unitListItem.AddOverlay("お気に入り");
                unitListItem.IsSelectable = false;
            }
            else if (!unit.IsSellable) 
            {
                unitListItem.AddOverlay ("売却不可");
                unitListItem.IsSelectable = false;
            }
            break;
        // Composite mode blocks units whose `IsAddSellPriceEmpty` is false.
        case Action.COMPOSITE:
            if (!unit.IsAddSellPriceEmpty) 
            {
                unitListItem.AddOverlay ("強化不可");
                unitListItem.IsSelectable = false;
            }
            break;
        case Action.EVOLUTION:
            if (!unit.IsEvolutionable) 
            {
                unitListItem.AddOverlay ("進化不可");
                unitListItem.IsSelectable = false;
            }
            break;
        // Party and partner units get a label but stay selectable; only the unit whose partner
        // slot is being edited is blocked, so a unit cannot become its own partner.
        case Action.PARTNER:
            switch (unit.BelongingStatus) 
            {
            case Unit.BelongingType.PARTY:
                unitListItem.AddOverlay ("パーティ");
                break;
            case Unit.BelongingType.PARTNER:
                unitListItem.AddOverlay ("パートナー");
                break;
            default:
                break;
            }

            bool isSelf = (unit.Id == ChangeablePage.partnerChange.unitId);

            if( isSelf ) {
                unitListItem.AddOverlay("設定不可");
                unitListItem.IsSelectable = false;
            }

            break;
        case Action.AWAKE:
            if (unit.IsAwakeLimit) 
            {
                unitListItem.AddOverlay ("覚醒不可");
                unitListItem.IsSelectable = false;
            }
            break;
        case Action.UNLOCK_PARTNER:
            if (!unit.CanUnlockPartner) 
            {
                unitListItem.AddOverlay ("解放不可");
                unitListItem.IsSelectable = false;
            }
            break;
        case Action.REGALIA_EQUIP:
            var regaliaId = ChangeablePage.regaliaChange.regaliaId;
            if (unit.RegaliaIds.Contains(regaliaId)) 
            {
                unitListItem.AddOverlay ("装備中");
                unitListItem.IsSelectable = false;
            }
            break;
        case Action.UNLOCK_REGALIA:
            if (!unit.CanUnlockRegalia) 
            {
                unitListItem.AddOverlay ("解放不可");
                unitListItem.IsSelectable = false;
            }
            break;
        // Only single editing is decorated here; multiple editing gets its badges and overlays
        // from `UpdateUnitListByMultipleEdit`. Units already in the party keep a label but stay
        // tappable; the tap handler ignores them.
        case Action.EDIT:
        case Action.GUILD_BATTLE_PARTY_EDIT:
                
             if (IsSingleEditMode)
             {
                 if(unit.BelongingStatus == Unit.BelongingType.PARTNER )
                 {
                     unitListItem.AddOverlay("パートナー");
                 }
                 else if (ChangeablePage.singlePartyChange.editingParty.Units.Exists(partyUnit => partyUnit.Id == unit.Id))
                 {
                     unitListItem.AddOverlay("登録済");
                 }
             }
        
            break;

        case Action.GUILD_BATTLE_ART_EDIT:

            // An art already placed on the base is blocked.
            if (ChangeablePage.guildBattleArtChange.baseArtIdList.Contains(unit.Id))
            {
                unitListItem.AddOverlay("設定済");
                unitListItem.IsSelectable = false;
            }

            // Compares master ids, so another owned copy of the same character is blocked once any
            // copy is on the base. Empty base slots are null and are skipped. Both overlays can be
            // added to one item.
            bool isExist = ChangeablePage.guildBattleArtChange.baseArtList.Values.ToList().Exists(a => a != null && a.UserUnit.Master.Id == unit.MasterId);

            if( isExist )
            {
                unitListItem.AddOverlay("設定不可");
                unitListItem.IsSelectable = false;
            }

            break;
        case Action.GUILD_BATTLE_ART_SELECT:

            // A unit already chosen in any selected-art slot is blocked, so one art cannot fill
            // two slots.
            var artIdList =  ChangeablePage.guildBattleArtChange.selectedArtIdList;

            if(artIdList.Exists(elem => unit.Id == elem))
            {
                unitListItem.AddOverlay("選抜中");
                unitListItem.IsSelectable = false;
            }

            break;
        case Action.DRESS_UP:
            if (!unit.CanDressup)
            {
                unitListItem.AddOverlay("変更不可");
                unitListItem.IsSelectable = false;
            }
            break;
        case Action.LEADER_EDIT:
            // The current leader, and below it the current helper, cannot be chosen again.
            if(SingletonMonoBehaviour<UserService>.Instance.Player.LeaderUnit.Id == unit.Id ) 
            {
                unitListItem.AddOverlay("設定中");
                unitListItem.IsSelectable = false;
            }
            break;

        case Action.HELPER_EDIT:
            if(SingletonMonoBehaviour<UserService>.Instance.Player.HelperUnit.Id == unit.Id ) 
            {
                unitListItem.AddOverlay("設定中");
                unitListItem.IsSelectable = false;
            }
            break;
        default:
            break;
        }
    }

    /// <summary>
    /// Restores the saved scroll only when one was saved and the list still scrolls. The message
    /// label shows a mode-specific text when the unfiltered list is empty (only evolution, awake
    /// and art edit have one). It shows a generic no-match text when units exist but the filter
    /// hides them all, and it is hidden otherwise.
    /// </summary>
    protected override void OnDisplayUnitListUpdate(List<UnitListItem> list)
    {
        base.OnDisplayUnitListUpdate (list);

        if (scrollPosition != 0 && scrollView.shouldMoveVertically)
        {
            scrollView.MovePositionY(scrollPosition);
        }

        var messageText = string.Empty;

        if (UnitList.Count == 0)
        {
            if (IsEvolutionMode)
            {
                messageText = "進化可能なユニットが存在しません";
            }
            else if (IsAwakeMode)
            {
                messageText = "覚醒可能なユニットが存在しません";
            }
            else if( IsGuildBattleArtEditMode )
            {
                messageText = "共有アートが存在しません";
            }
        }
        else if (DisplayUnitCount == 0)
        {
            messageText = "該当するユニットが存在しません";
        }

        if (messageText != string.Empty)
        {
            messageLebel.text = messageText;
            messageLebel.gameObject.SetActive(true);
        }
        else
        {
            messageLebel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Saves the scroll position first so the list returns to the same place after any page this
    /// tap opens, then routes by mode. The checks run in order, so `IsEditMode` is handled before
    /// the guild branch.
    /// </summary>
    protected override void OnUnitListItemClick(UnitListItem unitListItem)
    {
        scrollPosition = scrollView.shouldMoveVertically ? scrollBar.value : 0;

        if (IsShowMode)
        {
            ShowDetailPage(unitListItem);
            SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.EnterLarge);
        }
        else if (IsSellMode)
        {
            // Toggle first, then refresh price, pick count and OK state; all three read
            // `sellUnitListItems`.
            ToggleSellUnitList(unitListItem);
            UpdateUnitSellAmount();
            UpdateUnitSellPick();
            UpdateSellButtonEnabled();
            SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.EnterSmall);
        }
        else if (IsCompositeMode)
        {
            ShowCompositionPage(unitListItem);
            SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.EnterLarge);
        }
        else if (IsEvolutionMode) 
        {
            ShowEvolutionPage(unitListItem);
            SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.EnterLarge);
        }
        else if (IsAwakeMode) 
        {
            // With at least one awake item left, the tap asks for confirmation before awakening.
            // Without one, it pushes this page and opens the unit's detail page through
            // `LongTapPrepare`, the same steps as `LongTapDetail`.
            if (SingletonMonoBehaviour<UserService>.Instance.GetItemCount (usedItem) > 0) 
            {
                string message = string.Format ("{0}を覚醒させますか？", unitListItem.unit.Master.Name);
                Popup.Instance.Confirm (message).Done (() => 
                {
                    AwakeUnit (unitListItem);
                });
                SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.EnterLarge);
            }
            else
            {
                Page.stack.Push (Page.current);

                Page.current.Teardown ();

                var anchor = new Page.Anchor(0, 0, 0, 0);
                var obj = Page.PreparePrefab("Units/Prefabs", "UnitDetail", Page.manager.L2Object, anchor);
                var detail = obj.GetComponent<UnitDetailPage>();
                var unit = unitListItem.unit;
                detail.LongTapPrepare(unit, false);
            }
        }
        else if (IsPartnerMode) 
        {
            // Applies the choice, resets the mode to `LIST` and re-enables buttons, then returns
            // to the previous page.
            ChangePartner (unitListItem);
            TeardownPartnerMode ();
            Page.manager.OnBackTap ();
            SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.EnterLarge);
        }
        else if (IsUnlockPartnerMode)
        {
            string message = "パートナー枠を解放しますか？";
            Popup.Instance.Confirm(message).Done(() =>
            {
                UnlockPartner(unitListItem);
            });
            SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.EnterLarge);
        }
        else if (IsEditMode ) 
        {
            if ( IsSingleEditMode )
            {
                Unit selectedUnit = unitListItem.unit;
                Party editingParty = ChangeablePage.singlePartyChange.editingParty;

                // Tapping a unit already in the party does nothing: no swap, no navigation, no
                // sound.
                if (editingParty.Units.Exists(partyUnit => partyUnit.Id == selectedUnit.Id))
                {
                    return;
                }

                ChangePartyUnit (unitListItem.unit);
                TeardownEditMode ();
                Page.manager.OnBackTap ();
                SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.EnterLarge);
            }
            else if ( IsMultipleEditMode )
            {
                SelectPartyUnit (unitListItem);
                SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.EnterSmall);
            }
        }
        else if (IsDressUpMode) 
        {
            ShowDressUpPage (unitListItem);
            SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.EnterLarge);
        }
        else if (IsChatMode) 
        {
            var unit = unitListItem.unit;
            string message = string.Format("{0}を\nチャットアイコンに設定しますか？", unit.Master.Name);
            Popup.Instance.Confirm(message).Done(() => 
            {
                UpdateChatUnit(unit);
            });
            SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.EnterLarge);
        }
        else if(IsGuildBattleTransition) 
        {
            // Single editing writes the choice into the slot chosen on the previous page and goes
            // straight back without resetting `Mode`. Multiple editing toggles the unit in the
            // working party and stays on this page.
            if( IsSingleEditMode )
            {
                if( IsGuildBattleArtSelectMode )
                {
                    ChangeSelectedArt( unitListItem.unit );
                }
                else if(IsGuildBattleArtEditMode)
                {
                    ChangeGuildBaseArt( unitListItem.unit );
                }
                else
                {
                    ChangePartyUnit( unitListItem.unit );                
                }

                Page.manager.OnBackTap();
                SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.EnterLarge);
            }
            else if( IsMultipleEditMode )
            {
                SelectPartyUnit( unitListItem );
                SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.EnterSmall);
            }
        }
        else if(IsRegaliaEquipMode)
        {
            EquipRegaliaWithConfirm(unitListItem.unit);
            SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.EnterLarge);
        }
        else if(IsUnlockRegaliaMode)
        {
            // No sound here; `UnlockRegalia` plays one only when it asks for confirmation.
            UnlockRegalia(unitListItem.unit, (RegaliaUnlockItem)usedItem);
        }
        else if(IsLeaderEditMode)
        {
            var unit = unitListItem.unit;
            string message = string.Format("{0}を\nリーダーユニットに設定しますか？", unit.Master.Name);
            Popup.Instance.Confirm(message).Done(() => 
                {
                    UpdateLeaderUnit(unit);
                });
            SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.EnterLarge);
        }
        else if(IsHelperEditMode)
        {
            var unit = unitListItem.unit;
            string message = string.Format("{0}を\n助っ人ユニットに設定しますか？", unit.Master.Name);
            Popup.Instance.Confirm(message).Done(() => 
                {
                    UpdateHelperUnit(unit);
                });
            SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.EnterLarge);
        }
    }

    /// <summary>
    /// Regalia removal returns early because its request handler does the mode reset and back
    /// navigation once the server answers. The other branches change the shared selection in the
    /// slot chosen on the previous page. In modes with no branch, such as partner mode, only the
    /// reset and back navigation run.
    /// </summary>
    protected override void OnRemoveIconClick()
    {
        if(IsRegaliaEquipMode)
        {
            RemoveRegalia();
            return;
        }
        else if ((IsEditMode || IsGuildBattlePartyEditMode) && IsSingleEditMode)
        {
            RemovePartyUnit();
        }
        if (IsGuildBattleArtSelectMode)
        {
            RemoveSelectedArt();
        }
        if (IsGuildBattleArtEditMode)
        {
            RemoveGuildBaseArt();
        }
        
        TeardownEditMode();
        Page.manager.OnBackTap();
    }

    /// <summary>
    /// The current page is pushed before teardown so that going back returns here. The detail page
    /// receives the currently displayed, filtered and sorted units in display order, together with
    /// the tapped unit's id.
    /// </summary>
    protected void ShowDetailPage(UnitListItem unitListItem)
    {
        Page.stack.Push(Page.current);

        Teardown();

        var anchor = new Page.Anchor(0, 0, 0, 0);

        var obj = Page.PreparePrefab(
            "Units/Prefabs", "UnitDetail", Page.manager.L2Object, anchor);
        var detail = obj.GetComponent<UnitDetailPage>();

        var unitList = DisplayUnitListItemList.Select(i => i.unit).ToList();
        detail.PrepareWithUnitList(unitListItem.unit.Id, unitList);
    }

    /// <summary>
    /// Composition and evolution pages are anchored 193 in from top and bottom; detail and dress-up
    /// use zero offsets.
    /// </summary>
    protected void ShowCompositionPage(UnitListItem unitListItem)
    {
        Page.stack.Push(Page.current);

        Teardown();

        var anchor = new Page.Anchor(0, 193, 0, -193);

        var obj = Page.PreparePrefab(
            "Units/Prefabs", "UnitComposition", Page.manager.L2Object, anchor);
        var composition = obj.GetComponent<UnitCompositionPage>();
        composition.Prepare (unitListItem.unit.Id);
    }

    protected void ShowEvolutionPage(UnitListItem unitListItem)
    {
        Page.stack.Push(Page.current);

        Teardown();

        var anchor = new Page.Anchor(0, 193, 0, -193);

        var obj = Page.PreparePrefab(
            "Units/Prefabs", "UnitEvolutionPanel", Page.manager.L2Object, anchor);
        var evolution = obj.GetComponent<UnitEvolutionPage>();
        evolution.Prepare(unitListItem.unit.Id);
    }

    protected void ShowDressUpPage(UnitListItem unitListItem)
    {
        Page.stack.Push(Page.current);

        Teardown();

        var anchor = new Page.Anchor(0, 0, 0, 0);

        var obj = Page.PreparePrefab(
           "Units/Prefabs", "ChangeOfClothesPanel", Page.manager.L2Object, anchor);
        var dressUp = obj.GetComponent<UnitDressUpPage>();
        dressUp.Prepare (unitListItem.unit.Id);
    }

    /// <summary>
    /// Sends the master id, not the owned unit id, and stores it in `Player.ChatUnitId` only after
    /// the server accepts it. Navigation back also waits for success.
    /// </summary>
    protected void UpdateChatUnit( Unit unit )
    {
        int chatUnitId = unit.MasterId;
        var request = new API.UpdateChatUnitRequest();
        request.UnitId = chatUnitId;
        API.Requester.StartWith(request).Done(res => 
            {
                SingletonMonoBehaviour<UserService>.Instance.Player.ChatUnitId = chatUnitId;
                Page.manager.OnBackTap();     
            });
    }

    /// <summary>
    /// Leader and helper updates use the same request and differ only in `Type` (1 here, 2 below).
    /// Both refresh the leader and helper from the response before going back.
    /// </summary>
    protected void UpdateLeaderUnit( Unit unit )
    {
        var request = new API.UpdatePlayerUnitRequest();
        request.UnitId = unit.Id;
        request.Type = 1;
        API.Requester.StartWith(request).Done(res => 
            {
                API.UpdatePlayerUnitResponse typedResponse = res as API.UpdatePlayerUnitResponse;
                SingletonMonoBehaviour<UserService>.Instance.UpdateFromResponse( typedResponse.LeaderUnit, typedResponse.HelperUnit );
                Page.manager.OnBackTap();     
            });
    }

    protected void UpdateHelperUnit( Unit unit )
    {
        var request = new API.UpdatePlayerUnitRequest();
        request.UnitId = unit.Id;
        request.Type = 2;
        API.Requester.StartWith(request).Done(res => 
            {
                API.UpdatePlayerUnitResponse typedResponse = res as API.UpdatePlayerUnitResponse;
                SingletonMonoBehaviour<UserService>.Instance.UpdateFromResponse( typedResponse.LeaderUnit, typedResponse.HelperUnit );
                Page.manager.OnBackTap();     
            });
    }

    /// <summary>
    /// Picks the footer child for the mode and fills the slot children named "1", "2" and so on
    /// from the working party, or from the shared party when no working copy exists yet. The footer
    /// therefore needs one child per party slot. On the first call the shared party is cloned, so
    /// edits stay local until OK.
    /// </summary>
    protected void PrepareFunctionFooterByMultipleEdit()
    {
        string imageName = IsGuildBattlePartyEditMode ? "GuildBattlePartyEdit" : "Edit";

        Transform footer = Page.FunctionFooterObject.transform.Find(imageName);
        Party party = editingPartyByMultipleEditMode != null
            ? editingPartyByMultipleEditMode : ChangeablePage.multiplePartyChange.editingParty;
        var unitList = party.Units;

        for (int i = 0; i < unitList.Count; ++i)
        {
            Transform unitTransform = footer.Find((i + 1).ToString());
            Unit unit = unitList [i];

            SetUpFunctionFooterEditingPartyUnit(unitTransform, unitList [i]);
        }

        if (editingPartyByMultipleEditMode == null)
        {
            editingPartyByMultipleEditMode = party.Clone();
        }

        // `EventDelegate` binds by method name, so renaming `OnOKMultiplePartyEdit` or
        // `OnResetMultiplePartyEdit` breaks the button binding. The handlers are cleared first so
        // repeated page enables do not stack duplicates.
        var event1 = new EventDelegate (this, "OnOKMultiplePartyEdit");
        var okButton = footer.transform.Find("OK").GetComponent<UIButton>();
        okButton.onClick.Clear();
        okButton.onClick.Add(event1);

        NGUITools.AddMissingComponent<SoundEffectComponent>(okButton.gameObject).AddMissingEvent();

        var event2 = new EventDelegate (this, "OnResetMultiplePartyEdit");
        var resetButton = footer.transform.Find("Reset").GetComponent<UIButton>();
        resetButton.onClick.Clear();
        resetButton.onClick.Add(event2);

        NGUITools.AddMissingComponent<SoundEffectComponent>(resetButton.gameObject).AddMissingEvent();
    }

    /// <summary>
    /// Redraws every footer slot from the working party after a change; this requires the working
    /// copy to exist already.
    /// </summary>
    protected void UpdateFunctionFooterByMultipleEdit()
    {
        string imageName = IsGuildBattlePartyEditMode ? "GuildBattlePartyEdit" : "Edit";
        Transform footer = Page.FunctionFooterObject.transform.Find(imageName);
        var unitList = editingPartyByMultipleEditMode.Units;
        
        for (int i = 0; i < unitList.Count; ++i) 
        {
            Transform unitTransform = footer.Find ((i + 1).ToString ());
            SetUpFunctionFooterEditingPartyUnit (unitTransform, unitList [i]);
        }
    }

    /// <summary>
    /// Recomputes every item from the working party. A member gets its slot number as a badge, and
    /// a blank overlay while the party is not full (none once full); it stays selectable so a tap
    /// can remove it. Partner units get a label. For other units, a full party adds a blank overlay
    /// and blocks them; otherwise the overlay is removed and they are selectable again. For
    /// example, with a cap of 5 and 3 assigned, the unit in slot index 1 shows badge 2.
    /// </summary>
    protected void UpdateUnitListByMultipleEdit()
    {
        Party editingParty = editingPartyByMultipleEditMode;
        foreach (var item in this.UnitListItemMap.Values)
        {
            int index;

            Unit unit = item.unit;
            if (editingParty.Units.Exists (partyUnit => partyUnit.Id == unit.Id))
            {
                index = editingParty.Units.FindIndex(partyUnit => partyUnit.Id == unit.Id);
                item.SetUnitNumberBadge((index + 1));

                if(editingParty.AssignedUnits.Count == MaxUnitCount)
                {
                    item.RemoveOverlay();
                }
                else
                {
                    item.AddOverlay(string.Empty);
                }
            } 
            else if(unit.BelongingStatus == Unit.BelongingType.PARTNER)
            {
                item.AddOverlay("パートナー");
            }
            else
            {
                if (editingParty.AssignedUnits.Count == MaxUnitCount)
                {
                    item.AddOverlay(string.Empty);
                    item.IsSelectable = false;
                }
                else
                {
                    item.RemoveOverlay();
                    item.IsSelectable = true;
                }
            }
        }
    }

    /// <summary>
    /// A party whose leader is still the dummy unit is rejected with a warning, and editing
    /// continues. Otherwise the working party is copied into the shared one and the session ends.
    /// </summary>
    protected void OnOKMultiplePartyEdit()
    {
        if (editingPartyByMultipleEditMode.Leader.IsDummy)
        {
            string message = "リーダーを選択してください";
            Popup.Instance.Warn (message);
            return;
        }

        ReplaceParty ();
        TeardownMultipleEdit ();
    }

    /// <summary>
    /// Removes every unit from the working party and clears the badges of real units. Dummy units
    /// are skipped because `UnitListItemMap` has no item for them. The list and footer are then
    /// redrawn from the emptied party.
    /// </summary>
    protected void OnResetMultiplePartyEdit()
    {
        var dummy = DummyUnit.SharedUnit;
        var editUnitList = editingPartyByMultipleEditMode.Units;

        editUnitList.ForEachWithIndex((unit, i) =>
        {
            editingPartyByMultipleEditMode.Remove(unit);
            if(!unit.IsDummy)
            {
                UnitListItem item = this.UnitListItemMap[unit];
                item.DeativateUnitNumberBadge();
            }

        });

        UpdateUnitListByMultipleEdit();
        UpdateFunctionFooterByMultipleEdit();
    }

    /// <summary>
    /// Fills one footer slot with the unit's attribute sprite, colour, icon and level text. The
    /// icon is set at once from `LoadSprite` and set again when the bundle fetch completes, so a
    /// slow fetch still ends with the correct sprite. The size is fixed at 56×56.
    /// </summary>
    protected void SetUpFunctionFooterEditingPartyUnit(Transform unitTransform, Unit unit )
    {
        unitTransform.Find ("attribute").GetComponent<UISprite> ().spriteName = unit.Attr.SpriteName;
        unitTransform.Find ("background").GetComponent<UISprite> ().color = unit.Attr.BaseColor;
        var iconSprite = unitTransform.Find ("icon").GetComponent<UI2DSprite> ();
        SingletonMonoBehaviour<ResourceService>.Instance.FetchNow(unit.IconAssetBundlePath)
            .ToPromise().Done(() => 
            {
                iconSprite.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(unit.IconPath);
            });
        SingletonMonoBehaviour<LoadingManager>.Instance.HideForce ();
        iconSprite.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(unit.IconPath);
        iconSprite.SetDimensions (56, 56);
        iconSprite.color = unit.IconColor;
        unitTransform.Find ("label").GetComponent<UILabel> ().text = unit.LevelText;
    }

    /// <summary>
    /// Swaps the unit into the slot index chosen on the previous page. The flags on `PartyEditPage`
    /// tell that page the party changed and needs saving.
    /// </summary>
    void ChangePartyUnit(Unit unit)
    {
        var change = ChangeablePage.singlePartyChange;
        var party = change.editingParty;
        var partyIndex = change.partyIndex;

        party.Swap(partyIndex, unit);

        PartyEditPage.isEdited = true;
        PartyEditPage.willSave = true;
    }

    void RemovePartyUnit()
    {
        var change = ChangeablePage.singlePartyChange;
        var party = change.editingParty;
        var partyIndex = change.partyIndex;

        party.Remove (partyIndex);

        PartyEditPage.isEdited = true;
        PartyEditPage.willSave = true;
    }

    /// <summary>
    /// Stores the guild art for the unit in the chosen base slot. When `ArtUnitMap` lacks the unit
    /// id, null is stored, which empties the slot just as `RemoveGuildBaseArt` does.
    /// </summary>
    void ChangeGuildBaseArt(Unit unit)
    {
        int index = ChangeablePage.guildBattleArtChange.baseIndex;

        GuildBattleArt art = null;
        string unitId = unit.Id;

        if(SingletonMonoBehaviour<UserService>.Instance.ArtUnitMap.ContainsKey(unitId))
        {
            art =  SingletonMonoBehaviour<UserService>.Instance.GuildBattleArtMap[unitId];
        }

        ChangeablePage.guildBattleArtChange.baseArtList[index] = art;
        GuildBattleArtEditPage.isEdited = true;
    }

    void RemoveGuildBaseArt()
    {
        int index = ChangeablePage.guildBattleArtChange.baseIndex;
        ChangeablePage.guildBattleArtChange.baseArtList[index] = null;
        GuildBattleArtEditPage.isEdited = true;
    }

    void ChangeSelectedArt(Unit unit)
    {
        int artIndex = ChangeablePage.guildBattleArtChange.selectedArtIndex;
        ChangeablePage.guildBattleArtChange.selectedArtIdList[artIndex] = unit.Id;
        GuildBattleArtEditPage.isEdited = true;
    }

    void RemoveSelectedArt()
    {
        int artIndex = ChangeablePage.guildBattleArtChange.selectedArtIndex;
        // An emptied selected-art slot holds the shared dummy unit's id instead of null, so id
        // comparisons over the list still work.
        ChangeablePage.guildBattleArtChange.selectedArtIdList[artIndex] = DummyUnit.SharedUnit.Id;
        GuildBattleArtEditPage.isEdited = true;
    }

    /// <summary>
    /// With an empty party the pick goes to slot 0. Otherwise a unit already in the party is
    /// removed from its slot and loses its badge, and a new unit fills the first dummy slot. For
    /// example, in [A, dummy, B, dummy, dummy], tapping C fills index 1 and tapping A empties index
    /// 0. A full party never reaches the dummy search, because `UpdateUnitListByMultipleEdit`
    /// blocks non-members.
    /// </summary>
    void SelectPartyUnit(UnitListItem unitListItem)
    {
        var dummy = DummyUnit.SharedUnit;

        var newUnit = unitListItem.unit;
        var party = editingPartyByMultipleEditMode;
        var assignedUnitList = party.AssignedUnits;

        if (assignedUnitList.Count == 0) 
        {
            party.Swap (0, newUnit);
        } 
        else 
        {
            int index = editingPartyByMultipleEditMode.Units.FindIndex (unit => unit.Id == newUnit.Id);
            bool isAssignedParty = index != -1;
            if (isAssignedParty) 
            {
                editingPartyByMultipleEditMode.Remove (index);

                unitListItem.DeativateUnitNumberBadge ();
            } 
            else 
            {
                index = editingPartyByMultipleEditMode.Units.FindIndex (Unit => Unit.IsDummy);
                party.Swap (index, newUnit);
            }
        }
        UpdateUnitListByMultipleEdit ();
        UpdateFunctionFooterByMultipleEdit ();
    }

    /// <summary>
    /// `Replace` copies the working party into the shared party object, so whatever holds that
    /// object sees the new members.
    /// </summary>
    void ReplaceParty()
    {
        var change = ChangeablePage.multiplePartyChange;
        var party = change.editingParty;
        party.Replace (editingPartyByMultipleEditMode);

        PartyEditPage.isEdited = true;
        PartyEditPage.willSave = true;
    }

    /// <summary>
    /// Clears the working copy so the next multiple edit clones the shared party afresh.
    /// </summary>
    void TeardownMultipleEdit()
    {
        editingPartyByMultipleEditMode = null;
        TeardownEditMode ();
        Page.manager.OnBackTap ();
    }

    /// <summary>
    /// Re-enables the buttons that `OnPageEnable` leaves disabled in edit mode, and returns the
    /// page to plain listing.
    /// </summary>
    void TeardownEditMode()
    {
        Page.manager.EnableAllButtons ();
        Mode = Action.LIST;
    }

    /// <summary>
    /// Rewires OK and Reset, clearing old handlers so repeated enables do not stack them. Both
    /// buttons must already carry a `SoundEffectComponent`, because it is fetched with
    /// `GetComponent` rather than added. OK starts disabled, but the refresh calls re-enable it
    /// when picks remain from earlier.
    /// </summary>
    protected void PrepareSellMode()
    {
        if (sellUnitListItems == null) 
        {
            sellUnitListItems = new List<UnitListItem> (MAX_SELL_MEMBER_NUM);
        }

        var footer = Page.FunctionFooterObject.transform.Find("Sell");
        UIButton okButton = footer.Find("OK").GetComponent<UIButton>();
        EventDelegate event1 = new EventDelegate(this, "OnSellClick");
        okButton.onClick.Clear();
        okButton.onClick.Add(event1);
        okButton.gameObject.GetComponent<SoundEffectComponent>().AddMissingEvent();
        okButton.isEnabled = false;

        UIButton resetButton = footer.Find("Reset").GetComponent<UIButton>();
        EventDelegate event2 = new EventDelegate(this, "OnResetClick");
        resetButton.onClick.Clear();
        resetButton.onClick.Add(event2);
        resetButton.gameObject.GetComponent<SoundEffectComponent>().AddMissingEvent();

        // サブコンポーネント間の通信が面倒なので…
        UpdateUnitSellAmount();
        UpdateUnitSellPick();
        UpdateSellButtonEnabled();
    }

    protected void ToggleSellUnitList(UnitListItem unitListItem)
    {
        if (sellUnitListItems.Contains(unitListItem))
        {
            RemoveFromSellUnitList(unitListItem);
        }
        else
        {
            AddToSellUnitList(unitListItem);
        }
    }

    /// <summary>
    /// An eleventh pick is ignored silently. A new item's badge equals the count after adding, so
    /// the third pick shows 3.
    /// </summary>
    protected void AddToSellUnitList(UnitListItem unitListItem)
    {
        string unitId = unitListItem.unit.Id;

        if (sellUnitListItems.Count >= MAX_SELL_MEMBER_NUM)
        {
            return;
        }

        sellUnitListItems.Add(unitListItem);
        unitListItem.SetUnitNumberBadge(sellUnitListItems.Count);
    }

    /// <summary>
    /// Remaining picks are renumbered from 1 in list order; removing B from A1, B2, C3 leaves A1,
    /// C2.
    /// </summary>
    protected void RemoveFromSellUnitList(UnitListItem unitListItem)
    {
        string unitId = unitListItem.unit.Id;
        sellUnitListItems.Remove(unitListItem);
        unitListItem.DeativateUnitNumberBadge();

        sellUnitListItems.ForEachWithIndex( (item, index) =>
       {
            item.SetUnitNumberBadge(index + 1);
        });   
    }

    protected void UpdateUnitSellAmount()
    {
        var footer = Page.FunctionFooterObject.transform.Find("Sell");

        string text = GetCurrentSellingPrice().NumberWithDelimiter();

        footer.Find("Amount/Number").GetComponent<UILabel>().text = text;
    }

    protected void UpdateUnitSellPick()
    {
        var footer = Page.FunctionFooterObject.transform.Find("Sell");

        // Shows the pick count against the cap, such as "3 / 10".
        string text = string.Format("{0} / {1}", sellUnitListItems.Count.ToString(), MAX_SELL_MEMBER_NUM);

        footer.Find("Pick/Number").GetComponent<UILabel>().text = text;
    }

    /// <summary>
    /// OK is enabled only with at least one pick. The disabled label is prefixed with an NGUI
    /// colour tag so its text is dimmed.
    /// </summary>
    protected void UpdateSellButtonEnabled()
    {
        var footer = Page.FunctionFooterObject.transform.Find("Sell");

        Transform okTransform = footer.Find("OK");

        bool isEnabled = (sellUnitListItems.Count > 0);

        string label = isEnabled ? "OK" : "[8C8C8C]OK";
        okTransform.GetComponent<UIButton>().SetEnabled(isEnabled);
        okTransform.Find("Label").GetComponent<UILabel>().text = label;
    }

    /// <summary>
    /// Plain sum of `SellingPrice` over the picks; 0 when nothing is picked. The medal total below
    /// works the same way.
    /// </summary>
    protected int GetCurrentSellingPrice()
    {
        int result = 0;
        foreach (var item in sellUnitListItems)
        {
            var unit = item.unit;
            int sellingPrice = unit.SellingPrice;
            result += sellingPrice;
        }

        return result;
    }

    protected int GetCurrentSellingMedalPrice()
    {
        int result = 0;
        foreach (var item in sellUnitListItems)
        {
            var unit = item.unit;
            result += unit.SellingMedalPrice;
        }

        return result;
    }

    /// <summary>
    /// Clears every badge before clearing the list, then refreshes the footer, which disables OK.
    /// </summary>
    public void OnResetClick()
    {
        foreach (var item in sellUnitListItems)
        {
            item.DeativateUnitNumberBadge();
        }

        sellUnitListItems.Clear();
        UpdateUnitSellAmount();
        UpdateUnitSellPick();
        UpdateSellButtonEnabled();
    }

    /// <summary>
    /// Builds a confirmation with the money and medal totals and appends warnings. One warns of a
    /// unit of rarity 3 or more that is not an `IsAddSellPriceUnit`; another says any equipped
    /// regalia will come off. The loop stops early once both warnings are found.
    /// </summary>
    public void OnSellClick()
    {
        int sellingPrice = GetCurrentSellingPrice();
        int sellingMedalPrice = GetCurrentSellingMedalPrice();

        string formattedSp = sellingPrice.NumberWithDelimiter();
        string formattedMedalSp = sellingMedalPrice.NumberWithDelimiter();
        string text = string.Format("選択したユニットを売却して\n{0}ゼルとメダル{1}枚\nを獲得します。\n本当に売却しますか？",
            formattedSp, formattedMedalSp);

        bool hasHighRarityUnit = false;
        bool hasEquipedUnit = false;

        foreach (var item in sellUnitListItems)
        {
            var unit = item.unit;
            if(unit.RarityId >= 3 && !unit.IsAddSellPriceUnit)
            {
                hasHighRarityUnit = true;
            }
            if (unit.RegaliaEquiped)
            {
                hasEquipedUnit = true;
            }

            if (hasHighRarityUnit && hasEquipedUnit)
            {
                break;
            }
        }

        if(hasHighRarityUnit)
        {
            string highRarityMessage = "\n[FA5541]★3以上のユニットが含まれています。[-]";
            text += highRarityMessage;
        }
        if (hasEquipedUnit)
        {
            string equipedMessage = "\n[FA5541]装備中のレガリアは外れます。[-]";
            text += equipedMessage;
        }

        // The popup's OK sound is switched to the sell sound only for this popup. `Always`
        // restores the normal sound whether the sale is confirmed or cancelled.
        UIButton okButton = Popup.Instance.GetButton(Popup.ButtonType.OK);
        var okSoundEffect = okButton.gameObject.GetComponent<SoundEffectComponent>();
        okSoundEffect.soundEffectKey = SoundEffect.Key.Sell;
        Popup.Instance.Open(text)
            .Done(() =>
            {
                OnExecuteSellingUnitsClick();
            })
            .Always(() =>
            {
                okSoundEffect.soundEffectKey = SoundEffect.Key.EnterLarge;
            });
    }

    /// <summary>
    /// Sends the ids of all picked units in one request. On success, the units to remove are taken
    /// from the ids the server reports as sold, not from the local picks, and the list is then
    /// refreshed and the picks cleared. A failure only logs the message and keeps the picks.
    /// </summary>
    public void OnExecuteSellingUnitsClick()
    {
        var requester = new API.Requester();
        var request = new API.SellUnitsRequest();

        foreach (var item in sellUnitListItems)
        {
            request.UnitIds.Add(item.unit.Id);
        }

        requester
            .Add(request)
            .Done(res =>
            {
                var typedRes = (API.SellUnitsResponse)res;

                SingletonMonoBehaviour<UserService>.Instance.UpdateFromResponse(typedRes.Updates);
                SingletonMonoBehaviour<UserService>.Instance.UpdateRegaliaFromResponse(typedRes.UpdateRegalias);
                var sellMemberIds = typedRes.SellUnitIds;
                RemoveMembers(sellMemberIds);
                RefleshUnitListItems();
                sellUnitListItems.Clear();
                UpdateUnitSellAmount();
                UpdateUnitSellPick();
                UpdateSellButtonEnabled();
            })
            .Fail(res =>
            {
                Debug.Log(((API.ErrorResponse)res).Message);
            });

        requester.Start();
    }

    /// <summary>
    /// The ids arrive as objects and are cast to string by the `foreach`, so any non-string entry
    /// throws.
    /// </summary>
    void RemoveMembers(List<object> sellMemberIds)
    {
        foreach (string id in sellMemberIds)
        {
            SingletonMonoBehaviour<UserService>.Instance.RemoveUnit (id);
        }
    }

    void ChangePartner(UnitListItem unitListItem)
    {
        var unitMap = SingletonMonoBehaviour<UserService>.Instance.UnitMap;
        var parentPage = Page.stack.Peek();
        var change = ChangeablePage.partnerChange;

        string unitId = unitListItem.unit.Id;
        Unit baseUnit = unitMap[change.unitId];
        int partnerIdsIndex = change.partnerIdsIndex;
        string notUsedPartnerId = change.partnerId;
        // The partner previously in the edited slot goes back to `OWN` status, if it still exists,
        // before the new choice is applied.
        if (unitMap.ContainsKey (notUsedPartnerId)) 
        {
            Unit notUsedPartner = unitMap[notUsedPartnerId];
            notUsedPartner.BelongingStatus = Unit.BelongingType.OWN;
        }

        if( unitListItem.unit.IsDummy )
        {
            // ダミーユニットの場合
            // IDsに登録がある場合はIDsから削除
            // 登録がない場合は処理しない

            if( baseUnit.PartnerIds.Count > partnerIdsIndex)
            {
                // For example, with PartnerIds [X, Y], index 1 removes Y, while index 2 changes
                // nothing because the count 2 is not greater than 2.
                baseUnit.PartnerIds.RemoveAt (partnerIdsIndex);
                change.isChanged = true;
            }
        }
        else
        {
            // ダミーじゃないユニットの場合
            // Addの場合は末尾に追加
            // Changeの場合はインデックスに該当するIDを置き換え

            if (change.changeType == ChangeablePage.PartnerChange.Type.NEW) 
            {
                baseUnit.PartnerIds.Add (unitId);
            } 
            else 
            {
                baseUnit.PartnerIds [partnerIdsIndex] = unitId;
            }

            // Marking the unit `PARTNER` makes the partner and edit lists label it from now on.
            Unit unit = SingletonMonoBehaviour<UserService>.Instance.UnitMap[unitListItem.unit.Id];
            unit.BelongingStatus = Unit.BelongingType.PARTNER;

            change.isChanged = true;
        }
    }

    /// <summary>
    /// Same steps as `TeardownEditMode`: the buttons that partner mode leaves disabled are
    /// re-enabled and the mode returns to `LIST`.
    /// </summary>
    void TeardownPartnerMode()
    {
        Page.manager.EnableAllButtons ();
        Mode = Action.LIST;
    }

    /// <summary>
    /// On success the item count and the unit are updated first, so the unit read afterwards
    /// already has its awakened state. Buttons stay disabled while the illustration and awake
    /// bundles are fetched, the header and footer are hidden and the page slides out. When the
    /// awake display emits, the list is refreshed, the awake display is hidden, the buttons are
    /// re-enabled, and the header, footer and page come back.
    /// </summary>
    void AwakeUnit(UnitListItem unitListItem)
    {
        string unitId = unitListItem.unit.Id;
        var requester = new API.Requester();
        var request = new API.UseUnitExceedLimitItemRequest();
        request.UnitId = unitId;
        request.ItemId = usedItem.Id;
        requester.Add(request).Done(res => 
        {
            var typedRes = (API.UseUnitExceedLimitItemResponse)res;
            SingletonMonoBehaviour<UserService>.Instance.UpdateFromResponse(typedRes.Updates);
            SingletonMonoBehaviour<UserService>.Instance.UpdateUnitFromResponse(typedRes.UpdateUnit);
            Page.manager.DisableAllButtons();

            var unit = SingletonMonoBehaviour<UserService>.Instance.UnitMap[unitId];

            SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(unit.IllustAssetBundlePath);
            SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(MyPageManager.AWAKE_ASSET_BUNDLE_PATH);

            SingletonMonoBehaviour<ResourceService>.Instance.Fetch().Done(() =>
            {
                HideSubHeader();
                HideSubFooter();

                SlideOutAll().Done(() =>
                {
                   Page.manager.ShowAwake(unit.MasterId).Subscribe( _ => 
                   {
                        RefleshUnitListItems();                       
                        Page.manager.HideAwake();
                        Page.manager.EnableAllButtons();

                        UseSubHeader();
                        UseSubFooter();
                        SlideInAll();
                   });
                });
            });
        });

        requester.Start();
    }

    /// <summary>
    /// Taps are ignored while the animation is still playing. Afterwards the animation stops, this
    /// page is torn down, and the previous page is popped and prepared again.
    /// </summary>
    public void OnAnimationClick()
    {
        var animController = gameObject.GetComponentInChildren<Script_SpriteStudio_Root>();

        if (animController.AnimationCheckPlay())
        {
            return;
        }

        animController.AnimationStop();
        Teardown();
        var page = Page.stack.Pop();
        page.Prepare();
        Page.manager.EnableAllButtons();
    }

    /// <summary>
    /// Sends only the unit id. On success the player data is updated and a message confirms the
    /// unlock; navigation back waits until that popup closes. A failure only logs.
    /// </summary>
    void UnlockPartner(UnitListItem unitListItem)
    {
        var unit = unitListItem.unit;
        var requester = new API.Requester();
        var request = new API.UseUnlockPartnerItemRequest();
        request.UnitId = unit.Id;
        requester.Add(request).Done(res =>
        {
            var typedRes = (API.UseUnlockPartnerItemResponse)res;
            SingletonMonoBehaviour<UserService>.Instance.UpdateFromResponse(typedRes.Updates);

            string text = string.Format("{0}のパートナー枠が解放されました", unit.Master.Name);
            Popup.Instance.Open(text).Done(() =>
            {
                Page.manager.OnBackTap();
            });
        })
        .Fail(res => 
        {
            Debug.Log(((API.ErrorResponse)res).Message);
        });
        
        requester.Start();     
    }

    /// <summary>
    /// Opens the art popup or the unit popup, matching the settings chosen in `Prepare`. Each
    /// change rebuilds the displayed list and the sort label.
    /// </summary>
    public void OnSortClick()
    {
        if (IsGuildBattleArtEditMode || IsGuildBattleArtSelectMode)
        {
            var artPopup = ArtSortPopup.Create();
            artPopup.OnChangeAsObservable().Subscribe(_ =>
            {
                RefleshDisplayUnitList();
                UpdateSortLabel();
            });
            artPopup.Open();
        }
        else
        {
            var sortPopup = UnitSortPopup.Create();
            sortPopup.OnChangeAsObservable().Subscribe(_ =>
            {
                RefleshDisplayUnitList();
                UpdateSortLabel();
            });
            sortPopup.Open();
        }
    }

    /// <summary>
    /// The returned Deferred resolves immediately outside `LIST` mode or when no unit shows a new
    /// badge. Otherwise the new-badge unit ids are sent as objects, and the Deferred resolves in
    /// `Always`, so a failed request also resolves it.
    /// </summary>
    public Deferred WatchedUnitNewBadge()
    {
        var def = new Deferred();

        var unitIds = UnitList.Where(unit => unit.DisplayNewBadge).Select(unit => unit.Id).ToList();

        if (!IsShowMode || unitIds.Count == 0) 
        {
            def.Resolve ();
            return def;
        }

        var request = new API.WatchedUnitNewBadgeRequest();
        request.UnitIds = unitIds.Select (unitId => (object)unitId).ToList ();
        API.Requester.StartWith(request).Done (res => 
        {
            var typedRes = res as API.WatchedUnitNewBadgeResponse;
            SingletonMonoBehaviour<UserService>.Instance.UpdateUnitsFromResponses(typedRes.UpdateUnits);
        }).Always (() => 
        {
            def.Resolve ();
        });

        return def;
    }

    /// <summary>
    /// A conflict with an equipped regalia, or no empty slot, lets the player choose a slot in the
    /// select popup. Otherwise the first null slot is used after a confirmation; for Regalias [r1,
    /// null, r2] that is index 1.
    /// </summary>
    void EquipRegaliaWithConfirm(Unit unit)
    {
        var regaliaId = ChangeablePage.regaliaChange.regaliaId;
        var regalia = SingletonMonoBehaviour<UserService>.Instance.RegaliaMap[regaliaId];
        bool isConflict = unit.Regalias.IsConflict(regalia);
        if (isConflict)
        {
            OpenRegaliaSelectPopup(unit, regalia);
        }
        else
        {
            var blankIndex = unit.Regalias.IndexOf(null);
            if (blankIndex < 0)
            {
                OpenRegaliaSelectPopup(unit, regalia);
            }
            else
            {
                string text = string.Format("{0}に装備させますか？", unit.Name);
                Popup.Instance.Confirm (text).Done(() =>
                {
                    EquipRegalia(unit, blankIndex);
                });
            }
        }
    }

    void OpenRegaliaSelectPopup(Unit unit, Regalia regalia)
    {
        RegaliaSelectPopup.Open(unit, regalia, index =>
        {
            EquipRegalia(unit, index);
        });
    }

    /// <summary>
    /// Clears any slot that already holds this regalia before placing it, so moving it between
    /// slots never leaves it listed twice. For example, [A, R, null] with slot 2 chosen becomes [A,
    /// null, R].
    /// </summary>
    void EquipRegalia(Unit unit, int selectIndex)
    {
        var regaliaId = ChangeablePage.regaliaChange.regaliaId;
        var newRegaliaIds = unit.RegaliaIds.ConvertAll<object>(id =>
            {
                if (id == regaliaId)
                {
                    return null;
                }
                return id;
            });
        newRegaliaIds[selectIndex] = regaliaId;
        EquipRegaliaCore(unit, newRegaliaIds);
    }

    /// <summary>
    /// Does nothing when the regalia has no owning unit, and then the page stays put. Otherwise the
    /// owner's slot list is sent with this regalia replaced by null.
    /// </summary>
    void RemoveRegalia()
    {
        var regaliaId = ChangeablePage.regaliaChange.regaliaId;
        var regalia = SingletonMonoBehaviour<UserService>.Instance.RegaliaMap[regaliaId];
        Unit unit = regalia.BelongingUnit;
        if (unit == null)
        {
            return;
        }
        var newRegaliaIds = unit.RegaliaIds.ConvertAll<object>(id =>
            {
                if (id == regaliaId)
                {
                    return null;
                }
                return id;
            });
        EquipRegaliaCore(unit, newRegaliaIds);
    }

    /// <summary>
    /// Sends the full slot list for the unit, then applies the user, regalia and unit updates,
    /// resets the mode and goes back. If the leader or helper is among the updated units, the
    /// player's leader and helper are refreshed too; `Find` yields null for the one that is absent.
    /// </summary>
    void EquipRegaliaCore(Unit unit, List<object> regaliaIds)
    {
        var requester = new API.Requester();
        var request = new  API.RegaliaEquipRequest();

        request.UnitId = unit.Id;
        request.RegaliaIds = regaliaIds;

        requester
            .Add(request)
            .Done(res =>
            {
                API.RegaliaEquipResponse typedRes = (API.RegaliaEquipResponse)res;
                SingletonMonoBehaviour<UserService>.Instance.UpdateFromResponse(typedRes.Updates);
                SingletonMonoBehaviour<UserService>.Instance.UpdateRegaliaFromResponse(typedRes.UpdateRegalias);
                SingletonMonoBehaviour<UserService>.Instance.UpdateUnitsFromResponses(typedRes.UpdateUnits);

                TeardownEditMode();
                Page.manager.OnBackTap();

                var leaderUpdateUnit = typedRes.UpdateUnits
                    .Find(updateUnit => updateUnit.Id == SingletonMonoBehaviour<UserService>.Instance.Player.LeaderUnit.Id);

                var helperUpdateUnit = typedRes.UpdateUnits
                    .Find(updateUnit => updateUnit.Id == SingletonMonoBehaviour<UserService>.Instance.Player.HelperUnit.Id);

                if(leaderUpdateUnit != null || helperUpdateUnit != null)
                {
                    SingletonMonoBehaviour<UserService>.Instance.UpdateFromResponse(leaderUpdateUnit, helperUpdateUnit);
                }
            });

        requester.Start();
    }

    /// <summary>
    /// With unlock items left, the player confirms the unlock. With none, the unit's detail page
    /// opens instead.
    /// </summary>
    void UnlockRegalia(Unit unit, RegaliaUnlockItem item)
    {
        if (item.Count > 0)
        {
            string message = string.Format("{0}の装備枠を解放させますか？", unit.Master.Name);
            Popup.Instance.Confirm(message).Done(() =>
            {
                UnlockRegaliaCore(unit, item);
            });
            SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.EnterLarge);
        }
        else
        {
            LongTapDetail(unit);
        }
    }

    /// <summary>
    /// The request carries only the unit id. After the success message, the remaining count of the
    /// used item is read back from `ItemMap` by its `SeqId`: at 0 the page goes back, otherwise the
    /// list is refreshed so another unit can be unlocked.
    /// </summary>
    void UnlockRegaliaCore(Unit unit, RegaliaUnlockItem item)
    {
        var requester = new API.Requester();
        var request = new  API.RegaliaUnlockRequest();
        request.UnitId = unit.Id;
        requester
        .Add(request)
        .Done(res =>
        {
            API.RegaliaUnlockResponse typedRes = (API.RegaliaUnlockResponse)res;
            SingletonMonoBehaviour<UserService>.Instance.UpdateFromResponse(typedRes.Updates);
            SingletonMonoBehaviour<UserService>.Instance.UpdateUnitsFromResponses(typedRes.UpdateUnits);

            string message = string.Format("{0}の装備枠が解放されました", unit.Master.Name);
            Popup.Instance.Message(message).Done(() =>
            {
                if (SingletonMonoBehaviour<UserService>.Instance.ItemMap[usedItem.SeqId].Count == 0)
                {
                    Page.manager.OnBackTap();
                }
                else
                {
                    RefleshUnitListItems();  
                }
            });
        })
        .Fail(res =>
        {
            Debug.Log(((API.ErrorResponse)res).Message);
        });

        requester.Start();
    }

    /// <summary>
    /// Pushes the current page before tearing it down so that going back returns here, then opens
    /// the unit detail page for the unit in long-tap form.
    /// </summary>
    void LongTapDetail(Unit unit)
    {
        Page.stack.Push(Page.current);
        Page.current.Teardown();

        var anchor = new Page.Anchor(0, 0, 0, 0);

        var obj = Page.PreparePrefab(
        "Units/Prefabs", "UnitDetail", Page.manager.L2Object, anchor);
        var detail = obj.GetComponent<UnitDetailPage>();
        detail.LongTapPrepare(unit, false);
    }
}
