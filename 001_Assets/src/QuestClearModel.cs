/*
 * Runs the quest-clear screen. The first PlayAsync prepares it by spawning the particle effect
 * under the EffectCamera object, playing the victory sound and listening for the animation finish
 * event, and then returns a stream that emits this model on each allowed click. Clicks are ignored
 * until the finish event sets canTap. OnDestroy disposes the stream and destroys the particle
 * object, and Teardown leads there by destroying this object.
 */
using System;
using UnityEngine;
using UniRx;

public class QuestClearModel : MonoBehaviour {
    [SerializeField]
    private AnimationEventTrigger animationEvent;

    [SerializeField]
    private GameObject particlePrefab;

    private GameObject particleObject;
    private Subject<QuestClearModel> tapPublisher;

    private bool canTap = false;

    public void Prepare() {
        var effectCamera = GameObject.Find ("EffectCamera");

        particleObject = Instantiate(particlePrefab) as GameObject;
        particleObject.transform.parent = effectCamera.transform;
        // The particle object sits 150 units up from the effect camera's origin in the camera's
        // local space.
        particleObject.transform.localPosition = new Vector3(0, 150);
        
        animationEvent.OnAnimationFinishAsObservable().Take(1).Subscribe((_) => {
            OnAnimationFinish();
        });
        SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.Victory);
        
        animationEvent.OnAnimationFinishAsObservable()
        .Subscribe((_) => OnAnimationFinish());
    }

    public IObservable<QuestClearModel> PlayAsync()  {
        // tapPublisher also works as the once-only guard, so a second PlayAsync returns the
        // existing stream without preparing again.
        if (tapPublisher == null) {
            Prepare();
            tapPublisher = new Subject<QuestClearModel>();
            canTap = false;
        }

        return tapPublisher.AsObservable();
    }

    public void Teardown() {
        canTap = false;
        Destroy(gameObject);
    }

    private void OnAnimationFinish() {
        // A finish event that arrives while there is no stream leaves canTap false.
        if (tapPublisher != null) {
            canTap = true;
        }
    }

    private void OnClick()  {
        // Emits only after the animation has finished and while the stream exists.
        if (!canTap || tapPublisher == null) {
            return;
        }

        tapPublisher.OnNext(this);
    }

    private void OnDestroy() {
        // Cleanup runs only if PlayAsync created a stream.
        if (tapPublisher != null) {
            tapPublisher.Dispose();
            tapPublisher = null;
            canTap = false;
            
            Destroy(particleObject);
        }
    }
}
