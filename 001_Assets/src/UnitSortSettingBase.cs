/*
 * Defines what every sort setting must supply: unit ordering, loading, and labels.
 */
using UnityEngine;

public abstract class UnitSortSettingBase
{
	public abstract int Compare(Unit a, Unit b);

	public abstract void Load();

	public abstract string GetLabel();

	public abstract UnitListPageBase.SortByLabel GetSortByLabel();
}
