/*
 * Four movement directions: up, down, left, right.
 */
namespace IXRARIX.ShapeBuilder.Data.Model
{
    public enum MovementMethod
    {
        Up,
        Down,
        Left,
        Right
    }
}
