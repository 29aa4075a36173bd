/*
 * Fills one mission row's labels, icon, progress slider and flags from a Mission. It sends the
 * row's clicks back to the owning MissionPopup.
 */
using System;
using UnityEngine;

public class MissionPopupItem : MonoBehaviour
{
    public Mission Mission { get; private set; }

    [SerializeField]
    public UIButton button;
    [SerializeField]
    private GameObject missionClearObject;
    [SerializeField]
    private UILabel itemCountLabel;
    [SerializeField]
    private UILabel descriptionLabel;
    [SerializeField]
    private UILabel achievementLabel;
    [SerializeField]
    private UISlider progressSlider;
    [SerializeField]
    private GameObject missionClearLabelObject;
    [SerializeField]
    private GameObject newLabelObject;
    [SerializeField]
    private ItemIconPart itemIcon;
    [SerializeField]
    private UILabel remainTimeLabel;

    public void Prepare(MissionPopup missionPopup, Mission mission)
    {
        Mission = mission;
        missionClearObject.SetActive(mission.IsAchieved);
        itemIcon.Prepare(mission.ItemType, mission.ChildMasterId, mission.ItemParams);
        itemCountLabel.text = string.Format("×{0}", mission.ItemCount.NumberWithDelimiter());
        descriptionLabel.text = mission.Description;
        // Progress text is capped at the border: a count of 12 with a border of 10 shows 10/10.
        var achievementCount = Mathf.Min(mission.Count, mission.Border);
        achievementLabel.text = string.Format("達成度{0}/{1}", achievementCount.NumberWithDelimiter(), mission.Border.NumberWithDelimiter());
        progressSlider.value = mission.Progress;
        missionClearLabelObject.SetActive(mission.IsAchieved);
        newLabelObject.SetActive(mission.IsNew);
        remainTimeLabel.text = mission.RemainTime;
        // EventDelegate.Set replaces the existing handlers, so preparing a reused row again does
        // not stack clicks; the click passes the mission set most recently.
        EventDelegate.Set(button.onClick, () => missionPopup.OnClickMissionItem(Mission));
    }
}
