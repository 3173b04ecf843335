/*
 * Hosts the 3D drawing area and shows the graphic layers that belong to the active mode: model
 * layers or result layers, each paired with the section-property layer. Change notifications flow
 * through OnChange into LoadAllVisuals, UpdateAllText and finally UpdateRender, which is the only
 * place the DirectX scene is refreshed. Camera moves go through CameraChanged, which recomputes
 * the shared world-units-per-pixel value, schedules a delayed refresh of screen-sized objects, and
 * redraws text when the view turns far enough. The zoom methods build a rotation-only view matrix
 * from the orthographic camera and set its target and width. Write and Read save and restore the
 * camera fields in a fixed order.
 */
using System;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

using Ab3d.Cameras;
using Ab3d.Common.Cameras;
using Ab3d.Controls;

using IXRARIX.Core.Interfaces;
using IXRARIX.UI.Graphics;
using IXRARIX.UI.Graphics.Grids;

namespace IXRARIX.ShapeBuilder.Graphics
{
    /// <summary>
    /// Interaction logic for GraphicsViewport.xaml
    /// </summary>
    public partial class GraphicsViewport : UI.Graphics.BaseGraphics
    {
        /// <summary>
        /// Maps each 3D graphic mode to the sticky-note view it uses. Only Model, Results and
        /// Design have entries, so indexing it with any other mode throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<GraphicMode, Data.StickeyNote.NoteView> stickyDictionary =
            new Dictionary<GraphicMode, Data.StickeyNote.NoteView>
            {
                {
                    GraphicMode.Model, Data.StickeyNote.NoteView.ModelViewNote
                },
                {
                    GraphicMode.Results, Data.StickeyNote.NoteView.ResultViewNote
                },
                {
                    GraphicMode.Design, Data.StickeyNote.NoteView.DesignViewNote
                }
            };

        /// <summary>
        /// Orthographic camera width seen at the last static-size refresh. At 0 the next
        /// CameraChanged sees a 100% change, because |w - 0| / w * 100 = 100, so it always
        /// refreshes.
        /// </summary>
        private double mLastCameraWidth;
        /// <summary>
        /// Multiplier on the fitted extent when zooming. 1.05 leaves a 5% border;
        /// ZoomToVisibleExtents raises it to 1.2 while dimensions are shown, and ZoomToRect reuses
        /// whatever value was last set.
        /// </summary>
        private double mMarginFactor;
        private RubberBanding mRubberBanding;
        /// <summary>
        /// Static, so it is shared by every instance. Each constructor sets it true, and
        /// CameraLoaded runs its one-time camera setup only while it is true.
        /// </summary>
        private static bool mFirstLoad;

        private ModelLayers mModelLayers;
        private SectionPropertyLayer mSectionPropertyLayer;
        private ResultLayers mResultLayers;

        /// <summary>
        /// Text collected from the visible layers. UpdateAllText replaces the whole list on each
        /// call.
        /// </summary>
        private List<UI.Graphics.GraphicText> mAllText = new List<UI.Graphics.GraphicText>();

        /// <summary>
        /// Screen-right direction (up × look), recomputed on every camera change.
        /// </summary>
        private Vector3D mWidthDirection;
        /// <summary>
        /// Look direction at the last text refresh. It stays zero-length until the first
        /// CameraChanged stores one.
        /// </summary>
        private Vector3D mLastTextUpdateDirection;

        /// <summary>
        /// Static so the static BalloonTip and BalloonText properties can hand out the balloon
        /// parts of the most recently constructed viewport.
        /// </summary>
        private static BalloonDecorator mBalloonDecorator = null;
        private static System.Windows.Controls.TextBlock mBalloonTextBox = null;

        private UI.Controls.LinearGradientBrushChangedEventHandler mContourBarEventHandler;
        private UI.Graphics.Objects.CoordinateAxisSystem mCoordinateAxes;
        /// <summary>
        /// WinForms timer that runs DoStaticSizeUpdate a short while after a zoom. It is created on
        /// first use in UpdateStaticSizedObjects.
        /// </summary>
        private System.Windows.Forms.Timer mStaticSizedObjectTimer = null;
        /// <summary>
        /// Pixel size at the last DoStaticSizeUpdate. It starts at 1 so the ratio test in
        /// UpdateStaticSizedObjects never divides by zero before the first update.
        /// </summary>
        protected double lastUpdateSize = 1;
		/// <summary>
		/// Limit multiplier used by Read. A stored camera width or offset component larger than 100
		/// times the model's largest extent is treated as unusable.
		/// </summary>
		private double badFactor = 100;
        /// <summary>
        /// Set by Read so that CameraLoaded keeps a restored camera instead of zooming to the
        /// extents.
        /// </summary>
        private bool mHaveReadUI = false;
        /// <summary>
        /// Wires up the viewport's child visuals, layers, view cube, contour bar and camera
        /// controllers. All drawing is left to the load and change handlers.
        /// </summary>
        public GraphicsViewport()
        {
            InitializeComponent();

            mLastCameraWidth = 0;
            // Resets the shared pixel size to 0 so that LoadAllVisuals recomputes it on its first
            // run.
            GraphicsViewport.mPixelSize = 0;
            mMarginFactor = 1.05;
            mRubberBanding = new RubberBanding(RubberbandingScreenCanvas);
            MainViewport.Children.Add(mRubberBanding);

            MainViewport.Children.Add(mGrids.GridPoints);

            ViewportBorder.IsManipulationEnabled = true;
            this.IsManipulationEnabled = true;

            mFirstLoad = true;

            mModelLayers = new ModelLayers();
            mSectionPropertyLayer = new SectionPropertyLayer();
            // The result layers get the contour bar but are not added to mLayers here;
            // UpdateLayers swaps them in for Results mode.
            mResultLayers = new ResultLayers(mHorizontalContourBar);

            mLayers.Children.Add(mModelLayers);
            mLayers.Children.Add(mSectionPropertyLayer);

            // Children[0] is the rubber band added above, so the list is not empty. Its visual
            // parent is the Viewport3DVisual that the text and note canvases need for projecting
            // positions.
            Viewport3DVisual viewport = System.Windows.Media.VisualTreeHelper.GetParent(this.MainViewport.Children[0])
                as Viewport3DVisual;
            mTextDrawingCanvas.SetViewport(viewport);
            mNotesDrawingCanvas.Viewport = viewport;

            // The ?? fallback colors apply when the resource is not a SolidColorBrush.
            SolidColorBrush botColor = System.Windows.Application.Current.FindResource("ixrarixPrimaryLight") as
                System.Windows.Media.SolidColorBrush ??
                new SolidColorBrush(Colors.White);
            SolidColorBrush topColor = System.Windows.Application.Current.FindResource("ixrarixPrimaryDark") as
                System.Windows.Media.SolidColorBrush ??
                new SolidColorBrush(Colors.Tan);

            mViewCube.CreateModel (CubeViewport, Core.Interfaces.Cartesian.Y,
                IXRARIX.Data.UI.NorthAxis.PlusZ, botColor, topColor, Colors.Black, Colors.Black, Colors.Black,
                false, "Top", "Bottom", true, false);

            mActiveGraphicView = GraphicMode.Model;

            // Kept in a field so that the same delegate instance is subscribed to the contour bar.
            mContourBarEventHandler = new UI.Controls.LinearGradientBrushChangedEventHandler (RangeSliderChanged);

            mHorizontalContourBar.HorizontalAlignment = HorizontalAlignment.Center;
            mHorizontalContourBar.VerticalAlignment = VerticalAlignment.Bottom;
            mHorizontalContourBar.Width = 400;
            mHorizontalContourBar.Visibility = Visibility.Hidden;
            mHorizontalContourBar.LinearGradientBrushChanged += mContourBarEventHandler;

            MouseCameraController.EventsSourceElementRotationChange = 180;
            MouseCameraController.IsManipulationEnabled = false;
            ViewCubeCameraController.EventsSourceElementRotationChange = 180;
            ViewCubeCameraController.IsManipulationEnabled = false;

         	UpdateTitleBlock();

            // Publishes this instance's balloon parts through the static accessors.
            mBalloonDecorator = mBalloonTip;
            mBalloonTextBox = mBalloonText;

            Ab3d.DirectX.Materials.WpfMaterial.DefaultGradientBrushTextureSize = 8;

            ViewPortGrid.Background = new SolidColorBrush (UI.Utilities.ColorUtility.ToMediaColor
                (Data.SBColors.ViewBackground.ColorValue));

            // Automatic scene updating is turned off below, so a change only appears on screen
            // after an explicit mDXViewportView.Update(); every change path therefore ends in
            // UpdateRender.
            mDXViewportView.SceneRendered += MDXViewportView_SceneRendered;

			mDXViewportView.IsAutomaticallyUpdatingDXScene = false;

			ViewCubeCameraController.IsTouchMoveEnabled = false;
			ViewCubeCameraController.IsTouchRotateEnabled = false;
			ViewCubeCameraController.IsTouchZoomEnabled = false;

        }

