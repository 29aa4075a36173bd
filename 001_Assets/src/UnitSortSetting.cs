/*
 * Holds the player's chosen unit sort field and direction, stores them as integers in a prefs
 * dictionary, and turns them into an ordered chain of comparers. Setting SortBy or SortOrder
 * rebuilds the chain through GenerateComparer and marks the setting dirty. Load reads stored
 * values through those setters and then clears the flag; Save writes them back and clears it too.
 * Compare walks the chain: the chosen key comes first, fixed-direction tie-breakers follow, and
 * the master id comes last.
 */
using System;
using System.Collections.Generic;


[Serializable]
public class UnitSortSetting : UnitSortSettingBase
{
	protected static readonly string PREFS_KEY = "SortSettingV2";
	protected static readonly string SORT_ORDER_KEY = "SortOrder";
	protected static readonly string SORT_BY_KEY = "SortBy";

	
	/// <summary>
	/// Display labels for each sort field, read by SortByLabel and GetLabel; indexing with a field
	/// missing from this map throws KeyNotFoundException.
	/// </summary>
	public static readonly Dictionary<UnitSortBy, string> SORT_BY_LABEL_MAP = new Dictionary<UnitSortBy, string> {
		{ UnitSortBy.Realm, "レルム" },
		{ UnitSortBy.Get, "入手" },
		{ UnitSortBy.Rare, "レア" },
		{ UnitSortBy.Type, "タイプ" },
		{ UnitSortBy.Attribute, "属性" },
		{ UnitSortBy.Level, "レベル" },
		{ UnitSortBy.Evolution, "覚醒数" },
		{ UnitSortBy.Favolite, "お気に入り" },
		{ UnitSortBy.HP, "HP" },
		{ UnitSortBy.Attack, "攻撃力" },
		{ UnitSortBy.Speed, "スピード" },
		{ UnitSortBy.Name, "名前" }
	};

	/// <summary>
	/// Orders units by one key, either an int or a string, with the direction fixed into a delegate
	/// when the comparer is constructed; the static instances are shared tie-breakers reused by
	/// every chain.
	/// </summary>
	public class UnitComparer : IComparer<Unit>
	{
		public static UnitComparer Default;
		public static UnitComparer RarityAsc, RarityDesc;
		public static UnitComparer RealmAsc, RealmDesc;
		public static UnitComparer TypeAsc, TypeDesc;
		public static UnitComparer AttributeAsc, AttributeDesc;
		public static UnitComparer LevelAsc, LevelDesc;
		public static UnitComparer EvolutionAsc, EvolutionDesc;
		
		private enum Type
		{
			Integer,
			String
		}

		/// <summary>
		/// Selects which delegate pair Compare uses; only the pair matching the constructor that
		/// ran is assigned.
		/// </summary>
		private Type type = Type.Integer;
		private Func<Unit, int> keySelector;
		private Func<Unit, Unit, int> comparer;
		private Func<Unit, string> keySelectorString;
		private Func<Unit, Unit, int> comparerString;

		static UnitComparer()
		{
			Default = new UnitComparer(x => x.MasterId, UnitSortOrder.ASC);
			RarityAsc = new UnitComparer(x => x.Master.RarityId, UnitSortOrder.ASC);
			RarityDesc = new UnitComparer(x => x.Master.RarityId, UnitSortOrder.DESC);
			RealmAsc = new UnitComparer(x => x.Master.RealmId, UnitSortOrder.ASC);
			RealmDesc = new UnitComparer(x => x.Master.RealmId, UnitSortOrder.DESC);
			TypeAsc = new UnitComparer(x => (int)x.JobType, UnitSortOrder.ASC);
			TypeDesc = new UnitComparer(x => (int)x.JobType, UnitSortOrder.DESC);
			AttributeAsc = new UnitComparer(x => (int)x.Attr.Type, UnitSortOrder.ASC);
			AttributeDesc = new UnitComparer(x => (int)x.Attr.Type, UnitSortOrder.DESC);
			LevelAsc = new UnitComparer(x => x.Level, UnitSortOrder.ASC);
			LevelDesc = new UnitComparer(x => x.Level, UnitSortOrder.DESC);
			EvolutionAsc = new UnitComparer(x => x.AwakeCount, UnitSortOrder.ASC);
			EvolutionDesc = new UnitComparer(x => x.AwakeCount, UnitSortOrder.DESC);
		}

