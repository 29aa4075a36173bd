/*
 * When the animator leaves a state machine, calls OnAnimatorExit on the IAnimatorExitHandler
 * components of the animator's own GameObject.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class AnimatorExitTrigger : StateMachineBehaviour
{
    override public void OnStateMachineExit(Animator animator, int stateMachinePathHash)
    {
        ExecuteEvents.Execute<IAnimatorExitHandler>(animator.gameObject, null,
            (handler, data) => { handler.OnAnimatorExit(animator); });
    }
}
