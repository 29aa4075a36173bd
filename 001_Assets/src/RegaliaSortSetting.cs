/*
 * Holds the chosen sort key and direction for regalia lists, stores them in PrefsUtil under
 * PrefsKey and turns them into a chain of comparers. Each setter rebuilds the chain and marks the
 * setting dirty. Load restores both values with fallbacks and then clears the flag, and Save
 * writes them and clears it. Compare walks the chain and returns the first nonzero result, so
 * later comparers only break ties. The chain is built only by the setters, so Load or a setter
 * must run before Compare.
 */
using System;
using System.Collections.Generic;
using API;

[Serializable]
public class RegaliaSortSetting
{
    //==========================================
    // -- _PrefsKeys と それに紐づく値です
    //==========================================
    protected static readonly string PREFS_KEY = "SortSettingForRegaliaV2";
    /// <summary>
    /// Keys inside the dictionary stored under PrefsKey; Load and Save must use the same ones.
    /// </summary>
    protected static readonly string SORT_ORDER_KEY = "SortOrder";
    protected static readonly string SORT_BY_KEY = "SortBy";

    /// <summary>
    /// Display labels per sort key. SortByLabel indexes this map, so a new RegaliaSortBy value
    /// needs an entry here or the lookup throws.
    /// </summary>
    public static readonly Dictionary<RegaliaSortBy, string> SORT_BY_LABEL_MAP = new Dictionary<RegaliaSortBy, string>
    {
        { RegaliaSortBy.Get, "入手" },
        { RegaliaSortBy.Series, "種類" },
        { RegaliaSortBy.Level, "レベル" },
        { RegaliaSortBy.Rarity, "レア度" },
        { RegaliaSortBy.Quality, "ランク" },
        { RegaliaSortBy.Evolution, "＋値" },
        { RegaliaSortBy.Equip, "装備中" }
    };



    //==========================================
    // -- variables --
    //==========================================
    private RegaliaSortOrder sortOrder; // 並び
    private RegaliaSortBy sortBy; // 基準

    /// <summary>
    /// Comparer chain for the current sortBy and sortOrder, replaced whole by GenerateComparer.
    /// </summary>
    private RegaliaComparer[] sortComparer;

    //==========================================
    // -- properties --
    //==========================================

    // 並び
    public RegaliaSortOrder SortOrder
    {
        get { return sortOrder; }
        set
        {
            sortOrder = value;
            // The primary comparer takes SortOrder at build time, so a changed order needs a
            // rebuilt chain.
            sortComparer = GenerateComparer();
            IsDirty = true;
        }
    }

    // ソート基準
    public RegaliaSortBy SortBy
    {
        get { return sortBy; }
        set
        {
            sortBy = value;
            // sortBy picks which chain GenerateComparer returns.
            sortComparer = GenerateComparer();
            IsDirty = true;
        }
    }

    // 保存が必要ですか
    public bool IsDirty { get; private set; }

    //==========================================
    // -- functions --
    //==========================================

    // シリアライズ時に書き込みキーを切り分けるため
    public virtual string PrefsKey
    {
        // Subclasses can override this to keep their setting under a separate key.
        get { return PREFS_KEY; }
    }

    // ロード
    public void Load()
    {
        // PrefsUtil に保持している値を読み込む
        var data = Singleton<PrefsUtil>.Instance.Get(PrefsKey) as Dictionary<string, object>;
        // A missing entry, or one that is not a string-keyed dictionary, becomes an empty
        // dictionary so both defaults apply.
        if (data == null)
        {
            data = new Dictionary<string, object>();
        }

        // The stored value must unbox as int. Assigning through the property rebuilds the chain.
        SortOrder = (RegaliaSortOrder)(int)data.GetOrDefault(SORT_ORDER_KEY, (object)(int)RegaliaSortOrder.DESC);
        // The cast accepts any int, so a stored number with no matching member, say 99, is
        // replaced by DESC.
        if (!Enum.IsDefined(typeof(RegaliaSortOrder), SortOrder))
        {
            SortOrder = RegaliaSortOrder.DESC;
        }
        // SortOrder was set first, so this rebuild makes the chain reflect both loaded values.
        SortBy = (RegaliaSortBy)(int)data.GetOrDefault(SORT_BY_KEY, (object)(int)RegaliaSortBy.Get);
        if (!Enum.IsDefined(typeof(RegaliaSortBy), SortBy))
        {
            SortBy = RegaliaSortBy.Get;
        }

        // 保存不要
        IsDirty = false;
    }

