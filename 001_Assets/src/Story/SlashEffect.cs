/*
 * Plays the StorySlash animation and returns a Deferred that resolves when the finish hook calls
 * EndPlayAnimation.
 */
using Promises;
using UnityEngine;

namespace Story
{
public class SlashEffect : MonoBehaviour
{
	private Animator animator;
	private RuntimeAnimatorController animatorController;
	private AnimationEventHook animationEventHook;
	private Deferred animationDeferred;
	private Deferred effectDeffered;

	public Deferred Play()
	{
		animationDeferred = new Deferred();

		animator = GetComponent<Animator>();

		this.gameObject.SetActive(true);

		animationEventHook = GetComponent<AnimationEventHook>();
		PlayAnimation("StorySlash");

		return animationDeferred;
	}

	private void PlayAnimation (string animation)
	{
		animator.enabled = true;
		// Layer -1 and normalized time 0 restart the clip from its start, even if it has played
		// before.
		animator.Play(animation, -1, 0.0f);
		animationEventHook.onFinishHook = EndPlayAnimation;
	}

	/// <summary>
	/// Relies on the fields that Play sets. It clears the hook before resolving, so the hook fires
	/// once per Play.
	/// </summary>
	public void EndPlayAnimation()
	{
		animator.enabled = false;
		animationEventHook.onFinishHook = null;

		if (animationDeferred != null)
		{
			animationDeferred.Resolve();
		}
	}

}

}
