/*
 * Models one guild facility from its type, its accumulated points and its per-level master rows,
 * and derives the current level, point thresholds and icon from them. The static maps give
 * per-type labels and are indexed by FacilityType, so a type without an entry throws
 * KeyNotFoundException. The Masters setter keeps the rows sorted by Level, which GetLevel,
 * MaxLevel and GetMaster depend on. CurrentLevel comes from CurrentPoint, CurrentCondition comes
 * from CurrentLevel, and GetIconSprite reads the icon id from CurrentCondition.
 */
using System;
using System.Collections.Generic;
using UniLinq;

public class GuildFacility
{
    public static Dictionary<Type, string> DisplayStringMap;
    public static Dictionary<Type, string> EnhanceTypeExplanationMap;
    public static Dictionary<Type, string> EnhanceTypeDisplayStringMap;
    public static Dictionary<Type, string> FacilityNameMap;
    public static Dictionary<Type, string> FacilityDenominationMap;
    public static Dictionary<Type, string> FacilityDenominationButtonMap;

    /// <summary>
    /// Backing list for Masters, sorted ascending by Level whenever it is set, or null when no rows
    /// were given.
    /// </summary>
    List<API.GuildFacilityMasterResponse> masters;

    #pragma warning disable
    static GuildFacility()
    {
        #pragma warning disable
        DisplayStringMap = new Dictionary<Type, string> {
            { Type.TrainingRoom, "訓練所" },
            { Type.Blacksmith, "鍛冶場" },
            { Type.DiningRoom, "大食堂" },
            { Type.StrongBox, "金庫" }
        };
        #pragma warning disable
        EnhanceTypeExplanationMap = new Dictionary<Type, string> {
            { Type.TrainingRoom, "ギルドバトルの獲得GP UP" },
            { Type.Blacksmith, "ユニットの攻撃力 UP" },
            { Type.DiningRoom, "ユニットのHP UP" },
            { Type.StrongBox, "獲得ゼル UP" }
        };
        #pragma warning disable
        EnhanceTypeDisplayStringMap = new Dictionary<Type, string> {
            { Type.TrainingRoom, "獲得GP" },
            { Type.Blacksmith, "攻撃力" },
            { Type.DiningRoom, "HP" },
            { Type.StrongBox, "獲得ゼル" }
        };
        #pragma warning disable
        FacilityNameMap = new Dictionary<Type, string> {
            { Type.TrainingRoom, "TrainingRoom" },
            { Type.Blacksmith, "Blacksmith" },
            { Type.DiningRoom, "DiningRoom" },
            { Type.StrongBox, "StrongBox" }
        };
        #pragma warning disable
        FacilityDenominationMap = new Dictionary<Type, string> {
            { Type.TrainingRoom, "貢献pt" },
            { Type.Blacksmith, "ゼル" },
            { Type.DiningRoom, "ゼル" },
            { Type.StrongBox, "ゼル" }
        };
        #pragma warning disable
        FacilityDenominationButtonMap = new Dictionary<Type, string> {
            { Type.TrainingRoom, "pt" },
            { Type.Blacksmith, "ゼル" },
            { Type.DiningRoom, "ゼル" },
            { Type.StrongBox, "ゼル" }
        };
    }
    #pragma warning restore

    public GuildFacility()
    {
    }

    public GuildFacility(API.GuildFacilityResponse res)
    {
        FromGuildFacilityResponse(res);
    }

    public string DisplayString
    {
        get
        {
            return DisplayStringMap [this.FacilityType];
        }
    }

    public string EnhanceTypeExplanation
    {
        get
        {
            return EnhanceTypeExplanationMap [FacilityType];
        }
    }

    public string EnhanceTypeDisplayString
    {
        get
        {
            return EnhanceTypeDisplayStringMap [FacilityType];
        }
    }

    public Type FacilityType
    {
        get;
        private set;
    }

    public long CurrentPoint
    {
        get;
        private set;
    }

    public List<API.GuildFacilityMasterResponse> Masters
    {
        get
        {
            return masters;
        }
        private set
        {
            if (value != null)
            {
                // Sorting here makes the last row the highest level and lets GetLevel accumulate
                // thresholds in level order.
                this.masters = value.OrderBy(master => master.Level).ToList();
            }
            else
            {
                this.masters = null;
            }
        }
    }

    public int CurrentLevel
    {
        get
        {
            return GetLevel(CurrentPoint);
        }
    }

