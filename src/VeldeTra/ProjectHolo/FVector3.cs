/*
 * Holds a serializable three-component float vector that only converts implicitly to Unity's
 * Vector3 and formats itself as text.
 */
using System;
using UnityEngine;

namespace VeldeTra.ProjectHolo
{
    [Serializable]
    public struct FVector3
    {
        public float X;
        public float Y;
        public float Z;

        public static implicit operator Vector3(FVector3 v) => new Vector3(v.X, v.Y, v.Z);

        public override string ToString() => $"[X: {X.ToString()} Y: {Y.ToString()} Z: {Z.ToString()}]";
    }
}
