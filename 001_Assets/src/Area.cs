using System.Collections.Generic;
using System.Linq;

using API;

public class Area
{
    public enum State
    {
        Untouch,    // 挑戦していない
        Challenge,  // 挑戦中
        Clear,      // クリアした
        Complete,   // 全てクリアした
    }

    public Area(UserAreaResponse response)
    {
        this.Id = response.Id;
        this.Master = response.Master;
        this.Status = (State)response.Status;
        this.AchievementPercent = response.AchievementPersent;
        this.AreaClearBonuses = response.AreaClearBonuses ?? new List<AreaClearBonusResponse>();
        this.AchievedAreaClearBonusIds = response.AchievedAreaClearBonusIds == null
            ? new List<int>()
            : response.AchievedAreaClearBonusIds.ConvertAll(value => (int)value);

        if (response.Master.PlayAreaCondition != null) {
            this.PlayAreaCondition = new PlayAreaCondition(response.Master.PlayAreaCondition);
        }
    }

    /// <summary>
    /// エリアID。
    /// </summary>
    public int Id { get; private set; }

    public AreaMasterDataResponse Master { get; private set; }

    public State Status { get; set; }

    /// <summary>
    /// 達成率 (%)
    /// </summary>
    public int AchievementPercent { get; set; }

    public List<AreaClearBonusResponse> AreaClearBonuses { get; private set; }

    public List<int> AchievedAreaClearBonusIds { get; set; }

    public PlayAreaCondition PlayAreaCondition { get; private set; }

    public int ChapterId
    {
        get { return this.Master.ChapterId; }
    }

    public Chapter Chapter
    {
        get { return SingletonMonoBehaviour<UserService>.Instance.ChapterMap[this.ChapterId]; }
    }

    public bool IsUntouch
    {
        get { return this.Status == State.Untouch; }
    }

    public bool IsClear
    {
        get { return this.Status >= State.Clear; }
    }

    public bool IsComplete
    {
        get { return this.Status == State.Complete; }
    }

    public bool IsLimitedQuest
    {
        get { return this.Chapter.IsLimitedQuest; }
    }

    public bool IsWeekQuest
    {
        get { return this.Chapter.IsWeekQuest; }
    }

    public bool IsDemo
    {
        get { return this.Chapter.IsDemo; }
    }

    /// <summary>
    /// エリアの最初のステージ
    /// </summary>
    public Stage FirstStage
    {
        get {
            return SingletonMonoBehaviour<UserService>.Instance.StageMap.Values
                .Where(stage => stage.Master.AreaId == this.Id)
                .OrderBy(stage => stage.Id)
                .FirstOrDefault();
        }
    }

    public string BannerPath
    {
        get { return string.Format("Sprites/Quest/Banner/Area{0}", this.Id); }
    }
}