        /// <summary>
        /// Disposes the DirectX view first, then clears the shared visual registry and removes the
        /// axes. The axes are null if the view was never loaded, hence the ?. call.
        /// </summary>
        public void Close()
        {
            mDXViewportView.Dispose();

            BaseVisual3D.ClearAllVisuals();
            mCoordinateAxes?.Delete();
        }

        #region Properties and Methods
        /// <summary>
        /// The rubber banding UI element (most often a dotted line showing the width and height)
        /// </summary>
        public RubberBanding RubberBanding
        {
            get { return mRubberBanding; }
        }

        /// <summary>
        /// Only records the mode read by the static IsActive* properties. It does not redraw;
        /// UpdateLayers switches the layers.
        /// </summary>
        public void UpdateGraphicViewType(GraphicMode newType)
        {
            mActiveGraphicView = newType;
        }

        /// <summary>
        /// True for the three 3D modes and false for the report or any other mode. It reads the
        /// static mode, so it reflects the last UpdateGraphicViewType call on any instance.
        /// </summary>
        public static bool IsActiveGraphicWindow
        {
            get
            {
                GraphicMode viewType = mActiveGraphicView;
                return viewType == GraphicMode.Model || viewType == GraphicMode.Results ||
                       viewType == GraphicMode.Design;
            }
        }

        /// <summary>
        /// Is the active view the Report?
        /// </summary>
        public static bool IsActiveReport
        {
            get { return mActiveGraphicView == GraphicMode.ReportView; }
        }

        /// <summary>
        /// Is the active view the model?
        /// </summary>
        public static bool IsActiveModelView
        {
            get { return mActiveGraphicView == GraphicMode.Model; }
        }

        /// <summary>
        /// Is the active view the results?
        /// </summary>
        public static bool IsActiveResultlView
        {
            get { return mActiveGraphicView == GraphicMode.Results; }
        }

        /// <summary>
        /// Is the active view the design?
        /// </summary>
        public static bool IsActiveDesignView { get { return mActiveGraphicView == GraphicMode.Design; } }
        #endregion

        /// <summary>
        /// Acquires the decorator that points to the toolbar regions
        /// </summary>
        public static BalloonDecorator BalloonTip
        {
            get { return mBalloonDecorator; }
        }

        public static System.Windows.Controls.TextBlock BalloonText
        {
            get { return mBalloonTextBox; }
        }


        #region state change methods
        /// <summary>
        /// Do what needs to be done given the type of change
        /// </summary>
        /// <param name="change"></param>
        internal void OnChange(Data.Change change)
        {
            this.UpdateTitleBlock();

            // layers handle their own changes
            LoadAllVisuals();

            // The axes stay null until OnViewLoaded creates them, so axis visibility is only
            // toggled after loading.
            if (mCoordinateAxes != null)
            {
                if (SBFilter.Filter.ShowAxes)
                {
                    if (!MainViewport.Children.Contains(mCoordinateAxes))
                        MainViewport.Children.Add(mCoordinateAxes);
                }
                else
                    MainViewport.Children.Remove(mCoordinateAxes);
            }

            UpdateAllText();

            // Grids are cleared and redrawn only for grid or project changes.
            if (change.Type == Data.ChangeType.Grid || change.Type == Data.ChangeType.Project)
            {
                mTransparentGrids.Children.Clear();
                mGrids.DrawGrid (ref mTransparentGrids);
            }

            UpdateRender();

            // Only window changes toggle the view cube.
            if (change.Type == Data.ChangeType.Window)
                mViewCube.Visibility = SBFilter.Filter.ViewCube ? Visibility.Visible : Visibility.Hidden;
        }
        #endregion

