/*
 * Turns one run of an animation into an observable: subscribing activates the GameObject, then
 * checks layer 0 every frame and emits one value and completes once its normalized time reaches
 * 1.0.
 */
using System;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

public class OneshotAnimator : MonoBehaviour
{
    [SerializeField]
    private Animator animator;

    public IObservable<UniRx.Unit> PlayOneshot()
    {
        return Observable.Create<UniRx.Unit>((observer) =>
            {
                gameObject.SetActive(true);
                return this.UpdateAsObservable().Subscribe(_ =>
                    {
                        if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
                        {
                            observer.OnNext(UniRx.Unit.Default);
                            observer.OnCompleted();
                        }
                    });
            });
    }
}
