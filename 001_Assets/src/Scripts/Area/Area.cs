using System.Collections.Generic;
using System.Linq;
using API;

/// <summary>
/// クエストのエリア(ステージのまとまり).
/// </summary>
public class Area
{
    public enum State
    {
        Untouch,    // 挑戦していない
        Challenge,  // 挑戦中
        Clear,      // クリアした
        Complete,   // 全ステージ達成
    }

    public Area(UserAreaResponse response)
    {
        Id = response.Id;
        Master = response.Master;
        Status = (State)response.Status;
        AchievementPercent = response.AchievementPersent;
        AreaClearBonuses = response.AreaClearBonuses ?? new List<AreaClearBonusResponse>();
        AchievedAreaClearBonusIds = response.AchievedAreaClearBonusIds != null
            ? response.AchievedAreaClearBonusIds.ConvertAll(id => (int)id)
            : new List<int>();

        if (Master.PlayAreaCondition != null) {
            PlayAreaCondition = new PlayAreaCondition(Master.PlayAreaCondition);
        }
    }

    public int Id { get; private set; }

    public AreaMasterDataResponse Master { get; private set; }

    public State Status { get; set; }

    /// <summary>達成率(%).</summary>
    public int AchievementPercent { get; set; }

    /// <summary>エリアクリア報酬.</summary>
    public List<AreaClearBonusResponse> AreaClearBonuses { get; private set; }

    /// <summary>受け取ったエリアクリア報酬のID.</summary>
    public List<int> AchievedAreaClearBonusIds { get; set; }

    /// <summary>挑戦できる条件(曜日・開放アイテムなど). ない時は null.</summary>
    public PlayAreaCondition PlayAreaCondition { get; private set; }

    public int ChapterId
    {
        get { return Master.ChapterId; }
    }

    public Chapter Chapter
    {
        get { return SingletonMonoBehaviour<UserService>.Instance.ChapterMap[ChapterId]; }
    }

    public bool IsUntouch
    {
        get { return Status == State.Untouch; }
    }

    public bool IsClear
    {
        get { return Status == State.Clear || Status == State.Complete; }
    }

    public bool IsComplete
    {
        get { return Status == State.Complete; }
    }

    public bool IsWeekQuest
    {
        get { return Chapter.IsWeekQuest; }
    }

    public bool IsLimitedQuest
    {
        get { return Chapter.IsLimitedQuest; }
    }

    /// <summary>
    /// エリアの最初のステージ.
    /// </summary>
    public Stage FirstStage
    {
        get
        {
            return SingletonMonoBehaviour<UserService>.Instance.StageMap.Values
                .Where(stage => stage.Master.AreaId == Id)
                .OrderBy(stage => stage.Id)
                .FirstOrDefault();
        }
    }

    public string BannerPath
    {
        get { return string.Format("Sprites/Quest/Banner/Area{0}", Id); }
    }
}
