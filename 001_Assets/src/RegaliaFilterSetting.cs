/*
 * Keeps regalia list filters as two flag tables: CurrentFilters, which is applied, and
 * SettingFilters, which is being edited. Load copies current into setting and Save copies setting
 * back. Each table has one bool row per RegaliaFilter category, sized by the number of values in
 * that category's enum. A regalia passes only when every category passes, and a category with no
 * flag set passes every regalia.
 */
using System.Collections.Generic;
using System;
using System.Linq;

public class RegaliaFilterSetting
{
	public class RegaliaFilterFlags
	{
		/// <summary>
		/// Indexed as filters[category][option]; every row has a fixed length set in the
		/// constructor.
		/// </summary>
		bool[][] filters;

		public bool IsDirty { get; set; }

		public RegaliaFilterFlags()
		{
			if ( filters != null )
				return  ;

			filters     = new bool[RegaliaFilter.Count][];
			filters[ RegaliaFilter.Type            ] = new bool[ RegaliaFilterSetting.GetEnumLength<RegaliaFilterByType         >() ];
			filters[ RegaliaFilter.Rank            ] = new bool[ RegaliaFilterSetting.GetEnumLength<RegaliaFilterByRank         >() ];
			filters[ RegaliaFilter.Rare            ] = new bool[ RegaliaFilterSetting.GetEnumLength<RegaliaFilterByRare         >() ];
			filters[ RegaliaFilter.EquipRealm      ] = new bool[ RegaliaFilterSetting.GetEnumLength<RegaliaFilterByEquipRealm   >() ];
			filters[ RegaliaFilter.EquipJob        ] = new bool[ RegaliaFilterSetting.GetEnumLength<RegaliaFilterByEquipJob     >() ];
			filters[ RegaliaFilter.EquipAttribute  ] = new bool[ RegaliaFilterSetting.GetEnumLength<RegaliaFilterByEquipAttribute>() ];
			filters[ RegaliaFilter.Composite       ] = new bool[ RegaliaFilterSetting.GetEnumLength<RegaliaFilterByComposite    >() ];
			filters[ RegaliaFilter.Evolution       ] = new bool[ RegaliaFilterSetting.GetEnumLength<RegaliaFilterByEvolution    >() ];
			// Clearing marks the table dirty, so the flag is reset on the next line to leave a
			// fresh table clean.
			ResetAllFilter(false);

			IsDirty = false;
		}

		/// <summary>
		/// With the default argument this turns every option on, and it always marks the table
		/// dirty.
		/// </summary>
		public void ResetAllFilter( bool flag = true )
		{
			for ( int i = 0, count = filters.Length; i < count; i++ )
			{
				for ( int j = 0, jCount = filters[ i ].Length; j < jCount; j++ )
				{
					filters[ i ][ j ] = flag;
				}
			}

			IsDirty = true;
		}

		/// <summary>
		/// Indices are not checked; an out-of-range category or option throws
		/// IndexOutOfRangeException.
		/// </summary>
		public void ChangeFlag( int filter, int no, bool flag )
		{
			filters[ filter ][ no ] = flag;

			IsDirty = true;
		}

		public bool GetFlag( int filter, int no )
		{
			return filters[ filter ][ no ];
		}

		/// <summary>
		/// Copies row by row into the destination's existing arrays, which have the same lengths
		/// because both tables come from this constructor; IsDirty is left untouched on both sides.
		/// </summary>
		public void CopyTo( RegaliaFilterFlags destination )
		{
			for ( int i = 0, count = filters.Length; i < count; i++ )
			{
				filters[ i ].CopyTo( destination.filters[ i ], 0 );
			}
		}

		/// <summary>
		/// Logical AND over the categories: the first failing category ends the check.
		/// </summary>
		public bool IsFilteredRegalia( Regalia regalia )
		{
			for ( int i = 0, count = filters.Length; i < count; i++ )
			{
				if ( !CheckFiltered( regalia, i ) )
					return false;
			}
			return true;
		}

		bool CheckFiltered( Regalia regalia, int block )
		{
			switch ( block )
			{
			case RegaliaFilter.Type            : return CheckFilteredType          ( regalia );
			case RegaliaFilter.Rank            : return CheckFilteredRank          ( regalia );
			case RegaliaFilter.Rare            : return CheckFilteredRare          ( regalia );
			case RegaliaFilter.EquipRealm      : return CheckFilteredEquipRealm    ( regalia );
			case RegaliaFilter.EquipJob        : return CheckFilteredEquipJob      ( regalia );
			case RegaliaFilter.EquipAttribute  : return CheckFilteredEquipAttribute( regalia );
			case RegaliaFilter.Composite       : return CheckFilteredComposite     ( regalia );
			case RegaliaFilter.Evolution       : return CheckFilteredEvolution     ( regalia );
			default:
				break;
			}

			// An unknown category index fails the regalia.
			return false;
		}

