/*
 * Holds one guild's side of the battle information: name, rank, rate and one area entry for each
 * area. Prepare must run first. It builds AREA_MAX entries for area types 1 through AREA_MAX, each
 * flagged as ally or enemy. UpdateFromResponse then feeds bases 1 to 3 into areas A, B and C.
 */
using System.Collections.Generic;
using UniLinq;

public class GuildBattleGuildData
{
    public List<GuildBattleAreaData> AreaDatas { get; private set; }

    public string Name { get; private set; }

    public string Rank { get; private set; }

    public int Rate { get; private set; }

    public bool IsAllyArea { get; private set; }

    public void Prepare(bool isAllyArea)
    {
        IsAllyArea = isAllyArea;

        AreaDatas = new List<GuildBattleAreaData>();
        for (int i = 1; i <= GuildBattle.AREA_MAX; ++i)
        {
            var areaData = new GuildBattleAreaData(GuildBattle.ToAreaType(i), isAllyArea);
            areaData.Prepare();
            AreaDatas.Add(areaData);
        }
    }

    public void UpdateFromResponse(API.BattleInformationGuildResponse response)
    {
        Name = response.Name;
        Rank = response.Rank;
        Rate = response.Rate;

        GetArea(GuildBattle.AreaType.A).UpdateFromResponse(response.Base1);
        GetArea(GuildBattle.AreaType.B).UpdateFromResponse(response.Base2);
        GetArea(GuildBattle.AreaType.C).UpdateFromResponse(response.Base3);
    }

    public GuildBattleAreaData GetArea(GuildBattle.AreaType areaType)
    {
        if (areaType == GuildBattle.AreaType.None)
        {
            // None returns null before the search. Any type with no matching entry also yields
            // null through FirstOrDefault.
            return null;
        }

        return AreaDatas.Where(x => x.AreaType == areaType).FirstOrDefault();
    }
}
