/*
 * Login bonus campaign built from a server response, holding its time window, bonus type, display
 * order and per-day reward list. FromResponse converts the timestamps and wraps each response item
 * in a LoginBonusItemMaster. The properties derive whether the campaign is the special type and
 * whether it is currently running.
 */
using System;
using System.Collections.Generic;
using UniLinq;

public class LoginBonusCampaign
{
    public int Id { get; set; }
    public string Name { get; set; }
    public DateTime BeginAt { get; set; }
    public DateTime EndAt { get; set; }
    public LoginBonusType BonusType { get; set; }
    public List<LoginBonusItemMaster> ItemList { get; set; }
    public int DisplayOrder { get; set; }

    public bool IsSpecialType
    {
        get { return BonusType == LoginBonusType.Special; }
    }

    public bool IsEnabled
    {
        get
        {
            var now = TimeTools.NowServerTime;
            // Both ends are inclusive, and there is no epoch check for unset dates. For example,
            // now equal to EndAt still counts as enabled.
            return BeginAt <= now && now <= EndAt;
        }
    }

    public bool IsEnableSpecialCampaign
    {
        get { return IsSpecialType && IsEnabled; }
    }

    public string SpecialSpritePath
    {
        get
        {
            // Non-special campaigns get an empty path. A special campaign with id 7 gets
            // "Sprites/Campaign/Loginbonus/7".
            if(!IsSpecialType)
            {
                return string.Empty;
            }
            return $"Sprites/Campaign/Loginbonus/{Id}";
        }
    }

    public LoginBonusCampaign()
    {
    }

    public LoginBonusCampaign(API.LoginBonusCampaignResponse response) : this()
    {
        FromResponse(response);
    }

    public void FromResponse(API.LoginBonusCampaignResponse response)
    {
        Id = response.CampaignId;
        Name = response.CampaignName;
        BeginAt = TimeTools.TimeAt(response.BeginAt);
        EndAt = TimeTools.TimeAt(response.EndAt);
        BonusType = (LoginBonusType)response.BonusType;
        DisplayOrder = response.DisplayOrder;
        // Reward order follows the response, and Items must not be null.
        ItemList = response.Items.Select(item => new LoginBonusItemMaster(item)).ToList();
    }
}
