/*
 * On entry, after the base enter logic, forces the opponent into the GrabBreak state and applies a
 * pooled knockback effect to them, built from the hit data of this state's first clip. It then
 * raises a ThrowBreak event notice. Nothing beyond the base logic runs when no opponent controller
 * is found.
 */
using VeldeTra.ProjectHolo;
using UnityEngine;

[CreateAssetMenu(fileName = "GrabTechState", menuName = "StateMachine/GrabTechState", order = 1)]
public class EHStateGrabTech : EHState
{
    /// <summary>
    /// Hashed once for the type, so each entry avoids hashing the name again.
    /// </summary>
    private static readonly int Anim_GrabBreak = Animator.StringToHash("GrabBreak");

    public override void OnStateEnter()
    {
        base.OnStateEnter();
        var Character = (EHPlayableCharacter)StateMachine.GetAssociatedActor();
        var OpponentController = Character.CharacterController.GetOpponentController();

        //Might have been double thrown, so need to check null here
        if (!OpponentController)
            return;

        var OpponentCharacter = OpponentController.PossessedCharacter;
        OpponentCharacter.ActorStateMachine.PlayState(Anim_GrabBreak);

        // Get Hit Data for throw break effect knockback
        Character.AttackComponent.CachedAttackTable.GetHitDataFromAnimationId(ClipDataList[0].GetClipHashIdAtIndex(0),0, out var HitData);
        var ThrowBreakEffect = EHGameInstance.Instance.SpawnPoolManager.SpawnEffect(GetDefaultKnockbackEffect());
        // The sign of this character's X scale sets the knockback direction, so it flips with
        // facing.
        ThrowBreakEffect.r_KnockbackVelocity = Mathf.Sign(Character.GetScale().X) * HitData.Knockback;
        ThrowBreakEffect.SetDurationFrames(HitData.HitStunFrames);
        OpponentCharacter.EffectManagerComponent.ApplyEffect(ThrowBreakEffect);
            
        Character.CharacterController.PlayerState.OnEventNotice.Invoke(EEventNoticeType.ThrowBreak);
    }

    
    private EHKnockbackEffect GetDefaultKnockbackEffect()
    {
        return (EHGameInstance.Instance.GameMode as EHLocalGameMode).DefaultKnockbackEffect;
    }
}
