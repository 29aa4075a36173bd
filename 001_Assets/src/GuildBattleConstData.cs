/// <summary>
/// Stores the battle constants: the polling interval, BP data and BGM paths. Prepare must run
/// before UpdateFromResponse, because the update writes into the two holders that Prepare creates.
/// A completed update sets IsCachedConstsData, and nothing here clears it again.
/// </summary>
public class GuildBattleConstData
{
    public int PollingInterval { get; private set; }

    public GuildBattleConstBPData BPData { get; private set; }

    public GuildBattleConstResourcesData BGMData { get; private set; }

    public bool IsCachedConstsData { get; private set; }

    public void Prepare()
    {
        BPData = new GuildBattleConstBPData();
        BGMData = new GuildBattleConstResourcesData();
    }

    public void UpdateFromResponse(API.BattleConstsResponse response)
    {
        PollingInterval = response.PollingInterval;

        BGMData.UpdateFromResponse(response.Bgm);
        BPData.UpdateFromResponse(response.Bp);

        IsCachedConstsData = true;
    }
}
