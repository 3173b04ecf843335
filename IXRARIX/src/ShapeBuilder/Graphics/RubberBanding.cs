/*
 * Draws temporary 2D overlays on a WPF Canvas while the user drags: a 3D line, a polygon being
 * placed point by point, a screen selection box, a circle, moved shape outlines with snap markers,
 * and linear or angular dimension previews. 3D points are kept in lists and projected to canvas
 * coordinates through CanvasPoint each time they change, so the overlays follow the 3D scene. Each
 * gesture starts with a Start method, is updated by the matching Drag method, and is cleared by
 * EndRubberBanding. The Dragging properties report which gesture is active from overlay visibility
 * and list contents.
 */
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Utility;
using IXRARIX.Data.Annotations;
using IXRARIX.Data.UI;
using IXRARIX.UI.Graphics;
using IXRARIX.UI.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using Point3D = System.Windows.Media.Media3D.Point3D;

namespace IXRARIX.ShapeBuilder.Graphics
{
    /// <summary>
    /// Overlay shapes are created once, added to the canvas and hidden; only the per-drag shape
    /// outlines in mShape are added and removed.
    /// </summary>
    public class RubberBanding : ModelVisual3D
    {
        /// <summary>
        /// Holds exactly two points, start and end, while a line drag is active; DragLineTo and
        /// CurrentDraggingLine index into both.
        /// </summary>
        private readonly List<Point3D> m3DMouseLine = new List<Point3D>();
        private Point mScreenBoxStartPoint;
        private readonly Point mScreenCircleCenter = new Point();
        /// <summary>
        /// Placed points followed by one floating point that follows the mouse; the last entry is
        /// never a placed point.
        /// </summary>
        private readonly List<Point3D> m3DPolygonLines = new List<Point3D>();
        private List<Polyline> mShape = new List<Polyline>();
        private readonly Canvas mCanvas;
        /// <summary>
        /// Last canvas position the shape outlines were moved to, so DragShapeTo can shift them by
        /// the delta since the previous call.
        /// </summary>
        private Point mShapeStartPoint;
        private readonly Line m2DLine;
        private readonly Polyline m2DPolyLine;
        private readonly Polygon m2DPolygon;
        private readonly Rectangle m2DBoxOutline;
        private readonly Ellipse m2DCircle;
        private readonly Ellipse mShapesCircle;
        private readonly Ellipse mShapesOtherCircle;
        private readonly Polyline m2DLinearDim;
        private readonly Polyline m2DAngularDim;
        private bool mDraggingDimension;
        public Point? DraggingShapeSnapPoint;

        public RubberBanding(Canvas canvas)
        {
            mCanvas = canvas;

            m2DLine = new Line();
            m2DPolyLine = new Polyline();
            m2DPolygon = new Polygon();
            m2DBoxOutline = new Rectangle();
            m2DCircle = new Ellipse();
            mShapesCircle = new Ellipse();
            mShapesOtherCircle = new Ellipse();
            m2DLinearDim = new Polyline();
            m2DAngularDim = new Polyline();

            // Each shape starts hidden; the two snap markers take wider strokes, which also set
            // their marker size.
            Config(m2DLine, Brushes.Green);
            Config(m2DPolyLine, Brushes.Green);
            Config(m2DPolygon, Brushes.LightGreen);
            Config(m2DBoxOutline, Brushes.Green);
            Config(m2DCircle, Brushes.Green);
            Config(mShapesCircle, Brushes.YellowGreen, 5);
            Config(mShapesOtherCircle, Brushes.SeaGreen, 12);
            Config(m2DLinearDim, Brushes.Green);
            Config(m2DAngularDim, Brushes.Green);

            m2DPolygon.Opacity = .8;
            m2DPolygon.Fill = Brushes.LightGreen;

            mCanvas.Children.Add(m2DLine);
            mCanvas.Children.Add(m2DPolyLine);
            mCanvas.Children.Add(m2DPolygon);
            mCanvas.Children.Add(m2DBoxOutline);
            mCanvas.Children.Add(m2DCircle);
            mCanvas.Children.Add(mShapesCircle);
            mCanvas.Children.Add(mShapesOtherCircle);
            mCanvas.Children.Add(m2DLinearDim);
            mCanvas.Children.Add(m2DAngularDim);

            mDraggingDimension = false;
        }

