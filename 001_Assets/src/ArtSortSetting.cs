using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// アートの並び替え設定(並び順と並び替えの基準、プレファレンスに保存)
/// </summary>
public class ArtSortSetting : UnitSortSettingBase
{
    protected static readonly string PREFS_KEY = "ArtSortSetting";
    protected static readonly string SORT_ORDER_KEY = "SortOrder";
    protected static readonly string SORT_BY_KEY = "SortBy";

    public static readonly Dictionary<ArtSortBy, string> SORT_BY_LABEL_MAP = new Dictionary<ArtSortBy, string> {
        { ArtSortBy.BaseEffect, "効果" },
        { ArtSortBy.Evolution, "強化回数" },
        { ArtSortBy.Rare, "レア" },
        { ArtSortBy.Type, "役割" },
        { ArtSortBy.Attribute, "属性" },
        { ArtSortBy.Level, "レベル" },
        { ArtSortBy.HP, "HP" },
        { ArtSortBy.Attack, "攻撃力" },
        { ArtSortBy.Speed, "スピード" },
    };

    private ArtSortOrder sortOrder = ArtSortOrder.DESC;
    public ArtSortOrder SortOrder
    {
        get { return sortOrder; }
        set
        {
            sortOrder = value;
            IsDirty = true;
        }
    }

    private ArtSortBy sortBy = ArtSortBy.Rare;
    public ArtSortBy SortBy
    {
        get { return sortBy; }
        set
        {
            sortBy = value;
            IsDirty = true;
        }
    }

    public bool IsDirty { get; private set; }

    public override void Load()
    {
        var result = Singleton<PrefsUtil>.Instance.Get(PREFS_KEY) as Dictionary<string, object>;
        if (result == null)
        {
            result = new Dictionary<string, object>();
        }
        SortOrder = (ArtSortOrder)(int)result.GetOrDefault(SORT_ORDER_KEY, (object)(int)ArtSortOrder.DESC);
        if (!Enum.IsDefined(typeof(ArtSortOrder), SortOrder))
        {
            SortOrder = ArtSortOrder.DESC;
        }
        SortBy = (ArtSortBy)(int)result.GetOrDefault(SORT_BY_KEY, (object)(int)ArtSortBy.Rare);
        if (!Enum.IsDefined(typeof(ArtSortBy), SortBy))
        {
            SortBy = ArtSortBy.Rare;
        }
        IsDirty = false;
    }

    public void Save()
    {
        var data = new Dictionary<string, object>
        {
            { SORT_BY_KEY, (int)sortBy },
            { SORT_ORDER_KEY, (int)sortOrder }
        };
        Singleton<PrefsUtil>.Instance.SaveData.Set(PREFS_KEY, data);
        Singleton<PrefsUtil>.Instance.SaveData.Save();
        IsDirty = false;
    }

    /// <summary>
    /// 並び替えの基準の値で比べ、同じなら レア(高い順)・属性・役割・レベル(高い順)・マスターIDの順に比べる
    /// </summary>
    public override int Compare(Unit a, Unit b)
    {
        var result = KeyOf(a).CompareTo(KeyOf(b));
        if (sortOrder == ArtSortOrder.DESC)
        {
            result = -result;
        }
        if (result != 0) return result;

        result = b.RarityId.CompareTo(a.RarityId);
        if (result != 0) return result;
        result = ((int)a.Attr.Type).CompareTo((int)b.Attr.Type);
        if (result != 0) return result;
        result = ((int)a.JobType).CompareTo((int)b.JobType);
        if (result != 0) return result;
        result = b.Level.CompareTo(a.Level);
        if (result != 0) return result;
        return a.MasterId.CompareTo(b.MasterId);
    }

    private int KeyOf(Unit unit)
    {
        switch (sortBy)
        {
            case ArtSortBy.BaseEffect:
                var effects = unit.Master.BaseEffect == null ? null : unit.Master.BaseEffect.Effects;
                return effects == null || effects.Count == 0 ? 0 : effects.Min(effect => effect.TypeId);
            case ArtSortBy.Evolution:
                return unit.AwakeCount;
            case ArtSortBy.Rare:
                return unit.RarityId;
            case ArtSortBy.Type:
                return (int)unit.JobType;
            case ArtSortBy.Attribute:
                return (int)unit.Attr.Type;
            case ArtSortBy.Level:
                return unit.Level;
            case ArtSortBy.HP:
                return unit.MyPageHp;
            case ArtSortBy.Attack:
                return unit.MyPageAttack;
            case ArtSortBy.Speed:
                return unit.MyPageSpeed;
            default:
                return 0;
        }
    }

    public string SortByLabel
    {
        get { return SORT_BY_LABEL_MAP[SortBy]; }
    }

    public override string GetLabel()
    {
        return SORT_BY_LABEL_MAP[SortBy];
    }

    public override UnitListPageBase.SortByLabel GetSortByLabel()
    {
        switch (SortBy)
        {
            case ArtSortBy.BaseEffect:
                return UnitListPageBase.SortByLabel.BaseEffect;
            case ArtSortBy.Rare:
                return UnitListPageBase.SortByLabel.Rarity;
            case ArtSortBy.Type:
                return UnitListPageBase.SortByLabel.Type;
            case ArtSortBy.Level:
                return UnitListPageBase.SortByLabel.Level;
            case ArtSortBy.HP:
                return UnitListPageBase.SortByLabel.Hp;
            case ArtSortBy.Attack:
                return UnitListPageBase.SortByLabel.Attack;
            case ArtSortBy.Speed:
                return UnitListPageBase.SortByLabel.Speed;
            default:
                return UnitListPageBase.SortByLabel.Default;
        }
    }
}
