/*
 * Base for battle menu pages driven by BattlePageController. Prepare stores the controller and
 * calls OnPrepare. Activate and Deactivate play the page's UIPlayTween forward or back, then run
 * the hooks and the completion once the tween ends; buttons and the back key stay disabled while
 * it plays.
 */
using UnityEngine;
using UniRx;
using System;

public class BattlePageBase : MonoBehaviour {

    /// <summary>
    /// Holds only the latest tween subscription. Clearing it removes the old onFinished handler, so
    /// a superseded transition never completes.
    /// </summary>
    CompositeDisposable disposable = new CompositeDisposable();
    public BattlePageController PageController {
        get; private set;
    }

    public void Prepare(BattlePageController pageController)
    {
        PageController = pageController;

        disposable.Clear();
        OnPrepare();
    }

    public void Activate(Action<BattlePageBase> completion = null)
    {
        gameObject.SetActive(true);
        DisableInput();

        disposable.Clear();
        PlayTweenAsObservable(gameObject, true).Subscribe(_ => {
            EnableInput();
            OnActivate();
            if (completion != null) {
                completion(this);
            }
        }).AddTo(disposable);
    }

    public void Deactivate(Action<BattlePageBase> completion = null)
    {
        DisableInput();

        disposable.Clear();
        PlayTweenAsObservable(gameObject, false).Subscribe(_ => {
            OnDeactivate();
            // The page is hidden only after the reverse tween finishes, so the close animation
            // stays visible.
            gameObject.SetActive(false);
            if (completion != null) {
                completion(this);
            }
        }).AddTo(disposable);
    }

    public void DeactivateImmediate()
    {
        disposable.Clear();
        DisableInput();

        OnDeactivate();
        gameObject.SetActive(false);
    }

    protected virtual void OnPrepare()
    {
    }

    protected virtual void OnTeardown()
    {
    }

    protected virtual void OnActivate()
    {
    }

    protected virtual void OnDeactivate()
    {
    }
        
    public void OnClickBack()
    {
        PageController.Back();
    }

    protected void EnableButtons(bool isEnable)
    {
        var buttons = GetComponentsInChildren<UIButton>();
        foreach (var button in buttons) {
            button.isEnabled = isEnable;
        }
    }

    protected void EnableInput()
    {
        EnableButtons(true);
        // Pairs with RemoveHandler in DisableInput, so the back key reaches only a page whose
        // input is enabled.
        BackKeyService.Instance.AddHandler(OnClickBack);
    }

    protected void DisableInput()
    {
        EnableButtons(false);
        BackKeyService.Instance.RemoveHandler(OnClickBack);
    }

    public static IObservable<GameObject> PlayTweenAsObservable(GameObject go, bool isPlayForward)
    {
        return Observable.Create<GameObject>(observer => {
            var tween = go.GetComponent<UIPlayTween>();
            // Without a UIPlayTween the observable emits and completes synchronously inside
            // Subscribe, so Activate and Deactivate finish at once.
            if (tween == null) {
                observer.OnNext(go);
                observer.OnCompleted();
                return Disposable.Empty;
            }

            // The true argument makes the delegate one-shot. Disposing the subscription before the
            // tween ends also removes it.
            var finishDelegate = EventDelegate.Add(tween.onFinished, () => {
                observer.OnNext(go);
                observer.OnCompleted();
            }, true);
            tween.Play(isPlayForward);

            return Disposable.Create(() => {
                EventDelegate.Remove(tween.onFinished, finishDelegate);
            });
        });
    }
}
