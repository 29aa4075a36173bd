/*
 * Fills one row of a unit lineup list from a lineup response. It looks up its child labels and
 * icons by fixed hierarchy paths, then writes the unit's name, attack, HP and speed and sets the
 * realm, type and portrait sprites. Prepare is the only entry point, and it runs the lookup before
 * the fill because the fill reads the cached references.
 */
using UnityEngine;

public class CallDetailItem : MonoBehaviour
{
    GameObject unitIconObject;
    GameObject realmIconObject;
    GameObject unitTypeIconObject;

    UILabel nameLabel;
    UILabel atkLabel;
    UILabel hpLabel;
    UILabel speedLabel;

    /// <summary>
    /// ユニットデータを設定する
    /// </summary>
    public void Prepare(API.BallLineupResponse lineup)
    {
        PrepareCache();
        PrepareUnit(lineup);
    }

    private void PrepareCache()
    {
        // Each path must exist under this object; a missing child makes Find return null and the
        // access that follows throws.
        unitIconObject = transform.Find("Icon/Unit").gameObject;
        realmIconObject = transform.Find("Realm/Icon").gameObject;
        unitTypeIconObject = transform.Find("UnitType/Icon").gameObject;
        nameLabel = transform.Find("Name").GetComponent<UILabel>();
        atkLabel = transform.Find("Atk/Label").GetComponent<UILabel>();
        hpLabel = transform.Find("Hp").GetComponent<UILabel>();
        speedLabel = transform.Find("Speed/Label").GetComponent<UILabel>();
    }

    private void PrepareUnit(API.BallLineupResponse lineup)
    {
        nameLabel.text = lineup.Name;
        atkLabel.text = string.Format(":{0}", lineup.MaxAtk);
        hpLabel.text = string.Format("HP:{0}", lineup.MaxHp);
        speedLabel.text = string.Format(":{0}", lineup.Speed);

        unitIconObject.SetActive(true);
        realmIconObject.SetActive(true);
        unitTypeIconObject.SetActive(true);

        var attribute = Unit.Attribute.Find(lineup.AttributeId);
        var realmIcon = realmIconObject.GetComponent<UISprite>();
        var unitTypeIcon = unitTypeIconObject.GetComponent<UISprite>();
        
        realmIcon.spriteName = Unit.GetRealmSpriteName(lineup.RealmId);
        unitTypeIcon.spriteName = Unit.GetJobTypeSpriteName((JobType)lineup.TypeId);

        var t = unitIconObject.transform;
        var icon = t.Find("icon").GetComponent<UI2DSprite>();
        // The lineup Id is a string parsed as an integer, so a non-numeric Id throws. The sprite
        // is loaded synchronously, which relies on CallDetailPage having fetched the icon before
        // the row is prepared.
        icon.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(Unit.GetIconPath(UnitType.Hero, int.Parse(lineup.Id)));
    }
}
