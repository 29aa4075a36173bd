/*
 * Base for album pages that caches transforms under "Tween/Animation" and provides Animator-driven
 * transitions and a 0.5 s alpha fade of the "Tween" widget. CacheTransform must run before the
 * other helpers, since they read its cached fields, and subclasses add to it through
 * CacheTransformHook. PlayAnimation, FadeIn and FadeOut return promises resolved by callbacks:
 * AnimationEventHook for animations and iTween's oncomplete for fades. Only one deferred of each
 * kind is held, so starting another replaces the earlier one, which this class then no longer
 * resolves.
 */
using System;
using System.Collections.Generic;
using Promises;
using UnityEngine;

public class AlbumPageBase : Page
{
	protected Deferred fadeDeferred;

	protected Deferred animationDeferred;

	protected Transform animationTransrorm;

	protected Transform animationBGTransrorm;

	protected Transform categoryTransform;

	protected Transform pageTransform;

	protected Transform noUnitLabelTransform;

	protected Animator animator;

	protected AnimationEventHook animationEventHook;

	/// <summary>
	/// Forward states resolve on the animation's finish hook and reverse states on its start hook,
	/// while a state in neither list leaves the promise unresolved and the animator enabled.
	/// </summary>
	protected List<string> forwordStates = new List<string> { "PictureBookCategory", "PictureBook" };

	protected List<string> reverseStates = new List<string> { "PictureBookCategoryReverse", "PictureBookReverse" };

	protected void CacheTransform()
	{
		animationTransrorm = base.transform.Find("Tween/Animation");
		animationBGTransrorm = animationTransrorm.Find("AnimationBG");
		pageTransform = animationTransrorm.Find("Page1");
		categoryTransform = animationTransrorm.Find("Category");
		animator = animationTransrorm.GetComponent<Animator>();
		animationEventHook = animationTransrorm.GetComponent<AnimationEventHook>();
		noUnitLabelTransform = pageTransform.Find("Filter/NoUnitLabel");
		CacheTransformHook();
	}

	protected virtual void CacheTransformHook()
	{
	}

	protected void ShowNoUnitLabel(bool flag)
	{
		noUnitLabelTransform.gameObject.SetActive(flag);
	}

	protected Promise PlayAnimation(string animationState)
	{
		// Balanced by RestituteEnergy in EndPlayAnimation.
		SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy(this);
		animationDeferred = new Deferred();
		animator.enabled = true;
		animator.Play(animationState);
		if (forwordStates.Contains(animationState))
		{
			animationEventHook.onFinishHook = new Action(EndPlayAnimation);
		}
		if (reverseStates.Contains(animationState))
		{
			animationEventHook.onStartHook = new Action(EndPlayAnimation);
		}
		return animationDeferred;
	}

	protected void EndPlayAnimation()
	{
		animator.enabled = false;
		// Clearing both hooks keeps a leftover hook from ending the next animation early.
		animationEventHook.onStartHook = null;
		animationEventHook.onFinishHook = null;
		if (animationDeferred != null)
		{
			animationDeferred.Resolve();
		}
		SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this);
	}

	protected void ResetAnimationBgColor()
	{
		animationBGTransrorm.GetComponent<AnimatedColor>().color = Color.white;
	}

	protected Promise FadeIn()
	{
		fadeDeferred = new Deferred();
		FadeCore(0f, 1f);
		return fadeDeferred;
	}

	protected Promise FadeOut()
	{
		fadeDeferred = new Deferred();
		FadeCore(1f, 0f);
		return fadeDeferred;
	}

	protected void FadeCore(float from, float to)
	{
		// iTween calls OnFadeUpdate and OnFadeComplete by name on this GameObject, so renaming
		// either method silently stops fades updating or resolving.
		iTween.ValueTo(base.gameObject, iTween.Hash("from", from, "to", to, "time", 0.5f, "easetype", iTween.EaseType.easeOutSine, "delay", 0f, "onupdate", "OnFadeUpdate", "oncomplete", "OnFadeComplete"));
	}

	protected void OnFadeUpdate(float value)
	{
		base.transform.Find("Tween").GetComponent<UIWidget>().alpha = value;
	}

	protected void OnFadeComplete()
	{
		if (fadeDeferred != null)
		{
			fadeDeferred.Resolve();
		}
	}
}
