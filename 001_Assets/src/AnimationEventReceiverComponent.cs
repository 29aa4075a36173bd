/*
 * Forwards an animation-event callback to another GameObject by sending it the configured message
 * name, and does nothing while no target is set.
 */
using UnityEngine;

/// <summary>
/// AnimationからのCallback。
/// targetに指定したGameObjectについているメソッドを呼びます
/// </summary>
public class AnimationEventReceiverComponent : MonoBehaviour
{
    public GameObject target;

    public string message = "OnChildAnimationFinish";

    public void OnAnimationFinish()
    {
        if (this.target != null)
        {
            this.target.SendMessage(this.message);
        }
    }
}
