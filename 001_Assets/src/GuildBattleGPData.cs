/// <summary>
/// Holds GP for each base, plus a total, for one side. GetGPByArea maps areas A, B and C to Base1,
/// Base2 and Base3, and returns -1 for any other area, including None.
/// </summary>
public class GuildBattleGPData
{
    public int Base1 { get; private set; }

    public int Base2 { get; private set; }

    public int Base3 { get; private set; }

    public int Total { get; private set; }

    public void UpdateFromResponse(API.FetchBattleGpResponse response)
    {
        Base1 = response.Base1;
        Base2 = response.Base2;
        Base3 = response.Base3;
        Total = response.Total;
    }

    public int GetGPByArea(GuildBattle.AreaType areaType)
    {
        switch (areaType)
        {
            case GuildBattle.AreaType.A:
                return Base1;

            case GuildBattle.AreaType.B:
                return Base2;

            case GuildBattle.AreaType.C:
                return Base3;

            default:
                break;
        }

        return -1;
    }
}
