using UnityEngine;

namespace VeldeTra.ProjectHolo.AI
{
    public enum EPropertyType
    {
        Bool,
        Int,
        Float,
        Trigger
    }

    public class EHAIProperty
    {
        public EPropertyType PropertyType;
        public int PropertyId;

        public static EHAIProperty GeneratePropertyFromType(EPropertyType PropertyType, string PropertyName)
        {
            switch (PropertyType)
            {
                case EPropertyType.Bool:
                    return new EHAIBoolProperty(PropertyName);
                case EPropertyType.Int:
                    return new EHAIIntProperty(PropertyName);
                case EPropertyType.Float:
                    return new EHAIFloatProperty(PropertyName);
                case EPropertyType.Trigger:
                    return new EHAITriggerProperty(PropertyName);
            }
            return null;
        }

        public virtual void SetValue(float Value)
        {
        }

        public virtual float GetValue()
        {
            return 0f;
        }

        public virtual void ResetValue()
        {
        }

        public virtual bool Evaluate(EConditionType conditionEvaluator, float TargetValue)
        {
            return false;
        }

        public override string ToString()
        {
            return string.Format("{0} - {1} : {2}", PropertyId, PropertyType, GetValue());
        }
    }

    public class EHAIBoolProperty : EHAIProperty
    {
        public bool Value;

        public EHAIBoolProperty(string PropertyName)
        {
            PropertyId = Animator.StringToHash(PropertyName);
            PropertyType = EPropertyType.Bool;
        }
        
        public override void SetValue(float Value)
        {
            this.Value = Value >= 0.5f;
        }

        public override float GetValue()
        {
            return Value ? 1f : 0f;
        }

        public override void ResetValue()
        {
            Value = false;
        }

        public override bool Evaluate(EConditionType conditionEvaluator, float TargetValue)
        {
            bool Evaluator = TargetValue >= 0.5f;
            switch (conditionEvaluator)
            {
                case EConditionType.Equal:
                    return Evaluator == Value;
                case EConditionType.NotEqual:
                    return Evaluator != Value;
            }
            return false;
        }
    }

    public class EHAIFloatProperty  : EHAIProperty
    {
        public float Value;

        public EHAIFloatProperty(string PropertyName)
        {
            PropertyId = Animator.StringToHash(PropertyName);
            PropertyType = EPropertyType.Float;
        }

        public override void SetValue(float Value)
        {
            this.Value = Value;
        }

        public override float GetValue()
        {
            return Value;
        }

        public override void ResetValue()
        {
            Value = 0;
        }

        public override bool Evaluate(EConditionType ConditionEvaluator, float TargetValue)
        {
            switch (ConditionEvaluator)
            {
                case EConditionType.Equal:
                    return Mathf.Approximately(TargetValue, Value);
                case EConditionType.NotEqual:
                    return !Mathf.Approximately(TargetValue, Value);
                case EConditionType.Greater:
                    return Value > TargetValue;
                case EConditionType.Lesser:
                    return Value < TargetValue;
            }
            return false;
        }
    }

    public class EHAIIntProperty : EHAIProperty
    {
        public int Value;
        
        public EHAIIntProperty(string PropertyName)
        {
            PropertyId = Animator.StringToHash(PropertyName);
            PropertyType = EPropertyType.Int;
        }

        public override void SetValue(float Value)
        {
            this.Value = Mathf.CeilToInt(Value);
        }

        public override float GetValue()
        {
            return Value;
        }

        public override void ResetValue()
        {
            Value = 0;
        }

        public override bool Evaluate(EConditionType ConditionEvaluator, float TargetValue)
        {
            int EvaluateTo = Mathf.CeilToInt(TargetValue);
            switch (ConditionEvaluator)
            {
                case EConditionType.Equal:
                    return EvaluateTo == Value;
                case EConditionType.NotEqual:
                    return EvaluateTo != Value;
                case EConditionType.Greater:
                    return Value > EvaluateTo;
                case EConditionType.Lesser:
                    return Value < EvaluateTo;
            }
            return false;
        }
    }

    public class EHAITriggerProperty : EHAIBoolProperty
    {
        public EHAITriggerProperty(string PropertyName) : base(PropertyName)
        {
            PropertyId = Animator.StringToHash(PropertyName);
            PropertyType = EPropertyType.Trigger;
        }
    }
}
