using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace IXRARIX.UI.Graphics
{
    /// <summary>
    /// A line drawn as a child of a visual; hit tests find the owning visual through Parent.
    /// </summary>
    public class BaseLineVisual3D : ModelVisual3D
    {
        /// <summary>
        /// The model part of a line, child of the line.
        /// </summary>
        public class MyModelVisual3D : ModelVisual3D
        {
            public BaseLineVisual3D Parent => VisualTreeHelper.GetParent(this) as BaseLineVisual3D;
        }

        public Visual3D Parent => VisualTreeHelper.GetParent(this) as Visual3D;
    }

    /// <summary>
    /// A polyline drawn as a child of a visual.
    /// </summary>
    public class BaseMultiLineVisual3D : ModelVisual3D
    {
        public class MyModelVisual3D : ModelVisual3D
        {
            public BaseMultiLineVisual3D Parent => VisualTreeHelper.GetParent(this) as BaseMultiLineVisual3D;
        }

        public Visual3D Parent => VisualTreeHelper.GetParent(this) as Visual3D;
    }

    /// <summary>
    /// The sphere around the scene that catches clicks on empty space.
    /// </summary>
    public class IXRARIXSphereVisual3D : ModelVisual3D
    {
    }
}
