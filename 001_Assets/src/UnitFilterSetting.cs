/*
 * Keeps unit filter flags as one bool array per filter category, each sized by the length of that
 * category's enum, and tests units against them. Two flag sets exist: CurrentFilters, which
 * IsFilteredUnit applies, and SettingFilters, which the sort screen edits. Load copies the applied
 * flags into the editable set, and Save copies them back, so edits take effect only after Save. A
 * unit passes only when every category passes it. A category with no flag set lets every unit
 * through.
 */
using System;
using System.Collections.Generic;
using System.Linq;

// ユニットフィルター項目（フィルター用設定クラス）
public class UnitFilterSetting : UnitFilterSettingBase
{
	public class UnitFilterFlags
	{
		private bool[][] filters;

		public UnitFilterFlags()
		{
			if (filters != null)
			{
				// 初期化済み
				return;
			}

			filters = new bool[UnitFilter.Count][];
			filters[UnitFilter.Spec] = new bool[UnitFilterSetting.GetEnumLength<UnitFilterBySpec>()];
			filters[UnitFilter.Rare] = new bool[UnitFilterSetting.GetEnumLength<UnitFilterByRare>()];
			filters[UnitFilter.Attribute] = new bool[UnitFilterSetting.GetEnumLength<UnitFilterByAttribute>()];
			filters[UnitFilter.Realm] = new bool[UnitFilterSetting.GetEnumLength<UnitFilterByRealm>()];
			filters[UnitFilter.Job] = new bool[UnitFilterSetting.GetEnumLength<UnitFilterByJob>()];
			// ResetAllFilter marks the set dirty, so IsDirty is cleared after it and a new set
			// starts clean. Starting with all flags false means no category restricts anything.
			ResetAllFilter(false);
			IsDirty = false;
		}
		public bool IsDirty { get; set; }

		public void ResetAllFilter(bool flag = true)
		{
			for (int i = 0, size_i = filters.Length; i < size_i; i++)
			{
				for (int j = 0, size_j = filters[i].Length; j < size_j; j++)
				{
					filters[i][j] = flag;
				}
			}

			IsDirty = true;
		}

		/// <summary>
		/// filter is a UnitFilter constant and no is a slot in that category's enum; values out of
		/// range throw from the array access.
		/// </summary>
		public void ChangeFlag(int filter, int no, bool flag)
		{
			filters[filter][no] = flag;
			IsDirty = true;
		}

		public bool GetFlag(int filter, int no)
		{
			return filters[filter][no];
		}

		/// <summary>
		/// Copies flags only and leaves the destination's IsDirty as it was. Both sets come from
		/// the same constructor, so their arrays have matching lengths.
		/// </summary>
		public void CopyTo(UnitFilterFlags destination)
		{
			for (int i = 0, size_i = filters.Length; i < size_i; i++)
			{
				filters[i].CopyTo(destination.filters[i], 0);
			}
		}

		/// <summary>
		/// Stops at the first category that rejects the unit, so a unit passes only if all five
		/// checks return true.
		/// </summary>
		public bool IsFilteredUnit(Unit unit)
		{
			for (int index = 0, endLen = filters.Length; index < endLen; index++)
			{
				if (!CheckFiltered(unit, index))
				{
					return false;
				}
			}

			return true;
		}
	    private bool CheckFiltered(Unit unit, int block)
		{
	        switch (block)
			{
			case UnitFilter.Spec:
				return CheckFilteredSpec(unit);
			case UnitFilter.Rare:
				return CheckFilteredRare(unit);
			case UnitFilter.Attribute:
				return CheckFilteredAttribute(unit);
			case UnitFilter.Realm:
				return CheckFilteredRealm(unit);
			case UnitFilter.Job:
				return CheckFilteredJob(unit);
			}

			// A block number outside the UnitFilter constants rejects the unit.
			return false;
		}

		private bool CheckFilteredSpec(Unit unit)
		{
			var currentSetting = filters[UnitFilter.Spec];

			// When no spec flag is set, this category imposes no restriction; every check below
			// starts the same way.
			if (!currentSetting.Contains(true))
			{
				return true;
			}

			// Non-art units are checked against slot 0 and art units against the Art enum value's
			// slot.
			int index = 0;
			if (unit.IsArt)
			{
				index = (int)UnitFilterBySpec.Art;
			}
			
			if (currentSetting.Length <= index)
			{
				return false;
			}

			return currentSetting[index];
		}

		private bool CheckFilteredRare(Unit unit)
		{
			var currentSetting = filters[UnitFilter.Rare];

			if (!currentSetting.Contains(true))
			{
				return true;
			}

			// Ids start at 1, so RarityId 3 checks slot 2. An id past the end of the array rejects
			// the unit.
			int index = unit.RarityId - 1;
			if (currentSetting.Length <= index)
			{
				return false;
			}

			return currentSetting[index];
		}

		private bool CheckFilteredRealm(Unit unit)
		{
			var currentSetting = filters[UnitFilter.Realm];

			if (!currentSetting.Contains(true))
			{
				return true;
			}

			int index = unit.RealmId - 1;

			if (currentSetting.Length <= index)
			{
				return false;
			}

			return currentSetting[index];
		}

		private bool CheckFilteredJob(Unit unit)
		{
			var currentSetting = filters[UnitFilter.Job];

			if (!currentSetting.Contains(true))
			{
				return true;
			}

			// Once any job flag is set, a unit with no job never passes.
			if (unit.JobType == JobType.None)
			{
				return false;
			}

			int index = (int)unit.JobType - 1;

			if (currentSetting.Length <= index)
			{
				return false;
			}

			return currentSetting[index];
		}

		private bool CheckFilteredAttribute(Unit unit)
		{
			var currentSetting = filters[UnitFilter.Attribute];

			if (!currentSetting.Contains(true))
			{
				return true;
			}

			// Attribute types are offset by 1 the same way as the ids above.
			int index = (int)unit.Attr.Type - 1;

			if (currentSetting.Length <= index)
			{
				return false;
			}

			return currentSetting[index];
		}
	}

	public UnitFilterSetting()
	{
		CurrentFilters = new UnitFilterFlags();
		SettingFilters = new UnitFilterFlags();
	}

	public static int GetEnumLength<T>()
	{
		var enumArray = Enum.GetValues(typeof(T));// 渡された型のEnumの値一覧を配列で取得
		var enumLen = enumArray.Length;// 取得した配列の要素数
		return enumLen;
	}

	public UnitFilterFlags CurrentFilters { get; private set; }

	// ソート画面独自
	public UnitFilterFlags SettingFilters { get; private set; }

	public override bool IsFilteredUnit(Unit unit)
	{
		return CurrentFilters.IsFilteredUnit(unit);
	}

	/// <summary>
	/// Run before editing so SettingFilters starts from the applied flags; clearing IsDirty marks
	/// the copy as unchanged.
	/// </summary>
	public override void Load()
	{
		CurrentFilters.CopyTo(SettingFilters);
		SettingFilters.IsDirty = false;
	}

	/// <summary>
	/// Applies the edited flags. The dirty state of CurrentFilters is not changed here.
	/// </summary>
	public void Save()
	{
		SettingFilters.CopyTo(CurrentFilters);
		SettingFilters.IsDirty = false;
	}
}
