/*
 * Concrete AI states that each act once on entry, queuing inputs through the state machine after
 * the base entry reset. The CreateAssetMenu attributes let them be created as assets.
 * EHAIAttackState picks one button per entry by weight.
 */
using System;
using UnityEngine;

namespace VeldeTra.ProjectHolo.AI
{
    [CreateAssetMenu(fileName = "AttackState", menuName = "AI/AttackState", order = 1)]
    public class EHAIAttackState : EHAIState
    {
        [Serializable]
        private struct FAttackWeight
        {
            public float Weight;
            public EHBaseController.EButtonInput AttackButton;
        }
        
        /// <summary>
        /// Weights need not sum to 1; each attack's chance is its weight over their total.
        /// </summary>
        [SerializeField]
        FAttackWeight[] AttackWeights;

        private float TotalWeight = 0f;
        
        public override void InitializeState(EHAIStateMachine StateMachine)
        {
            base.InitializeState(StateMachine);
            TotalWeight = 0f;
            foreach (FAttackWeight Weight in AttackWeights)
            {
                TotalWeight += Weight.Weight;
            }
        }

        public override void OnStateEnter()
        {
            base.OnStateEnter();

            FAttackWeight ChosenAttack = GetRandomAttack();
            StateMachine.PerformAction(ChosenAttack.AttackButton);
            // Releases the buttons two frames after the chosen press.
            StateMachine.PerformAction(EHBaseController.EButtonInput.None, 2);
        }

        /// <summary>
        /// Subtracts each weight from a roll in [0, TotalWeight]: with weights 2, 1, 1 and a roll
        /// of 2.5 the remainder goes to 0.5, then -0.5, so the second attack is chosen.
        /// </summary>
        private FAttackWeight GetRandomAttack()
        {
            float Weight = UnityEngine.Random.Range(0f, TotalWeight);
            foreach (FAttackWeight Attack in AttackWeights)
            {
                Weight -= Attack.Weight;
                if (Weight <= 0f)
                {
                    return Attack;
                }
            }

            // Fallback when the subtraction never reaches zero, for example through float
            // rounding.
            return AttackWeights[0];
        }
    }

    [CreateAssetMenu(fileName = "DashBackState", menuName = "AI/DashBackState", order = 1)]
    public class EHAIDashBackFromOpponent : EHAIState
    {
        public override void OnStateEnter()
        {
            base.OnStateEnter();
            StateMachine.PerformDash(false);
        }
    }
    
    [CreateAssetMenu(fileName = "DashForwardState", menuName = "AI/DashForwardState", order = 1)]
    public class EHAIDashTowardOpponent : EHAIState
    {
        public override void OnStateEnter()
        {
            base.OnStateEnter();
            StateMachine.PerformDash(true);
        }
    }
    
    [CreateAssetMenu(fileName = "IdleState", menuName = "AI/IdleState", order = 1)]
    public class EHAIIdleState : EHAIState
    {
        public override void OnStateEnter()
        {
            base.OnStateEnter();
            // Queues an empty input on the current frame, releasing anything held.
            StateMachine.PerformAction(EHBaseController.EButtonInput.None);
        }
    }

    public class EHAIWalkForwardState : EHAIState
    {
        public override void OnStateEnter()
        {
        }
    }
}
