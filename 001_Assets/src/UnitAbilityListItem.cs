/*
 * Fills one ability row with its name, description and icon, plus either a lock notice or the
 * current level and awakening requirement.
 */
using UnityEngine;

public class UnitAbilityListItem : MonoBehaviour {
  public GameObject lockObject;
  public UI2DSprite iconSprite;
  public UILabel nameLabel;
  public UILabel detailLabel;
  public UILabel lockLabel;
  public UILabel abilityLabel;
  public UILabel abilityLevelLabel;

  /// <summary>
  /// Looks up every child widget by path on each call, replacing inspector references, so these
  /// children must exist under the item.
  /// </summary>
  public void Prepare(UnitAbility unitAbility)
  {
    iconSprite = transform.Find("SkillLabel/Ability").GetComponent<UI2DSprite>();
    nameLabel = transform.Find("SkillLabel/SkillName").GetComponent<UILabel>();
    detailLabel = transform.Find("SkillDetail").GetComponent<UILabel>();

    lockObject = transform.Find("Lock").gameObject;
    lockLabel = transform.Find("Lock/Label").GetComponent<UILabel>();

    abilityLabel = transform.Find("AbilityLv").GetComponent<UILabel>();
    abilityLevelLabel = abilityLabel.transform.Find("Lv").GetComponent<UILabel>();

    nameLabel.text = unitAbility.Ability.Name;
    detailLabel.text = unitAbility.Ability.Description;

    iconSprite.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(unitAbility.SpriteName);

    SetAbility(unitAbility);
  }

  /// <summary>
  /// Can be called again to refresh the lock and level text without reloading the name and icon; it
  /// uses the references Prepare has set.
  /// </summary>
  public void SetAbility(UnitAbility unitAbility)
  {
    var isLocked = unitAbility.IsLocked;
    lockObject.SetActive(isLocked);

    if (isLocked) {
      // When locked, the overlay shows the awakening count required and both level labels are
      // cleared.
      lockLabel.text = string.Format("{0}覚醒でアビリティ解放", unitAbility.RequiredAwakeCount);

      abilityLabel.text = string.Empty;
      abilityLevelLabel.text = string.Empty;
    } else {
      abilityLevelLabel.text = string.Format("Lv.{0}", unitAbility.Level);

      if (unitAbility.Level == unitAbility.Ability.MaxLevel) {
        abilityLabel.text = "(Lv.MAX)";
      } else {
        // LvupTable is indexed by level minus one, so at Lv.1 entry 0 gives the awakening count
        // for the next level.
        abilityLabel.text = string.Format("({0}覚醒でLvUP)", unitAbility.Ability.LvupTable[unitAbility.Level - 1]);
      }
    }
  }
}
