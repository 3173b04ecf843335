using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using IXRARIX.Data.Grids;

namespace IXRARIX.UI.Graphics.Grids
{
    /// <summary>
    /// Draws the visible grids of the GridManager as lines and offers their intersections as snap points.
    /// </summary>
    public class GraphicGrids : ModelVisual3D
    {
        /// <summary>
        /// An intersection of grid lines.
        /// </summary>
        public class GridPoint : ModelVisual3D
        {
            public GridPoint(Point3D point)
            {
                Point = point;
            }

            public Point3D Point { get; }
        }

        /// <summary>
        /// The marker of the grid point nearest the mouse.
        /// </summary>
        public class GridPointAdorner : ModelVisual3D
        {
            public Point3D Point { get; set; }
        }

        private double mPixelSize = 1;

        public GraphicGrids()
        {
            GridPoints = new ModelVisual3D();
        }

        /// <summary>
        /// The grid points, a visual of its own so that the viewport can hit-test them.
        /// </summary>
        public ModelVisual3D GridPoints { get; }

        public Visibility Visibility { get; set; } = Visibility.Visible;

        public bool HasVisibleGrids => Visibility == Visibility.Visible && GridManager.Manager.Grids.Any(g => g.IsVisible);

        private IEnumerable<Point3D> Intersections()
        {
            foreach (var grid in GridManager.Manager.Grids.Where(g => g.IsVisible))
                foreach (var x in grid.XLines)
                    foreach (var y in grid.YLines)
                        yield return new Point3D(x, y, 0);
        }

        /// <summary>
        /// The grid intersection nearest any of the points (in the XY plane); the first point itself when no grid
        /// is shown.
        /// </summary>
        public Point3D NearestGridPoint(IEnumerable<Point3D> points)
        {
            var list = points.ToList();
            var intersections = Intersections().ToList();
            if (intersections.Count == 0)
                return list.FirstOrDefault();
            return intersections.OrderBy(i => list.Min(p => (i - new Point3D(p.X, p.Y, 0)).LengthSquared)).First();
        }

        /// <summary>
        /// The grid intersection nearest the point; the point itself when no grid is shown.
        /// </summary>
        public Point3D NearestGridPoint(double x, double y, double z)
        {
            var p = new Point3D(x, y, 0);
            var intersections = Intersections().ToList();
            if (intersections.Count == 0)
                return new Point3D(x, y, z);
            return intersections.OrderBy(i => (i - p).LengthSquared).First();
        }

        /// <summary>
        /// Draws the grid lines into the given visual (replacing what it held).
        /// </summary>
        public void DrawGrid(ref ModelVisual3D target)
        {
            target.Children.Clear();
            GridPoints.Children.Clear();
            if (!HasVisibleGrids)
                return;
            var group = new Model3DGroup();
            var material = new DiffuseMaterial(new SolidColorBrush(Color.FromArgb(80, 128, 128, 128)));
            double width = Math.Max(mPixelSize, 1e-6);
            foreach (var grid in GridManager.Manager.Grids.Where(g => g.IsVisible))
            {
                double x0 = grid.XLines.Min(), x1 = grid.XLines.Max(), y0 = grid.YLines.Min(), y1 = grid.YLines.Max();
                foreach (var x in grid.XLines)
                    group.Children.Add(new GeometryModel3D(BaseVisual3D.Line(new Point3D(x, y0, -0.01), new Point3D(x, y1, -0.01), width, 4, false, false), material));
                foreach (var y in grid.YLines)
                    group.Children.Add(new GeometryModel3D(BaseVisual3D.Line(new Point3D(x0, y, -0.01), new Point3D(x1, y, -0.01), width, 4, false, false), material));
            }
            target.Children.Add(new ModelVisual3D { Content = group });
            foreach (var p in Intersections())
                GridPoints.Children.Add(new GridPoint(p));
        }

        public void UpdateStaticObjects(double pixelSize)
        {
            mPixelSize = pixelSize;
        }
    }
}