        #region measurement
        /// <summary>
        /// Used externally to measure text
        /// </summary>
        /// <param name="theText"></param>
        /// <returns></returns>
        public override Size MeasureGraphicText(string theText)
        {
            Size size = mTextDrawingCanvas.MeasureText(theText);
            return new Size(size.Width * BaseGraphics.mPixelSize, size.Height * BaseGraphics.mPixelSize);
        }
        #endregion

        #region watermark
        /// <summary>
        /// Update the watermark
        /// </summary>
        private void UpdateWatermark()
        {
            if (Core.Licensing.LicenseeInformation.License == Core.Licensing.LicenseType.FreeTrial)
            {
                mWatermarkCanvas.Text = "Free Trial";
            }
            else if (Core.Licensing.LicenseeInformation.License == Core.Licensing.LicenseType.Educational)
            {
                mWatermarkCanvas.Text = "Educational";
            }
            else if (IsActiveDesignView
                && Core.Licensing.LicenseeInformation.VALevel == Core.Licensing.SpecialLevel.Level0)
            {
                mWatermarkCanvas.Text = "Please upgrade to the 'design' level.";
            }
            else
                mWatermarkCanvas.Text = "";

			// Places the text near the top-right corner. The text is measured without limits to
			// get its natural size. The first translation puts its right edge at x = 0 and moves
			// it down a quarter of its height; the second moves it to 98% of the viewport width.
			// Example: 200 wide in a 1000-wide viewport gives a left edge at 780. Empty text keeps
			// the previous transform.
			if (mWatermarkCanvas.Text.Length > 0)
			{
				mWatermarkCanvas.RenderTransform = Transform.Identity;
				mWatermarkCanvas.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
				System.Windows.Size size = mWatermarkCanvas.DesiredSize;
				TransformGroup tg = new TransformGroup();

				tg.Children.Add(new TranslateTransform(-size.Width, size.Height / 4));
				tg.Children.Add(new TranslateTransform(0.98 * MainViewport.ActualWidth, 0.0));
				mWatermarkCanvas.RenderTransform = tg;
			}
		}
        #endregion


        /// <summary>
        /// Somebody has called this method to get the screen redrawn.  Do it!
        /// </summary>
        public void UpdateRender()
        {
            UI.Dialogs.ThreadedProgress d = new UI.Dialogs.ThreadedProgress();
            d.Start(Core.Utility.CancelTaskProgress.Build(Core.Licensing.Product.Information.Name,
                "Rendering View"), System.Windows.Application.Current.MainWindow, false);

			UpdateWatermark();
			mDXViewportView.Update();
            d.Stop();
            Ab3d.Utilities.LinesUpdater.Instance.Refresh(true);
		}

        /// <summary>
        /// Redraw ourselves!
        /// </summary>
        public void LoadAllVisuals()
        {
			if (BaseGraphics.mPixelSize <= 0)
            {
                BaseGraphics.mPixelSize = CalculatePixelSize();
            }

            OnPreferencesChanged(null);

            BaseVisual3D.ClearAllVisuals();

            if (IsActiveModelView)
            {
                mModelLayers.Update();

                mGrids.DrawGrid(ref mTransparentGrids);
            }

            if (IsActiveModelView || IsActiveResultlView)
            {
                mSectionPropertyLayer.RemoveAllVisuals();

                // The centroid and PNA targets need the simple section properties, while the
                // shear-center target needs the advanced ones. Each target is reset and only
                // redrawn when it has a valid location.
                if (Management.SB.Controller.Project.SimpleSectionProperties != null
                    && Management.SB.Controller.Project.CentroidTarget != null)
                {
                    IXRARIX.Data.Annotations.DimensionTarget target = Management.SB.Controller.Project.CentroidTarget;
                    target.ResetVisual();

                    if (target.HasValidCurrentLocation)
                    {
                        // The as cast yields null when the visual is not a TargetVisual, and ?.
                        // then skips the update.
                        TargetVisual tv = target.Visual as TargetVisual;
                        tv?.Update();
                    }
                }

                if (Management.SB.Controller.Project.SimpleSectionProperties != null
                    && Management.SB.Controller.Project.PNATarget != null)
                {
                    IXRARIX.Data.Annotations.DimensionTarget target = Management.SB.Controller.Project.PNATarget;
                    target.ResetVisual();

                    if (target.HasValidCurrentLocation)
                    {
                        TargetVisual tv = target.Visual as TargetVisual;
                        tv?.Update();
                    }
                }

                if (Management.SB.Controller.Project.AdvSectionProperties != null
                    && Management.SB.Controller.Project.ShearCenterTarget != null)
                {
                    IXRARIX.Data.Annotations.DimensionTarget target = Management.SB.Controller.Project.ShearCenterTarget;
                    target.ResetVisual();

                    if (target.HasValidCurrentLocation)
                    {
                        TargetVisual tv = target.Visual as TargetVisual;
                        tv?.Update();
                    }
                }
            }

            mResultLayers.Update();
        }

        /// <summary>
        /// Notes are refreshed first, then the layer text is rebuilt from scratch. Only layers
        /// currently in mLayers contribute, and UpdateLayers decides which those are.
        /// </summary>
        private void UpdateAllText(bool reloadTextItems = true)
        {
            mNotesDrawingCanvas.UpdateText(BaseGraphics.ActiveViewType);

            mTextDrawingCanvas.ClearAllText();
            mAllText = new List<GraphicText>();

            if (mLayers.Children.Contains(mModelLayers))
            {
                // Because each call inserts at index 0, the final order is result text, then
                // section-property text, then model text.
                mAllText.InsertRange(0, GetText(this.mModelLayers, SBFilter.Filter));
            }

            if (mLayers.Children.Contains(mSectionPropertyLayer))
            {
                mAllText.InsertRange(0, GetText(this.mSectionPropertyLayer, SBFilter.Filter));
            }

            if (mLayers.Children.Contains(mResultLayers))
            {
                mAllText.InsertRange(0, GetText(this.mResultLayers, SBFilter.Filter));
            }

            // An empty list clears the canvas instead of passing it an empty list.
            if (mAllText.Count > 0)
            {
                mTextDrawingCanvas.UpdateText(mAllText);
            }
            else
                mTextDrawingCanvas.ClearAllText();
        }

        /// <summary>
        /// Flattens the Text lists of the visible, filter-visible objects, skipping null lists and
        /// null entries. The result is lazy and is enumerated when InsertRange copies it.
        /// </summary>
        private static IEnumerable<GraphicText> GetText(GraphicObjectLayer layer, SBFilter filter)
        {
            return layer.VisibleVisualObjects().Where(vis => vis.FilterVisible)
                .Select(vis => vis.Text).Where(list => list != null).SelectMany(list => list)
                .Where(text => text != null);
        }

