/*
 * Animates a slider and an optional label from a previous value to a new one over tweenDuration
 * seconds along an easing curve. Subclasses supply Value and MaxValue. Prepare snaps the gauge to
 * the current value, and UpdateValue starts a tween. Update advances the tween each frame and
 * calls OnComplete when it ends.
 */
using UnityEngine;

public class SliderGaugeModel : MonoBehaviour
{
    [SerializeField]
    protected UISlider slider;

    [SerializeField]
    protected UILabel label;

    [SerializeField]
    public float tweenDuration = 0.3f;

    [SerializeField]
    public EasingType easeType = EasingType.EaseOutCubic;

    private float deltaTime = 0f;

    public UISlider Slider { get { return slider; } }
    public UILabel Label { get { return label; } }
    public float CurrentValue { get; private set; }
    public float FromValue { get; private set; }
    public float ToValue { get; private set; }

    protected virtual int Value { get; set; }
    protected virtual int MaxValue { get; set; }

    void Awake()
    {
        // Falls back to a UISlider on the same object when none was assigned.
        slider = slider ?? (slider = GetComponent<UISlider>());
    }

    protected void SetLabel(int value)
    {
        if (label == null)
        {
            return;
        }
        label.text = value.ToString();
    }

    protected void Prepare()
    {
        CurrentValue = Value;
        deltaTime = 0f;
        UpdateSlider();
    }

    protected void UpdateValue(int value)
    {
        FromValue = CurrentValue;
        ToValue = value;
        // deltaTime holds the seconds left in the tween; setting it to the full duration starts
        // one, and Update does nothing while it is zero.
        deltaTime = tweenDuration;
        UpdateSlider();
    }

    private float GetSliderValue()
    {
        // 0を表示しない回避ハック
        float minValue = CurrentValue == 0 ? 0 : 0.001f;
        return Mathf.Clamp(CurrentValue / MaxValue, minValue, 1f);
    }

    private void UpdateSlider()
    {
        slider.value = GetSliderValue();
        SetLabel((int)CurrentValue);
    }

    protected virtual void Update()
    {
        if (deltaTime <= 0f)
        {
            return;
        }

        deltaTime = Mathf.Max(deltaTime - Time.deltaTime, 0f);
        // Progress runs from 0 to 1 as time passes; for example, a duration of 0.3 with 0.1 s left
        // gives about 0.67.
        var progress = Mathf.Clamp(1f - deltaTime / tweenDuration, 0f, 1f);
        CurrentValue = EaseUtil.Easing(easeType, FromValue, ToValue, progress);

        UpdateSlider();
        if (deltaTime <= 0)
        {
            // OnComplete fires once, on the frame when the remaining time reaches zero.
            OnComplete();
        }
    }

    protected virtual void OnComplete(){}
}