    // 保存
    public bool Save()
    {
        // Stored as ints so Load can unbox them back.
        var value = new Dictionary<string, object>
        {
            { SORT_BY_KEY, (int)sortBy },
            { SORT_ORDER_KEY, (int)sortOrder }
        };

        Singleton<PrefsUtil>.Instance.SaveData.Set(PrefsKey, value);
        Singleton<PrefsUtil>.Instance.SaveData.Save();

        IsDirty = false;

        return true;
    }

    public string SortByLabel
    {
        get { return SORT_BY_LABEL_MAP[SortBy]; }
    }

    /// <summary>
    /// Each chain leads with the chosen key in the chosen direction. Fixed tie-breakers follow, all
    /// descending except series, which is ascending, and the chosen key's own fixed comparer is
    /// left out. Every chain ends with MasterId ascending. Example for Level DESC: Lv.10 sorts
    /// before Lv.8, and two Lv.10 items fall through to series, quality, rarity, evolution, then
    /// master id.
    /// </summary>
    private RegaliaComparer[] GenerateComparer()
    {
        switch (sortBy)
        {
            case RegaliaSortBy.Get:
                return new RegaliaComparer[]
                {
                    RegaliaComparer.Create(x => x.CreatedAt, SortOrder),
                    RegaliaComparer.SeriesAsc,
                    RegaliaComparer.QualityDesc,
                    RegaliaComparer.RarityDesc,
                    RegaliaComparer.EvolutionDesc,
                    RegaliaComparer.LevelDesc,
                    RegaliaComparer.Default
                };
            case RegaliaSortBy.Series:
                return new RegaliaComparer[]
                {
                    RegaliaComparer.Create(x => x.Master.SeriesId, SortOrder),
                    RegaliaComparer.QualityDesc,
                    RegaliaComparer.RarityDesc,
                    RegaliaComparer.EvolutionDesc,
                    RegaliaComparer.LevelDesc,
                    RegaliaComparer.Default
                };
            case RegaliaSortBy.Level:
                return new RegaliaComparer[]
                {
                    RegaliaComparer.Create(x => x.Level, SortOrder),
                    RegaliaComparer.SeriesAsc,
                    RegaliaComparer.QualityDesc,
                    RegaliaComparer.RarityDesc,
                    RegaliaComparer.EvolutionDesc,
                    RegaliaComparer.Default
                };
            case RegaliaSortBy.Rarity:
                return new RegaliaComparer[]
                {
                    RegaliaComparer.Create(x => x.Master.RarityId, SortOrder),
                    RegaliaComparer.SeriesAsc,
                    RegaliaComparer.QualityDesc,
                    RegaliaComparer.EvolutionDesc,
                    RegaliaComparer.LevelDesc,
                    RegaliaComparer.Default
                };
            case RegaliaSortBy.Quality:
                return new RegaliaComparer[]
                {
                    RegaliaComparer.Create(x => x.QualityId, SortOrder),
                    RegaliaComparer.SeriesAsc,
                    RegaliaComparer.RarityDesc,
                    RegaliaComparer.EvolutionDesc,
                    RegaliaComparer.LevelDesc,
                    RegaliaComparer.Default
                };
            case RegaliaSortBy.Evolution:
                return new RegaliaComparer[]
                {
                    RegaliaComparer.Create(x => x.EvolutionCount, SortOrder),
                    RegaliaComparer.SeriesAsc,
                    RegaliaComparer.QualityDesc,
                    RegaliaComparer.RarityDesc,
                    RegaliaComparer.LevelDesc,
                    RegaliaComparer.Default
                };
            case RegaliaSortBy.Equip:
                return new RegaliaComparer[]
                {
                    RegaliaComparer.Create(x => x.IsEquip ? 1 : 0, SortOrder),
                    RegaliaComparer.SeriesAsc,
                    RegaliaComparer.QualityDesc,
                    RegaliaComparer.RarityDesc,
                    RegaliaComparer.EvolutionDesc,
                    RegaliaComparer.LevelDesc,
                    RegaliaComparer.Default,
                };
            default:
                // An unknown sortBy gives an empty chain, and Compare then returns 0 for every
                // pair.
                return new RegaliaComparer[0];
        }
    }