        /// <summary>
        /// Only writes the title when the block exists, and the text it writes is empty.
        /// </summary>
        private void UpdateTitleBlock()
        {
            if (mTitleBlock != null)
            {
                string titleString = "";

                mTitleBlock.Text = titleString;
            }
        }

        #region control event handlers
        #region widgit load routines
        /// <summary>
        /// The null check on the axes makes this run once. Right-drag pans in both views;
        /// Alt+right-drag rotates the main view and Ctrl+right-drag rotates the cube view; wheel
        /// zoom is disabled in both.
        /// </summary>
        private void OnViewLoaded(object sender, RoutedEventArgs e)
        {
            if (mCoordinateAxes != null)
                return;

            MouseCameraController.IsRotateCursorShownOnMouseOver = false;
            MouseCameraController.IsMouseWheelZoomEnabled = false;
            MouseCameraController.MoveCameraConditions = Ab3d.Controls.MouseCameraController.MouseAndKeyboardConditions.RightMouseButtonPressed;
            MouseCameraController.RotateCameraConditions = Ab3d.Controls.MouseCameraController.MouseAndKeyboardConditions.AltKey
                                                         | Ab3d.Controls.MouseCameraController.MouseAndKeyboardConditions.RightMouseButtonPressed;
            MouseCameraController.IsTouchMoveEnabled = true;
            MouseCameraController.IsTouchRotateEnabled = true;
            MouseCameraController.IsTouchZoomEnabled = true;

            ViewCubeCameraController.IsRotateCursorShownOnMouseOver = false;
            ViewCubeCameraController.IsMouseWheelZoomEnabled = false;
            ViewCubeCameraController.MoveCameraConditions = Ab3d.Controls.MouseCameraController.MouseAndKeyboardConditions.RightMouseButtonPressed;
            ViewCubeCameraController.RotateCameraConditions = Ab3d.Controls.MouseCameraController.MouseAndKeyboardConditions.ControlKey
                                                          | Ab3d.Controls.MouseCameraController.MouseAndKeyboardConditions.RightMouseButtonPressed;

            mCoordinateAxes = new UI.Graphics.Objects.CoordinateAxisSystem(mTransparentGrids, null, null, null,
                double.NaN,
                UI.Utilities.ColorUtility.ToMediaColor(Data.SBColors.Axes.ColorValue),
                UI.Utilities.ColorUtility.ToMediaColor(Data.SBColors.Axes.ColorValue), Colors.Transparent,
                100, 4);

            // The axes go into the viewport immediately. CameraLoaded and OnChange later remove or
            // re-add them according to the ShowAxes filter.
            MainViewport.Children.Add(mCoordinateAxes);

            UpdateCameraLighting();
        }

        /// <summary>
        /// Sets a dim grey ambient light and a half-transparent grey directional light.
        /// CameraChanged later points the directional light along the look direction.
        /// </summary>
        private void UpdateCameraLighting()
        {
            mAmbientLight.Color = System.Windows.Media.Color.FromRgb(75, 75, 75);
            mLight1.Color = System.Windows.Media.Color.FromArgb(150, 150, 150, 150);
        }

        /// <summary>
        /// The camera-change subscription is skipped in the designer. The near plane is negative so
        /// geometry on both sides of the camera position stays within the clip range of the
        /// orthographic camera.
        /// </summary>
        private void CameraLoaded (object sender, RoutedEventArgs e)
        {
            if (mFirstLoad)
            {
                if (!DesignerProperties.GetIsInDesignMode(this))
                {
                    this.MainViewport.Camera.Changed += CameraChanged;
                }

                mCamera.NearPlaneDistance = -10000;
                mCamera.FarPlaneDistance = 10000;
               
                // Get initial zoom
                UpdateStaticSizedObjects();

                mViewCube.SetCubeCamera(mCamera.CurrentCamera.LookDirection, mCamera.CurrentCamera.UpDirection);

                mFirstLoad = false;
                mCamera.ShowCameraLight = ShowCameraLightType.Auto;

                UpdateCameraLighting();

                mViewCube.Visibility = SBFilter.Filter.ViewCube ? Visibility.Visible : Visibility.Hidden;

                if (SBFilter.Filter.ShowAxes)
                {
                    if (!MainViewport.Children.Contains(mCoordinateAxes))
                        MainViewport.Children.Add(mCoordinateAxes);
                } else if (MainViewport.Children.Contains(mCoordinateAxes))
                    MainViewport.Children.Remove(mCoordinateAxes);

                IXRARIX.Data.Preferences.FontPreference f = new IXRARIX.Data.Preferences.FontPreference
                    ("Annotation Font", Management.SB.Controller.Preferences.AnnotationFont, false);
                InitializeTextCanvas(mTextDrawingCanvas, f);

                // A camera restored by Read is kept. Otherwise the view starts fitted to the
                // visible geometry.
                if (!mHaveReadUI)
                    ZoomToVisibleExtents();
            }
        }

        /// <summary>
        /// Given a point, project the point into the model view and coerce that point to the X-Y plane of
        /// the model
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public Point3D? GetAWorldPoint(Point p)
        {
            Point3D distantWorldPoint;
            Point3D source = mCamera.CurrentCamera.Position;
            Vector3D facing = mCamera.CurrentCamera.LookDirection;
            
            if (mCamera.GetMousePositionOnPlane (p, source, facing, out distantWorldPoint))
            {
                if (distantWorldPoint == mCamera.GetCameraPosition())
                    return null;

                return distantWorldPoint;
            }

            return null;
        }

        /// <summary>
        /// Camera width must change by more than 1% before screen-sized objects are refreshed.
        /// </summary>
        double StaticObjectChangePercent => 1.0;

        /// <summary>
        /// Provides access to the viewport 3d object.
        /// </summary>
        public Viewport3D Viewport => MainViewport;

        public void WindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateStaticSizedObjects();
        }

