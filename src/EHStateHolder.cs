/*
 * Base for saved state, carrying a frame number; Clone makes a shallow member copy.
 */
using System;
using UnityEngine;

public class EHStateHolder : ICloneable
{
    public int FrameCreated;

    public object Clone()
    {
        return this.MemberwiseClone();
    }
}