    public Condition CurrentCondition
    {
        get
        {
            return GetConditionByLevel(CurrentLevel);
        }
    }

    public int MaxLevel
    {
        get
        {
            // Throws if Masters is null; an empty list gives a max level of 1.
            API.GuildFacilityMasterResponse master = Masters.LastOrDefault();
            return master == null ? 1 : master.Level;
        }
    }

    public void FromGuildFacilityResponse(API.GuildFacilityResponse res)
    {
        // The numeric id is cast straight to Type, and an id outside 1 to 4 gives a value the
        // label maps have no entry for.
        FacilityType = (Type)res.Id;
        CurrentPoint = res.CurrentPoint;
        Masters = res.Masters;
    }

    public void UpdateFromFacility(GuildFacility facility)
    {
        CurrentPoint = facility.CurrentPoint;
        // A null incoming master list keeps the current rows, so an update that carries only
        // points keeps the level data. FacilityType is not copied.
        Masters = facility.Masters ?? Masters;
    }

    /// <summary>
    /// Adds each row's TillNextLevel to a running total in level order and returns the first level
    /// whose total exceeds point. With levels 1, 2 and 3 costing 100, 200 and 300, a point value of
    /// 250 fails at 100 and passes at 300, giving level 2. Points at or past the full total of 600
    /// return the last level.
    /// </summary>
    public int GetLevel(long point)
    {
        if (Masters == null || Masters.Count == 0)
        {
            return 1;
        }

        long left = 0;
        foreach (API.GuildFacilityMasterResponse master in Masters)
        {
            left += master.TillNextLevel;
            if (point < left)
            {
                return master.Level;
            }
        }

        return Masters.Last().Level;
    }

    public long GetTotalTillNextLevelByLevel(int level)
    {
        // Sums TillNextLevel over every row up to and including level; with the costs above, level
        // 2 gives 300, the point total at which level 3 starts. Throws if Masters is null.
        return Masters.Where(master => master.Level <= level).Sum(master => master.TillNextLevel);
    }

    public Condition GetConditionByPoint(int point)
    {
        return GetConditionByLevel(GetLevel(point));
    }

    public Condition GetConditionByLevel(int level)
    {
        var current = GetMaster(level);
        // At the top level no row matches level + 1, so GetMaster falls back to the top row and
        // Next ends up equal to Before.
        var next = GetMaster(level + 1);
        return new Condition(current, next);
    }


    public UnityEngine.Sprite GetIconSprite(bool isBackground)
    {
        int iconId = CurrentCondition.IconId;
        var sprites = UnityEngine.Resources.LoadAll<UnityEngine.Sprite>("Sprites/UI/Common");
        var prefix = isBackground ? "BG_" :string.Empty;
        // The name is an optional "BG_" prefix, then the facility name, an underscore and the icon
        // id, so the background icon for Blacksmith with icon id 2 is "BG_Blacksmith_2".
        var spriteName = string.Format("{0}{1}_{2}", prefix, FacilityNameMap[FacilityType], iconId);
        return SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite("Sprites/Common/Installation",spriteName);
    }

    public API.GuildFacilityMasterResponse GetMaster(int level)
    {
        // Tries an exact level match first, then falls back to the highest row below level (the
        // list is sorted ascending), and gives null when level is below every row.
        var master = Masters.FirstOrDefault(master_ => level == master_.Level);

        return master
        ?? Masters.LastOrDefault(master_ => level > master_.Level);
    }

    /// <summary>
    /// Snapshot of one level's TillNextLevel, the next level's TillNextLevel and the current
    /// level's icon id.
    /// </summary>
    public class Condition
    {
        public Condition(API.GuildFacilityMasterResponse current, API.GuildFacilityMasterResponse next)
        {
            // A missing current row gives Before 0 and IconId 1, and a missing next row copies
            // Before into Next.
            this.Before = current != null ? current.TillNextLevel : 0;
            this.Next = next != null ? next.TillNextLevel : this.Before;
            this.IconId = current != null ? current.IconId : 1;
        }

        public long Before
        {
            get;
            private set;
        }

        public long Next
        {
            get;
            private set;
        }

        public int IconId
        {
            get;
            private set;
        }
    }


    /// <summary>
    /// These numeric values are the ids that FromGuildFacilityResponse casts from the response.
    /// </summary>
    public enum Type
    {
        TrainingRoom = 1,
        Blacksmith = 2,
        DiningRoom = 3,
        StrongBox = 4,
    }
}
