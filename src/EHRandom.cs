/*
 * Declares static random helpers and a per-instance seed that takes part in the state save and
 * load cycle. As written, RandomFloat and both RandomRange overloads return 0 whatever their
 * arguments, SaveStateHolder returns null, LoadStateHolder does nothing and SetCurrentSeed leaves
 * CurrentSeed unchanged.
 */
using JetBrains.Annotations;
using UnityEngine;

public class  EHRandom : ISerializable
{
    private float CurrentSeed;

    
    private const float ScalerMultiply = 1.57f;
    private const float ScalerAdd = 10150.0f;
    
    private void SetCurrentSeed(float SeedValue)
    {
    } 
    
    private float GetCurrentSeed()
    {
        return CurrentSeed;
    } 
    
    [Pure]
    public static float RandomFloat()
    {
        return 0;
    } 
    
    [Pure]
    public static int RandomRange(int min, int max)
    {
        return 0;
    } 
    
    [Pure]
    public static float RandomRange(float min, float max)
    {
        return 0;
    }
    
    public EHStateHolder SaveStateHolder()
    {
        return null;
    }

    public void LoadStateHolder(EHStateHolder ReloadState)
    {
    }
}
