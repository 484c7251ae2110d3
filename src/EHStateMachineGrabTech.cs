/*
 * An animator state behaviour that only declares a GrabBreak trigger hash and a character field.
 */
using UnityEngine;

public class EHStateMachineGrabTech : StateMachineBehaviour 
{
    readonly int Anim_GrabBreak = Animator.StringToHash("GrabBreak");

    protected EHPlayableCharacter AssociatedCharacter;
}
