/*
 * Holds one regalia's master data, copied from a server response by the constructor and again by
 * each UpdateFromResponse call. Experience entries are parsed into an int map. Restrictions and
 * the evolution map are rebuilt by helpers that leave null when the response has none. IsEquipable
 * and EvolutionRegalia read that state: the first checks a unit against the restrictions, and the
 * second resolves the evolved form through the user service's master map.
 */
using System.Collections.Generic;
using System.Linq;
using API;
#pragma warning disable 0168 // warning CS0168: The variable 'e' is declared but never used

public class RegaliaMasterData
{
    public RegaliaMasterData(RegaliaMasterDataResponse response)
    {
        UpdateFromResponse(response);
    }

    //==========================================
    // -- properties --
    //==========================================
    // id
    public int Id { get; private set; }

    // 名前
    public string Name { get; private set; }

    // 説明
    public string Description { get; private set; }

    // レアリティ
    public int RarityId { get; private set; }

    // タイプ
    public int TypeId { get; private set; }

    // シリーズ
    public int SeriesId { get; private set; }

    // レベル上限
    public int MaxLevel { get; private set; }

    // 装備制限
    public UnitRestriction[] Restrictions { get; private set; }

    // 進化マップ
    public RegaliaEvolutionMap EvolutionMap { get; private set; }

    // 経験値マップ
    public Dictionary<int, int> ExpMap { get; private set; }

    // 効果
    public RegaliaEffectMasterDataResponse[] MainEffects { get; private set; }

    //==========================================
    // -- functions --
    //==========================================
    public void UpdateFromResponse(RegaliaMasterDataResponse response)
    {
        Id = response.Id;
        Name = response.Name;
        Description = response.Description;
        RarityId = response.RarityId;
        TypeId = response.TypeId;
        SeriesId = response.SeriesId;
        MaxLevel = response.MaxLevel;

        MainEffects = response.MainEffects.ToArray();

        // レベル
        ExpMap = new Dictionary<int, int>();
        foreach (var pair in response.ExpMap)
        {
            // The value goes through ToString first, so any value whose text is an integer is
            // accepted.
            ExpMap.Add(int.Parse(pair.Key), int.Parse(pair.Value.ToString()));
        }

        // 装備制限
        UpdateRestrictions(response.Restrictions);

        // 進化マップ
        UpdateEvolutionMap(response);
    }

    // 装備制限更新
    public void UpdateRestrictions(List<UnitRestrictionResponse> responses)
    {
        if (responses != null)
        {
            Restrictions = responses.Select(response => new UnitRestriction(response)).ToArray();
        }
        else
        {
            // Null, not an empty array, marks no restrictions, and IsEquipable then skips the
            // check.
            Restrictions = null;
        }
    }

    // 進化マップ更新
    public void UpdateEvolutionMap(RegaliaMasterDataResponse response)
    {
        if (response.EvolutionMap != null)
        {
            EvolutionMap = new RegaliaEvolutionMap(response.EvolutionMap);
        }
        else
        {
            EvolutionMap = null;
        }
    }

    // 装備可能
    public bool IsEquipable(Unit unit)
    {
        // A unit that is not human is rejected before any restriction is looked at.
        if (!unit.IsHuman)
        {
            return false;
        }

        if (Restrictions != null)
        {
            // Every restriction must pass, and the first failure ends the loop.
            foreach (var restriction in Restrictions)
            {
                if (!restriction.IsValid(unit))
                {
                    return false;
                }
            }
        }

        return true;
    }

    // レリックストア
    public UserService RegaliaStore
    {
        get
        {
            return SingletonMonoBehaviour<UserService>.Instance;
        }
    }

    public RegaliaMasterData EvolutionRegalia
    {
        get
        {
            // Null means no evolution; otherwise the id is looked up in the master map held by
            // UserService.
            if (EvolutionMap == null)
            {
                return null;
            }
            return RegaliaStore.RegaliaMasterMap[EvolutionMap.EvolutionRegaliaId];
        }
    }
}
