using System;
using UnityEngine;

/// <summary>
/// アニメーションの開始・終了のイベントを受けてフックを呼ぶ.
/// クリップのイベントが来ない時は、Animator のステートが最後まで進んだ時点で終了とする.
/// </summary>
public class AnimationEventHook : MonoBehaviour
{
	public Action onStartHook;
	public Action onFinishHook;

	Animator animator;
	int watchingStateHash;
	bool isFinishNotified = true;
	float lastNormalizedTime;

	void Awake()
	{
		animator = GetComponent<Animator>();
	}

	/// <summary>アニメーションイベント: 開始.</summary>
	public void OnAnimationStart()
	{
		if (onStartHook != null) {
			onStartHook();
		}
	}

	/// <summary>アニメーションイベント: 終了.</summary>
	public void OnAnimationFinish()
	{
		isFinishNotified = true;
		if (onFinishHook != null) {
			onFinishHook();
		}
	}

	void Update()
	{
		if (animator == null || !animator.isActiveAndEnabled) {
			return;
		}
		var stateInfo = animator.GetCurrentAnimatorStateInfo(0);
		// 別のステート、または同じステートの再生し直し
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
