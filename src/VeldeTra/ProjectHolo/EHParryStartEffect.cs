/*
 * Holds an actor in place during the start of a parry, and ends on the actor's next state change.
 * OnBeginEffect cancels any dash, zeroes velocity, scales gravity, records the current animation
 * id and subscribes to state changes. Either the state-change callback or a tick that sees a
 * different animation id flags the effect for removal. OnEndEffect restores the saved gravity
 * scale and unsubscribes, so it must pair with OnBeginEffect.
 */
using UnityEngine;

namespace VeldeTra.ProjectHolo
{
    [CreateAssetMenu(fileName = "ParryStartEffect", menuName = "GameplayEffects/ParryStartEffect", order = 1)]
    public class EHParryStartEffect : EHEffect
    {
        /// <summary>
        /// Although serialized, this is overwritten in OnBeginEffect with the actor's gravity scale
        /// and sits outside the state holder.
        /// </summary>
        [SerializeField] private float CachedGravityScale;
        /// <summary>
        /// A multiplier, not an absolute value: an actor gravity of 3 with GravityScale 0.5 becomes
        /// 1.5, then returns to 3 at the end.
        /// </summary>
        [SerializeField] private float GravityScale;

        private class ParryStartStateHolder : EffectStateHolder
        {
            public EHPhysics2D CachedActorPhysics;
            public EHStateMachine CachedStateMachine;
            public int CachedStateId;
        }

        private ParryStartStateHolder parryStartStateHolder;
        private EHPhysics2D r_CachedActorPhysics { get { return parryStartStateHolder.CachedActorPhysics; } set { parryStartStateHolder.CachedActorPhysics = value; } }
        private EHStateMachine r_CachedStateMachine { get { return parryStartStateHolder.CachedStateMachine; } set { parryStartStateHolder.CachedStateMachine = value; } }
        private int r_CachedStateId { get { return parryStartStateHolder.CachedStateId; } set { parryStartStateHolder.CachedStateId = value; } }

        protected override EffectStateHolder CreateNewEffectSaveState()
        {
            return new ParryStartStateHolder();
        }

        protected override void Awake()
        {
            base.Awake();
            parryStartStateHolder = EffectSaveState as ParryStartStateHolder;
        }

        public override void OnBeginEffect()
        {
            base.OnBeginEffect();

            // Any running dash effect ends before the velocity is zeroed below.
            r_EffectManagerComponent.RemoveEffectByType(EEffectType.Dash);

            r_CachedStateMachine = r_EffectManagerComponent.GetAssociatedActor().ActorStateMachine;
            r_CachedStateId = r_CachedStateMachine.GetCurrentAnimationId();
            // This subscription must be removed in OnEndEffect, otherwise the state machine keeps
            // calling into this effect.
            r_CachedStateMachine.OnStateChangedDel += OnStateChangedEvent;

            r_CachedActorPhysics = r_EffectManagerComponent.GetAssociatedActor().ActorPhysics;
            // Actors without physics skip the freeze and the gravity change, and OnEndEffect skips
            // the restore to match.
            if (r_CachedActorPhysics)
            {
                r_CachedActorPhysics.r_Velocity = FVector2.Zero;
                CachedGravityScale = r_CachedActorPhysics.r_GravityScale;
                r_CachedActorPhysics.r_GravityScale = GravityScale * r_CachedActorPhysics.r_GravityScale;
            }
        }

        public override void OnEndEffect()
        {
            base.OnEndEffect();

            if (r_CachedActorPhysics)
            {
                r_CachedActorPhysics.r_GravityScale = CachedGravityScale;
            }
            r_CachedStateMachine.OnStateChangedDel -= OnStateChangedEvent;
        }

        public override void TickEffect()
        {
            base.TickEffect();

            // Polling the animation id also ends the effect when the id changes without
            // OnStateChangedDel having fired.
            if (r_CachedStateId != r_CachedStateMachine.GetCurrentAnimationId())
            {
                r_ReadyToRemove = true;
            }
        }

        /// <summary>
        /// Any state change ends the effect; the new state id is ignored.
        /// </summary>
        private void OnStateChangedEvent(int StateId)
        {
            r_ReadyToRemove = true;
        }
    }
}
