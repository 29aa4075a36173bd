/*
 * Holds one guild member copied from a server response: leader unit, name, realm and user ids,
 * role, investment, rank, contribution, login and join times, and degree. Role is stored as
 * GuildMemberRole and drives IsMaster, IsSubMaster, IsNormal and RoleDisplayString. The
 * parameterless constructor leaves every property at its default for the caller to fill.
 */
using System;
using System.Collections.Generic;

public class GuildMember
{
    public GuildMember()
    {
    }

    public GuildMember(API.GuildMemberResponse res)
    {
        FromGuildMemberResponse(res);
    }

    /// <summary>
    /// Normal members map to an empty string, so RoleDisplayString shows no label for them, and a
    /// role outside these three throws on lookup.
    /// </summary>
    public static readonly Dictionary<GuildMemberRole, string> RoleDisplayStringMap = new Dictionary<GuildMemberRole, string>
    {
        { GuildMemberRole.Normal, string.Empty },
        { GuildMemberRole.SubMaster, "サブマスター" },
        { GuildMemberRole.Master, "ギルドマスター" }
    };

    public Unit LeaderUnit
    {
        get;
        set;
    }

    public string Name
    {
        get;
        set;
    }

    public int RealmId
    {
        get;
        set;
    }

    public string UserId
    {
        get;
        set;
    }

    public GuildMemberRole Role
    {
        get;
        set;
    }

    public long InvestmentAmount
    {
        get;
        set;
    }

    public int Rank
    {
        get;
        set;
    }

    public int ContributionAmount
    {
        get;
        set;
    }

    public DateTime LoggedAt
    {
        get;
        set;
    }

    public DateTime JoinedAt
    {
        get;
        set;
    }

    public Degree Degree
    {
        get;
        set;
    }

    public bool IsMaster
    {
        get
        {
            return Role == GuildMemberRole.Master;
        }
    }

    public bool IsSubMaster
    {
        get
        {
            return Role == GuildMemberRole.SubMaster;
        }
    }

    public bool IsNormal
    {
        get
        {
            return Role == GuildMemberRole.Normal;
        }
    }

    public string RoleDisplayString
    {
        get
        {
            return RoleDisplayStringMap [Role];
        }
    }

    public void FromGuildMemberResponse(API.GuildMemberResponse res)
    {
        LeaderUnit = Hero.Create(res.LeaderUnit);
        Name = res.Name;
        RealmId = res.RealmId;
        UserId = res.UserId;
        // The numeric role is cast directly with no range check, so an unknown value only fails
        // later in RoleDisplayString.
        Role = (GuildMemberRole)res.Role;
        InvestmentAmount = res.InvestmentAmount;
        Rank = res.Rank;
        ContributionAmount = res.ContributionAmount;
        // Both timestamps are converted through TimeTools.TimeAt before being stored as DateTime.
        LoggedAt = TimeTools.TimeAt(res.LoggedAt);
        JoinedAt = TimeTools.TimeAt(res.JoinedAt);
        Degree = new Degree(res.Degree);
    }
}
