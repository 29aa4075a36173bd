/*
 * ItemTrade holds one tradeable entry built from a server response, and ItemTradePage holds a shop
 * page with its tabs. Both constructors that take a response call FromResponse, which copies the
 * fields, converts the two timestamps and wraps any unit master data. The ItemTrade properties
 * then derive results from those copied fields: the trade window and CanTrade, the display name,
 * checks against the reward's type id, and the dressup part position.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 交換可能なアイテムそのもの
/// </summary>
public class ItemTrade
{
    public int Id { get; private set; }
    public int PageId { get; private set; }
    public int TabIndex { get; private set; }

    /// <summary>
    /// This is the reward being traded for, and its TypeId drives IsUnit, IsRegalia, IsDressupItem
    /// and IsBgMusicItem.
    /// </summary>
    public API.ItemMasterResponse Item { get; private set; }
    public int ItemCount { get; private set; }
    public API.ItemMasterDataResponse ItemMaster { get; private set; }
    /// <summary>
    /// This is only set when the response carries unit master data. Name uses its null test to
    /// choose where the name comes from.
    /// </summary>
    public UnitMasterData UnitMaster { get; private set; }

    /// <summary>
    /// The primary cost item and its count are always copied. The secondary pair may be absent,
    /// which HasSecondaryItem detects through a null SecondaryTradeItem.
    /// </summary>
    public API.ItemMasterResponse PrimaryTradeItem { get; private set; }
    public int PrimaryTradeItemCount { get; private set; }
    public API.ItemMasterResponse SecondaryTradeItem { get; private set; }
    public int SecondaryTradeItemCount { get; private set; }

    public int TradeLimitCount { get; private set; }
    public DateTime BeginAt { get; private set; }
    public DateTime EndAt { get; private set; }

    public ItemTrade()
    {
    }

    public ItemTrade(API.ItemTradeResponse response) : this()
    {
        FromResponse(response);
    }

    public void FromResponse(API.ItemTradeResponse response)
    {
        Id = response.Id;
        PageId = response.PageId;
        TabIndex = response.TabIndex;
        Item = response.Item;
        ItemCount = response.ItemCount;
        ItemMaster = response.ItemMaster;
        // When a later call's response has no unit master, UnitMaster keeps whatever value it
        // already held.
        if (response.UnitMaster != null)
        {
            UnitMaster = UnitMasterData.CreateHero(response.UnitMaster);
        }
        PrimaryTradeItem = response.PrimaryTradeItem;
        PrimaryTradeItemCount = response.PrimaryTradeItemCount;
        SecondaryTradeItem = response.SecondaryTradeItem;
        SecondaryTradeItemCount = response.SecondaryTradeItemCount;
        TradeLimitCount = response.TradeLimitCount;
        BeginAt = TimeTools.TimeAt(response.BeginAt);
        EndAt = TimeTools.TimeAt(response.EndAt);
    }
    
    public bool IsBegan
    {
        get
        {
            // A begin time equal to the Unix epoch in local time means no start date, so the entry
            // counts as already open.
            if (DateTime.Compare(BeginAt, TimeTools.UNIX_EPOCH.ToLocalTime()) == 0) // 未定は対象期間なし
                return true;
            if (BeginAt <= TimeTools.NowServerTime)
                return true;
            return false;
        }
    }
    
    public bool IsEnded
    {
        get
        {	//終了日時が未定なら終わっていない
            if (DateTime.Compare(EndAt, TimeTools.UNIX_EPOCH.ToLocalTime()) == 0)
                return false;
            // Only an EndAt strictly after now keeps the entry open, so the end moment itself
            // counts as ended.
            if (EndAt > TimeTools.NowServerTime)
                return false;
            return true;
        }
    }
    
    /// <summary>
    /// For example, with an unset BeginAt and an EndAt one day ahead the result is true. If EndAt
    /// equals the current server time, the result is false.
    /// </summary>
    public bool CanTrade
    {
        get
        {
            return IsBegan && !IsEnded;
        }
    }
    
    public string Name
    {
        get
        { //ユニットか否かで名前取得場所が異なる
            // Name chooses its source by whether UnitMaster is present and never adds a count.
            // GetName chooses by Item.TypeId and appends ItemCount.
            if (UnitMaster == null)
            {
                return ItemMaster.Name;
            }
            else
            {
                return UnitMaster.Name;
            }
        }
    }
    
    public bool IsUnit    {
        get { return Item.TypeId == (int) ItemType.Unit; }
    }
    
    public bool IsRegalia    {
        get { return Item.TypeId == (int) ItemType.Regalia; }
    }
    
    public bool IsDressupItem
    {
        get { return Item.TypeId == (int) ItemType.DressupItem; }
    }
    
    public bool IsBgMusicItem
    {
        get { return Item.TypeId == (int) ItemType.BgMusicItem; }
    }
    
    public bool HasSecondaryItem
    {
        get { return SecondaryTradeItem != null; }
    }
    
    public DressupPositionType DressupItemPartsType
    {
        get
        {	// 着せ替えアイテム以外ならば None
            // The checks run in order so that a null ItemMaster or a null Params short-circuits
            // before any indexing. A Params object that is not this dictionary type throws
            // InvalidCastException at the cast. The fallback is the enum's zero value.
            if (!IsDressupItem || ItemMaster == null || (Dictionary<string, object>)ItemMaster.Params == null || !((Dictionary<string, object>)ItemMaster.Params).ContainsKey("parts_position"))
            {
                return default(DressupPositionType);
            }
            // The stored value must be a boxed int. It is unboxed first and then converted to the
            // enum.
            return (DressupPositionType)(int)((Dictionary<string, object>)ItemMaster.Params)["parts_position"];
        }
    }
    
    public string GetName()
    {
        // A unit entry reads UnitMaster, so it needs a response that carried unit master data.
        // Regalia entries use the item's own name, and all other entries use ItemMaster.
        if (IsUnit)
        {
            return GetName(UnitMaster.Name);
        }
        else if (IsRegalia)
        {
            return GetName(Item.Name);
        }
        else
        {
            return GetName(ItemMaster.Name);
        }
    }

    string GetName(string item_name)
    {
        // For example, a name "X" with ItemCount 3 gives "X ×3", while a count of 1 or less gives
        // the bare name.
        if (ItemCount > 1)
        {
            return string.Format("{0} ×{1}", item_name, ItemCount);
        }
        else
        {
            return item_name;
        }
    }
}


/// <summary>
/// 交換リストのページとなるアイテム ex. ドレスショップ、メダルショップ...
/// </summary>
public class ItemTradePage
{	
	public int Id		{ get; private set; }
	public string Name	{ get; private set; }
	public List<Tab> Tabs	{ get; private set; }

    public ItemTradePage(){
    }
    public ItemTradePage(API.ItemTradePageResponse response) : this()
    {
        FromResponse(response);
    }

    /// <summary>
    /// Tabs is replaced with a new list on every call, and tab order follows the response.
    /// </summary>
    public void FromResponse(API.ItemTradePageResponse response)
    {
        Id = response.Id;
        Name = response.Name;
        Tabs = Tab.Create(response.Tabs);
    }

    // タブの中身
    public class Tab
    {
        public int Id { get; private set; }
        public string Name { get; private set; }

        public Tab(API.TabResponse tabResponse)
        {
            Id = tabResponse.Id;
            Name = tabResponse.Name;
        }

        // 一つのタブについて、IDと名前しか集めていない
        public static List<Tab> Create(List<API.TabResponse> tabs)
        {
            var items = new List<Tab>();
            foreach (var tab in tabs)
            {
                items.Add(new Tab(tab));
            }
            return items;
        }
    }
}
