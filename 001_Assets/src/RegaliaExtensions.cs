/*
 * Builds display text for regalia and checks equipped lists for conflicts. TitleLabel puts name
 * and level together with color markup of the form [code]text[-] and adds the quality name in
 * front. IsConflict scans equipped slots for any regalia of the same series as a candidate.
 */
using UnityEngine;
using System.Collections.Generic;

public static class RegaliaExtensions
{
    static readonly string LEVEL_MAX_COLOR = "FFC850";
    static readonly string DISABLE_EVOLUTION_COLOR = "FA9696";
    static readonly string ENABLE_EVOLUTION_COLOR = "46FDA6";

    /// <summary>
    /// With the flag set, only the Lv. part is colored, and the color depends on whether the level
    /// is at max. Without it, a max-level title is colored whole and any other title stays plain,
    /// e.g. "Sword Lv.5".
    /// </summary>
    public static string TitleLabel(this Regalia source, bool _checkDisableEvolution = false)
    {
        string title;
        if (source.IsMaxLevel)
        {
            if (_checkDisableEvolution)
            {
                title = string.Format("{0} [{1}]Lv.{2}[-]", source.Name, ENABLE_EVOLUTION_COLOR, source.Level);
            }
            else title = string.Format("[{0}]{1} Lv.{2}[-]", LEVEL_MAX_COLOR, source.Name, source.Level);
        }
        else if (_checkDisableEvolution)
        {
            title = string.Format("{0} [{1}]Lv.{2}[-]", source.Name, DISABLE_EVOLUTION_COLOR, source.Level);
        }
        else title = string.Format("{0} Lv.{1}", source.Name, source.Level);

        if (source.QualityType != null)
        {
            title = string.Format("[{0}][{1}][-] ", source.QualityType.ColorCode, source.QualityType.Name) + title;
        }

        return title;
    }

    public static string EvolutionCountLabel(this Regalia source)
    {
        return RegaliaUtil.EvolutionCountLabel(source.EvolutionCount);
    }

    /// <summary>
    ///     装備済みのレリックとコンフリクトする入力リストのレリックがあるかどうか
    /// </summary>
    /// <returns>The conflict.</returns>
    /// <param name="source">List of Regalia</param>
    public static bool IsConflict(this IList<Regalia> source, int selectedIndex, Regalia regalia)
    {
        // Null slots and the slot being replaced at selectedIndex are skipped, so putting a
        // regalia back into its own slot is not a conflict.
        for (int i = 0; i < source.Count; i++)
        {
            Regalia r = source[i];
            if (r == null) { continue; }
            if (i == selectedIndex) { continue; }
            if (r.IsSeries(regalia)) { return true; }
        }

        return false;
    }
    public static bool IsConflict(this IList<Regalia> source, Regalia regalia)
    {
        // No slot has index -1, so every non-null slot is checked.
        return source.IsConflict(-1, regalia);
    }
}
