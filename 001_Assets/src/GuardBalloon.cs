/*
 * Shows a balloon with the sprite for a Perfect, Good or Miss guard result, playing its animation
 * and deactivating itself again when that animation reports it has finished.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class GuardBalloon : MonoBehaviour
{
    public static readonly Dictionary<GuardResult, string> SPRITE_NAME_MAP = new Dictionary<GuardResult, string>()
    {
        {GuardResult.Perfect, "GuardBalloonPerfect"}, {GuardResult.Good, "GuardBalloonGood"}, {GuardResult.Miss, "GuardBalloonMiss"}
    };

    [SerializeField]
    private Animator animator;

    [SerializeField]
    private UISprite textSprite;

    private AnimationEventTrigger eventTrigger;

    void Awake()
    {
        this.eventTrigger = animator.GetComponent<AnimationEventTrigger>();
        this.eventTrigger.OnAnimationFinishAsObservable().Subscribe(_ => OnFinish()).AddTo(this);
    }

    public void Play(GuardResult result)
    {
        // Any other result is ignored, and the balloon is not activated.
        if (!SPRITE_NAME_MAP.ContainsKey(result)) { return; }

        gameObject.SetActive(true);

        textSprite.spriteName = SPRITE_NAME_MAP[result];
        eventTrigger.Animator.Play("GuardBalloonAnimation");
    }

    private void OnFinish()
    {
        gameObject.SetActive(false);
    }
}
