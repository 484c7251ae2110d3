/*
 * Declares the property entries read from the state machine JSON, a runtime value slot that keeps
 * ints, bools and triggers in IntValue, and a buffered-trigger countdown record.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class AnimProperty
{
    public string PropertyName;
    public EPropertyType PropertyType;
}

public struct AnimPropertyValue
{
    public EPropertyType PropertyType;
    public int IntValue; 
    public float FloatValue;
    
    public bool BoolValue => (IntValue != 0);

    public void ResetPropertyValue()
    {
        IntValue = 0;
        FloatValue = 0.0f;
    }
}

public class FBufferedInput
{
    public int PropertyId;
    public int BufferedFrames;
}
