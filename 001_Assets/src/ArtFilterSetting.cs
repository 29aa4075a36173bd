/*
 * Holds per-group boolean flags that decide which units pass the art filter, kept in two copies.
 * CurrentFilters is what IsFilteredUnit checks, and SettingFilters is the copy a UI edits. Load
 * copies current into setting to begin an edit, and Save copies setting back into current to
 * commit it; both clear the setting copy's dirty flag. A unit passes only if every group passes,
 * and a group with no flag set lets every unit through.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class ArtFilterSetting : UnitFilterSettingBase
{
    public class ArtFilterFlags
    {
        /// <summary>
        /// One bool array per ArtFilter group, each sized to the number of values in that group's
        /// enum.
        /// </summary>
        private bool[][] filters;
        
        public ArtFilterFlags()
        {
            if (filters != null)
            {
                return;
            }

            filters = new bool[ArtFilter.Count][];
            filters[ArtFilter.Rare] = new bool[GetEnumLength<ArtFilterByRare>()];
            filters[ArtFilter.Attribute] = new bool[GetEnumLength<ArtFilterByAttribute>()];
            filters[ArtFilter.Job] = new bool[GetEnumLength<ArtFilterByJob>()];
            filters[ArtFilter.BaseEffect] = new bool[GetEnumLength<ArtFilterByBaseEffect>()];

            // Starts with every flag off, so no group restricts anything; IsDirty is cleared
            // afterwards because ResetAllFilter sets it.
            ResetAllFilter(false);
            IsDirty = false;
        }
        
        public bool IsDirty { get; set; }

        /// <summary>
        /// Sets every flag in every group to the given value (true by default) and marks the flags
        /// as changed.
        /// </summary>
        public void ResetAllFilter(bool flag = true)
        {
            for (int filterLength = filters.Length, filter = 0; filter < filterLength; filter++)
            {
                for (int no = filters[filter].Length, i = 0; i < no; i++)
                {
                    filters[filter][i] = flag;
                }
            }
            IsDirty = true;
        }

        /// <summary>
        /// Both indexes are used unchecked, so a value outside the arrays throws
        /// IndexOutOfRangeException.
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
        /// Copies element by element into the destination's existing arrays, so both must have the
        /// same group sizes; the destination's IsDirty is left as it was.
        /// </summary>
        public void CopyTo(ArtFilterFlags destination)
        {
            for (int filterLength = filters.Length, filter = 0; filter < filterLength; filter++)
            {
                filters[filter].CopyTo(destination.filters[filter], 0);
            }
        }

        /// <summary>
        /// Groups are combined with AND: the first group that rejects the unit ends the check with
        /// false.
        /// </summary>
        public bool IsFilteredUnit(Unit unit)
        {
            for (int filterLength = filters.Length, filter = 0; filter < filterLength; filter++)
            {
                if (!CheckFiltered(unit, filter))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A block number outside the four groups rejects the unit.
        /// </summary>
        private bool CheckFiltered(Unit unit, int block)
        {
            switch (block) {
            case ArtFilter.Rare:
                return CheckFilteredRare(unit);
            case ArtFilter.Attribute:
                return CheckFilteredAttribute(unit);
            case ArtFilter.Job:
                return CheckFilteredJob(unit);
            case ArtFilter.BaseEffect:
                return CheckFilteredBaseEffect(unit);
            default:
                break;
            }
            return false;
        }

        private bool CheckFilteredRare(Unit unit)
        {
            var filter = filters[ArtFilter.Rare];
            if (!filter.Contains(true))
            {
                return true;
            }

            // Rarity ids are treated as 1-based against 0-based flags, e.g. RarityId 3 reads
            // filter[2]; a rarity beyond the array is rejected.
            var index = unit.RarityId - 1;
            if (filter.Length <= index)
            {
                return false;
            }
            return filter[index];
        }

        private bool CheckFilteredJob(Unit unit)
        {
            var filter = filters[ArtFilter.Job];
            if (!filter.Contains(true))
            {
                return true;
            }

            var index = (int)unit.JobType - 1;
            // A unit with JobType.None never passes once any job flag is on.
            if (unit.JobType == JobType.None)
            {
                return false;
            }
            else if (filter.Length <= index)
            {
                return false;
            }
            return filter[index];
        }

        private bool CheckFilteredAttribute(Unit unit)
        {
            var filter = filters[ArtFilter.Attribute];
            if (!filter.Contains(true))
            {
                return true;
            }

            // Same 1-based mapping as rarity, e.g. attribute type 2 reads filter[1].
            var index = (int)unit.Attr.Type - 1;
            if (filter.Length <= index)
            {
                return false;
            }
            return filter[index];
        }

        private bool CheckFilteredBaseEffect(Unit unit)
        {
            var filter = filters[ArtFilter.BaseEffect];
            if (!filter.Contains(true))
            {
                return true;
            }

            // Here TypeId indexes the flags with no offset, and the unit passes if any of its base
            // effects has its flag set; a unit with no effects fails once any flag is on.
            var count = unit.Master.BaseEffect.Effects.Count;
            for (var i = 0; i < count; i++)
            {
                var typeId = unit.Master.BaseEffect.Effects[i].TypeId;
                if (filter.Length > typeId && filter[typeId])
                {
                    return true;
                }
            }
            return false;
        }
    }

    public ArtFilterSetting()
    {
        CurrentFilters = new ArtFilterFlags();
        SettingFilters = new ArtFilterFlags();
    }

    /// <summary>
    /// Number of declared enum values, used to size each group's flag array.
    /// </summary>
    public static int GetEnumLength<T>() { return Enum.GetValues(typeof(T)).Length; }

    public ArtFilterFlags CurrentFilters { get; private set; }
    public ArtFilterFlags SettingFilters { get; private set; }
    
    public override bool IsFilteredUnit(Unit unit)
    {
        return CurrentFilters.IsFilteredUnit(unit);
    }

    /// <summary>
    /// Discards unsaved edits by overwriting the editing copy with the committed one.
    /// </summary>
    public override void Load()
    {
        CurrentFilters.CopyTo(SettingFilters);
        SettingFilters.IsDirty = false;
    }

    public void Save()
    {
        SettingFilters.CopyTo(CurrentFilters);
        SettingFilters.IsDirty = false;
    }
}
