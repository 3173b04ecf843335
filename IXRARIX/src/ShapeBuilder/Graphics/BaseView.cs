/*
 * Base WPF control for the 3D graphic views. It turns mouse and keyboard input into hit tests
 * against the view-cube viewport and the main viewport, and uses the results for hover
 * highlighting, snap points, zoom boxes, shift-box selection, Tab cycling through nearby shapes
 * and fly-over balloon text. GetHits fills the shared mHitTestResult list, with the first entry
 * being the one acted on. OnMouseMove, OnMouseLeftButtonUp, WorldFromScreen and GetSnapPoint then
 * read that list. mLastHitTestResult holds the previous hover so its highlight can be undone.
 * SetView must supply a viewport before any input arrives, because nearly every handler
 * dereferences it directly.
 */
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Mesher;
using IXRARIX.Core.Units;
using IXRARIX.Core.Utility;
using IXRARIX.Data;
using IXRARIX.Data.Annotations;
using IXRARIX.ShapeBuilder.Data;
using IXRARIX.ShapeBuilder.Data.Model;
using IXRARIX.ShapeBuilder.Management;
using IXRARIX.UI.Graphics;
using IXRARIX.UI.Graphics.Grids;
using IXRARIX.UI.Graphics.Objects;
using IXRARIX.UI.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using Point3D = IXRARIX.Core.Geometry.Point3D;
using Vector3D = IXRARIX.Core.Geometry.Vector3D;

namespace IXRARIX.ShapeBuilder.Graphics
{
    public partial class BaseView : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Null until SetView runs. It supplies the viewports, rubber banding, camera, grids and
        /// view cube that all input handlers use, and none of them checks it for null.
        /// </summary>
        protected GraphicsViewport mView;

        /// <summary>
        /// The lists are created empty here so the handlers can clear, index and iterate them
        /// without null checks. DataContext points at the control itself so markup bindings resolve
        /// against properties such as View. Focusable lets Tab and Escape key events reach OnKeyUp.
        /// </summary>
        public BaseView()
        {
            MouseCurrentLocation = new UI.Graphics.ChangingPoint(false);
            mCurrentTabHits = new List<BaseData>();
            mView = null;

            mLastHitTestResult = new List<HitResult>();
            mHitTestResult = new List<HitResult>();
            mContextMenuItems = new List<FrameworkElement>();

            DataContext = this;
            InitializeComponent();

            Focusable = true;
        }

