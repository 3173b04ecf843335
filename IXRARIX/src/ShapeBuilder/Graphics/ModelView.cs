/*
 * Turns mouse input on a 3D view into edits of the shape model: dragging selected shape parts,
 * drawing area polygons, picking vertices for linear and angular dimensions, and moving dimension
 * text. Mouse-down resolves a world start point (snap point, hit point, or grid-snapped screen
 * projection) and records which parts or which dimension will move. Mouse-move drives rubber-band
 * previews in screen space. Mouse-up converts the final positions into controller calls such as
 * MoveShapes, AddShape, CreateDimensionFromSelectedTargets, AddDimension and ModifyAnnotation. A
 * data change wipes all drag state through OnChange, so a drag must begin again with a new press.
 * The view also accepts dropped files and shapes, and builds a context menu that depends on how
 * many shapes are selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Utility;
using IXRARIX.Data;
using IXRARIX.Data.Annotations;
using IXRARIX.Data.Grids;
using IXRARIX.Data.Shapes.Database;
using IXRARIX.ShapeBuilder.Controls;
using IXRARIX.ShapeBuilder.Data;
using IXRARIX.ShapeBuilder.Data.Model;
using IXRARIX.ShapeBuilder.Management;
using IXRARIX.ShapeBuilder.Properties;
using IXRARIX.UI.Graphics;
using IXRARIX.UI.Utilities;
using Point3D = System.Windows.Media.Media3D.Point3D;
using Vector3D = System.Windows.Media.Media3D.Vector3D;

namespace IXRARIX.ShapeBuilder.Graphics
{
    /// <summary>
    /// Shares hit-test results, rubber-banding state, the mouse-down screen point and
    /// mStartDragPoint with BaseView; each mouse override calls the base handler before reading
    /// them.
    /// </summary>
    public class ModelView : BaseView
    {
        /// <summary>
        /// Parts a shape drag will move. Mouse-down refills it with the selected, unlocked parts
        /// plus the clicked part. OnMouseMove uses it to start the preview and mouse-up passes it
        /// to MoveShapes.
        /// </summary>
        List<StructuralSectionPart> mMovingParts = new List<StructuralSectionPart>();
        /// <summary>
        /// Dimension grabbed at mouse-down. While it is set, OnMouseMove skips shape dragging and
        /// previews text movement instead. Every mouse-up clears it.
        /// </summary>
        private SBDimension mDimension = null;
        /// <summary>
        /// Becomes true only once a dimension drag has moved more than 0.1 in X or Y. Mouse-up
        /// commits a dimension move only when it is set.
        /// </summary>
        private bool mDraggingDimension = false;
        /// <summary>
        /// Shape clicked at mouse-down. When only a vertex was hit, it is the part whose dimension
        /// targets include that vertex.
        /// </summary>
        private ShapeVisual mMouseDownShape = null;
        /// <summary>
        /// Vertex clicked at mouse-down. Its location anchors the shape preview so the outline
        /// follows the vertex rather than the raw cursor.
        /// </summary>
        private VertexVisual mMouseDownVertex = null;
        /// <summary>
        /// World snap point found at mouse-down. OnMouseMove reuses it so the drag starts where the
        /// button went down, not where the snap lies now.
        /// </summary>
        private Point3D? mStartDragSnapPoint;

        /// <summary>
        /// Only Data changes reset the drag state; other change types keep it. The base handler
        /// runs after the reset in both cases.
        /// </summary>
        public override void OnChange(Change change)
        {
            if (change.Type == ChangeType.Data)
            {
                // Forget moving parts if data has changed, need a new start drag
                mMovingParts.Clear();
                mDimension = null;
                mDraggingDimension = false;
                mMouseDownShape = null;
                mMouseDownVertex = null;
            }

            base.OnChange(change);
        }


        /// <summary>
        /// Runs three mutually exclusive branches. The first starts a polygon or shape preview when
        /// no rubber band is active. The second continues an active shape preview. The third
        /// previews moving a grabbed dimension's text. The cursor is then refreshed.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            Point pt = e.GetPosition(this);

            // The branches below read mHitTestResult and GetSnapPoint, so base handling runs
            // first.
            base.OnMouseMove(e);

            // don't drag shape if we are drawing a box or rectangle
            if (mRubberBanding.DraggingScreenBox==false && mRubberBanding.DraggingLine==false && mRubberBanding.DraggingPolygon==false && mMouseDownPointRecorded && mStartDragPoint != null 
                && !mRubberBanding.DraggingScreenCircle && !mRubberBanding.DraggingShape && mDimension == null)
            {
                // move mStartDragPoint to the mMouseDownPoint location (in the case that the mouse was moved faster than the control updates points)
                mStartDragPoint = mStartDragSnapPoint ?? GetSnapPoint();

                // CONDITION: Is this a real mouse move, not just reporting the same position?
                if (Math.Abs(pt.X - mMouseDownPoint.X) > 1 || Math.Abs(pt.Y - mMouseDownPoint.Y) > 1)
                {
                    // In area mode the first real move makes the start point the first polygon
                    // vertex. The movement test above ignores a step from (100,100) to (101,101)
                    // but accepts one to (102,100).
                    if (mStartDragPoint != null && SBFilter.Filter.DrawMode == DrawMode.DrawAreas)
                    {
                        mRubberBanding.StartDraggingPolygon(mStartDragPoint.Value);
                    }
                    else if (mMovingParts.Any())
                    {
                        // Screen anchor for the preview, set only when the press landed on a
                        // vertex.
                        Point3D? mouseDownPoint = null;
                        if(mMouseDownVertex != null)
                        {
                            mouseDownPoint = mMouseDownVertex.Vertex.CurrentLocation.ToMediaPoint3D();
                        }

                        // The clicked vertex and shape matter only for starting the preview, so
                        // they are dropped once it begins.
                        mMouseDownVertex = null;
                        mMouseDownShape = null;

                        Matrix3D mat = new Matrix3D();
                        // Projects world coordinates to view pixels so the preview outline is
                        // drawn in screen space.
                        mView.mCamera.GetWorldToViewportMatrix(ref mat, true);

                        // Each boundary and each hole becomes its own screen polyline. A part with
                        // two holes therefore adds three lists.
                        List<IReadOnlyList<Point>> oldShape = new List<IReadOnlyList<Point>>();

                        foreach (IGeometryPart p in mMovingParts.SelectMany(p=>p.Geometry))
                        {
                            // TransformPoints places each corner on z = 0 before projecting, so
                            // any part Z is ignored.
                            oldShape.Add(TransformPoints(p.Boundary.CornerPoints, mat));
                            oldShape.AddRange(p.Holes.Select(hole => TransformPoints(hole.CornerPoints, mat)));
                        }

                        Point? oldPointToUse = null;
                        if(mouseDownPoint != null)
                        {
                            // The vertex is projected the same way and its depth is dropped,
                            // leaving a 2D screen anchor.
                            Point3D mdp = mat.Transform(mouseDownPoint.Value);
                            oldPointToUse = new Point(mdp.X, mdp.Y);
                        }
                        // The preview starts from the mouse-down screen point rather than the
                        // current one, so the move that triggered it already shows as an offset.
                        mRubberBanding.StartDraggingShape(oldShape, mMouseDownPoint, oldPointToUse);
                    }
                }
            }
            // CONDITION: Mouse down on a shape to start rubber band on drag?
            else if (SBFilter.Filter.DrawMode == DrawMode.DrawNothing && mRubberBanding.DraggingShape)
            {
                // When exactly one hit exists and it is a vertex, the preview is pulled onto that
                // vertex's screen position, which is passed as both arguments.
                if (mHitTestResult.Count == 1 && mHitTestResult[0].Type == HitType.Shape && mHitTestResult[0].Shape is VertexVisual vv1)
                {
                    Matrix3D mat = new Matrix3D();
                    mView.mCamera.GetWorldToViewportMatrix(ref mat, false);
                    Point3D pt1 = mat.Transform(vv1.Vertex.CurrentLocation.ToMediaPoint3D());
                    Point snapPt = new Point(pt1.X, pt1.Y);
                    mRubberBanding.DragShapeTo(snapPt, snapPt);
                }
                else
                {
                    // Otherwise the cursor is used. It is replaced by the projected snap point
                    // only when the drag has a snap point and the projected snap lies within 5
                    // pixels on both axes. Example: with the cursor at (200,150), a snap at
                    // (203,148) is taken, but one at (206,150) is ignored.
                    Point newPt = pt;
                    Point3D? snapPt = GetSnapPoint();

                    if (snapPt != null && mRubberBanding.DraggingShapeSnapPoint != null)
                    {
                        Matrix3D mat = new Matrix3D();
                        mView.mCamera.GetWorldToViewportMatrix(ref mat, false);
                        snapPt = mat.Transform(snapPt.Value);
                        if (Math.Abs(snapPt.Value.X - newPt.X) < 5 &&
                            Math.Abs(snapPt.Value.Y - newPt.Y) < 5)
                        {
                            newPt = new Point(snapPt.Value.X, snapPt.Value.Y);
                        }
                    }
                    
                    mRubberBanding.DragShapeTo(newPt);
                }
            }
            else if (mDimension != null)
            {
                // Uses the first hit point when there is no snap point. With neither, nothing
                // moves this time.
                Point3D? temp = GetSnapPoint();
                if (temp == null && mHitTestResult.Count > 0)
                {
                    temp = mHitTestResult[0].PointHit;
                }
                if (temp != null && mStartDragPoint != null)
                {
                    // The offset is measured from the start point set when the dimension was
                    // grabbed.
                    var newMove = temp.Value - mStartDragPoint.Value;

                    // Angular dimensions measure X and Y from the current text location instead,
                    // and keep Z from the start offset. Example: text at (10,5) and pointer at
                    // (12,9) give a move of (2,4).
                    if (mDimension.IsAngle)
                    {
                        (double xdim, double ydim) = AngularDrag(temp.Value);
                        newMove = new Vector3D(xdim, ydim, newMove.Z);
                    }

                    // CONDITION: Are we dragging on to new drag points?
                    if (Math.Abs(newMove.X) > 0.1 || Math.Abs(newMove.Y) > 0.1)
                    {
                        // CONDITION: Are we newly dragging the dimension?
                        if (mDraggingDimension == false)
                        {
                            // Deselect everything
                            UnselectAll();

                            // Start dragging
                            mDraggingDimension = true;
                            // Runs once per drag: the flag makes later moves skip the deselect and
                            // skip restarting the line preview.
                            mRubberBanding.StartDraggingDimensionLine();
                        }

                        // The preview works on a copy, so mDimension stays unchanged until
                        // mouse-up commits the move through ModifyAnnotation.
                        SBDimension tempDimension = new SBDimension(mDimension);
                        tempDimension.MoveTextBy(newMove.X, newMove.Y);

                        // Drag to new location
                        mRubberBanding.DragDimensionLine(tempDimension);
                    }
                }
            }

            // Runs after every move, whichever branch ran, so the cursor matches the drag and draw
            // mode.
            UpdateCursor();
        }

        /// <summary>
        /// Shifts part-local points by the part's Location. Each result is built from X and Y only.
        /// </summary>
        IReadOnlyList<IPoint3D> GetShapePoints(StructuralSectionPart part, IReadOnlyList<IPoint3D> partPts)
        {
            List<IPoint3D> pts = new List<IPoint3D>();
            foreach (IPoint3D partPt in partPts)
            {
                pts.Add(new IXRARIX.Core.Geometry.Point3D(partPt.X + part.Location.X, partPt.Y + part.Location.Y));
            }

            return pts;
        }

        /// <summary>
        /// Resolves the drag start point, records what will move (parts or a dimension), updates
        /// the selection, and in area mode fixes the last polygon vertex.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            // Set drag stuff
            mStartDragPoint = null;
            // Both start points are cleared on every press, including double-clicks and presses
            // the base handles, so an old drag origin never carries over.
            mStartDragSnapPoint = null;

            // Leaves the start point null for the second click of a double-click.
            // OnMouseDoubleClick finishes area drawing.
            if (e.ClickCount > 1)
            {
                return;
            }

            // BAIL: Hit detection only done by base class
            if (e.Handled)
            {
                return;
            }

            // A press on the view cube starts no drag and changes no selection.
            if (mHitTestResult.Count > 0 && mHitTestResult[0].Type == HitType.ViewCube)
            {
                return;
            }

            Point pt = e.GetPosition(this);
            // Start point priority: snap point first. Next, when drawing and a shape is hit, the
            // hit point, grid-snapped over all hit points if grids are visible. Otherwise the
            // projected screen point, grid-snapped when possible. Only the snap case sets
            // mStartDragSnapPoint.
            var temp = GetSnapPoint();
            if (temp != null)
            {
                mStartDragPoint = temp.Value;
                mStartDragSnapPoint = temp;
            }
            else if (SBFilter.Filter.DrawMode != DrawMode.DrawNothing && mHitTestResult.Count > 0 && mHitTestResult[0].Type == HitType.Shape)
            {
                Point3D pt3D = mHitTestResult[0].SnappedPointHit;
                mStartDragPoint = mView.mGrids.HasVisibleGrids ? mView.mGrids.NearestGridPoint(mHitTestResult.Select(hr => hr.PointHit)) : pt3D;
            }
            else
            {
                // If WorldFromScreen returns null, mStartDragPoint stays null, and OnMouseMove
                // then starts no drag.
                Point3D? projectPt = WorldFromScreen(pt);
                // CONDITION: Grids on? Then snap to the nearest grid point.
                mStartDragPoint = mView.mGrids.HasVisibleGrids && projectPt!= null ?
                    mStartDragPoint = mView.mGrids.NearestGridPoint(projectPt.Value.X, projectPt.Value.Y, projectPt.Value.Z) :
                    mStartDragPoint = projectPt;
            }

            // What clicked?
            if (SBFilter.Filter.DrawMode == DrawMode.DrawNothing && mRubberBanding.DraggingShape == false)
            {
                // Searches the whole hit list rather than the first entry, so a shape lying under
                // a vertex is still found.
                var hitShape = mHitTestResult.FirstOrDefault(hr => hr.Shape is ShapeVisual);
                var hitVerex = mHitTestResult.FirstOrDefault(hr => hr.Shape is VertexVisual);

                if (hitShape != null || hitVerex != null)
                {
                    // Track down vertex
                    if (hitVerex != null)
                    {
                        mMouseDownVertex = hitVerex.Shape as VertexVisual;
                    }

                    // Track down shape part
                    mMouseDownShape = (hitShape != null) ? hitShape.Shape as ShapeVisual : SB.Controller.Project.Model.ShapeParts.FirstOrDefault(sp => sp.DimensionTargets.Contains(mMouseDownVertex.DataObject))?.Visual as ShapeVisual;

                    mMovingParts.Clear();
                    // The set is rebuilt on each press from all selected parts that are not
                    // locked.
                    mMovingParts.AddRange(SB.Controller.Project.Model.ShapeParts.Where(p => p.IsSelected && !p.IsLocked));

                    // CONDITION: If the part found wasn't in the selection, then add it
                    if (mMouseDownShape != null && !mMovingParts.Contains<BaseData>(mMouseDownShape.DataObject))
                    {
                        // The clicked part is added even when it is not selected; the IsLocked
                        // test above is not applied to it.
                        mMovingParts.Add(mMouseDownShape.DataObject as StructuralSectionPart);
                    }
                }
            }

            // A highlighted dimension is preferred over a selected one.
            var y = SB.Controller.Project.Dimensions;
            // CONDITION: Dimension grabbed?
            SBDimension dimension = y.FirstOrDefault(d => d.Visual.IsHighlighted) ?? y.FirstOrDefault(d => d.IsSelected);
            // A press during an ongoing dimension drag does not replace the grabbed dimension.
            if (dimension != null && !mDraggingDimension)
            {
                // Later on stuff
                mDimension = dimension;
                // The start is set at the dimension's OffsetEndPoint. OnMouseMove and mouse-up
                // measure the text move from it.
                mStartDragPoint = new Point3D((mDimension.OffsetEndPoint.X + mDimension.OffsetEndPoint.X) / 2, (mDimension.OffsetEndPoint.Y + mDimension.OffsetEndPoint.Y) / 2,
                                          (mDimension.OffsetEndPoint.Z + mDimension.OffsetEndPoint.Z) / 2);
            }

            // CONDITION: Hitting a shape - highlight it in selection
            if (mHitTestResult.Count > 0 && mHitTestResult[0].Type == HitType.Shape &&
                !mRubberBanding.DraggingLine && !mRubberBanding.DraggingPolygon)
            {
                // A shape hit selects that object alone and returns, so the Ctrl test and polygon
                // handling below are skipped. The condition excludes active line or polygon drags,
                // so area clicks over shapes still reach the polygon code.
                var shape = mHitTestResult[0].Shape;

                if (shape != null)
                {
                    SingleSelectObject(shape.DataObject, null);
                }

                return;
            }

            // CONDITION: CTRL not on? Unselect everything.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) == false && Keyboard.IsKeyDown(Key.RightCtrl) == false)
                UnselectAll();

            // CONDITION: Are we drawing areas?
            if (SBFilter.Filter.DrawMode == DrawMode.DrawAreas && mStartDragPoint.HasValue)
            {
                // The vertex is fixed only when the last two points differ by more than 0.1 on
                // some axis. Example: last (5,0,0) and previous (5,0.05,0) add nothing.
                var points = mRubberBanding.GetPolygonPoints(false);
                if (mRubberBanding.DraggingPolygon && points.Count > 1)
                {
                    var lastpt = points[points.Count - 1];
                    var prevpt = points[points.Count - 2];
                    if (Math.Abs(lastpt.X - prevpt.X) > 0.1 || Math.Abs(lastpt.Y - prevpt.Y) > 0.1 || Math.Abs(lastpt.Z - prevpt.Z) > 0.1)
                    {
                        // set the last saved point to the last mouseMove location so that we start dragging with a good start location in case the mouse was moved quickly since the last MouseMove event
                        mRubberBanding.SetPolygonPoint(lastpt);
                    }
                }
            }
        }

        /// <summary>
        /// Finishes whatever the press and moves started: closes an area polygon, commits a shape
        /// move, collects dimension picks, or commits a dimension text move.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            Point pt = e.GetPosition(this);
            // The clicked shape and vertex are forgotten on every release.
            mMouseDownShape = null;
            mMouseDownVertex = null;

            Point3D endWorldPoint = new Point3D();
            Point3D? end = GetSnapPoint();
            if (end != null)
            {
                endWorldPoint = end.Value;
            }
            else if (mHitTestResult.Count > 0 && mHitTestResult[0].Type == HitType.Shape)
            {
                Point3D pt3D = mHitTestResult[0].SnappedPointHit;
                endWorldPoint = mView.mGrids.HasVisibleGrids ? endWorldPoint = mView.mGrids.NearestGridPoint(mHitTestResult.Select(hr => hr.PointHit)) : endWorldPoint = pt3D;
            }
            else
            {
                Point3D? worldEnd = WorldFromScreen(pt);

                if (worldEnd != null && mView.mGrids.HasVisibleGrids)
                {
                    endWorldPoint = endWorldPoint = mView.mGrids.NearestGridPoint(worldEnd.Value.X, worldEnd.Value.Y, worldEnd.Value.Z);
                }
                else if(worldEnd != null)
                {
                    endWorldPoint = worldEnd.Value;
                }
            }

            // CONDITION: Are we drawing areas?
            if (SBFilter.Filter.DrawMode == DrawMode.DrawAreas)
            {
                // Get the points, trim the last one as that will equal the first when done
                List<Point3D> polygonPts = mRubberBanding.GetPolygonPoints(true);
                // HACK: protects us against doing something incorrect
                if (polygonPts.Count >= 4)
                {
                    // The polygon closes when its last point lies within 1e-5 of the first (3D
                    // distance). It needs at least four points, which is a triangle plus the
                    // closing point. Example: first (0,0,0) and last (0,0.000001,0) are 1e-6
                    // apart, so it closes.
                    var firstpt = polygonPts[0];
                    var lastpt = polygonPts[polygonPts.Count - 1];
                    var x = firstpt.X - lastpt.X;
                    var y = firstpt.Y - lastpt.Y;
                    var z = firstpt.Z - lastpt.Z;
                    if (Math.Sqrt(x * x + y * y + z * z) < 1e-5)
                    {
                        // The closing duplicate is removed before EndAreaDrawing reads the points,
                        // so the shape does not repeat its first vertex.
                        mRubberBanding.RemovePolygonPoint(polygonPts.Count - 1);
                        EndAreaDrawing();

                        // Gone
                        mRubberBanding.EndRubberBanding();
                        mStartDragPoint = null;
                        Mouse.OverrideCursor = null;
                    }
                }
            }
            else if (SBFilter.Filter.DrawMode == DrawMode.DrawNothing && mRubberBanding.DraggingShape)
            {
                // Reference: https://msdn.microsoft.com/en-us/library/ms603679.aspx
                Matrix3D mat = new Matrix3D();
                // The inverted world-to-viewport matrix maps the press and release screen points,
                // at depth 0, back to world space.
                mView.mCamera.GetWorldToViewportMatrix(ref mat, true);
                if(mat.HasInverse)
                {
                    mat.Invert();
                }
                Point3D startPoint3D = new Point3D(mMouseDownPoint.X, mMouseDownPoint.Y, 0);
                Point3D startV3D = mat.Transform(startPoint3D);

                Point3D endPoint3D = new Point3D(pt.X, pt.Y, 0);
                Point3D endV3D = mat.Transform(endPoint3D);

                // When the preview used a snap point, world snap points replace the unprojected
                // ones: the start becomes mStartDragPoint and the end the current snap.
                if (mRubberBanding.DraggingShapeSnapPoint != null)
                {
                    if (mStartDragPoint != null)
                    {
                        startV3D = mStartDragPoint.Value;
                    }
                    Point3D? endSnapPt = GetSnapPoint();

                    if (endSnapPt != null)
                    {
                        endV3D = endSnapPt.Value;
                    }
                }

                Vector3D moveDiff = endV3D - startV3D;
                // Only X and Y of the difference are used. When both are zero by
                // DoubleUtility.IsZero, for example a click with no movement, MoveShapes is not
                // called.
                if (!DoubleUtility.IsZero(moveDiff.X) || !DoubleUtility.IsZero(moveDiff.Y))
                {
                    SB.Controller.MoveShapes(mMovingParts, moveDiff.X, moveDiff.Y);
                }

                // The preview ends whether or not anything moved.
                mRubberBanding.EndRubberBanding();
            }
            else if (SBFilter.Filter.DrawMode == DrawMode.DrawHorizontalDimensions || SBFilter.Filter.DrawMode == DrawMode.DrawVerticalDimensions || SBFilter.Filter.DrawMode == DrawMode.DrawParallelDimensions)
            {
                // Linear dimensions take two picks, each either a vertex visual or a target
                // visual. On the second pick the selection is replaced by both targets and a
                // dimension of the measure type set by StartDimensionMode is created, then
                // everything is deselected.
                if (mHitTestResult.Count > 0 && mHitTestResult[0].Type == HitType.Shape && mHitTestResult[0].Shape is VertexVisual vv)
                {
                    DimensionTarget v = vv.Vertex;
                    mDimensionVertexList.Add(v);
                    if (mDimensionVertexList.Count == 2)
                    {
                        UnselectAll();
                        SB.Controller.ChangeSelection(mDimensionVertexList);
                        SB.Controller.CreateDimensionFromSelectedTargets(mDimensionMeasureType);
                        UnselectAll();
                        mDimensionVertexList.Clear();
                    }
                }
                else if (mHitTestResult.Count > 0 && mHitTestResult[0].HitObject is TargetVisual)
                {
                    TargetVisual targetVisual = (TargetVisual)mHitTestResult[0].HitObject;
                    mDimensionVertexList.Add(targetVisual.Vertex);
                    if (mDimensionVertexList.Count == 2)
                    {
                        UnselectAll();
                        SB.Controller.ChangeSelection(mDimensionVertexList);
                        SB.Controller.CreateDimensionFromSelectedTargets(mDimensionMeasureType);
                        UnselectAll();
                        mDimensionVertexList.Clear();
                    }
                }
                else
                {
                    // BAIL: Bad user, didn't click on a vertex visual. We just assume the user didn't mean to do this
                    mDimensionVertexList.Clear();
                }
            }
            else if (SBFilter.Filter.DrawMode == DrawMode.DrawAngularDimensions)
            {
                if (mHitTestResult.Count > 0 && mHitTestResult[0].Type == HitType.Shape && mHitTestResult[0].Shape is VertexVisual vv)
                {
                    mDimensionVertexList.Add(vv.Vertex);
                    // Angular dimensions need three vertices, passed to AddDimension in the order
                    // they were picked.
                    if (mDimensionVertexList.Count == 3)
                    {
                        SB.Controller.AddDimension(mDimensionVertexList[0], mDimensionVertexList[1], mDimensionVertexList[2]);
                        UnselectAll();
                        mDimensionVertexList.Clear();
                    }
                }
                else
                {
                    // BAIL: Bad user
                    mDimensionVertexList.Clear();
                }
            }


            // CONDITION: Have we been dragging a dimension? If so we need to do a special, go back through the undo and change the move!
            if (mDraggingDimension && mDimension != null)
            {
                // Commits only if the drag passed the movement threshold. The final point comes
                // from the snap point or the screen projection, not from a hit point as during the
                // preview.
                mDraggingDimension = false;
                mRubberBanding.EndRubberBanding();

                Point3D? temp = GetSnapPoint();

                if (temp == null)
                {
                    temp = WorldFromScreen(pt);
                }
                if (temp != null && mStartDragPoint != null)
                {
                    // The offset is recomputed exactly as in the preview, so the committed move
                    // matches what was shown.
                    var newMove = temp.Value - mStartDragPoint.Value;

                    if (mDimension.IsAngle)
                    {
                        (double xdim, double ydim) = AngularDrag(temp.Value);
                        newMove = new Vector3D(xdim, ydim, newMove.Z);
                    }

                    SBDimension tempDim = new SBDimension(mDimension);
                    tempDim.MoveTextBy(newMove.X, newMove.Y);
                    // ModifyAnnotation receives the original dimension and the moved copy.
                    SB.Controller.ModifyAnnotation(mDimension, tempDim);
                }
            }

            // Clear dimension we were dragging '
            mDimension = null;
        }

        /// <summary>
        /// A double-click finishes an area without a closing click. EndAreaDrawing creates a shape
        /// only from three or more points.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            // CONDITION: Are we drawing areas?
            if (SBFilter.Filter.DrawMode == DrawMode.DrawAreas)
            {
                EndAreaDrawing();

                // Gone
                mRubberBanding.EndRubberBanding();
                mStartDragPoint = null;
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Reads the trimmed polygon points and, when there are at least three, hands them to the
        /// controller as a new shape. Fewer points create nothing.
        /// </summary>
        private void EndAreaDrawing()
        {
            // Convert to data points, add the area
            List<Point3D> areaPts = mRubberBanding.GetPolygonPoints(true);

            // CONDITION: Only make an area from at least three points
            if (areaPts.Count > 2)
            {
                SB.Controller.AddShape(areaPts.Select(p => p.ToIXRARIXPoint3D()).ToList());
            }
        }

        /// <summary>
        /// Returns the X and Y offset from the dimension's current text location to pt. Example:
        /// text at (3,4) and pt (5,1) give (2,-3).
        /// </summary>
        private (double X, double Y) AngularDrag(Point3D pt)
        {
            var pt1 = mDimension.TextLocation.ToMediaPoint3D();

            return (pt.X - pt1.X, pt.Y - pt1.Y);
        }

        /// <summary>
        /// Subscribes to Drop and enables dropping so files and shapes can be dragged onto the
        /// view.
        /// </summary>
        public ModelView()
        {
            this.Drop += ModelView_Drop;
            this.AllowDrop = true;
        }

        void ModelView_Drop(object sender, DragEventArgs e)
        {
            // Only the first file is used. The extension test is a substring match on the
            // lowercased name, so "Plan.SBF" opens as a project and ".dxf" names go to the DXF/DWG
            // import command.
            if (e.Data != null && e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Note that you can have more than one file.
                Array files = (Array)e.Data.GetData(DataFormats.FileDrop);

                // Assuming you have one file that you care about, pass it off to whatever
                if (files != null && files.Length > 0)
                {
                    string fileName = files.GetValue(0).ToString();

                    if (fileName != null)
                    {
                        if (fileName.ToLowerInvariant().Contains(".sbf"))
                        {
                            SB.Controller.OpenProject(fileName, false, true, true);
                        }
                        else if (fileName.ToLowerInvariant().Contains(".dxf"))
                        {
                            UICommands.ImportDXFDWG.Execute(fileName, this);
                        }
                    }
                }
            }

            // Shapes snap on placement only when no grid is visible.
            bool snap = !GridManager.Manager.Grids.Any(g => g.IsVisible);

            // A ParaTreeItem creates its own shape at the drop point. Otherwise the first data
            // format whose payload is a DB_Base is added through the controller.
            if (e.Data.GetDataPresent(typeof(ParaTreeItem)))
            {
                ParaTreeItem pti = e.Data.GetData(typeof(ParaTreeItem)) as ParaTreeItem;
                IPoint3D pt = DragDropPoint(e);
                pti.CreateShape(pt.X, pt.Y, snap);
            }
            else if (e.Data != null)
            {
                // Find a DB base
                string[] formats = e.Data.GetFormats();
                DB_Base dbb = null;
                foreach (string format in formats)
                {
                    if ((dbb = e.Data.GetData(format) as DB_Base) != null)
                    {
                        break;
                    }
                }
                if (dbb != null)
                {
                    IPoint3D pt = DragDropPoint(e);
                    SB.Controller.AddShape(dbb, pt.X, pt.Y, snap);
                }
            }

            // When the model holds exactly one part, as after dropping the first shape, the view
            // zooms to fit it.
            if (SB.Controller.IsProjectOpen && 1 == SB.Controller.Project.Model.ShapeParts.Count)
            {
                mView.ZoomToVisibleExtents();
            }
        }

        /// <summary>
        /// Re-runs hit testing at the drop position so GetSnapPoint reflects it. Returns the snap
        /// point, else MouseLocation, else the origin.
        /// </summary>
        private IPoint3D DragDropPoint(DragEventArgs args)
        {
            Point pos = args.GetPosition(this);
            GetHits(pos);

            Point3D? snap = GetSnapPoint();
            if (snap.HasValue)
            {
                return new IXRARIX.Core.Geometry.Point3D(snap.Value.X, snap.Value.Y);
            }
            else
            {
                return MouseLocation(pos) ?? IXRARIX.Core.Geometry.Point3D.Origin;
            }
        }

        public override void AdoptView()
        {
            // Grid lines are switched on whenever a view is attached.
            base.AdoptView();

            if (this.mView != null)
            {
                mView.ShowGridLines(true);
            }
        }

        /// <summary>
        /// Shows a hand while anything is dragged in DrawNothing mode. Otherwise it picks a cursor
        /// by draw mode, and DrawNothing leaves the current override cursor unchanged.
        /// </summary>
        private void UpdateCursor()
        {
            if (mRubberBanding.DraggingAnything || mDraggingDimension)
            {
                if (SBFilter.Filter.DrawMode == DrawMode.DrawNothing)
                {
                    Mouse.OverrideCursor = Cursors.Hand;
                    return;
                }
            }

            switch (SBFilter.Filter.DrawMode)
            {
                case DrawMode.DrawAreas:
                    Mouse.OverrideCursor = SmartCursors.Get("AreaCursor");
                    break;
                case DrawMode.DrawHorizontalDimensions:
                    Mouse.OverrideCursor = SmartCursors.Get("DimX");
                    break;
                case DrawMode.DrawVerticalDimensions:
                    Mouse.OverrideCursor = SmartCursors.Get("DimY");
                    break;
                case DrawMode.DrawParallelDimensions:
                    Mouse.OverrideCursor = SmartCursors.Get("DimParallel");
                    break;
                case DrawMode.DrawAngularDimensions:
                    Mouse.OverrideCursor = SmartCursors.Get("DimAngular");
                    break;
                case DrawMode.DrawNothing:
                    break;
            }
        }

        protected override bool WantGridAdorners
        {
            get
            {
                // Grid adorners show only while some draw mode is active.
                return SBFilter.Filter.DrawMode != DrawMode.DrawNothing;
            }
        }

        public override SBFilter ActiveFilter
        {
            get { return SBFilter.Filter; }
        }

        /// <summary>
        /// World point under the cursor when the menu opened, or null if the projection fails.
        /// </summary>
        private Point3D? mContextMenuDownPoint = null;
        protected override void CreateContextMenu()
        {
            var p = Mouse.GetPosition(this);
            mContextMenuDownPoint = WorldFromScreen(p);
            base.CreateContextMenu();

            // Commands
            bool shapesPresent = SB.Controller.Project.Model.ShapeParts.Any();
            bool shapesSelected = SB.Controller.Project.HaveSelectedShapes();
            var shapes = SB.Controller.Project.SelectedShapes();

            // Counts gate the commands: threeShapes means three or more. Example: with four
            // selected, align and space-evenly are offered, but merge and snap are not.
            bool oneShape = 1 == shapes;
            bool twoShapes = 2 == shapes;
            bool threeShapes = 3 <= shapes;
          
            // These common commands are always offered; AddToMenuIfAvailable decides whether each
            // one appears.
            AddToMenuIfAvailable(UICommands.Undo);
            AddToMenuIfAvailable(ApplicationCommands.Copy);
            AddToMenuIfAvailable(ApplicationCommands.Paste);
            AddToMenuIfAvailable(ApplicationCommands.Delete);

            if (shapesPresent)
            {
                AddToMenuIfAvailable(UICommands.SelectNext);
                AddToMenuIfAvailable(UICommands.ZeroCentroid);
            }

            if (shapesSelected)
            {
                AddToMenuIfAvailable(UICommands.ToggleHole);

                if (oneShape)
                {
                    AddToMenuIfAvailable(UICommands.ToggleLock);
                    AddToMenuIfAvailable(UICommands.Mirror);
                    AddToMenuIfAvailable(UICommands.Flip);
                    AddToMenuIfAvailable(UICommands.Split);
                    AddToMenuIfAvailable(UICommands.RotateShape);
                }

                if (twoShapes)
                {
                    AddToMenuIfAvailable(UICommands.Merge);
                    AddToMenuIfAvailable(UICommands.Intersect);
                    AddToMenuIfAvailable(UICommands.SnapLeftRight);
                    AddToMenuIfAvailable(UICommands.SnapTopBottom);

                }
                if (twoShapes || threeShapes)
                {
                    AddToMenuIfAvailable(UICommands.AlignHorizontal);
                    AddToMenuIfAvailable(UICommands.AlignVertical);

                    if(threeShapes)
                    {
                        AddToMenuIfAvailable(UICommands.SpaceEvenlyHorizontal);
                        AddToMenuIfAvailable(UICommands.SpaceEvenlyVertical);
                    }
                }
            }

            if (shapesPresent)
            {
                if (!shapesSelected)
                {
                    // Text annotation is offered only when shapes exist but none is selected.
                    AddToMenuIfAvailable(UICommands.AddTextAnnotation);
                }

                AddToMenuIfAvailable(UICommands.GenerateDimensions);
            }
        }

        /// <summary>
        /// Measure type used for dimensions created by clicks.
        /// </summary>
        Dimension.Measure mDimensionMeasureType;
        /// <summary>
        /// Targets picked so far in the current dimension pick sequence.
        /// </summary>
        List<DimensionTarget> mDimensionVertexList = new List<DimensionTarget>();
        /// <summary>
        /// If two or three dimension targets are already selected, a dimension is created from them
        /// right away. The measure type is then stored and earlier picks are cleared, so clicking
        /// starts a new sequence.
        /// </summary>
        public void StartDimensionMode(Dimension.Measure dir)
        {
            if (SB.Controller.Project.HaveTwoSelectedDimensionTargets() || SB.Controller.Project.HaveThreeSelectedDimensionTargets())
            {
                SB.Controller.CreateDimensionFromSelectedTargets(dir);
            }

            mDimensionMeasureType = dir;
            mDimensionVertexList.Clear();
        }

        /// <summary>
        /// Puts each point at z = 0, applies the matrix, and keeps the resulting X and Y as screen
        /// points.
        /// </summary>
        internal static List<Point> TransformPoints(IEnumerable<IPoint3D> pts, Matrix3D transformation)
        {
            return pts.Select(p => transformation.Transform(new Point3D(p.X, p.Y, 0)))
                      .Select(p => new Point(p.X, p.Y))
                      .ToList();
        }

    }
}
