/*
 * Six alignment options: top, bottom, left, right, horizontal or vertical.
 */
namespace IXRARIX.ShapeBuilder.Data.Model
{
    public enum AlignmentMethod
    {
        Top,
        Bottom,
        Left,
        Right,
        Horizontal,
        Vertical
    }
}
