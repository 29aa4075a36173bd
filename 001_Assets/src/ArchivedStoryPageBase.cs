/*
 * Holds the shared scene references and the animation and fade helpers for the archived story
 * page. PrepareCache must run before the animation or list code, because it fills the transforms,
 * scroll view, animator and event hook from fixed hierarchy paths. PlayAnimation, FadeIn and
 * FadeOut each return a Promises.Deferred, which is resolved from an animation event or an iTween
 * callback.
 */
using System;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;

public class ArchivedStoryPageBase : Page
{
	#region Variable
	protected Promises.Deferred fadeDeferred;
	protected Promises.Deferred animationDeferred;

	protected UIScrollView scrollView;
	protected UIScrollBar scrollBar;

	protected Transform listTransform;

	protected Transform animationTransrorm;
	protected Transform animationBGTransrorm;
	protected Transform chapterTransform;
	protected Transform storyTransform;

	protected UnityEngine.Animator animator;
	protected AnimationEventHook animationEventHook;
	protected List<string> forwordStates = new List<string>() { "StoryPage" };
	protected List<string> reverseStates = new List<string>() { "StoryPageReverse" };

	protected GameObject chapterPartPrefab;
	protected GameObject storyPartPrefab;

	protected int selectedChapterTypeId = 0;
	protected int selectedChapterId = 0;
	protected int selectedAreaId = 0;
	public List<API.ArchivedStoryResponse> archivedStoryList;
	#endregion

	#region prepare / teardown
	protected void PreparePrefab()
	{
		chapterPartPrefab = Resources.Load<GameObject>(
			"OtherMenu/Prefabs/Story/StoryLogChapterPart");
		storyPartPrefab = Resources.Load<GameObject>(
			"OtherMenu/Prefabs/Story/StoryLogStoryPart");
	}

	protected void PrepareCache()
	{
		scrollView = transform.Find("Tween/StoryAnimation/Chapter/Scroll View").GetComponent<UIScrollView>();
		scrollBar = transform.Find("Tween/StoryAnimation/Chapter/Scroll Bar").GetComponent<UIScrollBar>();
		listTransform = scrollView.transform.Find("Grid");

		animationTransrorm = transform.Find("Tween/StoryAnimation");
		animationBGTransrorm = animationTransrorm.Find("AnimationBG");
		storyTransform = animationTransrorm.Find("Story");
		chapterTransform = animationTransrorm.Find("Chapter");

		animator = animationTransrorm.GetComponent<Animator>();
		animationEventHook = animationTransrorm.GetComponent<AnimationEventHook>();
		CacheTransformHook();
	}
	/// <summary>
	/// Empty hook that subclasses can override to cache more transforms once the shared ones are
	/// found.
	/// </summary>
	protected virtual void CacheTransformHook()
	{
	}
	#endregion

	#region Animation
	/// <summary>
	/// Plays the state from its start on the default layer. Forward states resolve when the finish
	/// event fires and reverse states when the start event fires. A state in neither list gets no
	/// hook, so its promise resolves only if EndPlayAnimation is reached some other way.
	/// </summary>
	protected Promises.Promise PlayAnimation(string animationState)
	{
		animationDeferred = new Promises.Deferred();
		animator.enabled = true;
		animator.Play(animationState, -1, 0);
		if (forwordStates.Contains(animationState)) {
			animationEventHook.onFinishHook = EndPlayAnimation;
		}
		if (reverseStates.Contains(animationState)) {
			animationEventHook.onStartHook = EndPlayAnimation;
		}

		return animationDeferred;
	}
	/// <summary>
	/// Clears both hooks so a later animation event cannot resolve the promise again, and disables
	/// the animator to stop it where it is.
	/// </summary>
	protected void EndPlayAnimation()
	{
		animator.enabled = false;
		animationEventHook.onStartHook = null;
		animationEventHook.onFinishHook = null;
		if (animationDeferred != null) {
			animationDeferred.Resolve();
		}
	}
	protected void ResetAnimationBgColor()
	{
		animationBGTransrorm.GetComponent<AnimatedColor>().color = Color.white;
	}

	#region Fade
	protected Promises.Promise FadeIn()
	{
		fadeDeferred = new Promises.Deferred();
		FadeCore(0f, 1f);
		return fadeDeferred;
	}
	protected Promises.Promise FadeOut()
	{
		fadeDeferred = new Promises.Deferred();
		FadeCore(1f, 0f);
		return fadeDeferred;
	}

	/// <summary>
	/// iTween calls OnFadeUpdate and OnFadeComplete by name on this GameObject over 0.5 seconds
	/// with an ease-out sine curve. Each fade replaces fadeDeferred, so only the newest promise is
	/// resolved.
	/// </summary>
	protected void FadeCore(float from, float to)
	{
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", from,
			"to", to,
			"time", 0.5f,
			"easetype", iTween.EaseType.easeOutSine,
			"delay", 0.0f,
			"onupdate", "OnFadeUpdate",
			"oncomplete", "OnFadeComplete"
		));
	}
	protected void OnFadeUpdate(float value)
	{
		// The Tween child is looked up on every update step.
		transform.Find("Tween").GetComponent<UIWidget>().alpha = value;
	}
	protected void OnFadeComplete()
	{
		if (fadeDeferred != null) {
			fadeDeferred.Resolve();
		}
	}
	#endregion
	#endregion
}
