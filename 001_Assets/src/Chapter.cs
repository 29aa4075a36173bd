/*
 * Wraps one user chapter from an API response, casting its integer master type and status to
 * ChapterType and ChapterState and exposing one boolean per type. Areas are looked up on each
 * access from the user service's area map.
 */
using System.Collections.Generic;
using System.Linq;

public class Chapter
{
    public Chapter(API.UserChapterResponse response)
    {
        Id = response.Id;
        Master = response.Master;
        Type = (ChapterType)response.Master.Type;
        // Status is the only property writable from outside, so IsClear follows later assignments.
        Status = (ChapterState)response.Status;
    }

    public int Id { get; private set; }

    public API.ChapterMasterDataResponse Master { get; private set; }

    public ChapterType Type { get; private set; }

    public ChapterState Status { get; set; }

    public bool IsMainStory
    {
        get { return Type == ChapterType.MainStory; }
    }

    public bool IsWeekQuest
    {
        get { return Type == ChapterType.WeekQuest; }
    }

    public bool IsSubStory
    {
        get { return Type == ChapterType.SubStory; }
    }

    public bool IsEvent
    {
        get { return Type == ChapterType.Event; }
    }

    public bool IsMulti
    {
        get { return Type == ChapterType.Multi; }
    }

    public bool IsLimitedQuest
    {
        get { return Type == ChapterType.Limited; }
    }

    public bool IsDemo
    {
        get { return Type == ChapterType.Demo; }
    }

    public bool IsClear
    {
        get { return Status == ChapterState.Clear; }
    }

    public IEnumerable<Area> Areas
    {
        get
        {
            // Builds a new list on every read, ordered by the master DisplayOrder; FirstArea is
            // therefore null when no area carries this chapter's Id.
            return SingletonMonoBehaviour<UserService>.Instance.AreaMap.Values
                .Where(area => area.ChapterId == Id)
                .OrderBy(area => area.Master.DisplayOrder)
                .ToList();
        }
    }

    public Area FirstArea
    {
        get { return Areas.FirstOrDefault(); }
    }
}
