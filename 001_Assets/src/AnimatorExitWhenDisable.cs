/*
 * Turns the whole Animator off once it exits a state machine.
 */
using UnityEngine;

public class AnimatorExitWhenDisable : StateMachineBehaviour
{
    override public void OnStateMachineExit(Animator animator, int stateMachinePathHash)
    {
        animator.enabled = false;
    }
}
