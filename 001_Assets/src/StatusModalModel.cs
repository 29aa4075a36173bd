/*
 * Fills a status modal for one unit by finding widgets under fixed paths below body. The name
 * label gets the unit's name and the attribute sprite gets the attribute's sprite name.
 */
using UnityEngine;

public class StatusModalModel : MonoBehaviour
{
    private Unit unit;

    public void Prepare(Unit unit)
    {
        this.unit = unit;

        SetName();
        SetAttribute();
        SetJob();
        SetSkill();
    }

    private void SetName()
    {
        // Find returns null when the path is missing, and GetComponent on that null then throws a
        // NullReferenceException.
        var nameLabel = transform.Find("body/name").GetComponent<UILabel>();
        nameLabel.text = unit.Name;
    }

    private void SetAttribute()
    {
        var attributeSprite = transform.Find("body/attribute/value").GetComponent<UISprite>();
        attributeSprite.spriteName = unit.Attr.SpriteName;
    }

    private void SetJob()
    {
        var jobLabel = transform.Find("body/job/value").GetComponent<UILabel>();
    }

    private void SetSkill()
    {
        var skillNameLabel = transform.Find("body/skill/name").GetComponent<UILabel>();
    }
}
