using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Serialization;
using UnityEngine.UIElements;

namespace VeldeTra.ProjectHolo.AI
{
    public abstract class EHAIState : ScriptableObject
    {
        public int StateId;
        [SerializeField]
        protected List<EHTransition> Transitions;
        
        protected EHAIStateMachine StateMachine;

        public virtual void InitializeState(EHAIStateMachine StateMachine)
        {
            this.StateMachine = StateMachine;
        }
        
        public virtual void OnStateEnter() {}
        
        public virtual void OnStateExit() {}
        
        public virtual void TickState(int FramesSinceLastTick) {}

        public EHTransition EvaluateStateLeave()
        {
            foreach (EHTransition Transition in Transitions)
            {
                bool EvaluationResult = Transition.Evaluate(StateMachine);
                if (EvaluationResult)
                {
                    return Transition;
                }
            }
            return null;
        }
    }
}
