/*
 * Wall contact side with signed values: left is -1, right is 1, none is 0.
 */
namespace VeldeTra.ProjectHolo.Physics
{
    public enum EWallCollision
    {
        None = 0,
        WallLeft = -1,
        WallRight = 1
    }
}
