/*
 * Two snap options: left-right or top-bottom.
 */
namespace IXRARIX.ShapeBuilder.Data.Model
{
    public enum SnapMethod
    {
        LeftRight,
        TopBottom
    }
}
