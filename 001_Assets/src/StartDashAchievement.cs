/*
 * Copies an achievement and its reward description from a server response, and builds the reward
 * as an Item the first time it is read.
 */
using System.Collections.Generic;
using API;

public class StartDashAchievement
{
    /// <summary>
    /// Caches the reward item; once built, later changes to Count, ItemName or the other fields do
    /// not reach it.
    /// </summary>
    Item bonusItem = null;

    public StartDashAchievement(StartDashAchievementResponse response, bool isNowReceived = false)
    {
        Id = response.Id;
        Description = response.Description;
        ItemName = response.ItemName;
        ItemId = response.ItemId;
        ItemTypeId = response.ItemTypeId;
        ChildMasterId = response.ChildMasterId;
        Count = response.Count;
        IsCleared = response.Cleared;
        IsReceived = response.Received;
        ItemParams = response.ItemParams;
        StepId = response.StepId;
        IsCompleteBonus = response.IsCompleteBonus;
        // This flag comes from the caller, not from the response.
        IsNowReceived = isNowReceived;
    }

    public int Id { get; set; }
    public string Description { get; set; }
    public string ItemName { get; set; }
    public int ItemId { get; set; }
    public int ItemTypeId { get; set; }
    public int ChildMasterId { get; set; }
    public int Count { get; set; }
    public bool IsCleared { get; set; }
    public bool IsReceived { get; set; }
    public int StepId { get; set; }
    public bool IsCompleteBonus { get; set; }
    public bool IsNowReceived { get; set; }
    public Dictionary<string, object> ItemParams { get; set; }

    public Item BonusItem
    {
        get {
            if (bonusItem == null) bonusItem = new Item(ItemType, ChildMasterId, Count, ItemName, ItemParams);
            return bonusItem;
        }
    }

    public ItemType ItemType
    {
        // Going through a string lets Enum.Parse accept the numeric id; an id with no named member
        // still yields that raw value, such as (ItemType)7.
        get { return (ItemType)System.Enum.Parse(typeof(ItemType), ItemTypeId.ToString()); }
    }
}
