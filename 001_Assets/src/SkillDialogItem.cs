/*
 * Fills one entry of a skill dialog with a unit's icon, name, job type, attribute and active
 * skill, plus its leader skill when the unit is the leader; dummy units hide the entry instead.
 */
using UnityEngine;

public class SkillDialogItem : MonoBehaviour
{
    [SerializeField]
    private UI2DSprite unitIconSprite;

    [SerializeField]
    private UISprite attributeIconSprite;

    [SerializeField]
    private UISprite typeIconSprite;

    [SerializeField]
    private UILabel unitNameLabel;

    [SerializeField]
    private UILabel skillNameLabel;

    [SerializeField]
    private UILabel skillDetailLabel;

    [SerializeField]
    private UILabel leaderSkillNameLabel;

    [SerializeField]
    private UILabel leaderSkillDetailLabel;

    public void Prepare(Unit unit, bool isLeader)
    {
        if (unit.IsDummy)
        {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);
        this.PrepareLabelsForUnit(unit, isLeader);
    }

    public void Teardown()
    {
    }

    private void PrepareLabelsForUnit(Unit unit, bool isLeader)
    {
        unitIconSprite.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(unit.IconPath);
        unitNameLabel.text = unit.Name;
        typeIconSprite.spriteName = unit.JobTypeSpriteName;
        attributeIconSprite.spriteName = unit.Attr.SpriteName;
        skillNameLabel.text = unit.Master.ActiveSkillResponse.Name;
        skillDetailLabel.text = unit.Master.ActiveSkillResponse.Description;

        // The leader labels are optional: without a leader name label the entry is filled without
        // them, and the detail label is written only alongside the name label. A non-leader keeps
        // whatever leader text the labels already held.
        if (isLeader && leaderSkillNameLabel != null)
        {
            leaderSkillNameLabel.text = unit.Master.LeaderSkillResponse.Name;
            leaderSkillDetailLabel.text = unit.Master.LeaderSkillResponse.Description;
        }
    }
}
