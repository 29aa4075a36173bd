using System;
using UniRx;
using UnityEngine;

/// <summary>
/// アニメーションの開始・終了のイベントを Observable で流す.
/// クリップのイベントが来ない時は、Animator のステートが最後まで進んだ時点で終了とする.
/// </summary>
public class AnimationEventTrigger : MonoBehaviour
{
	readonly Subject<UniRx.Unit> onAnimationStart = new Subject<UniRx.Unit>();
	readonly Subject<UniRx.Unit> onAnimationFinish = new Subject<UniRx.Unit>();

	Animator animator;
	int watchingStateHash = -1;
	float lastNormalizedTime;
	bool isFinishNotified = true;

	public Animator Animator
	{
		get { return animator ?? (animator = GetComponent<Animator>()); }
	}

	public IObservable<UniRx.Unit> OnAnimationStartAsObservable()
	{
		return onAnimationStart;
	}

	public IObservable<UniRx.Unit> OnAnimationFinishAsObservable()
	{
		return onAnimationFinish;
	}

	/// <summary>アニメーションイベント: 開始.</summary>
	public void OnAnimationStart()
	{
		onAnimationStart.OnNext(UniRx.Unit.Default);
	}

	/// <summary>アニメーションイベント: 終了.</summary>
	public void OnAnimationFinish()
	{
		isFinishNotified = true;
		onAnimationFinish.OnNext(UniRx.Unit.Default);
	}

	protected virtual void Update()
	{
		if (Animator == null || !Animator.isActiveAndEnabled) {
			return;
		}
		var stateInfo = Animator.GetCurrentAnimatorStateInfo(0);
		if (stateInfo.shortNameHash != watchingStateHash || stateInfo.normalizedTime < lastNormalizedTime) {
			watchingStateHash = stateInfo.shortNameHash;
			isFinishNotified = false;
			OnAnimationStart();
		}
		lastNormalizedTime = stateInfo.normalizedTime;
		if (!isFinishNotified && stateInfo.normalizedTime >= 1f) {
			OnAnimationFinish();
		}
	}
}
