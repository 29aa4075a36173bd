using UnityEngine;
using UniRx;
using UniRx.Triggers;

public class OneshotAnimator : MonoBehaviour
{
    [SerializeField]
    private Animator animator;

    public IObservable<Unit> PlayOneshot()
    {
        return Observable.Create<Unit>((observer) =>
            {
                gameObject.SetActive(true);
                return this.UpdateAsObservable().Subscribe(_ =>
                    {
                        if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
                        {
                            observer.OnNext(Unit.Default);
                            observer.OnCompleted();
                        }
                    });
            });
    }
}