        /// <summary>
        /// Example: a width going from 100 to 100.5 is a 0.5% change, so no refresh; going to 102
        /// gives |102 - 100| / 102 * 100 ≈ 1.96%, so static objects refresh and the new width is
        /// stored.
        /// </summary>
        private void CameraChanged(object sender, EventArgs e)
        {
            if (MainViewport == null)
                return;

            bool lDoStaticUpdate = false;

            if (mLastCameraWidth != ((System.Windows.Media.Media3D.OrthographicCamera)MainViewport.Camera).Width)
            {
                double lNewCameraWidth = ((System.Windows.Media.Media3D.OrthographicCamera)MainViewport.Camera).Width;

                if (Math.Abs(lNewCameraWidth - mLastCameraWidth) / lNewCameraWidth * 100.0 > StaticObjectChangePercent)
                {
                    UpdateStaticSizedObjects();
                    mLastCameraWidth = lNewCameraWidth;
                    lDoStaticUpdate = true;
                }
            }

            mViewCube.SetCubeCamera(mCamera.CurrentCamera.LookDirection, mCamera.CurrentCamera.UpDirection);

            Vector3D lLookDirection = mCamera.CurrentCamera.LookDirection;
            Vector3D lUpDirection = mCamera.CurrentCamera.UpDirection;
            mWidthDirection = Vector3D.CrossProduct(lUpDirection, lLookDirection);

            // On the first call the stored direction is zero, so dot = 0 and acos(0) = π/2, which
            // passes the 30° test below and forces a text refresh.
            double dot = Vector3D.DotProduct(mLastTextUpdateDirection, lLookDirection);

            if (mLastTextUpdateDirection.Length == 0)
                mLastTextUpdateDirection = lLookDirection;

            double angle = Math.Acos(dot);

            mLight1.Direction = mCamera.CurrentCamera.LookDirection;

            // π/6 is 30°: turning the view by more than this refreshes static text and the axis
            // labels.
            if (angle > Math.PI / 6)
            {
                lDoStaticUpdate = true;
                mLastTextUpdateDirection = lLookDirection;
                if (SBFilter.Filter.ShowAxes)
                {
                    mCoordinateAxes.UpdateText(mCamera);
                }
            }

            UpdateAllText(lDoStaticUpdate);

			UpdateRender();

			// After the render, the DirectX camera is also synced when the scene and its camera
			// exist.
			if (mDXViewportView != null && mDXViewportView.DXScene != null && mDXViewportView.DXScene.Camera != null)
            {
				mDXViewportView.DXScene.Camera.Update(false);
			}
        }

        /// <summary>
        /// Uses the first layer as a probe, or the axes when no layer is present, and asks
        /// GraphicsMathUtils for the zoom factor along the camera's up direction. Without a probe
        /// visual or a known camera type it returns the current shared value unchanged.
        /// </summary>
        private double CalculatePixelSize()
        {
            System.Windows.Media.Media3D.Visual3D testVisual;
            if (mLayers.Children == null || mLayers.Children.Count == 0)
                testVisual = mCoordinateAxes;
            else
                testVisual = mLayers.Children[0];

            if (testVisual != null)
            {
                if (MainViewport.Camera != null && MainViewport.Camera is PerspectiveCamera)
                {
                    return GraphicsMathUtils.GetCurrentZoomFactor(testVisual,
                        ((PerspectiveCamera) MainViewport.Camera).UpDirection);
                }

                if (MainViewport.Camera != null && MainViewport.Camera is OrthographicCamera)
                {
                    return GraphicsMathUtils.GetCurrentZoomFactor(testVisual,
                        ((OrthographicCamera) MainViewport.Camera).UpDirection);
                }
            }

            return BaseGraphics.mPixelSize;
        }
        #endregion

