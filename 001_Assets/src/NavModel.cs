/*
 * Shows a unit's HP as a slider. Prepare stores the unit, subscribes to its hpDelegate and tints
 * the sprite by attribute, and each HP change then moves the slider from the last shown fraction
 * to Hp/MaxHp. OnDestroy reads unit, so Prepare must run before this object is destroyed.
 */
using UnityEngine;

public class NavModel : MonoBehaviour {

    [SerializeField]
    protected GameObject mHpGauge;

    UISlider hpGaugeSlider;
    float currentHp;

    protected Unit unit;

	public NavModel()
    {
    }

    string TweenName
    {
        get
        {
            // The tween name is keyed on the unit Id; for example, unit 7 gives hp-gauge-7.
            return string.Format("hp-gauge-{0}", unit.Id);
        }
    }


    public virtual void Prepare(Unit unit)
    {
        this.unit = unit;
        PrepareGauge();

        GetComponent<UISprite>().color = unit.Attr.BaseColor;
    }

    protected virtual void PrepareGauge()
    {
        hpGaugeSlider = mHpGauge.GetComponent<UISlider>();

        // Starting at 0 makes the first update animate the bar filling up from empty.
        currentHp = 0.0f;

        unit.hpDelegate += UpdateHpGauge;
        UpdateHpGauge(unit.Hp);
    }

    void UpdateHpGauge(int diff)
    {
        float from = currentHp;
        // The cast to float comes before the division so that integer division does not truncate
        // the result to 0. For example, 30 of 120 HP gives 0.25.
        float to = ((float)unit.Hp) / unit.MaxHp;

        // An active object animates over 0.2 s, while an inactive one jumps straight to the new
        // value.
        if(gameObject.active) {
            // iTween calls UpdateHpGaugeValue by name with each tweened value, and that call keeps
            // currentHp in step as the starting point for the next change.
            var tweenArgs = iTween.Hash(
                "name", TweenName,
                "from", from,
                "to", to,
                "time", 0.2f,
                "easetype", iTween.EaseType.easeInOutQuart,
                "delay", 0.0f,
                "onupdate", "UpdateHpGaugeValue");
            iTween.ValueTo(gameObject, tweenArgs);
        } else {
            UpdateHpGaugeValue(to);
        }
    }

    protected void OnDestroy()
    {
        unit.hpDelegate -= UpdateHpGauge;
        iTween.Stop(gameObject);
    }

    void UpdateHpGaugeValue(float value)
    {
        hpGaugeSlider.value = value;
        currentHp = value;
    }

}
