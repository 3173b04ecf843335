using System;

namespace IXRARIX.Data.Shapes
{
    /// <summary>
    /// Pack URI of the picture drawn for a shape type: the small one for trees, the large one
    /// with the dimension definitions.
    /// </summary>
    public static class ShapeImage
    {
        public static string Image(Type shapeType, bool small)
        {
            return "pack://application:,,,/ShapeBuilder;component/Resources/Shapes/" + (small ? "Small/" : "Large/") + shapeType.Name + ".png";
        }
    }
}
