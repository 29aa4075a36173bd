/*
 * Runs a countdown bar: each subscription shows the overlay, drains the slider from 1 to 0 over
 * the given duration in unscaled time, then emits once, completes and hides the overlay.
 */
using System;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

public class SkillSelectOverlay : MonoBehaviour
{
    [SerializeField]
    private UISlider slider;

    private float startTime;

    private float duration;

    public UISlider Slider
    {
        get
        {
            return this.slider;
        }
    }

    public IObservable<UniRx.Unit> PlayAsObservable(float duration)
    {
        return Observable.Create<UniRx.Unit>(observer =>
        {
            this.gameObject.SetActive(true);
            this.startTime = Time.unscaledTime;
            this.duration = duration;

            // startTime and duration are shared fields, so a second subscription restarts the
            // first one's timing. With duration 2, after 0.5 s t is 0.25 and the slider reads
            // 0.75.
            return this.UpdateAsObservable()
                .Select((_) => { return (Time.unscaledTime - this.startTime) / this.duration; })
                .TakeWhile((t) => { return t < 1.0f; })
                .Finally(() => { this.gameObject.SetActive(false); })
                .Subscribe(t => { this.slider.value = Mathf.Max(1.0f - t, 0.0f); }, () =>
                    {
                        observer.OnNext(UniRx.Unit.Default);
                        observer.OnCompleted();
                    });
        });
    }
}
