/// <summary>
/// Holds the BP cure amount and its message, both copied from a battle-constants response by
/// UpdateFromResponse.
/// </summary>
public class GuildBattleConstBPData
{
    public int CureBpAmount { get; private set; }

    public string CureBpMessage { get; private set; }

    public void UpdateFromResponse(API.BattleConstsBpDataResponse resopnse)
    {
        CureBpAmount = resopnse.CureBpAmount;
        CureBpMessage = resopnse.CureBpMessage;
    }
}