		private bool CheckFilteredType( Regalia regalia )
		{
			int cacheIndex = RegaliaFilter.Type;
			var filter = filters[ cacheIndex ];

			if ( !filter.Contains( true ) )
				return true;

			// Type ids start at 1, so TypeId 3 maps to option 2; an id past the row fails the
			// regalia.
			var index = regalia.Master.TypeId - 1;

			if ( filter.Length <= index )
				return false;

			return filter[ index ];
		}
		private bool CheckFilteredRank( Regalia regalia )
		{
			int cacheIndex = RegaliaFilter.Rank;
			var filter = filters[ cacheIndex ];
			if ( !filter.Contains( true ) )
				return true;

			var index = regalia.QualityId - 1;

			if ( filter.Length <= index )
				return false;

			return filter[ index ];
		}
		private bool CheckFilteredRare( Regalia regalia )
		{
			int cacheIndex = RegaliaFilter.Rare;
			var filter = filters[ cacheIndex ];
			if ( !filter.Contains( true ) )
				return true;

			var index = regalia.RarityId - 1;

			if ( filter.Length <= index )
				return false;

			return filter[ index ];
		}
		private bool CheckFilteredEquipRealm( Regalia regalia )
		{
			return CheckFilteredEquipCore(regalia, RegaliaFilter.EquipRealm, UnitRestrictionType.Realm, 0);
		}
		private bool CheckFilteredEquipJob( Regalia regalia )
		{
			return CheckFilteredEquipCore(regalia, RegaliaFilter.EquipJob, UnitRestrictionType.JobType, 0);
		}
		private bool CheckFilteredEquipAttribute( Regalia regalia )
		{
			return CheckFilteredEquipCore(regalia, RegaliaFilter.EquipAttribute, UnitRestrictionType.Attribute, 0);
		}

		/// <summary>
		/// Restriction values index the row directly, and option noneNo stands for "no restriction
		/// of this kind". The regalia passes if any of its values for this restriction type has its
		/// flag on; e.g. job values {2, 4} pass when option 2 or option 4 is on.
		/// </summary>
		private bool CheckFilteredEquipCore(Regalia regalia, int filterType, UnitRestrictionType restrictionType, int noneNo)
		{
			int cacheIndex = filterType;
			var filter = filters[ cacheIndex ];
			if ( !filter.Contains( true ) )
				return true;

			var hasSetting = false;
			var restrictions = regalia.Master.Restrictions;
			if ( restrictions != null )
			{
				foreach ( var restriction in restrictions )
				{
					if ( restriction.Type == restrictionType )
					{
						foreach ( var value in restriction.Values )
						{
							// Values outside the row are skipped rather than failing the regalia.
							if ( value >= filter.Length )
								continue;

							// Flagで指定されている、かつこの伝承で装備できる
							if ( filter[ value ] )
							{
								return true;
							}
						}

						hasSetting = true;
					}
				}
			}

			// 伝承に装備条件が指定されているなら、全部OFFだと消えて欲しい
			if ( hasSetting )
				return false;

			// 条件が全部ないのがそもそもNULLなら、NULL選択肢に対するフラグを見る
			return filter[ noneNo ];
		}

		private bool CheckFilteredComposite( Regalia regalia )
		{
			int cacheIndex = RegaliaFilter.Composite;
			var filter = filters[ cacheIndex ];
			if ( !filter.Contains( true ) )
				return true;

			// Option 0 selects regalia below max level and option 1 selects regalia at max level.
			if ( !regalia.IsMaxLevel )
			{
				if ( filter[ 0 ] ) return true;
			}
			else
			{
				if ( filter[ 1 ] ) return true;
			}

			return false;
		}
		private bool CheckFilteredEvolution( Regalia regalia )
		{
			int cacheIndex = RegaliaFilter.Evolution;
			var filter = filters[ cacheIndex ];
			if ( !filter.Contains( true ) )
				return true;

			// Option 0 selects regalia whose evolution can be simulated and option 1 selects the
			// rest.
			if ( regalia.CanEvolutionSimulate )
			{
				if ( filter[ 0 ] ) return true;
			}
			else
			{
				if ( filter[ 1 ] ) return true;
			}

			return false;
		}

	}

	public RegaliaFilterSetting()
	{
		CurrentFilters = new RegaliaFilterFlags();
		SettingFilters = new RegaliaFilterFlags();
	}

	/// <summary>
	/// Counts the enum's declared values; this sets each row length.
	/// </summary>
	public static int GetEnumLength<T>()
	{
		return System.Enum.GetValues( typeof( T ) ).Length;
	}

	public RegaliaFilterFlags CurrentFilters { get; private set; }
	public RegaliaFilterFlags SettingFilters { get; private set; }

	/// <summary>
	/// Throws away unsaved edits by reloading the applied filters.
	/// </summary>
	public void Load()
	{
		CurrentFilters.CopyTo( SettingFilters );
		SettingFilters.IsDirty = false;
	}

	/// <summary>
	/// Applies the edited filters; CurrentFilters.IsDirty is not changed here.
	/// </summary>
	public void Save()
	{
		SettingFilters.CopyTo( CurrentFilters );
		SettingFilters.IsDirty = false;
	}
}
