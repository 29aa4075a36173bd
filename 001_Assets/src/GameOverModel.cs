/*
 * Plays the game-over background once and, after its animation-finished event, republishes each
 * click as an event carrying this model. Only the first PlayAsync call starts the sound and
 * animation; later calls return the same stream. Teardown and OnDestroy stop taps, and OnDestroy
 * also disposes the subject.
 */
using System;
using UniRx;
using UnityEngine;

public class GameOverModel : MonoBehaviour
{
    [SerializeField]
    AnimationEventTrigger animationEventTrigger;

    Subject<GameOverModel> tapPublisher;
    bool canTap;

    /// <summary>
    /// Game over 背景アニメーション再生
    /// </summary>
    public IObservable<GameOverModel> PlayAsync()
    {
        if (tapPublisher == null)
        {
            tapPublisher = new Subject<GameOverModel> ();
            canTap = false;
            // Take(1) means only the first animation-finished event unlocks tapping.
            animationEventTrigger.OnAnimationFinishAsObservable ().Take (1).Subscribe (_ => OnAnimationFinish ());

            SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.GameOver);

            animationEventTrigger.Animator.PlayDefault();
        }
        return tapPublisher.AsObservable ();
    }

    // ゲームオーバー処理が終わったら、Sceneから破棄できるように。
    public void Teardown()
    {
        canTap = false;
    }

    /// <summary>
    /// Game over 背景アニメーション再生終了
    /// </summary>
    void OnAnimationFinish()
    {
        if (tapPublisher != null)
        {
            canTap = true;
        }
    }

    /// <summary>
    /// クリック
    /// </summary>
    void OnClick()
    {
        //何かがアニメーション中はタップを潰す
        if (!canTap || tapPublisher == null)
        {
            return;
        }
        tapPublisher.OnNext (this);
    }

    void OnDestroy()
    {
        if (tapPublisher != null)
        {
            canTap = false;
            tapPublisher.Dispose ();
            tapPublisher = null;
        }
    }
}
