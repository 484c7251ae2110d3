using VeldeTra.ProjectHolo;
using UnityEngine;

/** Editor gizmo helpers for hitboxes, colliders, world bounds and spawn points. Nothing is drawn outside the editor,
 * so these draw nothing here */
public static class EHDebug
{
    public static void DebugDrawBox2D(FRect2D Rect, Color RectColor, bool IsFilled)
    {
    }

    public static void DrawLine(FVector2 StartPoint, FVector2 EndPoint)
    {
    }

    public static void DebugDrawFlag(Vector3 Position, bool IsFacingLeft)
    {
    }
}
