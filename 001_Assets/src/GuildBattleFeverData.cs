/// <summary>
/// Holds fever timing from a fetch: the start time, the end time and a progress value. IsFever is
/// true only while TimeTools.UnixTime() lies in [BeginAt, EndAt). GetFeverTimeProgress uses integer
/// percent math for the elapsed fraction: 30 of 60 seconds gives 50, then 0.5. bgmPath picks the
/// fever path or the normal path from the GuildBattle singleton's constants.
/// </summary>
public class GuildBattleFeverData
{
    long maxTime;

    public long BeginAt { get; private set; }

    public long EndAt { get; private set; }

    public int Progress { get; private set; }

    public bool IsFever
    {
        get
        {
            var now = TimeTools.UnixTime();
            if (BeginAt <= now && now < EndAt)
            {
                return true;
            }

            return false;
        }
    }

    public void UpdateFromResponse(API.FetchBattleFeverResponse response)
    {
        BeginAt = response.BeginAt;
        EndAt = response.EndAt;
        Progress = response.Progress;

        maxTime = EndAt - BeginAt;
    }

    public float GetFeverTimeProgress()
    {
        var currentTime = TimeTools.UnixTime();
        var restTime = ((currentTime - BeginAt) * 100) / maxTime;
        var progress = restTime * 0.01f;
        return progress;
    }

    public string bgmPath
    {
        get
        {
            return IsFever ? SingletonMonoBehaviour<GuildBattle>.Instance.ConstData.BGMData.FeverPath : SingletonMonoBehaviour<GuildBattle>.Instance.ConstData.BGMData.Path;
        }
    }
}
