/*
 * Fills the header panel for an area on the stage-select screen: a title and background sprite
 * chosen by chapter type, plus an unlock timer, an achievement label with its button, and a
 * solo/multi switch. PrepareChapter and Prepare both store the area before calling PrepareByType,
 * whose helpers read the stored field for the title. PrepareChapter hides every extra widget.
 * Prepare shows each one according to the player's unlock state, the area's clear-bonus flag and
 * the caller's switch flag. OnMissionClick opens the mission popup for whichever area was prepared
 * last.
 */
using System.Linq;
using UnityEngine;

public class AreaInformation : MonoBehaviour
{
    [SerializeField] public Transform tweenTransform;
    [SerializeField] public UILabel areaTitleLabel;
    [SerializeField] public UILabel achievementLabel;
    [SerializeField] public GameObject achievementButtonObject;
    [SerializeField] public SoloMultiSwitch soloMultiSwitch;
    [SerializeField] public UI2DSprite areaBGSprite;
    [SerializeField] public UILabel timeLabel;

    /// <summary>
    /// The two positions differ only in x (1000 versus 0), so moving between them keeps the panel
    /// at the same height.
    /// </summary>
    protected static readonly Vector3 AREA_INFORMATION_POS_HIDE = new Vector3(1000, 260, 0);
    protected static readonly Vector3 AREA_INFORMATION_POS_SHOW = new Vector3(0, 260, 0);

    Area area;
    AreaMissionPopup missionPopup;

    public void PrepareChapter(Area area)
    {
        this.area = area;

        PrepareByType(area);

        timeLabel.gameObject.SetActive(false);
        achievementLabel.text = string.Empty;
        achievementButtonObject.SetActive(false);
        soloMultiSwitch.gameObject.SetActive(false);
    }

    public void Prepare(Area area, bool isMultiSwitchActive)
    {
        this.area = area;

        PrepareByType(area);

        var lastUnlockAreaInfo = SingletonMonoBehaviour<UserService>.Instance.Player.UnlockQuestInformation;
        // The timer shows only when this area is the one most recently unlocked and that unlock is
        // still flagged as enabled.
        var isUnlockEnabled = lastUnlockAreaInfo.LastUnlockAreaId == this.area.Id && lastUnlockAreaInfo.IsUnlockEnabled;
        timeLabel.gameObject.SetActive(isUnlockEnabled);

        if (this.area.Master.IsExistClearBonus)
        {
            achievementLabel.text = string.Format("達成率 {0}%", this.area.AchievementPercent);
            achievementButtonObject.SetActive(true);
        }
        else
        {
            achievementLabel.text = string.Empty;
            achievementButtonObject.SetActive(false);
        }

        soloMultiSwitch.gameObject.SetActive(isMultiSwitchActive);
    }

    void PrepareByType(Area area)
    {
        // Sub-story, event, multi and limited chapters share one layout with an empty title and a
        // per-chapter sprite; any type not listed falls back to the Default folder.
        switch (area.Chapter.Type)
        {
            case ChapterType.MainStory:
                PrepareMainStory(area);
                break;

            case ChapterType.WeekQuest:
                PrepareWeekQuest(area);
                break;

            case ChapterType.SubStory:
            case ChapterType.Event:
            case ChapterType.Multi:
            case ChapterType.Limited:
                PrepareEvent(area);
                break;

            default:
                PrepareDefault(area);
                break;
        }
    }

    void PrepareMainStory(Area area)
    {
        this.areaTitleLabel.text = this.area.Master.Name;

        var spriteFolder = string.Format("Sprites/Quest/StageSelect/Area{0}", area.Master.ChapterId);
        // Main-story sprites are keyed by chapter and display order, e.g. chapter 2, order 5 loads
        // "Area2_5" from folder "Area2".
        var spriteName = string.Format("Area{0}_{1}", area.Master.ChapterId, area.Master.DisplayOrder);

        this.areaBGSprite.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(spriteFolder, spriteName);
    }

    void PrepareWeekQuest(Area area)
    {
        this.areaTitleLabel.text = this.area.Master.Name;

        // First throws if no stage in the map belongs to this area; the first match's id names the
        // sprite folder.
        var stage = SingletonMonoBehaviour<UserService>.Instance.StageMap.Values.First((_stage) =>
        {
            return _stage.Master.AreaId == this.area.Id;
        });

        var spriteFolder = string.Format("Sprites/Quest/StageSelect/{0}", stage.Id);
        this.areaBGSprite.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(spriteFolder);
    }

    void PrepareEvent(Area area)
    {
        this.areaTitleLabel.text = string.Empty;
        var spriteFolder = string.Format("Sprites/Quest/StageSelect/Area{0}", area.Master.ChapterId);
        this.areaBGSprite.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(spriteFolder);
    }

    void PrepareDefault(Area area)
    {
        this.areaTitleLabel.text = this.area.Master.Name;

        var spriteFolder = "Sprites/Quest/StageSelect/Default";
        this.areaBGSprite.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(spriteFolder);
    }

    public void Teardown()
    {
    }

    public void OnMissionClick()
    {
        // The popup is looked up under the scene object L5 on every click; if that child is
        // missing, nothing opens.
        var L5Transform = GameObject.Find("L5").transform.Find("MissionPopUp");
        if (L5Transform == null)
        {
            return;
        }

        L5Transform.gameObject.SetActive(true);

        missionPopup = L5Transform.GetComponentInChildren<AreaMissionPopup>(true);
        missionPopup.Prepare(area);
        missionPopup.Show();
    }
}