		public UnitComparer(Func<Unit, int> keySelector, UnitSortOrder sortOrder)
		{
			type = Type.Integer;
			this.keySelector = keySelector;

			if (sortOrder == UnitSortOrder.DESC)
			{
				// Descending swaps the operands: with levels 30 and 25, the result is 25 - 30 =
				// -5, so the level-30 unit sorts first.
				comparer = (a, b) => this.keySelector(b) - this.keySelector(a);
			}
			else
			{
				comparer = (a, b) => this.keySelector(a) - this.keySelector(b);
			}
		}

		public UnitComparer(Func<Unit, string> keySelector, UnitSortOrder sortOrder)
		{
			type = Type.String;
			keySelectorString = keySelector;

			if (sortOrder == UnitSortOrder.DESC)
			{
				// Same operand swap as the integer case, applied to the CompareTo result.
				comparerString = (a, b) => keySelectorString(b).CompareTo(keySelectorString(a));
			}
			else
			{
				comparerString = (a, b) => keySelectorString(a).CompareTo(keySelectorString(b));
			}
		}

		public int Compare(Unit a, Unit b)
		{
			switch (type)
			{
				case Type.Integer:
					return comparer(a, b);
				case Type.String:
					return comparerString(a, b);
				default:
					return 0;
			}
		}

		public static UnitComparer Create(Func<Unit, int> keySelector, UnitSortOrder sortOrder)
		{
			return new UnitComparer(keySelector, sortOrder);
		}

		public static UnitComparer Create(Func<Unit, string> keySelector, UnitSortOrder sortOrder)
		{
			return new UnitComparer(keySelector, sortOrder);
		}
	}

	/// <summary>
	/// Both setters rebuild the chain because the primary comparer captures the direction when it
	/// is built; the tie-breakers keep their own fixed directions.
	/// </summary>
	private UnitSortOrder sortOrder;
	public UnitSortOrder SortOrder
	{
		get { return sortOrder; }
		set
		{
			sortOrder = value;
			sortComparer = GenerateComparer();
			IsDirty = true;
		}
	}

	private UnitSortBy sortBy;
	public UnitSortBy SortBy
	{
		get { return sortBy; }
		set
		{
			sortBy = value;
			sortComparer = GenerateComparer();
			IsDirty = true;
		}
	}

	public bool IsDirty { get; private set; }

	/// <summary>
	/// Virtual so a derived setting can be stored under its own prefs key while sharing this logic.
	/// </summary>
	public virtual string PrefsKey { get { return PREFS_KEY; } }

	public override void Load()
	{
		// A missing or non-dictionary entry is replaced by an empty dictionary, so each value
		// below takes its default.
		var result = Singleton<PrefsUtil>.Instance.Get(PrefsKey) as Dictionary<string, object>;
		if (result == null)
		{
			result = new Dictionary<string, object>();
		}
		// Stored values are boxed ints written by Save, and assigning through the property
		// rebuilds the comparer chain. Any number not defined in UnitSortOrder is replaced with
		// DESC.
		SortOrder = (UnitSortOrder)(int)result.GetOrDefault(SORT_ORDER_KEY, (object)1);
		if (!Enum.IsDefined(typeof(UnitSortOrder), SortOrder))
		{
			SortOrder = UnitSortOrder.DESC;
		}

		// SortBy is read after SortOrder, so the chain this setter builds already has the loaded
		// direction; an undefined stored number falls back to Get.
		SortBy = (UnitSortBy)(int)result.GetOrDefault(SORT_BY_KEY, (object)0);
		if (!Enum.IsDefined(typeof(UnitSortBy), SortBy))
		{
			SortBy = UnitSortBy.Get;
		}

		// The setters above marked the setting dirty, so the flag is reset to show it matches the
		// stored values.
		IsDirty = false;
	}

