/*
 * A fixed 60 fps clock whose DeltaTime is cached as TimeScale × 1/60 and recomputed only in the
 * TimeScale setter, so a scale of 0.5 gives about 0.00833 s per frame.
 */
using UnityEngine;

public static class EHTime
{
    private static float CachedTimeScale = 1.0f;
    private static float CachedDeltaTime = CachedTimeScale * FixedDeltaTime;

    public const int DesiredFrameRate = 60;
    public const float FixedDeltaTime = 1f / DesiredFrameRate;

    public static float TimeScale
    {
        get => CachedTimeScale;
        set
        {
            CachedTimeScale = value;
            CachedDeltaTime = CachedTimeScale * FixedDeltaTime;
        }
    }

    public static float DeltaTime => CachedDeltaTime;
}
