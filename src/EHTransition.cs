/*
 * Turns JSON transitions into runtime objects. Each condition is typed once, from its property's
 * declared type, as a bool, trigger, int or float test, and a transition passes only when all of
 * its conditions hold against the state machine's current property values. When a state takes a
 * transition, ResetTriggerVariables clears the triggers that transition tested, so a consumed
 * trigger cannot fire a later transition.
 */
using System.Collections.Generic;
using UnityEngine;

public class EHBoolTransitionCondition : EHTransitionCondition
{
    public EHBoolTransitionCondition(Condition condition) : base(condition) {}
    
    public override bool EvaluateCondition(AnimPropertyValue PropertyValue)
    {
        // Compares truth values: a condition Value of 1 needs the bool set, 0 needs it clear.
        return (Value != 0) == PropertyValue.BoolValue;
    }
}
public class EHTriggerTransitionCondition : EHTransitionCondition
{
    public EHTriggerTransitionCondition(Condition condition) : base(condition) { }

    public override bool EvaluateCondition(AnimPropertyValue PropertyValue)
    {
        // Ignores the condition's value and comparison; passes while the trigger is set.
        return PropertyValue.BoolValue;
    }
}

public class EHFloatTransitionCondition : EHTransitionCondition
{
    public EHFloatTransitionCondition(Condition condition) : base(condition) { }

    public override bool EvaluateCondition(AnimPropertyValue PropertyValue)
    {
        switch (ConditionType)
        {
            case EConditionType.Greater:
                // Uses the unrounded FloatValue, so a threshold of 0.5 stays 0.5 here.
                return PropertyValue.FloatValue > FloatValue;
            case EConditionType.Lesser:
                return PropertyValue.FloatValue < FloatValue;
            default:
                Debug.LogWarning("Unsupported Conditional Type for Float: " + ConditionType);
                return false;
        }
    }
}

public class EHIntTransitionCondition : EHTransitionCondition
{
    public EHIntTransitionCondition(Condition condition) : base(condition) { }

    public override bool EvaluateCondition(AnimPropertyValue PropertyValue)
    {
        switch (ConditionType)
        {
            case EConditionType.Equal:
                // Uses the rounded Value: a JSON threshold of 2.6 compares as 3.
                return PropertyValue.IntValue == Value;
            case EConditionType.NotEqual:
                return (PropertyValue.IntValue != Value);
            case EConditionType.Greater:
                return PropertyValue.IntValue > Value;
            case EConditionType.Lesser:
                return PropertyValue.IntValue < Value;
            default:
                Debug.LogWarning("Unsupported Conditional Type For Int: " + ConditionType);
                return false;
        }
    }
}

/// <summary>
/// The subclasses above override EvaluateCondition; this base version only logs and fails.
/// </summary>
public class EHTransitionCondition
{
    public int PropertyId { get; }
    public EConditionType ConditionType { get; }
    public int Value { get; }
    public float FloatValue { get; }
    public EHTransitionCondition(Condition condition)
    {
        PropertyId = Animator.StringToHash(condition.PropertyName);
        ConditionType = condition.ConditionType;
        // Both forms are kept so the int and float subclasses each compare against their own.
        Value = Mathf.RoundToInt(condition.Value);
        FloatValue = condition.Value;
    }

    public virtual bool EvaluateCondition(AnimPropertyValue PropertyValue)
    {
        Debug.LogWarning($"ConditionType: {PropertyValue.PropertyType} is not supported");
        return false;
    }

    public static EHTransitionCondition CreateTransitionCondition(EHStateMachine StateMachine, Condition condition)
    {
        var PropertyId = Animator.StringToHash(condition.PropertyName);
        // The property must be declared in the JSON AnimProperties, since GetAnimProperty indexes
        // the dictionary directly; InitializeStateMachine registers properties before it builds
        // any state.
        var Property = StateMachine.GetAnimProperty(PropertyId);

        // The property's declared type, not the condition, decides which test class is built.
        switch (Property.PropertyType)
        {
            case EPropertyType.Trigger:
                return new EHTriggerTransitionCondition(condition);
            case EPropertyType.Bool:
                return new EHBoolTransitionCondition(condition);
            case EPropertyType.Int:
                return new EHIntTransitionCondition(condition);
            case EPropertyType.Float:
                return new EHFloatTransitionCondition(condition);
            default:
                Debug.LogWarning("CreateTransitionCondition - Invalid Parameter Type: " + Property.PropertyType);
                return null;
        }
    }
}

public class EHTransition
{
    public string DebugName;
    
    /// <summary>
    /// Hash of the target state's name, matching the keys of the state machine's state map.
    /// </summary>
    public int StateId;
	/// <summary>
	/// -1 allows leaving from any clip step; 0 or more must equal the state's current clip step.
	/// </summary>
	public int ExitClipIndex;

    // if false, any clip is allowed to go into the state after the conditions are met
    public bool HasExitTime;

    public List<EHTransitionCondition> Conditions = new List<EHTransitionCondition>();

    public EHTransition(Transition transition, EHStateMachine StateMachine)
    {
        DebugName = transition.StateName;
        StateId = Animator.StringToHash(transition.StateName);
        ExitClipIndex = transition.ExitClipIndex;
        HasExitTime = transition.HasExitTime;

        if(transition.Conditions == null)
        {
            return;
        }

        foreach (Condition Condition in transition.Conditions)
        {
            Conditions.Add(EHTransitionCondition.CreateTransitionCondition(StateMachine, Condition));
        }
    }

    public bool EvaluateExitConditions(EHStateMachine StateMachine)
    {
        // Stops at the first failing condition; a transition with no conditions always passes.
        foreach (EHTransitionCondition TransitionCondition in Conditions)
        {
            var AnimationProperty = StateMachine.GetAnimProperty(TransitionCondition.PropertyId);
            if (!TransitionCondition.EvaluateCondition(AnimationProperty))
            {
                return false;
            }
        }

        return true;
    }

    public void ResetTriggerVariables(EHStateMachine StateMachine)
    {
        foreach (EHTransitionCondition TransitionCondition in Conditions)
        {
            var AnimationProperty = StateMachine.GetAnimProperty(TransitionCondition.PropertyId);
            // Only trigger properties are cleared; bools, ints and floats keep their values.
            if (AnimationProperty.PropertyType == EPropertyType.Trigger)
            {
                StateMachine.ResetTrigger(TransitionCondition.PropertyId);
            }
        }
    }

    public override string ToString()
    {
        return $"Exit State: {DebugName} | HasExitTime: {HasExitTime}";
    }
}
