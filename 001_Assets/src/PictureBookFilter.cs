/*
 * Keeps per-category on/off flags for filtering album entries, with a committed set
 * (CurrentFilters) and an editable working set (SettingFilters). Load copies the committed flags
 * into the working set, and Save copies them back. IsFilteredUnit keeps an entry only when each of
 * the five blocks passes it, and IsFilteredEnemy checks the attribute block alone. A block with no
 * flag raised passes every entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class PictureBookFilter
{
	// filter block
	public const int Spec = 0;
	public const int Rare = 1;
	public const int Attribute = 2;
	public const int Realm = 3;
	public const int Job = 4;

	/// <summary>
	/// Must equal the number of block indices above, because the constructor allocates this many
	/// rows and every loop runs over filters.Length.
	/// </summary>
	public const int Count = 5;
}

public class PictureBookFilterSetting
{
	public PictureBookFilterSetting()
	{
		CurrentFilters = new PictureBookFilterFlags();
		SettingFilters = new PictureBookFilterFlags();
	}

	public PictureBookFilterFlags CurrentFilters { get; private set; }
	public PictureBookFilterFlags SettingFilters { get; private set; }

	public static int GetEnumLength<T>()
	{
		return Enum.GetValues(typeof(T)).Length;
	}

	public void Load()
	{
		// Clearing IsDirty after copying means a freshly loaded working set reports no unsaved
		// edits.
		CurrentFilters.CopyTo(SettingFilters);
		SettingFilters.IsDirty = false;
	}

	public void Save()
	{
		SettingFilters.CopyTo(CurrentFilters);
		SettingFilters.IsDirty = false;
	}

	public class PictureBookFilterFlags
	{
		private bool[][] filters;

		public PictureBookFilterFlags()
		{
			if (filters == null)
			{
				filters = new bool[PictureBookFilter.Count][];
				// Each row has one slot per value of its enum, so adding an enum value widens that
				// block's row.
				filters[PictureBookFilter.Spec] = new bool[PictureBookFilterSetting.GetEnumLength<PictureBookFilterBySpec>()];
				filters[PictureBookFilter.Rare] = new bool[PictureBookFilterSetting.GetEnumLength<PictureBookFilterByRare>()];
				filters[PictureBookFilter.Attribute] = new bool[PictureBookFilterSetting.GetEnumLength<PictureBookFilterByAttribute>()];
				filters[PictureBookFilter.Realm] = new bool[PictureBookFilterSetting.GetEnumLength<PictureBookFilterByRealm>()];
				filters[PictureBookFilter.Job] = new bool[PictureBookFilterSetting.GetEnumLength<PictureBookFilterByJob>()];
				// ResetAllFilter raises IsDirty, so it is cleared again below to leave a new
				// instance clean.
				ResetAllFilter(false);
			}
			IsDirty = false;
		}

		public bool IsDirty { get; set; }

		public void ResetAllFilter(bool flag = true)
		{
			for (int blockNo = 0, blockNoMax = filters.Length; blockNo < blockNoMax; blockNo++)
			{
				for (int filterNo = 0, filterCountMax = filters[blockNo].Length; filterNo < filterCountMax; filterNo++)
				{
					filters[blockNo][filterNo] = flag;
				}
			}
			IsDirty = true;
		}

		public void ChangeFlag(int filter, int no, bool flag)
		{
			filters[filter][no] = flag;
			IsDirty = true;
		}

		public bool GetFlag(int filter, int no)
		{
			return filters[filter][no];
		}

		public void CopyTo(PictureBookFilterFlags destination)
		{
			for (int blockNo = 0, blockNoMax = filters.Length; blockNo < blockNoMax; blockNo++)
			{
				// Both sides are built by the same constructor, so the rows match in length and
				// are copied slot for slot.
				filters[blockNo].CopyTo(destination.filters[blockNo], 0);
			}
		}

		/// <summary>
		/// Acts as an AND across blocks: the first block that rejects the entry returns false.
		/// </summary>
		public bool IsFilteredUnit(Album.AlbumContent unit)
		{
			for (int blockNo = 0, blockNoMax = filters.Length; blockNo < blockNoMax; blockNo++)
			{
				if (!CheckFiltered(unit, blockNo))
				{
					return false;
				}
			}
			return true;
		}

		public bool IsFilteredEnemy(Album.AlbumContent unit)
		{
			return CheckFiltered(unit, PictureBookFilter.Attribute);
		}

		bool CheckFiltered(Album.AlbumContent unit, int block)
		{
			switch (block)
			{
			case PictureBookFilter.Spec:
				return CheckFilteredSpec(unit);
			case PictureBookFilter.Rare:
				return CheckFilteredRare(unit);
			case PictureBookFilter.Attribute:
				return CheckFilteredAttribute(unit);
			case PictureBookFilter.Realm:
				return CheckFilteredRealm(unit);
			case PictureBookFilter.Job:
				return CheckFilteredJob(unit);
			// An unknown block index rejects the entry.
			default:
				return false;
			}
		}

		bool CheckFilteredSpec(Album.AlbumContent unit)
		{
			// ばFlagが立っていない場合は除外しない
			var filter = filters[PictureBookFilter.Spec];
			// If no flag in this block is set, the block applies no restriction.
			if (!filter.Contains(true))
			{
				return true;
			}

			int id;
			switch (unit.FilterData.SpeciesId)
			{
			// SpeciesId 1 maps to slot 0 and SpeciesId 2 to slot 1. Any other species is rejected
			// once any species flag is set.
			case 1: id = 0;	break;
			case 2: id = 1;	break;
			default: return false;
			}
			return filter[id];
		}

		bool CheckFilteredRare(Album.AlbumContent unit)
		{
			// ばFlagが立っていない場合は除外しない
			var filter = filters[PictureBookFilter.Rare];
			if (!filter.Contains(true))
			{
				return true;
			}

			// Ids are 1-based, so RarityId 3 reads slot 2. An id past the end of the row is
			// rejected.
			var id = unit.FilterData.RarityId - 1;
			if (filter.Length <= id)
			{
				return false;
			}
			return filter[id];
		}

		bool CheckFilteredAttribute(Album.AlbumContent unit)
		{
			// ばFlagが立っていない場合は除外しない
			var filter = filters[PictureBookFilter.Attribute];
			if (!filter.Contains(true))
			{
				return true;
			}

			// Finds the attribute record by id and uses its Type value minus one as the slot.
			var id = (int)Unit.Attribute.Find(unit.FilterData.AttributeId).Type - 1;
			if (filter.Length <= id)
			{
				return false;
			}
			return filter[id];
		}

		bool CheckFilteredRealm(Album.AlbumContent unit)
		{
			// ばFlagが立っていない場合は除外しない
			var filter = filters[PictureBookFilter.Realm];
			if (!filter.Contains(true))
			{
				return true;
			}

			var id = unit.FilterData.RealmId - 1;
			if (filter.Length <= id)
			{
				return false;
			}
			return filter[id];
		}

		bool CheckFilteredJob(Album.AlbumContent unit)
		{
			// ばFlagが立っていない場合は除外しない
			var filter = filters[PictureBookFilter.Job];
			if (!filter.Contains(true))
			{
				return true;
			}

			// The job block is indexed by TypeId, using the same 1-based mapping.
			var id = unit.FilterData.TypeId - 1;
			if (filter.Length <= id)
			{
				return false;
			}
			return filter[id];
		}
	}
}
