/*
 * Contracts for objects whose state can be saved to and reloaded from an EHStateHolder, and for
 * objects ticked from outside that expose their MonoBehaviour.
 */
using UnityEngine;

public interface ISerializable
{
    EHStateHolder SaveStateHolder();
    void LoadStateHolder(EHStateHolder ReloadState);
}

public interface ITickable
{
    void Tick();
    MonoBehaviour BaseBehaviour { get; }
}
