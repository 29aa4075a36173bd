/*
 * Plays the composite-result and level-up animations and reports their end through a promise. Each
 * play method first calls Stop to hide every effect object and disable the animator. It then
 * registers a finish callback on the animator's AnimationEventHook, turns on the matching effect
 * object, starts an Animator state and plays a sound effect. The promise resolves only when
 * onFinishHook fires, and that callback calls Stop again.
 */
using UnityEngine;
using Promises;

/** 合成結果アニメーション */
public class CompositeAnimationPart : MonoBehaviour
{
	[SerializeField]
	Animator animator;
    
    [SerializeField] GameObject successObject;
    [SerializeField] GameObject greatSuccessObject;
    [SerializeField] GameObject superSuccessObject;
    [SerializeField] GameObject levelUpObject;

	public Promise PlayCompositeAnimation(CompositeSuccessType successType = CompositeSuccessType.None)
	{
        this.Stop();

        var deferred = new Deferred();
        var hook = this.animator.GetComponent<AnimationEventHook>();
        // The assignment replaces any earlier callback, so only the newest play call's promise is
        // resolved by this hook. A promise from an interrupted play is left unresolved.
        hook.onFinishHook = () =>
        {
            this.Stop();
            deferred.Resolve();
        };

		this.animator.enabled = true;
        
        // アニメーションを変更
		switch (successType)
		{
		case CompositeSuccessType.Success:
			this.successObject.SetActive(true);
			this.animator.Play("Success1");
			break;
            
		case CompositeSuccessType.GreatSuccess:
            this.greatSuccessObject.SetActive(true);
			this.animator.Play("Success2");
			break;
			
        case CompositeSuccessType.SuperSuccess:
            this.superSuccessObject.SetActive(true);
			this.animator.Play("Success3");
			break;
            
        // None and Skill both play the SkillLevelUp state, and neither turns on an effect object.
        case CompositeSuccessType.None:
        case CompositeSuccessType.Skill:
			this.animator.Play("SkillLevelUp");
            break;
			
		default:
			break;
		}
        
		SoundEffect.PlaySE(AudioService.Instance, SoundEffect.Key.Gauge);

        return deferred;
	}

    public Promise PlayLevelUpAnimation()
    {
        this.Stop();

        var deferred = new Deferred();
        var hook = this.animator.GetComponent<AnimationEventHook>();
        hook.onFinishHook = () =>
        {
            this.Stop();
            deferred.Resolve();
        };

        this.levelUpObject.SetActive(true);

		this.animator.enabled = true;
		this.animator.Play("LevelUp");

        SoundEffect.PlaySE(AudioService.Instance, SoundEffect.Key.LevelUp);

        return deferred;
    }

    public void Stop()
    {
        this.animator.enabled = false;
        this.successObject.SetActive(false);
        this.greatSuccessObject.SetActive(false);
        this.superSuccessObject.SetActive(false);
        this.levelUpObject.SetActive(false);
    }
}