	public bool Save()
	{
		var data = new Dictionary<string, object>
		{
			{ SORT_BY_KEY, (int)sortBy },
			{ SORT_ORDER_KEY, (int)sortOrder }
		};

		// Stores both enums as ints under PrefsKey, the shape Load expects, then flushes the save
		// data; the method always returns true.
		Singleton<PrefsUtil>.Instance.SaveData.Set(PrefsKey, data);
		Singleton<PrefsUtil>.Instance.SaveData.Save();
		IsDirty = false;
		return true;
	}

	public string SortByLabel
	{
		get { return SORT_BY_LABEL_MAP[SortBy]; }
	}

	/// <summary>
	/// Built only by the SortBy and SortOrder setters, so Compare needs Load or one of those
	/// setters to have run first.
	/// </summary>
	private UnitComparer[] sortComparer;

	/// <summary>
	/// Each case puts the selected key first, in SortOrder's direction. Fixed-direction
	/// tie-breakers follow, drawn mostly from rarity descending, realm, attribute and type
	/// ascending, and evolution and level descending. Every case ends with the ascending master id.
	/// A sort field with no case gets an empty chain, which makes every pair compare as equal.
	/// </summary>
	private UnitComparer[] GenerateComparer()
	{
		switch (sortBy)
		{
			case UnitSortBy.Realm:
				return new UnitComparer[]
				{
					UnitComparer.Create(x => x.RealmId, SortOrder),
					UnitComparer.RarityDesc,
					UnitComparer.RealmAsc,
					UnitComparer.TypeAsc,
					UnitComparer.EvolutionDesc,
					UnitComparer.LevelDesc,
					UnitComparer.Default
				};
			case UnitSortBy.Get:
				return new UnitComparer[]
				{
					UnitComparer.Create(x => x.CreatedAt, SortOrder),
					UnitComparer.RarityDesc,
					UnitComparer.RealmAsc,
					UnitComparer.AttributeAsc,
					UnitComparer.TypeAsc,
					UnitComparer.EvolutionDesc,
					UnitComparer.LevelDesc,
					UnitComparer.Default
				};
			case UnitSortBy.Rare:
				return new UnitComparer[]
				{
					UnitComparer.Create(x => x.RarityId, SortOrder),
					UnitComparer.RealmAsc,
					UnitComparer.AttributeAsc,
					UnitComparer.TypeAsc,
					UnitComparer.EvolutionDesc,
					UnitComparer.LevelDesc,
					UnitComparer.Default
				};
			case UnitSortBy.Type:
				return new UnitComparer[]
				{
					UnitComparer.Create(x => (int)x.JobType, SortOrder),
					UnitComparer.RarityDesc,
					UnitComparer.RealmAsc,
					UnitComparer.AttributeAsc,
					UnitComparer.EvolutionDesc,
					UnitComparer.LevelDesc,
					UnitComparer.Default
				};
			case UnitSortBy.Attribute:
				return new UnitComparer[]
				{
					UnitComparer.Create(x => (int)x.Attr.Type, SortOrder),
					UnitComparer.RarityDesc,
					UnitComparer.RealmAsc,
					UnitComparer.TypeAsc,
					UnitComparer.EvolutionDesc,
					UnitComparer.LevelDesc,
					UnitComparer.Default
				};
			case UnitSortBy.Level:
				return new UnitComparer[]
				{
					UnitComparer.Create(x => x.Level, SortOrder),
					UnitComparer.RarityDesc,
					UnitComparer.RealmAsc,
					UnitComparer.AttributeAsc,
					UnitComparer.TypeAsc,
					UnitComparer.EvolutionDesc,
					UnitComparer.Default
				};
			case UnitSortBy.Evolution:
				return new UnitComparer[]
				{
					UnitComparer.Create(x => x.AwakeCount, SortOrder),
					UnitComparer.RarityDesc,
					UnitComparer.RealmAsc,
					UnitComparer.AttributeAsc,
					UnitComparer.TypeAsc,
					UnitComparer.LevelDesc,
					UnitComparer.Default
				};
			case UnitSortBy.Favolite:
				return new UnitComparer[]
				{
					UnitComparer.Create(x => (x.IsFavorite)? 1: 0, SortOrder),
					UnitComparer.RarityDesc,
					UnitComparer.RealmAsc,
					UnitComparer.AttributeAsc,
					UnitComparer.TypeAsc,
					UnitComparer.EvolutionDesc,
					UnitComparer.LevelDesc,
					UnitComparer.Default
				};
			case UnitSortBy.HP:
				return new UnitComparer[]
				{
					UnitComparer.Create(x => x.MyPageHp, SortOrder),
					UnitComparer.RarityDesc,
					UnitComparer.RealmAsc,
					UnitComparer.AttributeAsc,
					UnitComparer.TypeAsc,
					UnitComparer.EvolutionDesc,
					UnitComparer.LevelDesc,
					UnitComparer.Default
				};
			case UnitSortBy.Attack:
				return new UnitComparer[]
				{
					UnitComparer.Create(x => x.MyPageAttack, SortOrder),
					UnitComparer.RarityDesc,
					UnitComparer.RealmAsc,
					UnitComparer.AttributeAsc,
					UnitComparer.TypeAsc,
					UnitComparer.EvolutionDesc,
					UnitComparer.LevelDesc,
					UnitComparer.Default
				};
			case UnitSortBy.Speed:
				return new UnitComparer[]
				{
					UnitComparer.Create(x => x.MyPageSpeed, SortOrder),
					UnitComparer.RarityDesc,
					UnitComparer.RealmAsc,
					UnitComparer.AttributeAsc,
					UnitComparer.TypeAsc,
					UnitComparer.EvolutionDesc,
					UnitComparer.LevelDesc,
					UnitComparer.Default
				};
			case UnitSortBy.Name:
				return new UnitComparer[]
				{
					UnitComparer.Create(x => x.Master.Kana, SortOrder),
					UnitComparer.RarityDesc,
					UnitComparer.RealmAsc,
					UnitComparer.AttributeAsc,
					UnitComparer.TypeAsc,
					UnitComparer.EvolutionDesc,
					UnitComparer.LevelDesc,
					UnitComparer.Default
				};
			default:
				return new UnitComparer[] { };
		}
	}

