/*
 * Effect-specific subclass of AnimationEventTrigger that adds no members.
 */
using UnityEngine;


public class EffectAnimationEventTrigger : AnimationEventTrigger {

}
