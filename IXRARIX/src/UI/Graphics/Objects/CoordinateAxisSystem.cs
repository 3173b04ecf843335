/*
 * Builds the axis model in the constructor and rebuilds all of it on each UpdateStaticObjects or
 * UpdateText call from the stored colours, pixel counts and latest pixel size. Widths, and lengths
 * when Length is NaN, are pixel counts times the world size of one pixel, so a new size after a
 * zoom keeps them fixed on screen.
 */
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace IXRARIX.UI.Graphics.Objects
{
    /// <summary>
    /// The X and Y axes at the origin, drawn a fixed number of pixels long.
    /// </summary>
    public class CoordinateAxisSystem : ModelVisual3D
    {
        private readonly Color mXColor;
        private readonly Color mYColor;
        private readonly Color mZColor;
        private readonly int mPixelLength;
        private readonly int mPixelWidth;
        /// <summary>
        /// World units per screen pixel; it stays 1 until UpdateStaticObjects supplies a positive
        /// value, so the first drawing treats pixel counts as world units.
        /// </summary>
        private double mPixelSize = 1;

        /// <param name="textParent">Where axis labels go.</param>
        /// <param name="length">The world length; NaN keeps the axes pixelLength pixels long.</param>
        public CoordinateAxisSystem(ModelVisual3D textParent, string xLabel, string yLabel, string zLabel, double length,
            Color xColor, Color yColor, Color zColor, int pixelLength, int pixelWidth)
        {
            mXColor = xColor;
            mYColor = yColor;
            mZColor = zColor;
            mPixelLength = pixelLength;
            mPixelWidth = pixelWidth;
            Length = length;
            Draw();
        }

        public double Length { get; }

        private void Draw()
        {
            // Example: pixelLength 50 at a pixel size of 0.2 gives axes 10 units long; width is
            // scaled the same way even when Length is set.
            double length = double.IsNaN(Length) ? mPixelLength * mPixelSize : Length;
            double width = mPixelWidth * mPixelSize;
            var group = new Model3DGroup();
            group.Children.Add(new GeometryModel3D(BaseVisual3D.Line(new Point3D(), new Point3D(length, 0, 0), width, 4, true, true), new DiffuseMaterial(new SolidColorBrush(mXColor))));
            group.Children.Add(new GeometryModel3D(BaseVisual3D.Line(new Point3D(), new Point3D(0, length, 0), width, 4, true, true), new DiffuseMaterial(new SolidColorBrush(mYColor))));
            // A fully transparent Z colour leaves the Z axis out.
            if (mZColor.A != 0)
                group.Children.Add(new GeometryModel3D(BaseVisual3D.Line(new Point3D(), new Point3D(0, 0, length), width, 4, true, true), new DiffuseMaterial(new SolidColorBrush(mZColor))));
            Content = group;
        }

        /// <summary>
        /// Keeps the axes the same size on screen after a zoom.
        /// </summary>
        public void UpdateStaticObjects(double pixelSize)
        {
            // A zero or negative size is ignored, keeping the last size and drawing.
            if (pixelSize <= 0)
                return;
            mPixelSize = pixelSize;
            Draw();
        }

        public void UpdateText(Ab3d.Cameras.TargetPositionCamera camera)
        {
            Draw();
        }

        public void Delete()
        {
            Content = null;
            (VisualTreeHelper.GetParent(this) as ModelVisual3D)?.Children.Remove(this);
        }
    }
}
