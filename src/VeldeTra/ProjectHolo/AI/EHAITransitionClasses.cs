using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace VeldeTra.ProjectHolo.AI
{
    public enum EConditionType
    {
        Equal,
        NotEqual,
        Greater,
        Lesser,
    }
    
    [Serializable]
    public class EHCondition
    {
        public int PropertyId;
        public EConditionType Evaluator;
        public float TargetValue;

        public override string ToString()
        {
            string Result = $"{PropertyId} {Evaluator} {TargetValue}";
            return Result;
        }
    }
    
    public class EHTransition : ScriptableObject
    {
        [FormerlySerializedAs("ToStateMachine")] [SerializeReference]
        private EHAIState AIStateWhenTransitioned;
        
        [SerializeReference]
        private List<EHCondition> conditions = new List<EHCondition>();

        public List<EHCondition> Conditions => conditions;

        public void AddCondition(EHCondition newCondition)
        {
            conditions.Add(newCondition);
        }

        public bool Evaluate(EHAIStateMachine StateMachine)
        {
            foreach (EHCondition Condition in conditions)
            {
                EHAIProperty Property = StateMachine.GetProperty(Condition.PropertyId);
                if (!Property.Evaluate(Condition.Evaluator, Condition.TargetValue))
                {
                    return false;
                }
            }
            return true;
        }
        
        public EHAIState GetAIState()
        {
            return AIStateWhenTransitioned;
        }
    }
}