        /// <summary>
        /// Tab is left unhandled so it still propagates after the selection cycles. Escape is
        /// marked handled so nothing further up reacts to it.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            e.Handled = false;
            if (e.Key == Key.Tab)
            {
                Keyboard.Focus(this);
                HandleTabSelection();
            }
            else if (e.Key == Key.Escape)
            {
                Escape();
                e.Handled = true;
            }
            base.OnKeyUp(e);
        }

        /// <summary>
        /// The draw mode is reset only when no rubber-band drag is active. Pressing Escape during a
        /// drag therefore ends the drag but keeps the current drawing mode. The cursor override and
        /// the drag start point are cleared in both cases.
        /// </summary>
        public virtual void Escape()
        {
            if(!mRubberBanding.DraggingAnything)
            {
                SBFilter.Filter.DrawMode = DrawMode.DrawNothing;
            }

            Mouse.OverrideCursor = null;
            mRubberBanding.EndRubberBanding();

            mStartDragPoint = null;
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            Mouse.OverrideCursor = null;
        }



        /// <summary>
        /// HitTestResultCall records grid-point hits only when this returns true. The base view
        /// returns false, so grid points are skipped unless a derived view overrides it.
        /// </summary>
        protected virtual bool WantGridAdorners { get { return false; } }
        /// <summary>
        /// Stores the viewport for internal use without raising a change. AdoptView is what
        /// publishes it through View.
        /// </summary>
        public void SetView(GraphicsViewport view)
        {
            mView = view;
        }

        /// <summary>
        /// Exposes the stored viewport through the bindable View property and notifies listeners.
        /// </summary>
        public virtual void AdoptView()
        {
            View = mView;
            OnPropertyChanged("View");
        }

        /// <summary>
        /// Clears only the public View. mView is kept, so the input handlers keep working on the
        /// same viewport.
        /// </summary>
        public virtual void ReleaseView()
        {
            View = null;
            OnPropertyChanged("View");
        }


        private GraphicsViewport mAdoptedView;
        public GraphicsViewport View { get { return mAdoptedView; } private set { mAdoptedView = value; } }

        /// <summary>
        /// These shortcuts forward to mView and throw NullReferenceException if SetView has not
        /// been called.
        /// </summary>
        protected Viewport3D mMainViewport { get { return mView.MainViewport; } }
        protected Viewport3D mCubeViewport { get { return mView.mViewCubeViewport; } }
        protected RubberBanding mRubberBanding { get { return mView.RubberBanding; } }
        protected Canvas mRubberbandingScreenCanvas { get { return mView.RubberbandingScreenCanvas; } }
        /// <summary>
        /// True while a rubber-band shape is being dragged or while the viewport title is being
        /// dragged.
        /// </summary>
        public bool DraggingAnything { get { return mRubberBanding.DraggingAnything || mView.DraggingTitle; } }
        /// <summary>
        /// Cleared by Escape.
        /// </summary>
        protected System.Windows.Media.Media3D.Point3D? mStartDragPoint;
        /// <summary>
        /// Anchor of a screen box. It is set on any mouse down, on left down and on double click,
        /// and read again on left button up.
        /// </summary>
        protected Point mMouseDownPoint;
        /// <summary>
        /// True between OnMouseDown and OnMouseUp.
        /// </summary>
        protected bool mMouseDownPointRecorded;
        protected List<FrameworkElement> mContextMenuItems;

        /// <summary>
        /// Set by StartZoomBox. The next mouse down starts a screen box, and the left button up
        /// that ends that box zooms and clears this flag.
        /// </summary>
        private bool mZoomBoxActive;
        private readonly SBFilter mActiveFilter;
        /// <summary>
        /// Captured at left button press, so the release decides between box selection and box zoom
        /// even if Shift was let go in between.
        /// </summary>
        private bool shiftKeyOnMouseDown;
        /// <summary>
        /// 3D position of the cursor, updated through SetLocation on every mouse move and by the
        /// Tab logic.
        /// </summary>
        private UI.Graphics.ChangingPoint MouseCurrentLocation;
        /// <summary>
        /// Up to ten Tab candidates, nearest first, rebuilt whenever the cursor location no longer
        /// matches mTabOrigin.
        /// </summary>
        private List<BaseData> mCurrentTabHits;
        /// <summary>
        /// One-based index of the next candidate to select, wrapping back to 1 after the last one.
        /// </summary>
        private int mTabCount;
        private Core.Interfaces.IPoint3D mTabOrigin;
        /// <summary>
        /// The hits highlighted on the previous mouse move, kept so their highlight can be removed
        /// on the next move.
        /// </summary>
        protected List<HitResult> mLastHitTestResult;
        /// <summary>
        /// Hits from the latest GetHits call. Index 0 is the hit that hover, snapping and
        /// WorldFromScreen act on.
        /// </summary>
        protected List<HitResult> mHitTestResult;
        /// <summary>
        /// Euclidean distance. For example, (0,0,0) and (1,2,2) give sqrt(1+4+4) = 3.
        /// </summary>
        public double DistanceBetween(System.Windows.Media.Media3D.Point3D p1, System.Windows.Media.Media3D.Point3D p2)
        {
            var dx = p1.X - p2.X;
            var dy = p1.Y - p2.Y;
            var dz = p1.Z - p2.Z;
            return Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        /// <summary>
        /// Only arms the zoom box by setting the cursor and the flag. OnMouseDown starts the screen
        /// box and OnMouseLeftButtonUp performs the zoom.
        /// </summary>
        public void StartZoomBox()
        {
            Mouse.OverrideCursor = SmartCursors.Get("ZoomBoxCursor");
            mZoomBoxActive = true;
        }
        /// <summary>
        /// An object with a visual zooms to that visual, and one without a visual is passed to the
        /// data overload. A null object does nothing.
        /// </summary>
        public void ZoomToObject(BaseData obj)
        {
            if(obj != null && obj.Visual != null)
            {
                mView.ZoomToVisual((SBBaseVisual3D)obj.Visual, false);
            }
            else if(obj != null)
            {
                mView.ZoomToVisual(obj);
            }
        }

        /// <summary>
        /// Rebuilds the items on every read and always returns the same list instance, so a later
        /// read clears the items an earlier caller is still holding.
        /// </summary>
        public List<FrameworkElement> GetContextMenu
        {
            get
            {
                mContextMenuItems.Clear();
                CreateContextMenu();
                return mContextMenuItems;
            }
        }

        public virtual SBFilter ActiveFilter { get { return mActiveFilter; } }

        /// <summary>
        /// A separator is added only when a derived override has already added items and the last
        /// of them is not a separator. With the base menu alone the list is empty, so no separator
        /// appears before the common commands.
        /// </summary>
        protected virtual void CreateContextMenu()
        {
            if (mContextMenuItems.Any() && !(mContextMenuItems.Last() is Separator))
            {
                mContextMenuItems.Add(new Separator());
            }
            AddToMenuIfAvailable(UICommands.ZoomToFit);
            AddToMenuIfAvailable(UICommands.InvertSelection);
        }

        /// <summary>
        /// CanExecute is evaluated with this control as the target, so only commands enabled for
        /// this view appear. The return value lets callers know whether anything was added.
        /// </summary>
        protected bool AddToMenuIfAvailable(RoutedUICommand command)
        {
            if (command.CanExecute(null, this))
            {
                var menuItem = new MenuItem();
                menuItem.Command = command;
                mContextMenuItems.Add(menuItem);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Presses are ignored while the viewport title is being dragged, so neither the anchor nor
        /// a zoom box is started then.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            if (mView.DraggingTitle)
                return;

            var mousePos = e.GetPosition(this);
            mMouseDownPointRecorded = true;
            mMouseDownPoint = mousePos;
            if (mZoomBoxActive)
            {
                mRubberBanding.StartDraggingScreenBox(mousePos);
            }
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            mMouseDownPointRecorded = false;
        }

        /// <summary>
        /// Processing runs in stages. The view cube is updated first. An active screen box or
        /// circle drag only follows the cursor and returns. Otherwise the method hit-tests, sets
        /// the cursor location, advances line or polygon drags, and then moves the hover highlight
        /// from the previous top hit to the new one.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // Moves with the middle button held are skipped entirely, so no hover or snap work
            // runs then.
            if (e.MiddleButton == MouseButtonState.Pressed)
                return;

            Point p = e.GetPosition(this);
            mView.ViewCube.CheckMouseMove(e, mView.mCamera.CurrentCamera);

            if (mRubberBanding.DraggingScreenBox)
            {
                mRubberBanding.DragScreenBoxTo(p);
                // Forces a layout pass so the resized rubber-band shape is positioned before the
                // method returns.
                UpdateLayout();
                return;
            }

            if (mRubberBanding.DraggingScreenCircle)
            {
                mRubberBanding.DragScreenCircleTo(p);
                UpdateLayout();
                return;
            }

            // Refreshes mHitTestResult, which every step below reads.
            GetHits(p);

            var snapPoint = this.GetSnapPoint();



            // The cursor location is chosen in priority order: an explicit snap point, then the
            // grid point nearest any of the hit points when grids are visible, then none.
            if (snapPoint != null)
            {
                SetLocation(snapPoint.Value);
            }
            else if (mView.mGrids.HasVisibleGrids && (mHitTestResult.Count > 0))
            {

                var hitPoints = mHitTestResult.Select(hr => hr.PointHit);
                var gridPoint = mView.mGrids.NearestGridPoint(hitPoints);
                SetLocation(gridPoint);
            }
            else
                SetLocation(null);


            // While a line is being dragged the hover highlight is left alone. The line end moves
            // only when there is a snap point, so it stays put over empty space.
            if(mRubberBanding.DraggingLine)
            {
                if (snapPoint != null)
                    mRubberBanding.DragLineTo(snapPoint.Value);
                return;
            }

            if (mRubberBanding.DraggingPolygon && snapPoint != null)
            {
                mRubberBanding.DragPolygonTo(snapPoint.Value);
            }

            bool updated = false;
            bool notesUpdated = false;

            // Removes the hover material from the previous hit unless that shape is selected,
            // because selected shapes keep their selection appearance. Previously highlighted
            // notes are always turned off.
            foreach (HitResult hr in mLastHitTestResult)
            {
                if (hr.Type == HitType.Shape && hr.HitObject is SBBaseVisual3D)
                {
                    var shape = (hr.HitObject as SBBaseVisual3D);
                    if(!shape.DataObject.IsSelected)
                    {
                        shape.SetMaterial(false);
                        updated = true;
                    }
                }

                if (hr.Type == HitType.Note && hr.HitObject is StickeyNote)
                {
                    var note = (hr.HitObject as StickeyNote);
                    note.IsHighlighted = false;
                    notesUpdated = true;
                }
            }

            // Rebuilt below with at most one entry, the new top hit, so only one object is ever
            // hover-highlighted.
            mLastHitTestResult.Clear();
            // Only the first hit is considered, and shapes are not highlighted while any
            // rubber-band drag is running.
            if (mHitTestResult.Count > 0 && (mHitTestResult[0].Type == HitType.Shape && !mRubberBanding.DraggingAnything))
            {
                var shape = (mHitTestResult[0].HitObject as SBBaseVisual3D);
                if(shape != null)
                {
                    if (!shape.DataObject.IsSelected)
                    {
                        shape.SetMaterial(true);
                        updated = true;
                    }
                    // The balloon appears while F is held or fly-by tips are on. Any exception
                    // from building or placing the text is swallowed so a failing tip cannot break
                    // mouse tracking.
                    if (Keyboard.IsKeyDown(Key.F) || SBFilter.Filter.FlyByTips)
                    {
                        try
                        {
                            var itxt = shape.FlyOverText;
                            if (itxt != null)
                            {
                                GraphicsViewport.BalloonText.Text = itxt;
                                Point balloonPoint = e.GetPosition(this);
                                GraphicsViewport.BalloonTip.MoveToMouse(balloonPoint);
                                GraphicsViewport.BalloonTip.DataObject = shape.DataObject;
                                GraphicsViewport.BalloonTip.Visibility = Visibility.Visible;
                            }
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        GraphicsViewport.BalloonTip.Visibility = Visibility.Hidden;
                    }
                    // Recorded even when the shape is selected, so the next move processes it
                    // again.
                    mLastHitTestResult.Add(mHitTestResult[0]);
                }
                else if (GraphicsViewport.BalloonTip.Visibility == Visibility.Visible)
                    GraphicsViewport.BalloonTip.Visibility = Visibility.Hidden;

            }
            else if(mHitTestResult.Count > 0 && mHitTestResult[0].Type == HitType.Note)
            {
                var note = (mHitTestResult[0].HitObject as StickeyNote);
                if(note != null)
                {
                    note.IsHighlighted = true;
                    mView.UpdateNotes();
                    mLastHitTestResult.Add(mHitTestResult[0]);
                }
            }
            else if (BaseGraphics.ActiveViewType == GraphicMode.Results)
            {
                GraphicsViewport.BalloonTip.Visibility = Visibility.Hidden;

                if (Keyboard.IsKeyDown(Key.F) || SBFilter.Filter.FlyByTips)
                {
                    var valueAtPoint = ValueAtPoint(e);
                    if (null != valueAtPoint)
                    {
                        GraphicsViewport.BalloonText.Text = valueAtPoint;
                        Point balloonPoint = e.GetPosition(this);
                        GraphicsViewport.BalloonTip.MoveToMouse(balloonPoint);
                        GraphicsViewport.BalloonTip.Visibility = Visibility.Visible;
                    }
                }
            }
            else if (GraphicsViewport.BalloonTip.Visibility == Visibility.Visible)
                GraphicsViewport.BalloonTip.Visibility = Visibility.Hidden;


            // At most one render refresh per move, however many materials changed.
            if (updated)
            {
                mView.UpdateRender();
            }

            if (notesUpdated)
                mView.UpdateNotes();
        }

        /// <summary>
        /// The view cube gets the click first, and if it handles the click no hit test or box
        /// starts. Holding Shift starts a selection box instead of waiting for a zoom box.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            e.Handled = mView.ViewCube.CheckMouseDown(e, mView.mCamera);
            if (e.Handled)
                return;
            Point pt = e.GetPosition(this);
            GetHits(pt);
            mMouseDownPoint = pt;
            shiftKeyOnMouseDown = (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift));
            if (shiftKeyOnMouseDown)
            {
                mRubberBanding.StartDraggingScreenBox(pt);
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            // Reads the hits left from the press or the last move before refreshing them, so a
            // release over the view cube does nothing here.
            if (mHitTestResult.Count > 0 && mHitTestResult[0].Type == HitType.ViewCube)
            {
                return;
            }


            Point pt = e.GetPosition(this);
            GetHits(pt);


            // A box started with Shift selects whatever lies between the press and release points.
            // Any other box, which can only come from StartZoomBox, zooms to that rectangle,
            // clears the selection and disarms the zoom box.
            if (mRubberBanding.DraggingScreenBox)
            {

                if(shiftKeyOnMouseDown)
                {
                    mView.SelectWhatsInsideBox(mMouseDownPoint, pt);
                }
                else
                {
                    mView.ZoomToBox(mMouseDownPoint, pt, mRubberbandingScreenCanvas.ActualWidth, mRubberbandingScreenCanvas.ActualHeight);
                    SB.Controller.UnselectAll();
                    mZoomBoxActive = false;
                }

                mRubberBanding.EndRubberBanding();
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Records the point and refreshes the hits so derived handlers see the hits under the
        /// double click.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            Point pt = e.GetPosition(this);
            mMouseDownPoint = pt;

            GetHits(pt);
        }

        /// <summary>
        /// Takes keyboard focus on any press so Tab and Escape reach this view. A middle-button
        /// double click zooms to the visible extents.
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            if(Keyboard.FocusedElement != this)
                Keyboard.Focus(this);

            if (e.MiddleButton == MouseButtonState.Pressed && e.ClickCount == 2)
                mView.ZoomToVisibleExtents();

            base.OnPreviewMouseDown(e);
        }

        /// <summary>
        /// A negative wheel delta calls ZoomByAt with 1.10 around the cursor, and a positive delta
        /// calls it with 1/1.10, about 0.909. A zero delta does nothing.
        /// </summary>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            Point centre = e.GetPosition(this);
            if (e.Delta < 0)
#pragma warning disable CS0618
                mView.ZoomByAt(1.10, centre);
#pragma warning restore CS0618
            else if (e.Delta > 0)
#pragma warning disable CS0618
                mView.ZoomByAt(1 / 1.10, centre);
#pragma warning restore CS0618
        }

        /// <summary>
        /// Each Tab selects the next of up to ten visible shapes nearest the cursor. The candidate
        /// list is rebuilt only when the cursor location differs from mTabOrigin. SetTabData moves
        /// the location onto that origin, so repeated Tabs without mouse movement keep cycling.
        /// With three candidates, successive presses select 1, 2, 3, then mTabCount is 4, which is
        /// above 3, so it wraps to 1.
        /// </summary>
        private void HandleTabSelection()
        {
            // if there is no origin (mouse is off screen), use the last hit position
            if (MouseCurrentLocation.IsUndefined() || MouseCurrentLocation.IsInfinity())
            {
                // With no usable cursor location, the point under the mouse is hit-tested. If
                // nothing is hit, Tab does nothing.
                Point mp = Mouse.GetPosition(this);
                GetHits(mp);
                if (mHitTestResult.Count > 0)
                {
                    SetLocation(mHitTestResult[0].PointHit);
                }
                else
                    return;
            }


            // if I do not have a list of hit points OR they represent a different location
            if (mTabOrigin == null || !MouseCurrentLocation.IsSameLocation(mTabOrigin))
            {
                // The centre of the currently highlighted visual is preferred as the search
                // origin, and the raw cursor location is the fallback. Either way the selection is
                // cleared first.
                bool first = false;
                if (null != BaseVisual3D.HighlightedVisual)
                {
                    var center = BaseVisual3D.HighlightedVisual.GraphicCenter;
                    if (center != null)
                    {
                        UnselectAll();
                        first = true;
                        SetTabData(center);
                    }
                }

                if (!first)
                {
                    UnselectAll();
                    SetTabData(new Point3D(MouseCurrentLocation));
                }
            }

            // if no objects nearby, there's nothing to do
            if (mCurrentTabHits == null || mCurrentTabHits.Count() < 1)
                return;

            // Wraps after the last candidate. The Count check keeps an empty list from being
            // indexed.
            if ((mTabCount > (mCurrentTabHits.Count())) && (mCurrentTabHits.Count() > 0))
                mTabCount = 1;

            if (mTabCount <= mCurrentTabHits.Count())
            {
                SB.Controller.ChangeSelection(mCurrentTabHits[mTabCount - 1]);
                ++mTabCount;
            }
        }

        /// <summary>
        /// Selects a single object. The origin argument is not used, and a null object leaves the
        /// selection unchanged.
        /// </summary>
        protected void SingleSelectObject(BaseData baseObject, Core.Interfaces.IPoint3D origin = null)
        {
            if (baseObject != null)
                SB.Controller.ChangeSelection(baseObject);
        }

        /// <summary>
        /// Resets the candidates and moves the cursor location to the origin. Candidates are
        /// gathered only in Model mode; in any other mode the list stays empty and Tab does
        /// nothing. Each part is placed by the X and Y of its geometric centre. The list is sorted
        /// by squared distance to the origin and deduplicated so each object keeps its nearest
        /// entry, then the first ten are kept.
        /// </summary>
        private void SetTabData(Core.Interfaces.IPoint3D origin)
        {
            mCurrentTabHits = new List<BaseData>();
            mTabOrigin = origin;
            SetLocation(origin.ToMediaPoint3D());
            if (origin is Core.Interfaces.IPoint3D)
            {
                var loc = origin;
                var selectionList = new List<Tuple<BaseData, Core.Interfaces.IPoint3D>>();
                if (BaseGraphics.ActiveViewType == GraphicMode.Model)
                    SetTabObjects(SB.Controller.Project.Model.ShapeParts, x => new Point3D(x.GeometricCenterX, x.GeometricCenterY), selectionList);
                var cnt = Math.Min(selectionList.Count, 10);
                mCurrentTabHits =
                   selectionList
                   .OrderBy(item => item.Item2.DistanceSquaredTo(loc))
                   .DistinctBy(ob => ob.Item1)
                   .Take(cnt)
                   .Select(i => i.Item1)
                   .ToList();
                mTabCount = 1;
            }
        }

        /// <summary>
        /// Only items whose visual exists and is currently visible become candidates. They are
        /// appended to the caller's list, so several collections can be combined.
        /// </summary>
        private void SetTabObjects<T>(IEnumerable<T> items, Func<T, Core.Interfaces.IPoint3D> getPoint, List<Tuple<BaseData, Core.Interfaces.IPoint3D>> selectionList) where T : BaseData
        {
            selectionList.AddRange(items.Where(it => it.Visual != null && it.Visual.CurrentlyVisible)
                .Select(it => Tuple.Create((BaseData)it, getPoint(it))));
        }

        /// <summary>
        /// Clears the controller selection together with the Tab candidates, setting the count to
        /// 0.
        /// </summary>
        protected void UnselectAll()
        {
            SB.Controller.UnselectAll();
            mTabCount = 0;
            mCurrentTabHits = new List<BaseData>();
        }

        /// <summary>
        /// Reuses the existing hits unless there are none or forceGetHits is set, so pt is used
        /// only when a new hit test runs. Returns the snapped point of the first hit, or null when
        /// there is no hit or the first hit has no snapped point, which is the case for plain
        /// shapes.
        /// </summary>
        public System.Windows.Media.Media3D.Point3D? WorldFromScreen(System.Windows.Point pt, bool forceGetHits = false)
        {
            if (mHitTestResult.Count < 1 || forceGetHits)
                GetHits(pt);
            if (mHitTestResult.Count > 0)
            {
                var result = mHitTestResult[0];
                if (result.HasSnappedPoint)
                {
                    return result.SnappedPointHit;
                }
            }
            return null;
        }

        /// <summary>
        /// Runs the view cube test first and the main viewport second. The main test uses widening
        /// probes: the exact point, then eight points at 4 px, then eight at 8 px. It then
        /// optionally reorders the hits and gives the first hit a snapped point according to its
        /// type. If nothing was hit at all, notes and then background planes are tried.
        /// </summary>
        protected void GetHits(Point pt)
        {
            mHitTestResult.Clear();
            // The cube viewport is treated as sharing the bottom edge of the main viewport. For
            // example, with a main height of 800 and a cube height of 150 the offset is 650, so a
            // cursor at y = 700 is tested at y = 50 in the cube.
            double heightOffset = mMainViewport.ActualHeight - mCubeViewport.ActualHeight;
            Point relative = new Point(pt.X, pt.Y - heightOffset);

            VisualTreeHelper.HitTest(mCubeViewport, HitTestFilterCall, new HitTestResultCallback(HitTestResultCall),
                new PointHitTestParameters(relative));
            // A view cube hit wins outright, and the main viewport is not tested.
            if (mHitTestResult.Count > 0)
                return;

            List<Point> locations = new List<Point>();
            locations.Add(pt);
            var rad = 4.0;
            // HitTestResultCall appends to the shared list, so the probing stops at the first ring
            // that yields any hit, and all hits from that ring are kept.
            if (DoHitTestAt(locations) == false)
            {
                locations.Clear();
                locations.Add(new Point(pt.X - rad, pt.Y - rad));
                locations.Add(new Point(pt.X + rad, pt.Y - rad));
                locations.Add(new Point(pt.X + rad, pt.Y + rad));
                locations.Add(new Point(pt.X - rad, pt.Y + rad));
                locations.Add(new Point(pt.X, pt.Y - rad));
                locations.Add(new Point(pt.X + rad, pt.Y));
                locations.Add(new Point(pt.X, pt.Y + rad));
                locations.Add(new Point(pt.X - rad, pt.Y));

                if (DoHitTestAt(locations) == false)
                {
                    rad = rad * 2.0;
                    locations.Clear();
                    locations.Add(new Point(pt.X - rad, pt.Y - rad));
                    locations.Add(new Point(pt.X + rad, pt.Y - rad));
                    locations.Add(new Point(pt.X + rad, pt.Y + rad));
                    locations.Add(new Point(pt.X - rad, pt.Y + rad));
                    locations.Add(new Point(pt.X, pt.Y - rad));
                    locations.Add(new Point(pt.X + rad, pt.Y));
                    locations.Add(new Point(pt.X, pt.Y + rad));
                    locations.Add(new Point(pt.X - rad, pt.Y));
                    DoHitTestAt(locations);
                }
            }
            if (mHitTestResult.Count > 0 && mHitTestResult[0].HitObject != null)
            {
                // When several objects overlap and a letter or digit key is held, the order
                // changes. Higher HitType values move to the front, and shapes of equal type are
                // ordered by their larger X or Y bounds size, smallest first. For example, shapes
                // of size 2 and 5 end up with the size-2 shape first.
                if (mHitTestResult.Count > 1 && IsAnyLetterOrNumberKeyDown())
                {
                    mHitTestResult.Sort(delegate (HitResult a, HitResult b)
                    {
                        if (a.Type < b.Type)
                            return 1;
                        if (a.Type == b.Type && a.Type == HitType.Shape)
                        {
                            var aShape = a.Shape;
                            var bShape = b.Shape;

                            var maxDimA = Math.Max(aShape.Bounds.Size.X, aShape.Bounds.Size.Y);
                            var maxDimB = Math.Max(bShape.Bounds.Size.X, bShape.Bounds.Size.Y);

                            if (maxDimA < maxDimB)
                                return -1;
                            if (maxDimA == maxDimB)
                                return 0;
                            else
                                return 1;
                        }
                        return -1;
                    });
                }

                // Plain shape hits get no snapped point, so WorldFromScreen returns null for them.
                if (mHitTestResult[0].Type == HitType.Shape)
                {
                }
                else if (mHitTestResult[0].Type == HitType.ShapeAdorner)
                {
                    // A snap-point adorner snaps exactly to its own point and ends processing.
                    var snapPoint = mHitTestResult[0].HitObject as UI.Graphics.BaseVisual3D.SnapPoint;
                    if (snapPoint != null)
                    {
                        mHitTestResult[0].SnappedPointHit = snapPoint.Point;
                        return;
                    }
                }
                else if (mHitTestResult[0].Type == HitType.Grid)
                {
                    // A grid point or grid-point adorner snaps to the grid point's coordinates.
                    if (mHitTestResult[0].HitObject is GraphicGrids.GridPoint)
                        mHitTestResult[0].SnappedPointHit = ((GraphicGrids.GridPoint)mHitTestResult[0].HitObject).Point;
                    if (mHitTestResult[0].HitObject is GraphicGrids.GridPointAdorner)
                    {
                        mHitTestResult[0].SnappedPointHit = (((GraphicGrids.GridPointAdorner)mHitTestResult[0].HitObject).Point);
                        return;
                    }
                }
                else if (mHitTestResult[0].Type == HitType.InfinitePlane)
                {

                    // Plane hits snap to the grid point nearest any of the plane hit points when
                    // grids are visible, and to the raw hit point otherwise.
                    if (mView.mGrids.HasVisibleGrids)
                    {
                        mHitTestResult[0].SnappedPointHit = mView.mGrids.NearestGridPoint(mHitTestResult.Select(hr => hr.PointHit));
                    }
                    else
                    {
                        mHitTestResult[0].SnappedPointHit = mHitTestResult[0].PointHit;
                    }
                }
                else if (mHitTestResult[0].Type == HitType.Note)
                {
                    // Note hits snap to the note's location.
                    if(mHitTestResult[0].HitObject is StickeyNote)
                    {
                        var note = (mHitTestResult[0].HitObject as StickeyNote);
                        mHitTestResult[0].SnappedPointHit = note.Location.ToMediaPoint3D();
                    }
                }
            }
            else
            {
                // Only when the 3D tests found nothing is a note checked in screen space. Its text
                // location becomes the snapped point and it is the only hit.
                var note = mView.NoteHit(pt);
                if(note != null)
                {
                    HitResult nhr = new HitResult();
                    nhr.HitObject = note;
                    nhr.Type = HitType.Note;
                    mHitTestResult.Add(nhr);
                    mHitTestResult[0].SnappedPointHit = note.TextLocation.ToMediaPoint3D();
                    return;
                }

                // The background test uses the plane callback, and the first entry snaps to its
                // raw hit point.
                VisualTreeHelper.HitTest(mMainViewport, HitTestFilterCall, GridHitTestResultCall, new PointHitTestParameters(pt));
                if (mHitTestResult.Count > 0)
                {
                    mHitTestResult[0].SnappedPointHit = mHitTestResult[0].PointHit;
                }
            }
        }

        /// <summary>
        /// Scans the whole Key enumeration and reports whether any key from A to Z or the top-row
        /// digits D0 to D9 is currently down.
        /// </summary>
        public static bool IsAnyLetterOrNumberKeyDown()
        {
            foreach (var v in Enum.GetValues(typeof(Key)))
            {
                var key = (Key)v;
                var isLetter = key >= Key.A && key <= Key.Z;
                var isNumber = key >= Key.D0 && key <= Key.D9;
                if (key != 0 && (isLetter || isNumber))
                {
                    if (Keyboard.IsKeyDown((Key)v))
                        return true;
                }

            }
            return false;
        }

        /// <summary>
        /// Every point is tested with no early exit. The result reports whether the shared list
        /// held any hit afterwards.
        /// </summary>
        private bool DoHitTestAt(List<Point> pts)
        {
            foreach (var p in pts)
            {
                VisualTreeHelper.HitTest(mMainViewport, HitTestFilterCall, HitTestResultCall, new PointHitTestParameters(p));
            }
            return mHitTestResult.Count > 0;
        }

        /// <summary>
        /// Lets the hit test descend into every visual.
        /// </summary>
        private HitTestFilterBehavior HitTestFilterCall(System.Windows.DependencyObject o)
        {
            return HitTestFilterBehavior.Continue;
        }

        /// <summary>
        /// Turns each ray-mesh hit into a HitResult and appends it to mHitTestResult. Each kind of
        /// hit has its own uniqueness rule. Line, multi-line and instanced visuals are mapped to
        /// their owning shape, so several segments of one shape add a single entry.
        /// </summary>
        private HitTestResultBehavior HitTestResultCall(HitTestResult result)
        {
            var ray = result as RayMeshGeometry3DHitTestResult;
            if (ray != null && ray.VisualHit != null)
            {
                var hr = new HitResult();
                hr.HitObject = ray.VisualHit;
                hr.Ray = ray;

                if (ray.VisualHit is GraphicGrids.GridPoint || (ray.VisualHit is GraphicGrids.GridPointAdorner))
                {
                    // A grid point is recorded only when the view wants grid adorners and none is
                    // recorded yet. The walk then stops, so nothing behind the grid point is
                    // recorded by that test.
                    if (!mHitTestResult.Exists(h => (h.Type == HitType.Grid)) && WantGridAdorners)
                    {
                        hr.Type = HitType.Grid;
                        mHitTestResult.Add(hr);
                        return HitTestResultBehavior.Stop;
                    }
                }
                if (ray.VisualHit is ViewCube)
                {
                    if (!mHitTestResult.Exists(h => (h.Type == HitType.ViewCube)))
                    {
                        hr.Type = HitType.ViewCube;
                        mHitTestResult.Add(hr);
                    }
                }
                else if (ray.VisualHit is SBBaseVisual3D)
                {
                    var svb3d = (SBBaseVisual3D)ray.VisualHit;
                    // Only opaque shapes that allow fly-by are recorded, each visual once.
                    if (!svb3d.IsTransparent && svb3d.CanHaveFlyBy && !(mHitTestResult.Any(htr => htr.HitObject == hr.HitObject)))
                    {
                        hr.Type = HitType.Shape;
                        mHitTestResult.Add(hr);
                    }
                }
                else if (ray.VisualHit is BaseVisual3D.SnapPoint)
                {
                    if (!mHitTestResult.Exists(h => (h.Type == HitType.ShapeAdorner)))
                    {
                        hr.Type = HitType.ShapeAdorner;
                        mHitTestResult.Add(hr);
                    }
                }
                else if (ray.VisualHit is BaseMultiLineVisual3D)
                {
                    // Segment visuals report their Parent as the owning shape. The HitResult(ray,
                    // shape) constructor marks the hit as a Shape, so the duplicate check compares
                    // owning shapes.
                    SBBaseVisual3D svb3d = (SBBaseVisual3D)((ray.VisualHit as BaseMultiLineVisual3D).Parent);
                    hr = new HitResult(ray, svb3d);
                    if (!svb3d.IsTransparent && svb3d.CanHaveFlyBy && !(mHitTestResult.Any(htr => htr.HitObject == hr.HitObject)))
                    {
                        mHitTestResult.Add(hr);
                    }
                }
                else if (ray.VisualHit is BaseLineVisual3D)
                {
                    SBBaseVisual3D svb3d = (SBBaseVisual3D)((ray.VisualHit as BaseLineVisual3D).Parent);
                    hr = new HitResult(ray, svb3d);
                    if (!svb3d.IsTransparent && svb3d.CanHaveFlyBy && !(mHitTestResult.Any(htr => htr.HitObject == hr.HitObject)))
                    {
                        mHitTestResult.Add(hr);
                    }
                }
                else if (ray.VisualHit is BaseLineVisual3D.MyModelVisual3D)
                {
                    // Model visuals nested inside line visuals are two levels below the owning
                    // shape, hence Parent.Parent.
                    SBBaseVisual3D svb3d = (SBBaseVisual3D)((ray.VisualHit as BaseLineVisual3D.MyModelVisual3D).Parent.Parent);
                    hr = new HitResult(ray, svb3d);
                    if (!svb3d.IsTransparent && svb3d.CanHaveFlyBy && !(mHitTestResult.Any(htr => htr.HitObject == hr.HitObject)))
                    {
                        mHitTestResult.Add(hr);
                    }
                }
                else if (ray.VisualHit is BaseMultiLineVisual3D.MyModelVisual3D)
                {
                    SBBaseVisual3D svb3d = (SBBaseVisual3D)(((BaseMultiLineVisual3D.MyModelVisual3D)ray.VisualHit).Parent.Parent);
                    hr = new HitResult(ray, svb3d);
                    if (!svb3d.IsTransparent && svb3d.CanHaveFlyBy && !(mHitTestResult.Any(htr => htr.HitObject == hr.HitObject)))
                    {
                        mHitTestResult.Add(hr);
                    }
                }
                else if (ray.VisualHit is Ab3d.Visuals.InstancedMeshGeometryVisual3D)
                {
                    // Instanced meshes are resolved to a shape by the layer that owns them. A
                    // parent that is not a GraphicObjectLayer, or a null layer result, adds
                    // nothing.
                    var mug = (Ab3d.Visuals.InstancedMeshGeometryVisual3D)ray.VisualHit;
                    var parent = VisualTreeHelper.GetParent(mug);
                    var layer = (parent as GraphicObjectLayer);
                    if (layer != null)
                    {
                        var tempResult = layer.HitTest(mug, ray);
                        if(tempResult != null)
                        {
                            SBBaseVisual3D svb3d = (SBBaseVisual3D)(tempResult);
                            hr = new HitResult(ray, svb3d);
                            if (!svb3d.IsTransparent && svb3d.CanHaveFlyBy && !(mHitTestResult.Any(htr => htr.HitObject == hr.HitObject)))
                            {
                                mHitTestResult.Add(hr);
                            }

                        }


                    }
                }
            }
            // Continue lets every visual under the point be recorded, not only the first.
            return HitTestResultBehavior.Continue;
        }


        /// <summary>
        /// Background callback used only when nothing else was hit. Planes, circles, spheres and
        /// any other ModelVisual3D are all recorded as InfinitePlane entries, and the walk
        /// continues, so several entries can result. Only the first entry receives a snapped point.
        /// </summary>
        private HitTestResultBehavior GridHitTestResultCall(HitTestResult result)
        {
            var ray = result as RayMeshGeometry3DHitTestResult;
            if (ray.VisualHit != null && ray.VisualHit is Ab3d.Visuals.PlaneVisual3D)
            {
                var hr = new HitResult();
                hr.HitObject = ray.VisualHit;
                hr.Ray = ray;
                hr.Type = HitType.InfinitePlane;
                mHitTestResult.Add(hr);
            }
            else if (ray.VisualHit != null && ray.VisualHit is Ab3d.Visuals.CircleVisual3D)
            {
                var hr = new HitResult();
                hr.HitObject = ray.VisualHit;
                hr.Ray = ray;
                hr.Type = HitType.InfinitePlane;
                mHitTestResult.Add(hr);
            }
            else if (ray.VisualHit != null && ray.VisualHit is IXRARIXSphereVisual3D)
            {
                var hr = new HitResult();
                hr.HitObject = ray.VisualHit;
                hr.Ray = ray;
                hr.Type = HitType.InfinitePlane;
                mHitTestResult.Add(hr);
            }
            else if (ray.VisualHit != null && ray.VisualHit is ModelVisual3D)
            {
                var hr = new HitResult();
                hr.HitObject = ray.VisualHit;
                hr.Ray = ray;
                hr.Type = HitType.InfinitePlane;
                mHitTestResult.Add(hr);
            }
            return HitTestResultBehavior.Continue;
        }

        /// <summary>
        /// Scans the hits in order and returns the first exact snap target found, which can be a
        /// vertex shape, a grid-point adorner or a snap-point adorner. If no target is found but
        /// there were hits (i &gt; 0) and grids are visible, it returns the grid point nearest any
        /// hit point. Otherwise it returns null.
        /// </summary>
        protected System.Windows.Media.Media3D.Point3D? GetSnapPoint()
        {
            bool found = false;
            System.Windows.Media.Media3D.Point3D? point = null;
            int i = 0;
            for (; (i < mHitTestResult.Count) && !found; i++)
            {
                if (mHitTestResult[i].Type == HitType.Shape && mHitTestResult[i].Shape is VertexVisual)
                {
                    point = (mHitTestResult[i].HitObject as VertexVisual).Vertex.CurrentLocation.ToMediaPoint3D();
                    found = true;
                }
                else if (mHitTestResult[i].Type == HitType.Grid && mHitTestResult[i].HitObject is GraphicGrids.GridPointAdorner)
                {
                    var gridPoint = mHitTestResult[i].HitObject as GraphicGrids.GridPointAdorner;
                    point = gridPoint.Point;
                    found = true;
                }
                else if (mHitTestResult[i].Type == HitType.ShapeAdorner && mHitTestResult[i].HitObject is UI.Graphics.BaseVisual3D.SnapPoint)
                {
                    point = (mHitTestResult[i].HitObject as UI.Graphics.BaseVisual3D.SnapPoint).Point;
                    found = true;
                }
            }

            if (point == null && i > 0 && mView.mGrids.HasVisibleGrids)
            {

                point = mView.mGrids.NearestGridPoint(mHitTestResult.Select(hr => hr.PointHit));

            }
            return point;
        }
        /// <summary>
        /// Prints directly through the preview path, passing justPrint as true.
        /// </summary>
        public void Print()
        {
            PrintPreview(true);
        }

        /// <summary>
        /// The numeric values are compared when GetHits reorders hits, and a higher value sorts
        /// first. For example, ShapeAdorner (10) comes before Shape (5), which comes before Note
        /// (4).
        /// </summary>
        protected enum HitType { Shape = 5, Grid = 3, ViewCube = 1, ShapeAdorner = 10, InfinitePlane = 0, Note = 4 }
        /// <summary>
        /// One hit. It carries its category, the hit object, the underlying ray when there is one,
        /// and an optional snapped point.
        /// </summary>
        protected class HitResult
        {
            public HitType Type;
            public object HitObject;
            private RayMeshGeometry3DHitTestResult mRay;
            private SBBaseVisual3D mShape;
            private System.Windows.Media.Media3D.Point3D mSnappedPointHit;
            private bool mHasSnappedPoint;
            /// <summary>
            /// Setting the snapped point also sets HasSnappedPoint, and nothing here clears it. The
            /// flag is needed because an unset Point3D reads as the origin.
            /// </summary>
            public System.Windows.Media.Media3D.Point3D SnappedPointHit { get { return mSnappedPointHit; } set { mSnappedPointHit = value; mHasSnappedPoint = true; } }
            public bool HasSnappedPoint { get { return mHasSnappedPoint; } }

            public HitResult()
            {
            }

            /// <summary>
            /// Used for line and instanced hits. HitObject becomes the owning shape rather than the
            /// sub-visual that the ray struck.
            /// </summary>
            public HitResult(RayMeshGeometry3DHitTestResult ray, SBBaseVisual3D shape)
            {
                mRay = ray;
                mShape = shape;
                HitObject = shape;
                Type = HitType.Shape;
            }

            /// <summary>
            /// Returns the explicit shape first, then resolves from the ray. For a snap-point ray
            /// it looks up the shape part whose visual has a snap point at exactly the same
            /// location, meaning a squared distance of zero.
            /// </summary>
            public SBBaseVisual3D Shape
            {
                get
                {
                    if (mShape != null)
                        return mShape;
                    if (mRay != null)
                    {
                        if (mRay.VisualHit is BaseVisual3D.SnapPoint)
                        {
                            SBBaseVisual3D result = null;
                            var snapPoint = mRay.VisualHit as BaseVisual3D.SnapPoint;
                            Point3D loc = new Point3D(snapPoint.X, snapPoint.Y, snapPoint.Z);
                            var part = SB.Controller.Project.Model.ShapeParts.FirstOrDefault(p => p.Visual.SnapPointLocations.Any(snpt => snpt.DistanceSquaredTo(loc).IsZero()));
                            result = part.Visual as SBBaseVisual3D;
                            return result;
                        }
                        else
                            return mRay.VisualHit as SBBaseVisual3D;
                    }
                    return null;
                }
            }

            public ViewCube Cube
            {
                get
                {
                    if (mRay != null)
                        return mRay.VisualHit as ViewCube;
                    return null;
                }
            }

            /// <summary>
            /// Write-only. It asserts that the ray is not null before storing it.
            /// </summary>
            public RayMeshGeometry3DHitTestResult Ray
            {
                set
                {
                    Debugging.AssertObject(value, "Null ray");
                    mRay = value;
                }
            }

            /// <summary>
            /// Falls back to the origin when there is no ray. Note hits built in GetHits have no
            /// ray, so their PointHit is (0,0,0).
            /// </summary>
            public System.Windows.Media.Media3D.Point3D PointHit
            {
                get
                {
                    if (mRay != null)
                        return mRay.PointHit;
                    return new System.Windows.Media.Media3D.Point3D();
                }
            }
        }

        /// <summary>
        /// Returns null when nothing under the cursor gives a location. Otherwise the point is
        /// formatted with PrintXY.
        /// </summary>
        public string MouseLocationText(MouseEventArgs e)
        {
            var ml = MouseLocation(e);
            if (ml == null)
                return null;
            return ml.PrintXY(2, true);
        }

        private Core.Interfaces.IPoint3D MouseLocation(MouseEventArgs e)
        {
            var point = e.GetPosition(this);
            return MouseLocation(point);

        }

        /// <summary>
        /// The first pass ignores planes so that vertices, grid points, snap points and targets
        /// win. Only if that pass fails is a plane's raw hit point accepted.
        /// </summary>
        protected Core.Interfaces.IPoint3D MouseLocation(Point pos)
        {
            var mp = HitPointAt(pos, false) ?? HitPointAt(pos, true);

            if (mp == null) return null;
            return mp.Value.ToIXRARIXPoint3D();
        }

        /// <summary>
        /// Runs its own hit test without touching mHitTestResult and stops at the first usable hit.
        /// A vertex or target with no current location does not stop the walk, so later visuals are
        /// still tried.
        /// </summary>
        private System.Windows.Media.Media3D.Point3D? HitPointAt(Point pos, bool wantPlane)
        {
            System.Windows.Media.Media3D.Point3D? pt = null;
            VisualTreeHelper.HitTest(mMainViewport, HitTestFilterCall, result =>
            {
                var ray = result as RayMeshGeometry3DHitTestResult;
                if (ray == null)
                    return HitTestResultBehavior.Continue;

                var vertex = ray.VisualHit as VertexVisual;
                if (vertex != null)
                {
                    pt = vertex.Vertex?.CurrentLocation?.ToMediaPoint3D();
                    if (pt != null)
                        return HitTestResultBehavior.Stop;
                }

                var gridPoint = ray.VisualHit as GraphicGrids.GridPointAdorner;
                if (gridPoint != null)
                {
                    pt = gridPoint.Point;
                    return HitTestResultBehavior.Stop;
                }

                var snapPoint = ray.VisualHit as BaseVisual3D.SnapPoint;
                if (snapPoint != null)
                {
                    pt = snapPoint.Point;
                    return HitTestResultBehavior.Stop;
                }

                var target = ray.VisualHit as TargetVisual;
                if (target != null)
                {
                    pt = target.Vertex?.CurrentLocation?.ToMediaPoint3D();
                    if (pt != null)
                        return HitTestResultBehavior.Stop;
                }

                if (wantPlane && ray.VisualHit is Ab3d.Visuals.PlaneVisual3D)
                {
                    pt = ray.PointHit;
                    return HitTestResultBehavior.Stop;
                }
                return HitTestResultBehavior.Continue;
            }, new PointHitTestParameters(pos));
            return pt;
        }

        /// <summary>
        /// Builds the balloon text used in results mode at the cursor position. For MeshOnly it
        /// returns the material short name of the first mesh element whose corner polygon contains
        /// the point's X and Y. The element index k also indexes ElementInfo. Flexural normal
        /// stress reads the project's normal stresses, and every other result type reads
        /// MeshResults under the key from ToAdv. Missing data yields null, and then no balloon is
        /// shown.
        /// </summary>
        private string ValueAtPoint(MouseEventArgs e)
        {
            if (!SB.Controller.IsProjectOpen)
                return null;
            var proj = SB.Controller.Project;
            var result = SBFilter.Filter.ResultType;

            var pt = MouseLocation(e);
            if (pt == null) return null;

            if (result == ResultDisplay.MeshOnly)
            {
                Mesh m = proj.Mesh;
                // A null mesh is treated as having zero elements, so the loop is skipped and the
                // method returns null.
                var ec = m == null ? 0 : m.ElementCount;
                for (int k = 0; k < ec; ++k)
                {
                    MeshElement me = m.Elements[k];
                    if (IPolygon3DExtensions.IsPointContained(pt.X, pt.Y, me.CornerPoints))
                    {
                        var el = proj.ElementInfo[k];
                        var mm = el?.Material.ShortName;
                        return mm;
                    }
                }
            }
            else if (result == ResultDisplay.MeshOnly)
            {
                Mesh m = proj.Mesh;
                var ec = m == null ? 0 : m.ElementCount;
                for (int k = 0; k < ec; ++k)
                {
                    MeshElement me = m.Elements[k];
                    if (IPolygon3DExtensions.IsPointContained(pt.X, pt.Y, me.CornerPoints))
                    {
                        return $"Element Area: {ValueFormat(ETUnit.AREA_SMALL_UNIT, me.Area)}";
                    }
                }
            }
            else if (result == ResultDisplay.FlexuralNormalStress)
            {
                var mrs = proj.NormalStresses;
                return ValueFormat(result.Dimension(), mrs?.ValueAtPoint(pt));
            }
            else
            {
                var mrs = proj.MeshResults?[result.ToAdv()];
                return ValueFormat(result.Dimension(), mrs?.ValueAtPoint(pt));
            }

            return null;
        }

        /// <summary>
        /// A null value returns null, which OnMouseMove treats as no text, so no balloon appears.
        /// </summary>
        internal static string ValueFormat(ETUnit unit, double? x)
        {
            if (x != null)
                return Unit.show(unit, x.Value, ETUnitFormat.NICE_UNIT, -1, ETShowUnit.SHOW_UNIT);
            return null;
        }

        /// <summary>
        /// Hands this view to the main window. With justPrint true the view is printed without
        /// staying in preview.
        /// </summary>
        public void PrintPreview(bool justPrint = false)
        {
            MainWindow.AppWindow.SwitchToPrintPreview(this, justPrint);
        }


        /// <summary>
        /// Renders the whole viewport at 96 DPI in Pbgra32. Its actual size is truncated to whole
        /// pixels, so a width of 640.7 gives a 640-pixel bitmap.
        /// </summary>
        public RenderTargetBitmap GetImage()
        {
            var width = (int)mView.ActualWidth;
            var height = (int)mView.ActualHeight;

            var returnValue = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            returnValue.Render(mView);
            return returnValue;

        }


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Here it is raised only for View, by AdoptView and ReleaseView.
        /// </summary>
        private void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }

        /// <summary>
        /// Empty hook that derived views override to react to data changes.
        /// </summary>
        public virtual void OnChange(Data.Change change)
        {
        }

        /// <summary>
        /// Single place where the cursor's 3D location changes. OnMouseMove passes null when
        /// neither a snap point nor a grid point applies.
        /// </summary>
        private void SetLocation(System.Nullable<System.Windows.Media.Media3D.Point3D> pt)
        {
            MouseCurrentLocation.SetLocation(pt);
        }

    }
}
