// Stand-in for UniRx.Triggers: ObservableStateMachineTrigger, an animator state behaviour whose state entries are a stream.
using System;
using UnityEngine;

namespace UniRx.Triggers
{
	public class ObservableStateMachineTrigger : StateMachineBehaviour
	{
		public class OnStateInfo
		{
			public Animator Animator { get; private set; }
			public AnimatorStateInfo StateInfo { get; private set; }
			public int LayerIndex { get; private set; }

			public OnStateInfo(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
				Animator = animator;
				StateInfo = stateInfo;
				LayerIndex = layerIndex;
			}
		}

		Subject<OnStateInfo> onStateEnter;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			if (onStateEnter != null) {
				onStateEnter.OnNext(new OnStateInfo(animator, stateInfo, layerIndex));
			}
		}

		public IObservable<OnStateInfo> OnStateEnterAsObservable() {
			return onStateEnter ?? (onStateEnter = new Subject<OnStateInfo>());
		}
	}
}
