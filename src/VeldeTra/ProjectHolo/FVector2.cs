/*
 * Holds a serializable two-component float vector that converts implicitly to and from Unity's
 * Vector2 and Vector3, and offers component-wise arithmetic, exact equality, interpolation and
 * normalization. Converting from a Vector3 drops z, and converting to a Vector3 sets z to 0.
 */
using System;
using UnityEngine;

namespace VeldeTra.ProjectHolo
{
    [Serializable]
    public struct FVector2
    {
        public float X;
        public float Y;

        /// <summary>
        /// Divides each component by the length, so a zero vector yields NaN components;
        /// SafeNormalized checks for that case first and returns Zero instead.
        /// </summary>
        public FVector2 Normalized => this / Magnitude;
        public FVector2 SafeNormalized => (X != 0 || Y != 0) ? Normalized : Zero;
        public float SqrMagnitude => X * X + Y * Y;
        public float Magnitude => Mathf.Sqrt(X * X + Y * Y);

        public static readonly FVector2 Up = new FVector2(0f, 1f);
        public static readonly FVector2 Down = new FVector2(0f, -1f);
        public static readonly FVector2 Right = new FVector2(1f, 0f);
        public static readonly FVector2 Left = new FVector2(-1f, 0f);
        public static readonly FVector2 One = new FVector2(1f, 1f);
        public static readonly FVector2 Zero = new FVector2(0f, 0f);

        public FVector2(float X, float Y = 0f)
        {
            this.X = X;
            this.Y = Y;
        }

        #region Conversion operators
        public static implicit operator Vector2(FVector2 ehVec) => new Vector2(ehVec.X, ehVec.Y);
        public static implicit operator FVector2(Vector2 v) => new FVector2(v.x, v.y);
        public static implicit operator FVector2(Vector3 v) => new FVector2(v.x, v.y);
        public static implicit operator Vector3(FVector2 v) => new Vector3(v.X, v.Y);
        #endregion

        #region Math operators
        public static FVector2 operator +(FVector2 a, FVector2 b) => new FVector2(a.X + b.X, a.Y + b.Y);
        public static FVector2 operator -(FVector2 a, FVector2 b) => new FVector2(a.X - b.X, a.Y - b.Y);
        /// <summary>
        /// Component-wise product, not a dot product: (2,3)*(4,5) gives (8,15).
        /// </summary>
        public static FVector2 operator *(FVector2 a, FVector2 b) => new FVector2(a.X * b.X, a.Y * b.Y);
        public static FVector2 operator *(float m, FVector2 a) => new FVector2(a.X * m, a.Y * m);
        public static FVector2 operator *(FVector2 a, float m) => new FVector2(a.X * m, a.Y * m);
        public static FVector2 operator /(FVector2 a, float m) => new FVector2(a.X / m, a.Y / m);
        #endregion

        #region Boolean operators
        /// <summary>
        /// Exact float comparison with no tolerance, so values reached by different arithmetic may
        /// compare unequal.
        /// </summary>
        public static bool operator ==(FVector2 a, FVector2 b) { return a.X == b.X && a.Y == b.Y; }
        public static bool operator !=(FVector2 a, FVector2 b) { return a.X != b.X || a.Y != b.Y; }
        #endregion

        public static FVector2 Lerp(FVector2 a, FVector2 b, float t)
        {
            // t is not clamped, so values outside 0..1 extrapolate: a=(0,0), b=(1,0), t=2 gives
            // (2,0).
            return a + (b - a) * t;
        }

        /// <summary>
        /// Builds a unit vector from an angle in radians measured counterclockwise from +X;
        /// FromRadians(π/2) gives roughly (0,1).
        /// </summary>
        public static FVector2 FromRadians(float r) => new FVector2(Mathf.Cos(r), Mathf.Sin(r));

        public override bool Equals(object obj)
        {
            if (obj is FVector2)
            {
                FVector2 other = (FVector2)obj;
                return this == other;
            }
            return false;
        }

        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Mutates this struct in place, so calling it on a copy changes only the copy; a zero
        /// vector becomes NaN, as with Normalized.
        /// </summary>
        public void Normalize()
        {
            var normalized = this.Normalized;
            this.X = normalized.X;
            this.Y = normalized.Y;
        }

        public override string ToString() => $"[X: {X.ToString()}, Y: {Y.ToString()}]";
    }
}
