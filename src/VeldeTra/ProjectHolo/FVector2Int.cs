/*
 * Holds a serializable integer two-component vector that converts implicitly to and from Unity's
 * Vector2Int, with component-wise arithmetic and exact equality.
 */
using System;
using UnityEngine;

namespace VeldeTra.ProjectHolo
{
    [Serializable]
    public struct FVector2Int
    {
        public int X;
        public int Y;

        public static readonly FVector2Int Up = new FVector2Int(0, 1);
        public static readonly FVector2Int Down = new FVector2Int(0, -1);
        public static readonly FVector2Int Left = new FVector2Int(-1, 0);
        public static readonly FVector2Int Right = new FVector2Int(1, 0);
        public static readonly FVector2Int One = new FVector2Int(1, 1);
        public static readonly FVector2Int Zero = new FVector2Int(0, 0);

        /// <summary>
        /// Y defaults to 0, so FVector2Int(3) is (3,0).
        /// </summary>
        public FVector2Int(int X) : this(X, 0) { }
        public FVector2Int(int X, int Y)
        {
            this.X = X;
            this.Y = Y;
        }

        #region Conversion operators
        public static implicit operator Vector2Int(FVector2Int vec) => new Vector2Int(vec.X, vec.Y);
        public static implicit operator FVector2Int(Vector2Int vec) => new FVector2Int(vec.x, vec.y);
        #endregion

        #region Math operators
        public static FVector2Int operator +(FVector2Int a, FVector2Int b) => new FVector2Int(a.X + b.X, a.Y + b.Y);
        public static FVector2Int operator -(FVector2Int a, FVector2Int b) => new FVector2Int(a.X - b.X, a.Y - b.Y);
        /// <summary>
        /// Component-wise product: (2,3)*(4,5) gives (8,15).
        /// </summary>
        public static FVector2Int operator *(FVector2Int a, FVector2Int b) => new FVector2Int(a.X * b.X, a.Y * b.Y);
        /// <summary>
        /// Integer division per component truncates toward zero: (7,-7)/(2,2) gives (3,-3); a zero
        /// component in b throws DivideByZeroException.
        /// </summary>
        public static FVector2Int operator /(FVector2Int a, FVector2Int b) => new FVector2Int(a.X / b.X, a.Y / b.Y);
        /// <summary>
        /// Scales both components; with C#'s default unchecked arithmetic, results past int range
        /// wrap around.
        /// </summary>
        public static FVector2Int operator *(int m, FVector2Int a) => new FVector2Int(m * a.X, m * a.Y);
        public static FVector2Int operator *(FVector2Int a, int m) => new FVector2Int(m * a.X, m * a.Y);
        #endregion

        #region Boolean operators
        public static bool operator ==(FVector2Int a, FVector2Int b) { return a.X == b.X && a.Y == b.Y; }
        public static bool operator !=(FVector2Int a, FVector2Int b) { return a.X != b.X || a.Y != b.Y; }
        #endregion

        public override bool Equals(object obj)
        {
            if (obj is FVector2Int)
            {
                FVector2Int other = (FVector2Int)obj;
                return this == other;
            }
            return false;
        }

        public override int GetHashCode() => base.GetHashCode();

        public override string ToString() => $"[X: {X.ToString()}, Y: {Y.ToString()}]";
    }
}
