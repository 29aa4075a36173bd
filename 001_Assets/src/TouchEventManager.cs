/*
 * Polls Unity touches every frame, groups them by phase and pushes each one into the Subject for
 * that phase. Each subject is created only when its *AsObservable accessor is first called. Until
 * then, touches of that phase are skipped. Stationary touches are always skipped. DispatchEvent
 * injects a synthetic touch through the same routing, so subscribers cannot tell it apart from a
 * real one.
 */
using System;
using UniLinq;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

[DisallowMultipleComponent]
public class TouchEventManager : MonoBehaviour
{
    public struct Touch
    {
        public TouchPhase phase;
        public int fingerId;
        public Vector2 position;
    }

    private Subject<Touch> touchBegan;
    private Subject<Touch> touchMoved;
    private Subject<Touch> touchEnded;
    private Subject<Touch> touchCanceled;

    public void Start()
    {
        // A single struct is reused for every touch. Because it is a struct, OnNext receives a
        // copy, so later overwrites do not reach earlier receivers.
        var touchObject = new Touch();
        this.UpdateAsObservable().Subscribe (_ => {
            // Grouping changes the delivery order: within one frame, all touches of one phase are
            // emitted before the touches of the next group, not in the array's order.
            foreach (var group in UnityEngine.Input.touches.GroupBy(t => t.phase)) {
                var subject = GetSubjectBy(group.Key);
                if(subject == null) {continue;}
                foreach (var touch in group) {
                    touchObject.fingerId = touch.fingerId;
                    touchObject.position = touch.position;
                    touchObject.phase = touch.phase;
                    subject.OnNext(touchObject);
                }
            }
        }).AddTo(this);
    }

    public void DispatchEvent(TouchPhase phase, int fingerId, Vector2 position)
    {
        var subject = GetSubjectBy(phase);
        if(subject == null) {return;}

        var t = new Touch();
        t.phase = phase;
        t.fingerId = fingerId;
        t.position = position;

        subject.OnNext(t);
    }

    /// <summary>
    /// Returns null for Stationary and for any phase whose stream has not been requested yet. Both
    /// callers treat null as "drop the touch".
    /// </summary>
    private Subject<Touch> GetSubjectBy(TouchPhase phase)
    {
        Subject<Touch> subject = null;

        switch(phase) {
            case TouchPhase.Began:
                subject = touchBegan;
                break;

            case TouchPhase.Stationary:
                break;

            case TouchPhase.Moved:
                subject = touchMoved;
                break;

            case TouchPhase.Ended:
                subject = touchEnded;
                break;

            case TouchPhase.Canceled:
                subject = touchCanceled;
                break;
        }

        return subject;
    }
    public IObservable<Touch> TouchBeganAsObservable()
    {
        // The subject is created on first call, and every later call returns that same subject.
        return this.touchBegan ?? (this.touchBegan = new Subject<Touch>());
    }

    public IObservable<Touch> TouchMovedAsObservable()
    {
        return this.touchMoved ?? (this.touchMoved = new Subject<Touch>());
    }

    public IObservable<Touch> TouchEndedAsObservable()
    {
        return this.touchEnded ?? (this.touchEnded = new Subject<Touch>());
    }

    public IObservable<Touch> TouchCanceledAsObservable()
    {
        return this.touchCanceled ?? (this.touchCanceled = new Subject<Touch>());
    }

}
