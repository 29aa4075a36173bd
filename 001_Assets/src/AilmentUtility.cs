/*
 * Extension helpers that find, filter and merge ailments in a list by series. Merge decides for
 * each incoming ailment whether it cancels an inverse-series entry, stacks, or overrides. It uses
 * a shared scratch list, which it empties before returning.
 */
using System.Collections.Generic;

public static class AilmentUtility
{
	private static List<Ailment> _tempAilments = new List<Ailment>();

	public static Ailment Find(this IList<Ailment> source, AilmentSeries series)
	{
		foreach (Ailment ailment in source)
		{
			if (ailment.Series == series)
			{
				return ailment;
			}
		}
		return null;
	}

	public static IEnumerable<Ailment> WhereBySeries(this IEnumerable<Ailment> source, AilmentSeries series)
	{
		foreach (Ailment ailment in source)
		{
			if (ailment.Series == series)
			{
				yield return ailment;
			}
		}
	}

	public static void Merge(this IList<Ailment> source, Ailment ailment)
	{
		_tempAilments.Clear();
		if (ailment.IsOverlap || ailment.IsOverlapInfinite)
		{
			if (ailment.InverseSeries != 0)
			{
				_tempAilments.AddRange(source.WhereBySeries(ailment.InverseSeries));
			}
			// Any inverse-series match cancels: only the first one listed is removed, and the
			// incoming ailment is not added.
			if (_tempAilments.IsPresent())
			{
				source.Remove(_tempAilments[0]);
			}
			else if (ailment.IsOverlapInfinite)
			{
				Ailment ailment2 = source.Find(ailment.Series);
				if (ailment2 == null)
				{
					source.Add(ailment);
				}
				else
				{
					ailment2.MergeOverlapAdditive(ailment);
				}
			}
			else
			{
				_tempAilments.AddRange(source.WhereBySeries(ailment.Series));
				// With a cap of 3 and three same-series entries, the first one listed is removed
				// before the add, so the count stays at 3.
				if (_tempAilments.Count >= Ailment.OVERLAP_LIMIT_COUNT)
				{
					source.Remove(_tempAilments[0]);
				}
				source.Add(ailment);
			}
		}
		else
		{
			Ailment ailment3 = source.Find(ailment.Series);
			if (ailment3 == null)
			{
				source.Add(ailment);
			}
			else
			{
				ailment3.MergeOverride(ailment);
			}
		}
		_tempAilments.Clear();
	}
}
