/*
 * Holds battle rules read from a server response: a damage correction rate, damage cut rates and
 * thresholds per guard result, and an overkill cap, all kept in anti-cheat obscured types. The
 * guard getters fall back to 0 for results missing from the maps.
 */
using System.Collections.Generic;
using API;
using System;
using System.Linq;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class BattleRegulation
{
    public ObscuredFloat DamageCorrectRate;
    public Dictionary<GuardResult, ObscuredFloat> GuardDamageCutRateMap;
    public Dictionary<GuardResult, ObscuredFloat> GuardThresholdMap;
    public ObscuredInt maxOverKillCount;

    static Func<KeyValuePair<string, object>, GuardResult> guardDamageCutRateKeySelector;
    static Func<KeyValuePair<string, object>, ObscuredFloat> guardDamageCutRateValueSelector;
    static Func<KeyValuePair<string, object>, GuardResult> guardThresholdKeySelector;
    static Func<KeyValuePair<string, object>, ObscuredFloat> guardThresholdValueSelector;

    public BattleRegulation(Battle battle, BattleRegulationResponse response)
    {
        DamageCorrectRate = new ObscuredFloat(response.DamageCorrectRate);
        // Keys are numeric strings cast to GuardResult and values must be boxed floats; a
        // non-numeric key throws during construction.
        GuardDamageCutRateMap = ((Dictionary<string, object>)response.GuardDamageCutRateMap).ToDictionary(kvp => (GuardResult)int.Parse(kvp.Key), kvp => new ObscuredFloat((float)kvp.Value));
        GuardThresholdMap = ((Dictionary<string, object>)response.GuardThresholdMap).ToDictionary(kvp => (GuardResult)int.Parse(kvp.Key), kvp => new ObscuredFloat((float)kvp.Value));
        maxOverKillCount = (ObscuredInt)response.MaxOverKillCount;
    }

    /// <summary>
    /// Returns 0 when the response had no entry for this guard result.
    /// </summary>
    public float GetGuardDamageCutRate(GuardResult result)
    {
        if (GuardDamageCutRateMap.ContainsKey(result))
        {
            return (float)GuardDamageCutRateMap[result];
        }

        return 0.0f;
    }

    public float GetGuardThreshold(GuardResult result)
    {
        if (GuardThresholdMap.ContainsKey(result))
        {
            return (float)GuardThresholdMap[result];
        }

        return 0.0f;
    }

    /// <summary>
    /// Fixed per side: 0.22 for heroes, 0.2 for every other unit.
    /// </summary>
    public float GetDamageCoefficient(BattleUnit unit)
    {
        if (unit.IsHero)
        {
            return (22.0f / 100.0f);
        }
        else
        {
            return (20.0f / 100.0f);
        }
    }

    /// <summary>
    /// A cap of 0 allows overkill without limit; with a cap of 3, counts 0 to 2 pass and 3 fails.
    /// </summary>
    public bool CanOverKill(int overKillCount)
    {
        if (maxOverKillCount == 0)
        {
            return true;
        }

        return overKillCount < maxOverKillCount;
    }
}
