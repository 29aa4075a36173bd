/*
 * Animates a UISlider from a starting fill through any number of level-ups to a final fill. At
 * each level-up it waits for the onLevelUp handler to resolve a Deferred. Execute stores the
 * targets and starts Play, which chains iTween value tweens and level-up handlers recursively. A
 * mouse-button release skips straight to the final state. Step deferreds are recorded in
 * deferredList so ForceComplete can reject them.
 */
using System;
using Promises;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

[RequireComponent(typeof(UISlider))]
public class CompositeSliderAnimation : MonoBehaviour
{
    public UISlider uiSlider = null;
    /// <summary>
    /// The handler receives a Deferred and must resolve it before the next segment starts.
    /// </summary>
    public Action<Deferred> onLevelUp;
    private int currentLevel;
    private int compositedLevel;
    private float currentSliderValue;
    private float compositedSliderValue;
    private CompositeDisposable eventResources;
    private List<Deferred> deferredList;

    void Awake()
    {
        this.uiSlider = GetComponent<UISlider>();
        deferredList = new List<Deferred>();
    }

    public int CurrentLevel
    {
        get
        {
            return currentLevel;
        }
    }
    

    public Deferred Execute(int baseLevel, int compositedLevel, float baseValue, float compositedValue)
    {
        var def = new Deferred();
        currentLevel = baseLevel;
        this.compositedLevel = compositedLevel;
        currentSliderValue = baseValue;
        compositedSliderValue = compositedValue;

        Play(def);
        deferredList.Clear();

        eventResources = new CompositeDisposable();
        // Polls every frame for a left-button release. On release it jumps to the end, resolves
        // the returned Deferred and stops polling.
        Observable.EveryUpdate()
        .Where(_ => Input.GetMouseButtonUp(0))
        .Subscribe(_ => {
            ForceComplete();
            def.Resolve();
            eventResources.Dispose();
        })
        .AddTo(eventResources);

        return def;
    }

    private void Play(Deferred def)
    {
        // Example: level 3 to 5, from 0.4 to 0.1. The fill goes 0.4 to 1, then level 4 runs 0 to
        // 1, then level 5 runs 0 to 0.1.
        if(currentLevel < compositedLevel)
        {
            var fromRate = currentSliderValue;
            var toRate = 1f;
            PlayCore(fromRate, toRate).Done(() =>
            {
                currentSliderValue = 0;
                currentLevel++;
                OnLevelUp().Done(() =>
                {
                    Play(def);
                });
            });
        }
        else
        {
            var fromRate = currentSliderValue;
            var toRate = compositedSliderValue;
            PlayCore(fromRate, toRate).Done(() =>
            {
                def.Resolve();

                eventResources.Dispose();
                eventResources = null;
            });
        }
    }

    private Deferred PlayCore(float from, float to)
    {
        var def = new Deferred();
        // iTween calls the named methods on this GameObject by message. Each segment lasts 0.5
        // seconds, and def is passed to OnSliderValueToComplete so the segment's Deferred
        // resolves.
        var parameters = iTween.Hash(
            "from", from,
            "to", to,
            "time", 0.5f,
            "onupdate", "OnSliderValueToUpdate",
            "oncomplete", "OnSliderValueToComplete",
            "oncompleteparams", def
            );
        iTween.ValueTo(gameObject, parameters);

        deferredList.Add(def);
        return def;
    }


    private Deferred OnLevelUp()
    {
        var def = new Deferred();
        // With no handler, the level-up step resolves at once.
        if (this.onLevelUp == null)
        {
            def.Resolve();
        }
        else {
            onLevelUp(def);
        }

        deferredList.Add(def);
        return def;
    }

    private void ForceComplete()
    {
        // Destroys running tweens so they cannot keep overwriting the slider value.
        var components = gameObject.GetComponents<iTween>();
        foreach(var component in components)
        {
            component.enabled = false;
            UnityEngine.Object.Destroy(component);
        }

        foreach (var deferred in deferredList)
        {
            deferred.Reject();
        }

        // Jumps directly to the final level and fill.
        currentLevel = compositedLevel;
        currentSliderValue = compositedSliderValue;
        this.uiSlider.value = compositedSliderValue;
    }


    // gets called on every update of the tween animation
    private void OnSliderValueToUpdate(float value)
    {
        this.uiSlider.value = value;
    }

    // gets called when the tween animation is completed
    private void OnSliderValueToComplete(Deferred deferred)
    {
        deferred.Resolve();
    }

    void OnDestroy()
    {
        // Stops the click subscription if the object is destroyed mid-animation.
        if(this.eventResources != null)
        {
            this.eventResources.Dispose();
        }
    }
}