        #region interface with other Shapebuilder methods
        /// <summary>
        /// Render the model layers
        /// </summary>
        public void UpdateLayers(GraphicMode viewType)
        {
            if (viewType != GraphicMode.Model && viewType != GraphicMode.Results && viewType != GraphicMode.Design)
            {
                System.Windows.Input.Mouse.OverrideCursor = null;
                return;
            }

            switch (viewType)
            {
                case GraphicMode.Model:
                    mLayers.Children.Clear();
                    mLayers.Children.Add(mModelLayers);

                    mLayers.Children.Add(mSectionPropertyLayer);
                    BaseVisual3D.UpdateVisualMaterial(BaseVisual3D.VisualObjectType.MODEL_OBJECT);
                    mHorizontalContourBar.Visibility = Visibility.Hidden;
                    mModelLayers.UpdateDimensions();
                    break;

                case GraphicMode.Results:
                    mLayers.Children.Clear();
                    mLayers.Children.Add(mResultLayers);
                    mLayers.Children.Add(mSectionPropertyLayer);
                    mResultLayers.UpdatePlateDiagrams();
                    break;
            }

            UpdateAllText();
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle,
                new Action(UpdateRender));
        }

        /// <summary>
        /// Redraws only on a hidden-to-visible change. Hiding leaves the drawn grid in place.
        /// </summary>
        public void ShowGridLines(bool bShow)
        {
            if (bShow && mGrids.Visibility == Visibility.Hidden)
            {
                mGrids.Visibility = Visibility.Visible;
                mTransparentGrids.Children.Clear();
                mGrids.DrawGrid (ref mTransparentGrids);
            }
            else if (!bShow)
            {
                mGrids.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Recomputes the pixel size and starts the timer, which calls DoStaticSizeUpdate after 500
        /// ms. A jump of more than 1.5× in either direction updates at once. Example: last 1, new
        /// 1.6 updates immediately; new 0.7 gives 1 / 0.7 ≈ 1.43, so it waits for the timer.
        /// </summary>
        private void UpdateStaticSizedObjects()
        {
            BaseGraphics.mPixelSize = CalculatePixelSize();

            if (mStaticSizedObjectTimer == null)
            {
                mStaticSizedObjectTimer = new System.Windows.Forms.Timer();
                mStaticSizedObjectTimer.Tick += DoStaticSizeUpdate;
                mStaticSizedObjectTimer.Enabled = true;
            }
            mStaticSizedObjectTimer.Interval = 10 * 1000 * 1000;
			mStaticSizedObjectTimer.Interval = 500;

			mStaticSizedObjectTimer.Start();

            if (BaseGraphics.mPixelSize / lastUpdateSize > 1.5 ||
                lastUpdateSize / BaseGraphics.mPixelSize > 1.5)
            {
                DoStaticSizeUpdate(null, null);
            }
        }

        /// <summary>
        /// Runs from the timer or directly with null arguments. It pushes the current pixel size to
        /// the shared transforms, axes, grids and dimensions, renders, and stops the timer so one
        /// burst of zooming causes one delayed update.
        /// </summary>
        private void DoStaticSizeUpdate(object source, EventArgs e)
        {
            BaseVisual3D.UpdatePixelSizeTransform(BaseGraphics.mPixelSize);
            lastUpdateSize = BaseGraphics.mPixelSize;
            mCoordinateAxes.UpdateStaticObjects(BaseGraphics.mPixelSize);
            mGrids.UpdateStaticObjects(BaseGraphics.mPixelSize);
            mModelLayers.UpdateDimensions();

            // Turn off the machinery
            UpdateRender();
            mStaticSizedObjectTimer.Stop();
        }
        #endregion

        #region zoom and pan methods
        /// <summary>
        /// Zoom to the extent of the visible geometry.
        /// </summary>
        public void ZoomToVisibleExtents()
        {
            if (!(MainViewport.Camera is OrthographicCamera))
                return;

            GraphicObjectLayer modelLayer = GetActiveLayers();

            if (modelLayer == null)
                return;

            Rect3D bounds = GetSceneBounds(modelLayer);

            // if no bounds, can't update view extents
            if (bounds.IsEmpty)
                return;

            Vector3D lookatVector;
            MatrixTransform3D m = GetViewMatrix(out lookatVector);

            Rect3D b = m.TransformBounds(bounds);
            Point3D minimum = b.Location;
            Point3D maximum = b.Location;

            maximum.X += b.SizeX;
            maximum.Y += b.SizeY;
            maximum.Z += b.SizeZ;

            double depth = maximum.Z - minimum.Z;
            if (depth <= 0)
                depth = 1;
            double width = maximum.X - minimum.X;
            if (width <= 0)
                width = 1;
            double height = maximum.Y - minimum.Y;
            if (height <= 0)
                height = 1;

            Point3D center = new Point3D((maximum.X + minimum.X) / 2, (maximum.Y + minimum.Y) / 2,
                (maximum.Z + minimum.Z) / 2);

            Point3D target = m.Inverse.Transform(center);
            target.X += 0.5 * depth * lookatVector.X;
            target.Y += 0.5 * depth * lookatVector.Y;
            target.Z += 0.5 * depth * lookatVector.Z;

            mCamera.TargetPosition = target;

            // correct for the shape of the window and the window width
            double aspectRatio = MainViewport.RenderSize.Height / MainViewport.RenderSize.Width;
            height /= aspectRatio;

            double maxDimension = Math.Max(width, height);

            if (SBFilter.Filter.ShowDimensions)
                mMarginFactor = 1.2;
            else
                mMarginFactor = 1.05;

            mCamera.CameraWidth = maxDimension * mMarginFactor;
            mCamera.Offset = new Vector3D(0, 0, 0);

			UpdateRender();
		}

        /// <summary>
        /// Collects the bounds of all model content below the given visual.
        /// </summary>
        internal static Rect3D GetSceneBounds(Visual3D root)
        {
            Rect3D bnds = Rect3D.Empty;
            AddVisualBounds(root);
            return bnds;

            void AddVisualBounds(Visual3D visual)
            {
                ModelVisual3D modelVisual = visual as ModelVisual3D;
                if (modelVisual == null)
                    return;

                AddContentBounds(modelVisual.Content);

                foreach (Visual3D child in modelVisual.Children)
                    AddVisualBounds(child);
            }

            void AddContentBounds(Model3D content)
            {
                if (content == null)
                    return;

                bnds.Union(content.Bounds);

                if (content.Bounds.IsEmpty)
                {
                    Model3DGroup group = content as Model3DGroup;
                    if (group != null)
                    {
                        foreach (Model3D child in group.Children)
                            AddContentBounds(child);
                    }
                }
            }
        }

        /// <summary>
        /// Same fitting as ZoomToVisibleExtents, but each extent is at least 30, so a single point
        /// becomes a 30-unit box. It uses the margin factor from the last ZoomToVisibleExtents,
        /// 1.05 until then.
        /// </summary>
        private void ZoomToRect(Rect3D bounds)
        {
            Vector3D lookatVector;
            MatrixTransform3D m = GetViewMatrix(out lookatVector);

            Rect3D b = m.TransformBounds(bounds);
            Point3D minimum = b.Location;
            Point3D maximum = b.Location;

            maximum.X += b.SizeX;
            maximum.Y += b.SizeY;
            maximum.Z += b.SizeZ;

            double depth = maximum.Z - minimum.Z;
            if (depth < 30)
                depth = 30;
            double width = maximum.X - minimum.X;
            if (width < 30)
                width = 30;
            double height = maximum.Y - minimum.Y;
            if (height < 30)
                height = 30;

            Point3D center = new Point3D((maximum.X + minimum.X) / 2, (maximum.Y + minimum.Y) / 2,
                (maximum.Z + minimum.Z) / 2);

            Point3D target = m.Inverse.Transform(center);
            target.X += 0.5 * depth * lookatVector.X;
            target.Y += 0.5 * depth * lookatVector.Y;
            target.Z += 0.5 * depth * lookatVector.Z;

            mCamera.TargetPosition = target;

            // correct for the shape of the window and the window width
            double aspectRatio = MainViewport.RenderSize.Height / MainViewport.RenderSize.Width;
            height /= aspectRatio;

            double maxDimension = Math.Max(width, height);
            mCamera.CameraWidth = maxDimension * mMarginFactor;
            mCamera.Offset = new Vector3D(0, 0, 0);

            UpdateRender();
        }

        /// <summary>
        /// Move and scale the view so that the external object shows up in the 3rd quadrant of the view
        /// </summary>
        /// <param name="input"></param>
        public void ZoomToVisual(UI.Graphics.BaseVisual3D input, bool select)
        {
            if (input.Bounds.IsEmpty ||
                (input.Bounds.SizeX == 0 && input.Bounds.SizeY == 0 && input.Bounds.SizeZ == 0))
            {
                Rect3D bounds = System.Windows.Media.VisualTreeHelper.GetDescendantBounds(input);
                ZoomToRect(bounds);
                return;
            }

            ZoomToRect(input.Bounds);
        }

        public void ZoomToVisual(IXRARIX.Data.BaseData input)
        {

        }

        /// <summary>
        /// Zoom to a rectangle.
        /// </summary>
        /// <param name="p1_2D"></param>
        /// <param name="p2_2D"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void ZoomToBox(Point p1_2D, Point p2_2D, double width, double height)
        {
            Point center = new Point((p1_2D.X + p2_2D.X) / 2, (p1_2D.Y + p2_2D.Y) / 2);
            Point size = new Point(Math.Abs(p1_2D.X - p2_2D.X), Math.Abs(p1_2D.Y - p2_2D.Y));

            if (size.X < .01 || width < .01)
                return;
            if (size.Y < .01 || height < .01)
                return;

            if (MainViewport.Children[0] != null)
            {
                Vector3D look = ((OrthographicCamera) MainViewport.Camera).LookDirection;
                Vector3D.CrossProduct(((OrthographicCamera) MainViewport.Camera).UpDirection, look);

                double xdiff = center.X - (width / 2);
                double ydiff = center.Y - (height / 2);

                // zoom factor
                double scale = mCamera.CameraWidth / width;

                mCamera.MoveRight(xdiff * scale);
                mCamera.MoveDown(ydiff * scale);

                double scale1 = width / size.X;
                double scale2 = height / size.Y;
                double scale3 = scale2;
                if (scale1 < scale2)
                    scale3 = scale1;

                mCamera.CameraWidth = mCamera.CameraWidth / scale3;
            }

            UpdateRender();
        }

        /// <summary>
        /// Scales the camera width. Factors of zero or below are ignored, and no render is
        /// triggered here.
        /// </summary>
        public void ZoomBy(double factor)
        {
            // factor of 1 does no changes
            // factor of 2 magnifies by 2 times
            if (factor > 0)
                mCamera.CameraWidth = mCamera.CameraWidth * factor;
        }

        /// <summary>
        /// Get the matrix that transforms the model space into screen space coordinates
        /// assuming an orthographic camera.
        /// </summary>
        /// <returns></returns>
        public MatrixTransform3D GetViewMatrix(out Vector3D dir)
        {
            dir = -((OrthographicCamera) MainViewport.Camera).LookDirection;
            Vector3D updir = ((OrthographicCamera) MainViewport.Camera).UpDirection;
            Vector3D rightdir = Vector3D.CrossProduct(updir, dir);

            Matrix3D m = new Matrix3D()
            {
                M11 = rightdir.X,
                M21 = rightdir.Y,
                M31 = rightdir.Z,
                M12 = updir.X,
                M22 = updir.Y,
                M32 = updir.Z,
                M13 = dir.X,
                M23 = dir.Y,
                M33 = dir.Z
            };

            return new MatrixTransform3D(m);
        }

        /// <summary>
        /// Keeps the world point under pt fixed. It finds that point before the width change, finds
        /// it again afterwards, and shifts the target by the difference. Each step needs an
        /// invertible world-to-viewport matrix, otherwise the later steps are skipped.
        /// </summary>
        public void ZoomByAt(double factor, Point pt)
        {
            // factor of 1 does no changes
            // factor of 2 magnifies by 2 times
            if (factor > 0)
            {
                Matrix3D m3d = new Matrix3D();
                bool success = mCamera.GetWorldToViewportMatrix(ref m3d, true);

                if (success && m3d.HasInverse)
                {
                    Point3D p = new Point3D(pt.X, pt.Y, 0);
                    m3d.Invert();

                    Point3D orig = m3d.Transform(p);

                    this.mCamera.CameraWidth = mCamera.CameraWidth * factor;

                    success = mCamera.GetWorldToViewportMatrix(ref m3d, true);
                    if (success)
                    {
                        if (m3d.HasInverse)
                        {
                            m3d.Invert();
                            Vector3D delta = m3d.Transform(p) - orig;
                            mCamera.TargetPosition -= delta;
                        }
                    }
                }
            }
        }

        #region pan
        /// <summary>
        /// Percentages are fractions of the camera width for both axes. Example: 0.1 with width 200
        /// moves 20 units. Positive horizontal moves left and positive vertical moves up; zero does
        /// nothing.
        /// </summary>
        public void Pan(double horizontalPercentage, double verticalPercentage)
        {
            if (horizontalPercentage > 0)
                mCamera.MoveLeft(mCamera.CameraWidth * horizontalPercentage);
            else if (horizontalPercentage < 0)
                mCamera.MoveRight(-mCamera.CameraWidth * horizontalPercentage);
            if (verticalPercentage > 0)
                mCamera.MoveUp(mCamera.CameraWidth * verticalPercentage);
            else if (verticalPercentage < 0)
                mCamera.MoveDown(-mCamera.CameraWidth * verticalPercentage);
        }
        #endregion
        #endregion

        #region keyboard
        /// <summary>
        /// With Ctrl held, the first arrow found in the order down, up, left, right changes
        /// attitude or heading by 10. The event is not marked handled.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (Keyboard.IsKeyDown(Key.Down))
                    mCamera.Attitude -= 10;
                else if (Keyboard.IsKeyDown(Key.Up))
                    mCamera.Attitude += 10;
                else if (Keyboard.IsKeyDown(Key.Left))
                    mCamera.Heading -= 10;
                else if (Keyboard.IsKeyDown(Key.Right))
                    mCamera.Heading += 10;
            }
        }
        #endregion

        #region persist camera
        /// <summary>
        /// Writes the same integer marker before and after the camera fields. Read must consume the
        /// fields in exactly this order.
        /// </summary>
        public void Write(System.IO.BinaryWriter stream)
        {
            stream.Write(20170928);
            stream.Write(mCamera.CameraWidth);
            stream.Write(mCamera.TargetPosition.X);
            stream.Write(mCamera.TargetPosition.Y);
            stream.Write(mCamera.TargetPosition.Z);
            stream.Write(mCamera.Attitude);
            stream.Write(mCamera.Bank);
            stream.Write(mCamera.Heading);
            stream.Write(mCamera.Offset.X);
            stream.Write(mCamera.Offset.Y);
            stream.Write(mCamera.Offset.Z);
            stream.Write(20170928);
        }

        /// <summary>
        /// CheckVersion reads the leading marker and returns the file's version. Example: a model
        /// extent of 50 gives a limit of 5000, so a stored width of 8000 is replaced by 100.
        /// </summary>
        public void Read(System.IO.BinaryReader stream)
        {
            int version = Core.Interfaces.ReadFile.CheckVersion(stream, "UIGraphics", 20170928);

			double f = stream.ReadDouble();
			double maxSize = Data.Model.ModelExtensions.Extents(Management.SB.Controller.Project.Model).MaximumSize();
			if (f > maxSize * badFactor)
            {
                mCamera.CameraWidth = maxSize * 2;
            } else
                mCamera.CameraWidth = f;

			// These three values restore the camera target, and x, y and z are reused for the
			// offset below.
			double x = stream.ReadDouble();
			double y = stream.ReadDouble();
			double z = stream.ReadDouble();
			mCamera.TargetPosition = new Point3D(x, y, z);

			mCamera.Attitude = stream.ReadDouble();
            mCamera.Bank = stream.ReadDouble();
            mCamera.Heading = stream.ReadDouble();

			x = stream.ReadDouble();
			y = stream.ReadDouble();
			z = stream.ReadDouble();

			// Equivalent to testing whether any offset component exceeds the limit; if so, the
			// offset is zeroed.
			if (Math.Abs (x) > maxSize * badFactor || Math.Abs (y) > maxSize * badFactor?
				true : Math.Abs (z) > maxSize * badFactor)
				mCamera.Offset = new Vector3D(0, 0, 0);
			else
				mCamera.Offset = new Vector3D(x, y, z);

			// up to 22 Sept 2017, the grids were saved
			if (version < 20170922)
			{
				stream.ReadDouble();
				stream.ReadDouble();
			}

			// Older versions carry extra doubles that are read and discarded to keep the stream
			// aligned. Newer ones end with a repeated marker checked by DoubleCheckVersion.
			if (version < 20170928)
				stream.ReadDouble();

			if (version >= 20151112)
                Core.Interfaces.ReadFile.DoubleCheckVersion(stream, version);

            // A zero width makes the next CameraChanged refresh static sizes. mHaveReadUI stops
            // CameraLoaded from replacing the restored view.
            mLastCameraWidth = 0;
            mHaveReadUI = true;
        }
        #endregion

        #region selection in the model space
        /// <summary>
        /// Selects the objects inside the box defined by the starting and ending points.
        /// The routine assumes that the caller of the method provides the points and the scaling
        /// factors.
        /// </summary>
        /// <param name="startPoint">Starting point in screen coordinates</param>
        /// <param name="endPoint">Ending point in screen coordinates</param>
        public void SelectWhatsInsideBox(Point startPoint, Point endPoint)
        {
            Viewport3DVisual viewport = System.Windows.Media.VisualTreeHelper.GetParent(MainViewport.Children[0])
                as Viewport3DVisual;

            bool valid = false;
            Matrix3D m3d = GraphicsMathUtils.TryWorldToViewportTransform(viewport, out valid);

            if (!valid)
                return;

            var srcRect = new Rect(Math.Min(startPoint.X, endPoint.X),
                                            Math.Min(startPoint.Y, endPoint.Y),
                                            Math.Abs(startPoint.X - endPoint.X),
                                            Math.Abs(startPoint.Y - endPoint.Y));

            if (srcRect.Width <= 0.0 || srcRect.Height <= 0.0)
                return;

            GraphicObjectLayer layer = GetActiveLayers();

            if (layer == null)
            {
                return;
            }

            List<IXRARIX.Data.BaseData> outputObjects;

            layer.GetInsideObjects(m3d, startPoint.X > endPoint.X, srcRect, out outputObjects);
            Management.SB.Controller.ChangeSelection(outputObjects);
            }
            #endregion

            /// <summary>
            /// Model view uses the model layers and results view the result layers. Any other mode
            /// gives null, and callers return early.
            /// </summary>
            private GraphicObjectLayer GetActiveLayers()
            {
                if (IsActiveModelView)
                    return mModelLayers;
                if (IsActiveResultlView)
                    return mResultLayers;
                return null;
            }

        /// <summary>
        /// The watermark is placed from the viewport's actual width, so it is repositioned on every
        /// resize along with notes and text.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            mNotesDrawingCanvas.UpdateText (BaseGraphics.ActiveViewType);
            UpdateAllText();
            UpdateWatermark();
        }

        public UI.Graphics.Objects.ViewCube ViewCube => mViewCube;

        /// <summary>
        /// Provides access to the view cube 3D object.
        /// </summary>
        public Viewport3D CubeViewport => mViewCubeViewport;

        public bool DraggingTitle => titleBlockMouseIsDown;

        bool titleBlockMouseIsDown = false;
        Point titleBlockMouseStart;
        Thickness titleBlockStartThickness;
        /// <summary>
        /// Records the press point and starting margin, and captures the mouse so moves outside the
        /// block still arrive.
        /// </summary>
        private void OnTitleBlockMouseDown (object sender, MouseButtonEventArgs e)
        {
            titleBlockMouseIsDown = true;
            titleBlockMouseStart = e.GetPosition(this);
            titleBlockStartThickness = mTitleBlock.Margin;
            mTitleBlock.CaptureMouse();
        }

        private void OnTitleBLockMouseUp (object sender, MouseButtonEventArgs e)
        {
            titleBlockMouseIsDown = false;
            mTitleBlock.ReleaseMouseCapture();
        }

        /// <summary>
        /// Offsets are measured from the press point and applied to the starting margin, not added
        /// step by step, so small moves do not build up errors.
        /// </summary>
        private void OnTitleBlockMouseMove (object sender, MouseEventArgs e)
        {
            if (titleBlockMouseIsDown)
            {
                Point p = e.GetPosition(this);
                double delta_X = p.X - titleBlockMouseStart.X;
                double delta_Y = p.Y - titleBlockMouseStart.Y;

                mTitleBlock.Margin = new Thickness(titleBlockStartThickness.Left + delta_X,
                    titleBlockStartThickness.Top + delta_Y,
                    titleBlockStartThickness.Right + delta_X,
                    titleBlockStartThickness.Bottom + delta_Y);
            }
        }
        #endregion

        public override TextCanvas TextDrawingCanvas => mTextDrawingCanvas;

        public override Ab3d.DirectX.Controls.DXViewportView DXViewportView => mDXViewportView;

        /// <summary>
        /// Test whether the point is in a data item
        /// </summary>
        /// <param name="pt">Point in the viewport space</param>
        /// <returns></returns>
        public IXRARIX.Data.Annotations.TextAnnotation NoteHit(Point pt)
        {
            return mNotesDrawingCanvas.HitTest (pt);
        }

        public void UpdateNotes()
        {
            mNotesDrawingCanvas.UpdateText (BaseGraphics.ActiveViewType);
        }

        /// <summary>
        /// Changes to the contour bar's gradient only need a re-render of the scene.
        /// </summary>
        private void RangeSliderChanged (object sender, UI.Controls.LinearGradientBrushChangedEventArgs e)
        {
            UpdateRender();
        }

        private void MDXViewportView_SceneRendered(object sender, EventArgs e)
        {
        }
	}
}
