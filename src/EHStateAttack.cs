/*
 * Marks the character as attacking for the whole state; on entry, when not in the air, it also
 * makes the character check the opponent's direction.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ActorState", menuName = "StateMachine/AttackState", order = 1)]
public class EHStateAttack : EHState
{
    public override void OnStateEnter()
    {
        base.OnStateEnter();

        var Character = (EHPlayableCharacter)StateMachine.GetAssociatedActor();

        if (!Character.MovementComponent.r_IsInAir)
        {
            //Check Guard Direction
            Character.CheckOpponentDirection(true);
        }
        Character.IsAttacking = true;
    }

    public override void OnStateExit()
    {
        base.OnStateExit();
        var Character = (EHPlayableCharacter)StateMachine.GetAssociatedActor();
        Character.IsAttacking = false;
    }
}
