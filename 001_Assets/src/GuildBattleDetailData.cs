/*
 * Builds the detail view's state from a battle detail response: a list of art entries, a cache of
 * user units keyed by id, a cache of unit master data keyed by id, and a party. Prepare must run
 * first to create the collections. UpdateFromResponse rebuilds Arts from scratch, then adds units
 * to the caches and builds the party by looking members up in UnitMap. Both caches only grow: an
 * id that is already present keeps its first entry and is never overwritten.
 */
using System.Collections.Generic;

public class GuildBattleDetailData
{
    public List<GuildBattleDetailArtData> Arts { get; private set; }

    public Dictionary<string, Unit> UnitMap { get; private set; }

    public Dictionary<int, UnitMasterData> UnitMasterMap { get; private set; }

    public Party Party { get; private set; }

    public void Prepare()
    {
        Arts = new List<GuildBattleDetailArtData>();
        UnitMap = new Dictionary<string, Unit>();
        UnitMasterMap = new Dictionary<int, UnitMasterData>();
    }

    public void UpdateFromResponse(API.BattleDetailInformationsResponse response)
    {
        UpdateArts(response.Arts);
        UpdateParty(response.Party, response.Units);
    }

    void UpdateArts(List<API.BattleDetailArtsResponse> responses)
    {
        Arts.Clear();
        for (int i = 0; i < responses.Count; ++i)
        {
            var response = responses[i];
            var artData = new GuildBattleDetailArtData();
            artData.Prepare();
            artData.UpdateFromResponse(response);
            Arts.Add(artData);
        }
    }

    void UpdateParty(API.PartyResponse party, List<API.UserUnitResponse> units)
    {
        // Units must be added before the party is built, because the party lookups read UnitMap.
        AddUnitsFromResponses(units);
        Party = CreatePartyFromResponse(party);
    }

    public GuildBattleDetailArtData GetArtDetail(GuildBattle.AreaType areaType)
    {
        var ind = (int)areaType;
        // Area types are read as 1-based, so an area whose value is 1 reads Arts[0]. A value below
        // 1 or above Arts.Count throws.
        return Arts[ind - 1];
    }

    Party CreatePartyFromResponse(API.PartyResponse partyResponse)
    {
        Party party = new Party();

        var units = UnitMap;
        // The leader id must already be in UnitMap, or the indexer throws. Member ids that are
        // missing are skipped instead.
        party.AddLeader(units[partyResponse.LeaderId]);
        foreach (string memberId in partyResponse.MemberIds)
        {
            // The dummy id maps to a shared placeholder unit, not to an entry in the map.
            if (memberId.Equals(DummyUnit.ID))
            {
                party.Add(DummyUnit.SharedUnit);
            }
            else if (units.ContainsKey(memberId))
            {
                party.Add(units[memberId]);
            }
        }

        return party;
    }

    public List<Unit> AddUnitsFromResponses(List<API.UserUnitResponse> responses)
    {
        var retList = new List<Unit>(responses.Count);
        foreach (var unit in responses)
        {
            // Ids that are already cached are skipped, so the returned list holds only the units
            // created by this call.
            if (UnitMap.ContainsKey(unit.Id))
            {
                continue;
            }

            var data = AddUnitFromResponse(unit);
            retList.Add(data);
        }

        return retList;
    }

    Unit AddUnitFromResponse(API.UserUnitResponse response)
    {
        var hero = Hero.Create(response);
        UnitMap.Add(response.Id, hero);
        // The unit's own master and each evolution target's master are cached. When ids repeat,
        // the first entry stored stays.
        UpdateUnitMasterData(response.Master);

        foreach (var evoMaster in response.EvolutionMaps)
        {
            UpdateUnitMasterData(evoMaster.EvolutionUnit);
        }

        return hero;
    }

    public UnitMasterData UpdateUnitMasterData(API.UnitMasterDataResponse response)
    {
        if (!UnitMasterMap.ContainsKey(response.Id))
        {
            UnitMasterMap.Add(response.Id, UnitMasterData.CreateHero(response));
        }

        return UnitMasterMap[response.Id];
    }
}
