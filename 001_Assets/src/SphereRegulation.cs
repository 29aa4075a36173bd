/*
 * Holds sphere limits and maps a chain count to a cost that starts at 15 and rises by 5 per step,
 * for counts clamped to 0 through 5.
 */
using UnityEngine;
using System.Collections.Generic;

public static class SphereRegulation
{
    public static readonly int SPHERE_COUNT_MAX = 3;
    public static readonly Dictionary<int, int> CHAIN_COUNT_COST_MAP = new Dictionary<int, int>()
    {
        { 0, 15 }, { 1, 20 }, { 2, 25 }, { 3, 30 }, { 4, 35 }, { 5, 40 },
    };

    public static int GetChainCost(int chainCount)
    {
        // Clamping keeps the lookup in range; for example, 7 chains cost 40 and -1 costs 15.
        var clampChainCount = Mathf.Clamp(chainCount, 0, 5);
        var cost = CHAIN_COUNT_COST_MAP[clampChainCount];
        return cost;
    }
}
