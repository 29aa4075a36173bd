/*
 * Loading view that shows progress as a percent label and a slider, refreshing both on Show and
 * whenever UpdateGauge is called.
 */
using UnityEngine;

public class AssetBundleLoading : LoadingView
{
    [SerializeField]
    private UILabel gaugeLabel;
    [SerializeField]
    private UISlider gaugeSlider;

    public override void Show(int maxProgress)
    {
        base.Show(maxProgress);
        this.UpdateGauge();
    }

    public override void UpdateGauge()
    {
        this.UpdateLabelNumber();
        this.UpdateSlider();
    }

    private void UpdateLabelNumber()
    {
        // A MaxProgress of zero gives 1, so the gauge reads full; 3 of 4 gives 0.75, which P0
        // formats as a whole percent, 75%.
        float number = this.MaxProgress != 0 ? (float)this.Progress / (float)this.MaxProgress : 1f;
        gaugeLabel.text = number.ToString("P0");
    }

    private void UpdateSlider()
    {
        float number = this.MaxProgress != 0 ? (float)this.Progress / (float)this.MaxProgress : 1f;
        gaugeSlider.value = number;
    }
}
