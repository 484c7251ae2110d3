/*
 * Stores blackboard values in one dictionary: keys reduce to their name's hash code, values are
 * boxed FBlackboardEntry<T> structs, and a read succeeds only when it asks for the same T used at
 * write time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ProjectHolo.AIBehaviour
{
#region FBlackboard Variables
public readonly struct FBlackboardKey : IEquatable<FBlackboardKey>
{
    private readonly string name;
    private readonly int hashKey;

    public FBlackboardKey(string name)
    {
        this.name = name;
        // Equality and hashing use this stored hash alone, the name serving only ToString; a null
        // name throws here.
        this.hashKey = name.GetHashCode();
    }

    public bool Equals(FBlackboardKey Other)
    {
        return this.hashKey == Other.hashKey;
    }

    public override bool Equals(object obj)
    {
        if (obj is FBlackboardKey Other)
        {
            return this.Equals(Other);
        }
        return false;
    }

    public override int GetHashCode()
    {
        return hashKey;
    }

    public override string ToString()
    {
        return this.name;
    }

    public static bool operator ==(FBlackboardKey lhs, FBlackboardKey rhs) {return lhs.hashKey == rhs.hashKey;}
    public static bool operator !=(FBlackboardKey lhs, FBlackboardKey rhs){return lhs.hashKey != rhs.hashKey;}


}

public readonly struct FBlackboardEntry<T>
{
    public FBlackboardKey Key{get;}
    public T Value{get; }
    public Type ValueType{get;}

    public FBlackboardEntry(FBlackboardKey Key, T Value)
    {
        this.Key = Key;
        this.Value = Value;
        // Null values fall back to T; otherwise this is the runtime type, which may be a subclass
        // of T.
        ValueType = Value?.GetType() ?? typeof(T);
    }

    public override bool Equals(object obj)
    {
        if(obj is FBlackboardEntry<T> FEntry)
        {
            // Entries compare by key only, whatever their values.
            return FEntry.Key == this.Key;
        }
        return false;
    }

    public override int GetHashCode()
    {
        return Key.GetHashCode();
    }

}

public class EHBlackboard
{
    private Dictionary<FBlackboardKey, object> Variables = new Dictionary<FBlackboardKey, object>();

    public bool TryGetVariable<T>(FBlackboardKey Key, out T Value)
    {
        if(Variables.TryGetValue(Key, out object Entry))
        {
            // Needs the same T as SetVariable; e.g. an int set and then read as float or object
            // returns false and default.
            if(Entry is FBlackboardEntry<T> TypedEntry)
            {
                Value = TypedEntry.Value;
                return true;
            }
        }

        Value = default;
        return false;
    }

    public void SetVariable<T>(FBlackboardKey Key, T Value)
    {
        // Replaces any earlier entry under the key, even one of another type.
        Variables[Key] = new FBlackboardEntry<T>(Key, Value);
    }
}
#endregion

}
