/*
 * Defines two serializable 2D value types built on FVector2: an axis-aligned rectangle and a line
 * segment. The rectangle stores a position and a size, and every write through RectPosition or
 * RectSize recomputes the cached MinBounds and MaxBounds, which the overlap, containment and
 * center queries read. The line keeps origin, end and direction consistent, so whichever property
 * is written, the others follow.
 */
using System;
using VeldeTra.ProjectHolo;
using UnityEngine;

[Serializable]
public struct FRect2D
{
    /// <summary>
    /// Backing fields; only the property setters refresh the cached bounds after a change.
    /// </summary>
    private FVector2 rectPosition;
	private FVector2 rectSize;
    
	public FVector2 RectPosition
	{
		get
		{
			return rectPosition;
		}
		set
		{
            rectPosition = value;
            OnRectValuesUpdated();
		}
	}

	public FVector2 RectSize
	{
		get
		{
			return rectSize;
		}
		set
		{
            rectSize = value;
            OnRectValuesUpdated();
		}
	}

    // Each Axis' smallest value is in "Minimum" and largest values in "Maximum"
    public FVector2 MinBounds { get; private set; }
    /// <summary>
    /// Set only by OnRectValuesUpdated, so a default-constructed rect keeps the default bounds
    /// until a property setter runs.
    /// </summary>
    public FVector2 MaxBounds { get; private set; }


    /// <summary>
    /// Separating-axis test on each axis. Because of &gt;=, rects that only share an edge do not
    /// overlap: X ranges [0,2] and [2,4] return false.
    /// </summary>
    public bool IsOverlappingRect(FRect2D Other)
    {
        // Return false if there is no overlap
        if (MinBounds.X >= Other.MaxBounds.X || Other.MinBounds.X >= MaxBounds.X)
        {
            return false;
        }
        if (MinBounds.Y >= Other.MaxBounds.Y || Other.MinBounds.Y >= MaxBounds.Y)
        {
            return false;
        }

        // Overlap guaranteed
        return true;
    }

    /// <summary>
    /// Inclusive on every edge, unlike IsOverlappingRect, so a point lying on the border counts as
    /// inside.
    /// </summary>
    public bool IsPointInsideRect(FVector2 Point)
    {
        bool XOverlap = (Point.X >= MinBounds.X) && (Point.X <= MaxBounds.X);
        bool YOverlap = (Point.Y >= MinBounds.Y) && (Point.Y <= MaxBounds.Y);
        return (XOverlap==true && YOverlap==true);
    }

    /// <summary>
    /// The intersection runs from the larger of the two minimums to the smaller of the two
    /// maximums: X ranges [0,4] and [2,6] give position X 2 and width 4-2=2.
    /// </summary>
    public static FRect2D GetOverlappingRect(FRect2D R1, FRect2D R2)
    {
        float MaxInsideX = Mathf.Min(R1.MaxBounds.X, R2.MaxBounds.X);
        float MaxOutsideX = Mathf.Max(R1.MinBounds.X, R2.MinBounds.X);
        float MaxInsideY = Mathf.Min(R1.MaxBounds.Y, R2.MaxBounds.Y);
        float MaxOutsideY = Mathf.Max(R1.MinBounds.Y, R2.MinBounds.Y);


        FRect2D Result = new ();
        Result.RectPosition = new (MaxOutsideX, MaxOutsideY);
        Result.RectSize = new (MaxInsideX - MaxOutsideX, MaxInsideY - MaxOutsideY);
        return Result;
    }

    public override string ToString()
    {
        return "RectPos: [X: " + RectPosition.X + " Y: " + RectPosition.Y + "] "
             + "Size: [X: " + RectSize.X + " Y: " + RectSize.Y + "]";
    }

    /// <summary>
    /// Normalizes negative sizes: position (2,3) with size (-4,1) gives MinBounds (-2,3) and
    /// MaxBounds (2,4).
    /// </summary>
    void OnRectValuesUpdated()
    {
        MinBounds = new FVector2(Mathf.Min(rectPosition.X, rectPosition.X+rectSize.X), Mathf.Min(rectPosition.Y, rectPosition.Y+rectSize.Y));
        MaxBounds = new FVector2(Mathf.Max(rectPosition.X, rectPosition.X+rectSize.X), Mathf.Max(rectPosition.Y, rectPosition.Y+rectSize.Y));
    }

    public FVector2 GetCenterPoint()
    {
        // Averages the normalized bounds, so the result is also correct for rects with negative
        // size.
        return (MinBounds + MaxBounds) / 2;
    }
}


[Serializable]
public struct FLine2D
{
    private FVector2 origin;
    private FVector2 end;
    private FVector2 dir;

    /// <summary>
    /// Moving the origin keeps the direction and shifts the end along with it.
    /// </summary>
    public FVector2 OriginPosition
    {
        get
        {
            return origin;
        }
        set
        {
            origin = value;
            end = origin + dir;
        }
    }

    /// <summary>
    /// Setting the end keeps the origin fixed and recomputes direction as end minus origin.
    /// </summary>
    public FVector2 EndPosition
    {
        get
        {
            return end;
        }
        set
        {
            end = value;
            dir = end - origin;
        }
    }

    /// <summary>
    /// Setting the direction keeps the origin and moves the end to origin plus direction.
    /// </summary>
    public FVector2 Direction
    {
        get
        {
            return dir;
        }
        set
        {
            dir = value;
            end = origin + dir;
        }
    }
}
