/*
 * Animator state behaviour that marks the character on the animator's object as attacking while
 * the state runs, calling CheckOpponentDirection(true) on entry and clearing IsAttacking on exit.
 */
using VeldeTra.ProjectHolo;
using UnityEngine;

namespace VeldeTra.StateMachine
{
public class EHStateMachineAttack : StateMachineBehaviour
{
    [SerializeField]
    private float CustomSpeed;

    protected EHPlayableCharacter AssociatedCharacter;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo StateInfo, int LayerIndex)
    {
        base.OnStateEnter(animator, StateInfo, LayerIndex);
        // Looked up on the first entry and cached for later ones.
        if(!AssociatedCharacter)
        {
            AssociatedCharacter = animator.GetComponent<EHPlayableCharacter>();
        }

        AssociatedCharacter.CheckOpponentDirection(true);
        AssociatedCharacter.IsAttacking = true;
    }
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateExit(animator, stateInfo, layerIndex);
        // Nothing to clear if no character was cached.
        if(!AssociatedCharacter) return;
        AssociatedCharacter.IsAttacking = false;
    }
}
}
