/*
 * Rotation pivots: the global origin, a specified point, or the centroid.
 */
namespace IXRARIX.ShapeBuilder.Controls
{
    public enum RotateAbout { GlobalOrigin, Specified, Centroid }
}
