/// <summary>
/// System log panel that fills the base log view from GuildBattle's system logs, up to
/// MAX_DISPLAY_COUNT_SYSTEM_LOG entries.
/// </summary>
public class GuildBattleSystemLog : GuildBattleLogBase {
    public void Prepare() {
        Prepare(GuildBattleFetchData.MAX_DISPLAY_COUNT_SYSTEM_LOG, true);
        UpdateView();
    }
    
    public override void UpdateView() {
        logList = GuildBattle.Instance.Fetch.SystemLogs;
        base.UpdateView();
    }
}
