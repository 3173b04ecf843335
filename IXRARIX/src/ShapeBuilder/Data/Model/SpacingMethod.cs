/*
 * Two spacing options: horizontal or vertical.
 */
namespace IXRARIX.ShapeBuilder.Data.Model
{
    public enum SpacingMethod
    {
        Horizontal,
        Vertical
    }
}