    public int Compare(Regalia a, Regalia b)
    {
        int result = 0;
        // Example with Rarity DESC: rarities 3 and 5 give a positive result from the first
        // comparer, so b sorts first and the loop stops.
        foreach (var comparer in this.sortComparer)
        {
            result = comparer.Compare(a, b);
            if (result != 0)
            {
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Same first-nonzero walk as Compare, over a chain the caller supplies instead of the stored
    /// one; an empty array gives 0.
    /// </summary>
    public static int CompareStatic(Regalia a, Regalia b, RegaliaComparer[] compositeComparer)
    {
        int result = 0;
        foreach (var comparer in compositeComparer)
        {
            result = comparer.Compare(a, b);
            if (result != 0)
            {
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Orders regalia by one int key; only the sign of the result matters to sort callers.
    /// </summary>
    public class RegaliaComparer : IComparer<Regalia>
    {
        private System.Func<Regalia, int> keySelector;
        private System.Func<Regalia, Regalia, int> comparer;

        public RegaliaComparer(System.Func<Regalia, int> keySelector, RegaliaSortOrder sortOrder)
        {
            this.keySelector = keySelector;
            if (sortOrder == RegaliaSortOrder.DESC)
            {
                // DESC swaps the operands: keys 3 and 5 give 5-3=2, so a sorts after b.
                this.comparer = (a, b) => { return this.keySelector(b) - this.keySelector(a); };
            }
            else
            {
                // ASC: keys 3 and 5 give -2, so a sorts first.
                this.comparer = (a, b) => { return this.keySelector(a) - this.keySelector(b); };
            }
        }

        /// <summary>
        /// MasterId ascending; the last tie-breaker of every chain GenerateComparer builds.
        /// </summary>
        public static RegaliaComparer Default = new RegaliaComparer(x => x.MasterId, RegaliaSortOrder.ASC);

        /// <summary>
        /// Shared fixed comparers, each a key with a fixed direction; chains reuse these instances.
        /// </summary>
        public static RegaliaComparer LevelAsc = new RegaliaComparer(x => x.Level, RegaliaSortOrder.ASC);
        public static RegaliaComparer LevelDesc = new RegaliaComparer(x => x.Level, RegaliaSortOrder.DESC);
        public static RegaliaComparer RarityAsc = new RegaliaComparer(x => x.Master.RarityId, RegaliaSortOrder.ASC);
        public static RegaliaComparer RarityDesc = new RegaliaComparer(x => x.Master.RarityId, RegaliaSortOrder.DESC);
        public static RegaliaComparer QualityAsc = new RegaliaComparer(x => x.QualityId, RegaliaSortOrder.ASC);
        public static RegaliaComparer QualityDesc = new RegaliaComparer(x => x.QualityId, RegaliaSortOrder.DESC);
        public static RegaliaComparer EvolutionAsc = new RegaliaComparer(x => x.EvolutionCount, RegaliaSortOrder.ASC);
        public static RegaliaComparer EvolutionDesc = new RegaliaComparer(x => x.EvolutionCount, RegaliaSortOrder.DESC);
        public static RegaliaComparer EquipAsc = new RegaliaComparer(x => x.IsEquip ? 1 : 0, RegaliaSortOrder.ASC);
        public static RegaliaComparer EquipDesc = new RegaliaComparer(x => x.IsEquip ? 1 : 0, RegaliaSortOrder.DESC);
        public static RegaliaComparer FavoriteAsc = new RegaliaComparer(x => x.IsFavorite ? 1 : 0, RegaliaSortOrder.ASC);
        public static RegaliaComparer FavoriteDesc = new RegaliaComparer(x => x.IsFavorite ? 1 : 0, RegaliaSortOrder.DESC);
        public static RegaliaComparer GetAsc = new RegaliaComparer(x => x.CreatedAt, RegaliaSortOrder.ASC);
        public static RegaliaComparer GetDesc = new RegaliaComparer(x => x.CreatedAt, RegaliaSortOrder.DESC);
        public static RegaliaComparer SeriesAsc = new RegaliaComparer(x => x.Master.SeriesId, RegaliaSortOrder.ASC);
        public static RegaliaComparer SeriesDesc = new RegaliaComparer(x => x.Master.SeriesId, RegaliaSortOrder.DESC);

        public int Compare(Regalia a, Regalia b)
        {
            return comparer(a, b);
        }

        /// <summary>
        /// Same as the constructor; used for the primary comparer, whose direction comes from the
        /// setting.
        /// </summary>
        public static RegaliaComparer Create(System.Func<Regalia, int> keySelector, RegaliaSortOrder sortOrder)
        {
            return new RegaliaComparer(keySelector, sortOrder);
        }
    }
}