	/// <summary>
	/// Returns the first nonzero result in chain order; if every comparer ties, or the chain is
	/// empty, the result is 0. Example: under Level DESC, two level-40 units tie on the first key,
	/// so rarity decides next.
	/// </summary>
	public override int Compare(Unit a, Unit b)
	{
		int result = 0;
		foreach (var comp in sortComparer)
		{
			result = comp.Compare(a, b);
			if (result != 0) break;
		}

		return result;
	}

	/// <summary>
	/// Same walk as Compare, but over a chain the caller supplies, so it needs no instance.
	/// </summary>
	public static int CompareStatic(Unit a, Unit b, UnitComparer[] compositeComparer)
	{
		int result = 0;
		foreach (var comp in compositeComparer)
		{
			result = comp.Compare(a, b);
			if (result != 0) break;
		}

		return result;
	}
	
	public override string GetLabel()
	{
		return SORT_BY_LABEL_MAP[SortBy];
	}

	/// <summary>
	/// Get, Attribute, Evolution and Favolite have no case here and map to SortByLabel.Default.
	/// </summary>
	public override UnitListPageBase.SortByLabel GetSortByLabel()
	{
		switch (SortBy)
		{
			case UnitSortBy.Realm:
				return UnitListPageBase.SortByLabel.Realm;
			case UnitSortBy.Rare:
				return UnitListPageBase.SortByLabel.Rarity;
			case UnitSortBy.Type:
				return UnitListPageBase.SortByLabel.Type;
			case UnitSortBy.Level:
				return UnitListPageBase.SortByLabel.Level;
			case UnitSortBy.HP:
				return UnitListPageBase.SortByLabel.Hp;
			case UnitSortBy.Attack:
				return UnitListPageBase.SortByLabel.Attack;
			case UnitSortBy.Speed:
				return UnitListPageBase.SortByLabel.Speed;
			case UnitSortBy.Name:
				return UnitListPageBase.SortByLabel.Name;
			default:
				return UnitListPageBase.SortByLabel.Default;
		}
	}
}
