/*
 * Drives a hero's footer icon from its unit's battle state. Awake finds the HP slider, the skill
 * slider and the attribute bonus markers among the children and remembers the icon's starting
 * shader. UpdateStatus then recolours the icon, swaps its shader and shows or hides the bonus
 * marker to match the state. UpdateTargetMonster picks the good or the bad marker by comparing the
 * hero's attribute and the target's attribute with IsBlind.
 */
using UnityEngine;

public class HeroFooterNavModel : FooterNavModel {

    [SerializeField]
    GameObject attributeBonusObject;
    [SerializeField]
    GameObject attributeBonusGoodObject;
    [SerializeField]
    GameObject attributeBonusBadObject;

    UnitHpGaugeModel unitHpGaugeModel;
    UnitSpGaugeModel skillGauge;
    Shader defaultShader;

    void Awake()
    {
        unitHpGaugeModel = transform.FindComponent<UnitHpGaugeModel>("Slider");
        // The HP slider is hidden from the start, and nothing else in this class shows it again.
        unitHpGaugeModel.gameObject.SetActive(false);

        skillGauge = transform.FindComponent<UnitSpGaugeModel>("SkillSlider");

        var attributeBonus = transform.Find("AttributeBonus");
        // The three bonus fields are reassigned from the AttributeBonus child, so any Inspector
        // values are replaced. That child needs children named good and bad, or Find returns null
        // and .gameObject throws.
        attributeBonusObject = attributeBonus.gameObject;
        attributeBonusGoodObject = attributeBonus.Find("good").gameObject;
        attributeBonusBadObject = attributeBonus.Find("bad").gameObject;

        // The shader is cached before any state change so that Idle, Ready and other states can
        // restore the shader that Death swaps for grayscale.
        defaultShader = IconSprite.shader;
    }

    public override void Prepare()
    {
    }

    public override void Register(UnitActor unit)
    {
    }

    public void Teardown()
    {
    }

    public void UpdateStatus()
    {
        // With no bound unit there is nothing to show, so the icon is only deactivated and its
        // colour and shader stay as they were.
        if (unit == null) {
            Deactivate();
        } else {
            UpdateStatus(unit.Unit);
        }
    }

    void UpdateStatus(Unit unit)
    {
        // Only Ready activates the icon and shows the bonus marker. Every other state deactivates
        // the icon and hides the marker.
        switch (unit.Status) {
            case Unit.State.Idle:
                Deactivate();
                IconSprite.color =  IDLE_COLOR;
                IconSprite.shader = defaultShader;
                ShowAttributeBonus(false);
                break;
            case Unit.State.Ready:
                Activate();
                IconSprite.color = TURN_COLOR;
                IconSprite.shader = defaultShader;
                ShowAttributeBonus(true);
                break;
            case Unit.State.Death:
                Deactivate();
                IconSprite.color = DEATH_COLOR;
                // Shader.Find looks the grayscale shader up by name on every Death update and
                // returns null if that shader is not in the build.
                IconSprite.shader = Shader.Find("Custom/Unlit/Grayscale");
                ShowAttributeBonus(false);
                break;
            default:
                Deactivate();
                IconSprite.color = IDLE_COLOR;
                IconSprite.shader = defaultShader;
                ShowAttributeBonus(false);
                break;
        }
    }

    void UpdateTargetMonster(BattleTarget.PlayerTarget playerTarget)
    {
        // Both markers are cleared first, so a missing target, or no advantage either way, leaves
        // neither marker showing.
        attributeBonusGoodObject.SetActive(false);
        attributeBonusBadObject.SetActive(false);

        var targetUnit = playerTarget.targetUnit;
        if (targetUnit == null) return;

        // If the target IsBlind to the hero's attribute, the hero gets the good marker, and the
        // reverse check gives the bad marker. When both checks hold, the good check wins.
        if(targetUnit.Unit.Attr.IsBlind(unit.Unit.Attr)) {
            attributeBonusGoodObject.SetActive(true);
            attributeBonusBadObject.SetActive(false);
        } else if (unit.Unit.Attr.IsBlind(targetUnit.Unit.Attr)) {
            attributeBonusGoodObject.SetActive(false);
            attributeBonusBadObject.SetActive(true);
        }
    }

    void UpdateSp(int diff)
    {
    }

    void ShowAttributeBonus(bool isVisible)
    {
        // This toggles the parent object, which hides both markers whatever their own active state
        // is.
        attributeBonusObject.SetActive(isVisible);
    }
}
