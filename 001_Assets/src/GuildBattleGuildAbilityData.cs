/// <summary>
/// Represents one guild ability slot with a fixed UniqueId, and the slot starts out of time.
/// UpdateFromResponse copies the ability's fields, sets LocalRestTime to the server's
/// CurrentSeconds and builds Unit through the GuildBattle singleton. It leaves IsOutOfTime
/// unchanged; the owner sets that flag. UpdateTime counts down and, once the time goes below zero,
/// clamps it to zero and marks the slot out of time. GetProgress returns the elapsed fraction: 30
/// seconds left of a 120-second TimeCount gives 0.75. GetTimeText gives unpadded minutes and padded
/// seconds, so 65 reads "1:05".
/// </summary>
public class GuildBattleGuildAbilityData
{
    public int BeginAt { get; private set; }

    public int CurrentSeconds { get; private set; }

    public int EndAt { get; private set; }

    public int Id { get; private set; }

    public int Level { get; private set; }

    public int TimeCount { get; private set; }

    public int UnitId { get; private set; }

    public string UserId { get; private set; }

    public string UserName { get; private set; }

    public int UniqueId { get; private set; }

    public bool IsOutOfTime { get; private set; }

    public float LocalRestTime { get; private set; }

    public Unit Unit { get; private set; }

    public GuildBattleGuildAbilityData(int uniqueId)
    {
        UniqueId = uniqueId;
        SetOutOfTime(true);
    }

    public void UpdateFromResponse(API.FetchBattleGuildAbilitiyResponse response)
    {
        BeginAt = response.BeginAt;
        CurrentSeconds = response.CurrentSeconds;
        EndAt = response.EndAt;
        Id = response.Id;
        Level = response.Level;
        TimeCount = response.TimeCount;
        UnitId = response.UnitId;
        UserId = response.UserId;
        UserName = response.UserName;

        LocalRestTime = response.CurrentSeconds;

        Unit = SingletonMonoBehaviour<GuildBattle>.Instance.CreateDefenseArt(response.UnitId);
    }

    public void UpdateTime(float elapse)
    {
        LocalRestTime -= elapse;

        if (LocalRestTime < 0)
        {
            LocalRestTime = 0;
            SetOutOfTime(true);
        }
    }

    public void SetOutOfTime(bool value)
    {
        IsOutOfTime = value;
    }

    public string GetIcon()
    {
        return string.Format("{0}/{1}", GuildBattleService.GUILD_ABILITY_ASSET_BUNDLE_PATH, Id);
    }

    public float GetProgress()
    {
        return 1 - (LocalRestTime / TimeCount);
    }

    public string GetTimeText()
    {
        int restTime = (int)LocalRestTime;
        int minutes = restTime / 60;
        int seconds = restTime % 60;
        return string.Format("{0}:{1:D2}", minutes, seconds);
    }
}
