/*
 * Lets the user drag an axis-aligned line across the results plotted on the x-y plane, then opens
 * a result graph for that line. A left press records the screen point and a world start point: the
 * snap point, a snapped grid hit, or the unprojected mouse position. A move of more than 5 pixels
 * starts the rubber band. Later moves constrain the line to its dominant axis, and a release with
 * non-zero length hands the line to ResultGraphWindow.TryDisplay. The handlers share
 * mHitTestResult, mStartDragPoint and the rubber-band state, and the override cursor follows that
 * state. PreviewCallback renders a control at a higher resolution for print preview.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using Ab3d.Visuals;
using IXRARIX.Core.Geometry;
using IXRARIX.ShapeBuilder.Data;
using IXRARIX.ShapeBuilder.Management;
using IXRARIX.ShapeBuilder.Management.ViewModels;
using IXRARIX.UI.Graphics;
using IXRARIX.UI.Utilities.Printers;
using IXRARIX.Core.Licensing;
using IXRARIX.Core.Utility;
using IXRARIX.Data;
using Point3D = System.Windows.Media.Media3D.Point3D;

namespace IXRARIX.ShapeBuilder.Graphics
{
    /// <summary>
    /// Defines the control that combines user interaction with various graphical elements to define a ShapeBuilder model. 
    /// </summary>
    public class ResultView : BaseView
    {
        /// <summary>
        /// Scale factor for size and DPI in PreviewCallback; 4 gives 384 DPI.
        /// </summary>
        double mFineness;     // Fineness used for printing results
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // While Ctrl is held or the middle button is pressed, rubber-band handling is skipped
            // and only the base class handles the move.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl) || e.MiddleButton == MouseButtonState.Pressed) return;
            // A press is pending but no line has started yet; dragging begins only once the
            // pointer moves more than 5 units on either axis, e.g. a press at (100,100) then a
            // move to (103,106) starts it, while (104,104) does not.
            if (!mRubberBanding.DraggingLine && mMouseDownPointRecorded && mStartDragPoint != null)
            {
                Point moveTo = e.GetPosition(this);
                if (mStartDragPoint != null && (System.Math.Abs(moveTo.X - mMouseDownPoint.X) > 5.0 || System.Math.Abs(moveTo.Y - mMouseDownPoint.Y) > 5.0))
                {
                    mRubberBanding.StartDraggingLine((Point3D)mStartDragPoint, null);
                    UpdateCursor();
                }
            }
            else if (mRubberBanding.DraggingLine && mStartDragPoint != null)
            {
                Point dragTo = e.GetPosition(this);
                // Refreshes mHitTestResult for the current pointer; only the first hit is used
                // below.
                GetHits(dragTo);

                if (mHitTestResult.Count > 0)
                {
                    Point3D pt = mHitTestResult[0].PointHit;
                    // Keeps the axis with the larger travel and pins the other to the start point,
                    // e.g. start (0,0) and hit (4,1) gives (4,0), hit (2,3) gives (0,3), and ties
                    // go vertical.
                    if (System.Math.Abs(pt.X - mStartDragPoint.Value.X) > System.Math.Abs(pt.Y - mStartDragPoint.Value.Y))
                    {
                        pt.Y = mStartDragPoint.Value.Y;
                    }
                    else
                    {
                        pt.X = mStartDragPoint.Value.X;
                    }
                    pt.Z = 0.0f; // because this plot shows only results in 2 dimensions (on the x-y plane)

                    mRubberBanding.DragLineTo(pt);
                }
            }
            else if (!mRubberBanding.DraggingLine)
            {
                // With no line being dragged, the override cursor is cleared.
                UpdateCursor();
            }
        }
        /// <summary>
        /// Precedence: an explicit point, then the exact point of a shape hit, then the snapped
        /// point of a grid hit, then the unprojected mouse position; null only when unprojection
        /// fails.
        /// </summary>
        private Point3D? GetDragPoint(Point3D? current = null)
        {
            Point3D? pt;
            if (current != null)
            {
                Point3D tmp = current.Value;
                pt = new Point3D(tmp.X, tmp.Y, tmp.Z);
            }
            else if (mHitTestResult.Count > 0 && mHitTestResult[0].Type == HitType.Shape)
            {
                pt = new Point3D(mHitTestResult[0].PointHit.X, mHitTestResult[0].PointHit.Y, mHitTestResult[0].PointHit.Z);
            }
            else if (mHitTestResult.Count > 0 && mHitTestResult[0].Type == HitType.Grid)
            {
                pt = new Point3D(mHitTestResult[0].SnappedPointHit.X, mHitTestResult[0].SnappedPointHit.Y, mHitTestResult[0].SnappedPointHit.Z);
            }
            else
            {
                Point3D? d = WorldFromScreen(Mouse.GetPosition(this), false);
                if (d != null)
                {
                    Point3D tmp = d.Value;
                    pt = new Point3D(tmp.X, tmp.Y, tmp.Z);
                }
                else
                {
                    return null;
                }
            }
            return new Point3D(pt.Value.X, pt.Value.Y, pt.Value.Z);
        }


        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Double clicks start no drag, and OnMouseDoubleClick marks them handled.
            if (e.ClickCount > 1) return;
            if (e.Handled) return;
            // A click on the view cube leaves the drag state untouched, so no line starts from it.
            if (mHitTestResult.Count > 0 && mHitTestResult[0].Type == HitType.ViewCube)
            {
                return;
            }

            Point mouseDownPoint = e.GetPosition(this);
            mMouseDownPoint = mouseDownPoint;
            // Start-point precedence is snap point, snapped grid hit, then raw unprojection; if
            // unprojection gives null, OnMouseMove never starts a drag.
            Point3D? snap = GetSnapPoint();
            if (snap != null)
            {
                var tmp = snap.Value;
                mStartDragPoint = new Point3D(tmp.X, tmp.Y, tmp.Z);
            }
            else if (mHitTestResult.Count > 0 && mHitTestResult[0].Type == HitType.Grid)
            {
                var tmp = mHitTestResult[0].SnappedPointHit;
                mStartDragPoint = new Point3D(tmp.X, tmp.Y, tmp.Z);
            }
            else
            {
                mStartDragPoint = WorldFromScreen(mouseDownPoint, false);
            }
            // Clicking a shape keeps the selection, and clicking elsewhere without Ctrl clears it.
            if (mHitTestResult.Count > 0 && mHitTestResult[0].Type == HitType.Shape)
            {
                return;
            }
            else if (!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl))
            {
                UnselectAll();
            }

        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            Point mouseUpPoint = e.GetPosition(this);
            Point3D? snapped = GetSnapPoint();
            if (snapped != null)
            {
                var tmp = snapped.Value;
            }
            else if (mHitTestResult.Count > 0 && mHitTestResult[0].Type == HitType.Grid)
            {
                var tmp = mHitTestResult[0].SnappedPointHit;
                if (mView.mGrids.HasVisibleGrids)
                    mView.mGrids.NearestGridPoint(mHitTestResult.Select(hr => hr.PointHit));
            }
            else
            {
                Point3D? tmp = WorldFromScreen(mouseUpPoint, false);
                if (tmp != null&& mView.mGrids.HasVisibleGrids)
                    mView.mGrids.NearestGridPoint(tmp.Value.X, tmp.Value.Y, tmp.Value.Z);
                else if (tmp != null)
                {
                    var t = tmp.Value;
                }
            }
            // A release without movement gives no line or a zero-length one, so no graph opens;
            // the line is read before EndRubberBanding so the value passed on is the line as
            // dragged.
            if (mRubberBanding.DraggingLine && mRubberBanding.CurrentDraggingLine.Length > 0.0)
            {
                Line3D location = mRubberBanding.CurrentDraggingLine;
                mRubberBanding.EndRubberBanding();
                UpdateCursor();
                
                ResultGraphWindow.TryDisplay(location);
            }
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            // Marking the event handled keeps double clicks from reaching other handlers.
            e.Handled = true;
        }
        public ResultView()
        {
            mFineness = 4;
        }

        public override void OnChange(IXRARIX.ShapeBuilder.Data.Change change)
        {
            base.OnChange(change);
            if (change.Type == ChangeType.AdvancedAnalysisDone)
            {
                mLastHitTestResult.Clear();
                mHitTestResult.Clear();     // We must clear because the last hit test may have been rendered invisible (so not matter what we click at there will be no hit)
            }
        }

        public override void AdoptView()
        {
            base.AdoptView();
            // Grid lines are hidden each time this view is adopted; mView may be null.
            mView?.ShowGridLines(false);
        }

        private void ResetView(Change change)
        {
            // Only analysis-done changes are forwarded to the view.
            if (change.Type == ChangeType.AdvancedAnalysisDone)
                mView.OnChange(change);
        }
        private void UpdateCursor()
        {
            // Mouse.OverrideCursor applies to the whole application, so it must be cleared once
            // the drag ends.
            if (mRubberBanding.DraggingLine)
            {
                Mouse.OverrideCursor = SmartCursors.Get("StressPlot");
                return;
            }
            Mouse.OverrideCursor = null;
        }

        public override SBFilter ActiveFilter
        {
            get { return SBFilter.Filter; }
        }

        protected override void CreateContextMenu()
        {
            base.CreateContextMenu();
        }

        public void PreviewCallback(Control control)
        {
            // Pixel size is the control size times the fineness, rounded, e.g. 200.3 × 4 = 801.2
            // gives 801 pixels; the DPI is scaled by the same factor, so the image keeps the
            // on-screen size.
            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)(control.ActualWidth * mFineness + .5), (int)(control.ActualHeight * mFineness + 0.5), 96 * mFineness, 96 * mFineness, PixelFormats.Pbgra32);
            bitmap.Render(control);

            UI.Utilities.PrintPreview.ShowPreview(bitmap, true);
        }

        private double GetVisibleResult(Core.Engineering.Results.IBasicPlateResultLocation ptResult, Core.Engineering.Plate.ImmutableTransformation tran, double thickness)
        {
            return 0;
        }

        private void GetResultInformation(out string name, out Core.Units.ETUnit unit)
        {
            name = "";
            unit = Core.Units.ETUnit.UNITLESS_UNIT;
        }
    }
}
