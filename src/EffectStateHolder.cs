/*
 * The base saved state that every effect holder extends: a removal flag, a frame count and the
 * owning manager.
 */
using UnityEngine;

public class EffectStateHolder : EHStateHolder
{
    public bool ReadyToRemove;
    public int FramesPassed;
    public EHEffectManagerComponent EffectManagerComponent;
}