        /// <summary>
        /// Replaces the end point and keeps the start; requires StartDraggingLine first, because
        /// with fewer than two points RemoveAt(1) throws.
        /// </summary>
        public void DragLineTo(Point3D endPoint)
        {
            m3DMouseLine.RemoveAt(1);
            m3DMouseLine.Add(endPoint);
            UpdateLine();
        }

        /// <summary>
        /// Stays set until EndRubberBanding, and hides the line drag from DraggingLine while a
        /// dimension is dragged.
        /// </summary>
        public void StartDraggingDimensionLine()
        {
            mDraggingDimension = true;
        }

        /// <summary>
        /// Projects both 3D ends again, so the line tracks any change in the view as well as the
        /// mouse.
        /// </summary>
        private void UpdateLine()
        {
            var start = CanvasPoint(m3DMouseLine[0]);
            var end = CanvasPoint(m3DMouseLine[1]);

            m2DLine.X1 = start.X;
            m2DLine.X2 = end.X;

            m2DLine.Y1 = start.Y;
            m2DLine.Y2 = end.Y;
        }

        /// <summary>
        /// Shared overlays are only hidden, but the outline polylines are taken off the canvas,
        /// since StartDraggingShape creates new ones for each drag.
        /// </summary>
        public void EndRubberBanding()
        {
            m3DMouseLine.Clear();

            m2DBoxOutline.Visibility = Visibility.Hidden;
            m2DCircle.Visibility = Visibility.Hidden;
            m2DLine.Visibility = Visibility.Hidden;
            m2DLinearDim.Visibility = Visibility.Hidden;
            m2DAngularDim.Visibility = Visibility.Hidden;

            m2DPolyLine.Visibility = Visibility.Hidden;
            m2DPolygon.Visibility = Visibility.Hidden;
            m3DPolygonLines.Clear();

            foreach (var p in mShape)
            {
                mCanvas.Children.Remove(p);
            }

            mShape.Clear();
            mShapesCircle.Visibility = Visibility.Hidden;
            mShapesOtherCircle.Visibility = Visibility.Hidden;
            DraggingShapeSnapPoint = null;

            mDraggingDimension = false;
        }

        /// <summary>
        /// True if any gesture is active, which lets callers decide whether a mouse move belongs to
        /// a rubber-band drag.
        /// </summary>
        public bool DraggingAnything => DraggingLine || DraggingPolygon || DraggingScreenBox || DraggingScreenCircle ||
                                        DraggingShape || mDraggingDimension;
        public bool DraggingShape => mShape.Count > 0;
        /// <summary>
        /// IsVisible also needs the line to be rendered on the canvas, unlike the Visibility checks
        /// used for the box and circle.
        /// </summary>
        public bool DraggingLine => m2DLine.IsVisible && !mDraggingDimension;
        /// <summary>
        /// Converts the two media points into the core geometry type; valid only while a line drag
        /// holds both points.
        /// </summary>
        public Line3D CurrentDraggingLine => new Line3D(new IXRARIX.Core.Geometry.Point3D(m3DMouseLine[0].X, m3DMouseLine[0].Y, m3DMouseLine[0].Z), new IXRARIX.Core.Geometry.Point3D(m3DMouseLine[1].X, m3DMouseLine[1].Y, m3DMouseLine[1].Z));

