using System;
using System.Windows.Media.Media3D;
using Vector3D = IXRARIX.Core.Geometry.Vector3D;

namespace IXRARIX.UI.Graphics
{
    /// <summary>
    /// The placement of a visual: an offset (position), and for line-like visuals a scale and rotation taking
    /// the unit Z segment onto a line. Pixel transforms keep a visual the same size on screen at every zoom.
    /// </summary>
    public class VisualTransform
    {
        [Flags]
        public enum ETTransformType
        {
            OFFSET_TRANSFORM = 1,
            LINE_TRANSFORM = 2,
            PIXEL_XY_TRANSFORM = 4,
            PIXEL_ALL_TRANFORM = 8,
            SMALL_SELECTION_XY_EXPANDER = 16,
            SELECTION_ALL_EXPANDER = 32
        }

        private readonly ETTransformType mType;
        private readonly ScaleTransform3D mPixelScale = new ScaleTransform3D();
        private readonly MatrixTransform3D mLine = new MatrixTransform3D();
        private readonly TranslateTransform3D mOffset = new TranslateTransform3D();

        public VisualTransform(ETTransformType type)
        {
            mType = type;
            var group = new Transform3DGroup();
            group.Children.Add(mPixelScale);
            group.Children.Add(mLine);
            group.Children.Add(mOffset);
            Transform = group;
        }

        public Transform3D Transform { get; }

        public bool Has(ETTransformType type) => (mType & type) != 0;

        /// <summary>
        /// Scales pixel-sized visuals to pixelSize world units per pixel.
        /// </summary>
        public void UpdatePixelSize(double pixelSize)
        {
            if (pixelSize <= 0)
                return;
            if (Has(ETTransformType.PIXEL_ALL_TRANFORM))
            {
                mPixelScale.ScaleX = mPixelScale.ScaleY = mPixelScale.ScaleZ = pixelSize;
            }
            else if (Has(ETTransformType.PIXEL_XY_TRANSFORM) && !Has(ETTransformType.LINE_TRANSFORM))
            {
                mPixelScale.ScaleX = mPixelScale.ScaleY = pixelSize;
            }
        }

        public void ClearPixelSize()
        {
            mPixelScale.ScaleX = mPixelScale.ScaleY = mPixelScale.ScaleZ = 1;
        }

        public void UpdatePosition(double x, double y, double z)
        {
            mOffset.OffsetX = x;
            mOffset.OffsetY = y;
            mOffset.OffsetZ = z;
        }

        /// <summary>
        /// Maps the unit segment (0,0,0)-(0,0,1) onto start-end, with its local Y along up; mirror flips the
        /// local X, scaleWidth scales the cross-section.
        /// </summary>
        public void UpdateLineLocation(Point3D start, Point3D end, Vector3D up, bool mirror, bool flip, double scaleWidth)
        {
            var axis = end - start;
            double length = axis.Length;
            if (length <= 0)
                return;
            var z = axis / length;
            var y = new System.Windows.Media.Media3D.Vector3D(up.X, up.Y, up.Z);
            y = y - System.Windows.Media.Media3D.Vector3D.DotProduct(y, z) * z;
            if (y.Length < 1e-12)
                y = Math.Abs(z.X) < 0.9 ? new System.Windows.Media.Media3D.Vector3D(1, 0, 0) : new System.Windows.Media.Media3D.Vector3D(0, 1, 0);
            y.Normalize();
            var x = System.Windows.Media.Media3D.Vector3D.CrossProduct(y, z);
            if (mirror)
                x = -x;
            if (flip)
                y = -y;
            x *= scaleWidth;
            y *= scaleWidth;
            z *= length;
            mLine.Matrix = new Matrix3D(x.X, x.Y, x.Z, 0, y.X, y.Y, y.Z, 0, z.X, z.Y, z.Z, 0, 0, 0, 0, 1);
            mOffset.OffsetX = start.X;
            mOffset.OffsetY = start.Y;
            mOffset.OffsetZ = start.Z;
        }
    }
}