        /// <summary>
        /// Builds one closed red outline per boundary and marks the optional snap point with the
        /// small circle.
        /// </summary>
        public void StartDraggingShape(List<IReadOnlyList<Point>> boundaries, Point startPoint, Point? snapPoint)
        {
            // Removes outlines left from an earlier drag that was not ended, so they don't stay on
            // the canvas.
            if (mShape != null)
            {
                foreach (var p in mShape)
                {
                    if (mCanvas.Children.Contains(p))
                    {
                        mCanvas.Children.Remove(p);
                    }
                }
            }

            mShape = new List<Polyline>();

            foreach (var b in boundaries)
            {
                var p = new Polyline
                    {
                        Stroke = Brushes.Red,
                        StrokeThickness = 2,
                        Visibility = Visibility.Visible,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalAlignment = VerticalAlignment.Top
                    };

                var pc = new PointCollection();
                Point? first = null;

                // The first point is appended again after the loop to close the outline, so a
                // 3-point boundary gives a 4-point polyline; an empty boundary gives an empty
                // polyline.
                foreach (var pt in b)
                {
                    pc.Add(pt);
                    if (first == null)
                    {
                        first = new Point(pt.X, pt.Y);
                    }
                }

                if (first != null)
                {
                    pc.Add(first.Value);
                }

                p.Points = pc;

                mCanvas.Children.Add(p);
                mShape.Add(p);
            }

            mShapeStartPoint = startPoint;
            DraggingShapeSnapPoint = snapPoint;

            if (snapPoint.HasValue)
            {
                // The marker is a circle of diameter twice the stroke thickness centred on the
                // point: with thickness 5 and snap (40, 30) it is 10 by 10 at margin (35, 25).
                var pt = snapPoint.Value;
                var thickness = mShapesCircle.StrokeThickness;
                var left = pt.X - thickness;
                var top = pt.Y - thickness;

                mShapesCircle.Margin = new Thickness(left, top, 0, 0);
                mShapesCircle.Width = 2 * thickness;
                mShapesCircle.Height = 2 * thickness;
                mShapesCircle.Visibility = Visibility.Visible;
            }
            else
            {
                mShapesCircle.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Chooses the arc preview or the straight preview by d.IsAngle.
        /// </summary>
        public void DragDimensionLine(Dimension d)
        {
            if (d.IsAngle)
            {
                UpdateAngularDimensionPosition(d);
            }
            else
            {
                UpdateLinearDimensionPosition(d);
            }
        }

        private void UpdateAngularDimensionPosition(Dimension d)
        {
            // Points are ordered so one polyline runs out along the start leader, around the arc
            // and back along the end leader.
            m2DAngularDim.Points.Clear();

            void AddPoints(List<IPoint3D> points, bool start)
            {
                if (start)
                {
                    points.Add(d.StartLeaderLine.StartPoint);
                    points.Add(d.StartLeaderLine.EndPoint);
                }
                else
                {
                    // End leader points are added in reverse so the path continues from the arc's
                    // end back to the leader's start.
                    points.Add(d.EndLeaderLine.EndPoint);
                    points.Add(d.EndLeaderLine.StartPoint);
                }
            }

            void AddInterpolatedPoints(List<IPoint3D> points)
            {
                // The sign of the leader lines' cross product in Z picks the rotation direction,
                // so the arc sweeps from the start leader toward the end leader.
                var sweepFactor = d.StartLeaderLine.Cross(d.EndLeaderLine).Z > 0 ? 1 : -1;
                // Samples d.Angle with a count of 36 and rotates the offset start point about the
                // angle centre around global Z for each sample.
                points.AddRange(MoreLinq.InclusiveRange_Count(0d, d.Angle, 36).Select(
                    theta => d.OffsetStartPoint.WithRotateAbout(d.AngleCenter.CurrentLocation, theta * sweepFactor, IXRARIX.Core.Geometry.Vector3D.GlobalZ)
                ));
            }

            var ptList = new List<IPoint3D>();
            AddPoints(ptList, true);
            AddInterpolatedPoints(ptList);
            AddPoints(ptList, false);

            ptList.Select(pt => CanvasPoint(pt.ToMediaPoint3D())).ToList().ForEach(p => m2DAngularDim.Points.Add(p));
            
            m2DAngularDim.Visibility = Visibility.Visible;
        }

        private void UpdateLinearDimensionPosition(Dimension d)
        {
            m2DLinearDim.Points.Clear();

            // Six points trace the start leader out, the offset line across, then the end leader
            // back to its start.
            var ptList = MoreLinq.Enumerate<IPoint3D>(d.StartLeaderLine.StartPoint, d.StartLeaderLine.EndPoint, d.OffsetStartPoint, d.OffsetEndPoint, d.EndLeaderLine.EndPoint, d.EndLeaderLine.StartPoint);
            ptList.Select(pt => CanvasPoint(pt.ToMediaPoint3D())).ToList().ForEach(p => m2DLinearDim.Points.Add(p));
            m2DLinearDim.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Projects a 3D point to canvas coordinates through the application's graphic controller,
        /// so every overlay shares that controller's view.
        /// </summary>
        private static Point CanvasPoint(System.Windows.Media.Media3D.Point3D p)
        {
            return MainWindow.AppWindow.TabbedWindowFrame.GraphicController.GetTextCanvasPoint(p);
        }

        /// <summary>
        /// Starts the box at the press point with a near-zero size; visibility marks the box drag
        /// as active.
        /// </summary>
        public void StartDraggingScreenBox(Point startPoint)
        {
            mScreenBoxStartPoint = startPoint;

            m2DBoxOutline.Visibility = Visibility.Visible;
            m2DBoxOutline.Margin = new Thickness(startPoint.X, startPoint.Y, 0, 0);
            m2DBoxOutline.Width = .00001;
            m2DBoxOutline.Height = .00001;
        }

        public bool DraggingScreenBox => m2DBoxOutline.Visibility == Visibility.Visible;

        public bool DraggingScreenCircle => m2DCircle.Visibility == Visibility.Visible;

        /// <summary>
        /// Sizes the circle as centred on mScreenCircleCenter with radius equal to the distance to
        /// endPoint; at distance zero nothing changes.
        /// </summary>
        public void DragScreenCircleTo(Point endPoint)
        {
            double dx = endPoint.X - mScreenCircleCenter.X;
            double dy = endPoint.Y - mScreenCircleCenter.Y;
            double dist = Math.Sqrt(dx * dx + dy * dy);

            if (dist > 0)
            {
                double left = mScreenCircleCenter.X - dist;
                double top = mScreenCircleCenter.Y - dist;
                m2DCircle.Margin = new Thickness(left, top, 0, 0);
                m2DCircle.Width = 2 * dist;
                m2DCircle.Height = 2 * dist;
            }
        }

        /// <summary>
        /// Moves outlines by the delta since the last call, not since the drag began: from (10, 10)
        /// to (15, 12) shifts each point by (5, 2).
        /// </summary>
        public void DragShapeTo(Point endPoint, Point? highlightPoint = null)
        {
            double dx = endPoint.X - mShapeStartPoint.X;
            double dy = endPoint.Y - mShapeStartPoint.Y;

            foreach (var p in mShape)
            {
                var oldCollection = p.Points;
                var newCollection = new PointCollection();

                foreach (var pt in oldCollection)
                {
                    newCollection.Add(new Point(pt.X + dx, pt.Y + dy));
                }

                // Assigns a new collection rather than changing the old one in place.
                p.Points = newCollection;
            }

            mShapeStartPoint = endPoint;

            // The snap marker moves with the shape; the larger highlight marker is shown only when
            // a snap marker exists and highlightPoint is given.
            if (mShapesCircle.Visibility == Visibility.Visible)
            {
                var m = mShapesCircle.Margin;
                mShapesCircle.Margin = new Thickness(m.Left + dx, m.Top + dy, 0, 0);

                if (highlightPoint.HasValue)
                {
                    var pt = highlightPoint.Value;
                    var thickness = mShapesOtherCircle.StrokeThickness;
                    var left = pt.X - thickness;
                    var top = pt.Y - thickness;

                    mShapesOtherCircle.Margin = new Thickness(left, top, 0, 0);
                    mShapesOtherCircle.Width = 2 * thickness;
                    mShapesOtherCircle.Height = 2 * thickness;
                    mShapesOtherCircle.Visibility = Visibility.Visible;
                }
                else
                {
                    mShapesOtherCircle.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Normalizes the corners so dragging up or left works: start (100, 100) to (60, 130) gives
        /// left 60, top 100, width 40, height 30.
        /// </summary>
        public void DragScreenBoxTo(Point endPoint)
        {
            var left = Math.Min(endPoint.X, mScreenBoxStartPoint.X);
            var top = Math.Min(endPoint.Y, mScreenBoxStartPoint.Y);
            var w = Math.Abs(endPoint.X - mScreenBoxStartPoint.X);
            var h = Math.Abs(endPoint.Y - mScreenBoxStartPoint.Y);

            m2DBoxOutline.Margin = new Thickness(left, top, 0, 0);
            m2DBoxOutline.Width = w;

            // Height is kept when the drag is purely horizontal, while width is set even when
            // zero.
            if (h > 0)
            {
                m2DBoxOutline.Height = h;
            }
        }

        public void StartDraggingPolygon(Point3D startPoint)
        {
            m3DPolygonLines.Clear();
            m3DPolygonLines.Add(startPoint);
            // The floating point is offset by 0.00001 on each axis so the two entries differ.
            m3DPolygonLines.Add(new Point3D(startPoint.X + .00001, startPoint.Y + .00001, startPoint.Z + .00001));
            UpdatePolygon();
        }

        /// <summary>
        /// Replaces only the floating point; with fewer than two entries nothing is replaced but
        /// the overlay is still redrawn.
        /// </summary>
        public void DragPolygonTo(Point3D endPoint)
        {
            var idx = m3DPolygonLines.Count - 1;

            if (idx >= 1)
            {
                m3DPolygonLines.RemoveAt(idx);
                m3DPolygonLines.Add(endPoint);
            }

            UpdatePolygon();
        }

        /// <summary>
        /// Moves the floating point to the clicked location, which keeps it as a placed point, then
        /// appends a new floating point just beside it.
        /// </summary>
        public void SetPolygonPoint(Point3D startPoint)
        {
            DragPolygonTo(startPoint);
            m3DPolygonLines.Add(new Point3D(startPoint.X + .00001, startPoint.Y + .00001, startPoint.Z + .00001));
            UpdatePolygon();
        }

        public void RemovePolygonPoint(int index)
        {
            // Only placed points can be removed; the floating last entry is excluded by the bound.
            if (index >= 0 && index < m3DPolygonLines.Count - 1)
            {
                m3DPolygonLines.RemoveAt(index);
            }

            UpdatePolygon();
        }

        private void UpdatePolygon()
        {
            if (m3DPolygonLines.Count > 1)
            {
                m2DPolyLine.Points.Clear();
                m2DPolygon.Points.Clear();

                foreach (var p in m3DPolygonLines)
                {
                    var pt = CanvasPoint(p);
                    m2DPolyLine.Points.Add(pt);
                    m2DPolygon.Points.Add(pt);
                }

                // With three or more entries the outline is closed by repeating its first point,
                // so two entries show only an open line and no fill.
                if (m3DPolygonLines.Count > 2)
                {
                    m2DPolyLine.Points.Add(m2DPolyLine.Points[0]);
                }

                m2DPolyLine.Visibility = Visibility.Visible;
                // Counted after closing, so the fill appears from three entries, whose outline has
                // four points.
                m2DPolygon.Visibility = m2DPolyLine.Points.Count > 2 ? Visibility.Visible : Visibility.Hidden;
            }
            else
            {
                m2DPolyLine.Visibility = Visibility.Hidden;
                m2DPolygon.Visibility = Visibility.Hidden;
            }
        }

        public List<Point3D> GetPolygonPoints(bool includeOnlySetPoints)
        {
            var pts = new List<Point3D>();

            foreach (var p in m3DPolygonLines)
            {
                pts.Add(p);
            }

            // Dropping the last entry removes the floating mouse point and leaves just the placed
            // points.
            if (includeOnlySetPoints && pts.Count > 0)
            {
                pts.RemoveAt(pts.Count-1);
            }

            return pts;
        }

        /// <summary>
        /// Stays true until EndRubberBanding clears the list, even while both overlays are hidden.
        /// </summary>
        public bool DraggingPolygon => m3DPolygonLines.Count > 0;

        public void StartDraggingLine(Point3D startPoint, Point3D? endPoint = null, ColumnLineXY gridline = null)
        {
            m3DMouseLine.Clear();
            // With an end point and a gridline, the line starts at the grid symbol's first point
            // and startPoint is ignored; the other outputs are discarded.
            if (endPoint.HasValue && gridline != null)
            {
                ColumnLineDrawing.ColumnGridSymbol(gridline, out Point3D p1, out Point3D p2, out Size size);

                m3DMouseLine.Add(new Point3D(p1.X, p1.Y, p1.Z));
                m3DMouseLine.Add(endPoint.Value);
            }
            else
            {
                // Both ends begin at the start point, giving the two entries DragLineTo replaces.
                m3DMouseLine.Add(startPoint);
                m3DMouseLine.Add(startPoint);
            }
            m2DLine.Visibility = Visibility.Visible;
            UpdateLine();
        }

        /// <summary>
        /// Gives every overlay a stroke, default thickness 2, and a hidden start.
        /// </summary>
        internal static void Config(Shape shape, Brush stroke, double strokeThickness = 2)
        {
            shape.Stroke = stroke;
            shape.StrokeThickness = strokeThickness;
            shape.Visibility = Visibility.Hidden;
        }
    }
}
