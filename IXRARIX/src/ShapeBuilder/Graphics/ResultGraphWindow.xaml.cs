/*
 * Opens a modal chart of the currently filtered mesh result, sampled along a straight slice across
 * the flattened model. TryDisplay runs its guards and then builds the window. The constructor
 * turns the picked line into a Settings object, hands it to an inspector together with SetupPlot
 * as the callback, and draws once. SetupPlot formats the chart, builds a line that spans the
 * model's corner-point extent at the settings' Location, samples it at evenly spaced points, and
 * scales lengths and results to the current unit style. Unit and precision changes redraw the
 * chart and notify the controller, while printing and copying render the window to a bitmap with
 * its controls hidden.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using System.Windows.Media;

using IXRARIX.Core;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Licensing;
using IXRARIX.Core.Utility;
using IXRARIX.Core.Utility.Reflection;
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Units;
using IXRARIX.Core.Units.Support;
using IXRARIX.Data;

using IXRARIX.UI;
using IXRARIX.UI.Inspector;
using IXRARIX.UI.Utilities;
using IXRARIX.UI.Utilities.Printers;

using IXRARIX.ShapeBuilder.Data;
using IXRARIX.ShapeBuilder.Management;


namespace IXRARIX.ShapeBuilder.Graphics
{
    /// <summary>
    /// Interaction logic for ResultGraphWindow.xaml
    /// </summary>
    public partial class ResultGraphWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Each failed guard returns without any message, so the caller gets no feedback.
        /// ShowDialog blocks until the window closes.
        /// </summary>
        public static void TryDisplay(ILine3D line)
        {
            if (line == null)
                return;

            // Short lines are ignored; for example, a line of length 0.5 opens nothing.
            if (line.Length < 1.0)
                return;

            // FlatModel and MeshOnly are not plotted; only other result types reach the window.
            if (Result == ResultDisplay.FlatModel || Result == ResultDisplay.MeshOnly)
                return;

            if (!SB.Controller.IsProjectOpen)
                return;

            if (SB.Controller.Project.FlattenedModel == null)
                return;

            if (!SB.Controller.Project.IsAvailable(Result))
                return;

            ResultGraphWindow lResultGraphWindow = new ResultGraphWindow(line);
            lResultGraphWindow.ShowDialog();
        }

        /// <summary>
        /// mSettings is created first because the inspector and SetupPlot both read it.
        /// </summary>
        private ResultGraphWindow(ILine3D line)
        {
            mSettings = new Settings(line);

            Owner = Application.Current.MainWindow;
            ControlsVisible = true;

            InitializeComponent();
            DataContext = this;
            // The selection-changed handler acts only when the value differs from Unit.UnitStyle,
            // so syncing the combo here causes no extra redraw.
            mUnitsCombo.SelectedItem = Unit.UnitStyle;
            mFilterInsp.Inspector = new NotifyInspector(mSettings, SetupPlot);
            SetupPlot();
        }

        public string FilePath => SB.Controller.FullFileNameAndPath.ShortenPathname(50);

        public string Engineer => LicenseeInformation.Engineer;

        #region Plot

        /// <summary>
        /// (Re)-Draws the result plot along the slice line.
        /// </summary>
        private void SetupPlot()
        {
            // FormatPlot resets the chart first, so every redraw starts from the same
            // configuration before the titles and data are applied.
            FormatPlot();

            #region " Support"
            mPlot0.PeString.MainTitle = GetTitle();
            mPlot0.PeString.SubTitle = GetSubTitle();
            mPlot0.PeString.YAxisLabel = GetYLabel();
            mPlot0.PeString.XAxisLabel = GetXLabel();

            // One subset means the chart holds a single curve of PointCount points.
            int lSubsets = 1;
            int lPoints = mSettings.PointCount;
            mPlot0.PeData.Subsets = lSubsets;  // how many individual Y-plots / how many "lines"?
            mPlot0.PeData.Points = lPoints;     // how may data points on each Y-plot?
            // Values of -99999 would be drawn as gaps. A missing result, however, reaches the
            // chart as 0 from ResultAtPoint and is plotted as zero, not as a gap.
            mPlot0.PeData.NullDataValue = -99999.0;
            mPlot0.PeData.NullDataValueX = -99999.0;
            #endregion

            #region " Generate Data "

            ILine3D lLine = PlotLine();
            for (int i = 0; i < lPoints; i++)
            {
                // The ratio runs from 0 to 1 inclusive. With 75 points, i=0 gives 0, i=37 gives
                // 0.5 and i=74 gives 1, so both ends of the line are sampled.
                Double lProgress = (1.0 * i) / (lPoints - 1);
                IPoint3D lPt = lLine.PointAtRatio(lProgress);
                mPlot0.PeData.X[0, i] = (Single)GetPlotX(lPt);
                mPlot0.PeData.Y[0, i] = (Single)GetPlotY(lPt);
            }
            #endregion

            // The image is rebuilt and the control invalidated so the new data shows immediately.
            mPlot0.PeFunction.ReinitializeResetImage();
            mPlot0.Invalidate();
            mPlot0.UpdateLayout();
        }
        #endregion

        #region data

        /// <summary>
        /// Read from the global filter on every access rather than cached, so each redraw uses the
        /// filter's current result type.
        /// </summary>
        private static ResultDisplay Result => SBFilter.Filter.ResultType;

        private string GetTitle()
        {
            return Result.Name();
        }

        private string GetSubTitle()
        {
            // Names the fixed coordinate. For an X-direction slice at Location 40, this reads " (@
            // Y = 40 …)" in the current small-length unit.
            return $" (@ {(mSettings.XDirectionSlice() ? "Y" : "X")} = {Unit.show(LU, mSettings.Location, ETUnitFormat.NICE_UNIT)})";
        }

        private string GetYLabel()
        {
            return Result.Name() + $" ({Unit.showUnit(Result.Dimension())})";
        }

        private string GetXLabel()
        {
            // The axis is labelled with the coordinate that varies along the slice.
            string lShowUnit = Unit.showUnit(LU);
            return mSettings.XDirectionSlice() ? $"X ({lShowUnit})" : $"Y ({lShowUnit})";
        }

        private Double GetPlotX(IPoint3D pt)
        {
            // Takes X for X-direction slices and Y otherwise, then converts from internal units
            // with the small-length unit factor.
            Double lX = mSettings.XDirectionSlice() ? pt.X : pt.Y;
            Double lXStyled = lX * Unit.unitFactor(LU);
            return lXStyled;
        }

        private Double GetPlotY(IPoint3D pt)
        {
            Double lY = ResultAtPoint(pt);
            // The result is converted with the factor for its own dimension, which matches the
            // unit named in GetYLabel.
            Double lYStyled = lY * Unit.unitFactor(Result.Dimension());
            return lYStyled;
        }

        private static Double ResultAtPoint(IPoint3D pt)
        {
            // When MeshResults returns null for the filtered type, the null-conditional and ??
            // make the point read 0.
            Double lAnswer =
                SB.Controller.Project
                    .MeshResults(SBFilter.Filter.ResultType)
                    ?.ValueAtPoint(pt) ?? 0;
            return lAnswer;
        }

        private ILine3D PlotLine()
        {
            // The extent comes from the boundary corner points of every flattened part, so the
            // slice spans the whole model.
            List<IPoint3D> lAllPoints =
                SB.Controller.Project.FlattenedModel
                    .SelectMany(p=>p.Boundary.CornerPoints)
                    .ToList();

            // Example: for an X-direction slice with corner X values from 0 to 300 and Location
            // 50, the line runs from (0,50) to (300,50).
            Boolean isXSlice = mSettings.XDirectionSlice();
            IPoint3D lMin = lAllPoints.MinBy(p => isXSlice ? p.X : p.Y);
            IPoint3D lMax = lAllPoints.MaxBy(p => isXSlice ? p.X : p.Y);

            // Align to the "Location" value
            lMin = new Point3D(isXSlice ? lMin.X : mSettings.Location, isXSlice ? mSettings.Location : lMin.Y);
            lMax = new Point3D(isXSlice ? lMax.X : mSettings.Location, isXSlice ? mSettings.Location : lMax.Y);

            return new Line3D(lMin, lMax);
        }

        /// <summary>
        /// The same length unit is used for the X axis, the subtitle and the Location property's
        /// Units attribute.
        /// </summary>
        private static ETUnit LU => ETUnit.LENGTH_SMALL_UNIT;

        /// <summary>
        /// Define the plot's appearance.
        /// </summary>
        private void FormatPlot()
        {
            #region " Common Options "

            // Reset followed by Reinitialize clears any configuration left over from the previous
            // draw.
            mPlot0.PeFunction.Reset();
            mPlot0.PeFunction.Reinitialize();

            // General chart options...
            mPlot0.PeConfigure.AntiAliasGraphics = true;
            mPlot0.PeConfigure.AntiAliasText = true;
            mPlot0.PeConfigure.BorderTypes = Gigasoft.ProEssentials.Enums.TABorder.SingleLine;
            mPlot0.PeConfigure.ImageAdjustTop = 100;
            mPlot0.PeConfigure.ImageAdjustBottom = 100;
            mPlot0.PeConfigure.ImageAdjustLeft = 100;
            mPlot0.PeConfigure.ImageAdjustRight = 100;
            mPlot0.PeConfigure.PrepareImages = true;
            mPlot0.PeConfigure.RenderEngine = Gigasoft.ProEssentials.Enums.RenderEngine.Direct2D;
            mPlot0.PeConfigure.TextShadows = Gigasoft.ProEssentials.Enums.TextShadows.ShadowedText;

            // Plotting options...
            mPlot0.PePlot.Method = Gigasoft.ProEssentials.Enums.SGraphPlottingMethod.PointsPlusLine;
            mPlot0.PePlot.Show3dShadows = false;
            mPlot0.PePlot.DataShadows = Gigasoft.ProEssentials.Enums.DataShadows.None;
            mPlot0.PePlot.Option.LineSymbolThickness = 3;

            // Works with NullDataValue set in SetupPlot, leaving gaps where a point holds that
            // value.
            mPlot0.PePlot.Option.NullDataGaps = true;
            mPlot0.PePlot.Option.LineGapThreshold = 0.0;
            mPlot0.PePlot.Option.GradientBars = 8;
            mPlot0.PePlot.Option.LineShadows = true;

            // Grid options...
            mPlot0.PeGrid.LineControl = Gigasoft.ProEssentials.Enums.GridLineControl.Both;
            mPlot0.PeGrid.Style = Gigasoft.ProEssentials.Enums.GridStyle.Thin;
            mPlot0.PeGrid.InFront = true;

            // User interface options...
            mPlot0.PeUserInterface.Dialog.AllowSvgExport = true;
            mPlot0.PeUserInterface.Allow.FocalRect = false;
            mPlot0.PeUserInterface.Allow.Zooming = Gigasoft.ProEssentials.Enums.AllowZooming.HorzAndVert;
            mPlot0.PeUserInterface.Allow.ZoomStyle = Gigasoft.ProEssentials.Enums.ZoomStyle.FramedRect;
            mPlot0.PeUserInterface.Scrollbar.MouseDraggingX = true;
            mPlot0.PeUserInterface.Scrollbar.MouseDraggingY = true;
            mPlot0.PeUserInterface.HotSpot.Data = true;

            // Scroll bar zooming options...
            mPlot0.PeUserInterface.Scrollbar.ScrollingHorzZoom = true;

            // Export options...
            mPlot0.PeUserInterface.Dialog.ExportSizeDef = Gigasoft.ProEssentials.Enums.ExportSizeDef.NoSizeOrPixel;
            // Exports default to a 1280 by 768 JPEG on the clipboard at 300 dpi.
            mPlot0.PeUserInterface.Dialog.ExportTypeDef = Gigasoft.ProEssentials.Enums.ExportTypeDef.JPEG;
            mPlot0.PeUserInterface.Dialog.ExportDestDef = Gigasoft.ProEssentials.Enums.ExportDestDef.Clipboard;
            mPlot0.PeUserInterface.Dialog.ExportUnitXDef = "1280";
            mPlot0.PeUserInterface.Dialog.ExportUnitYDef = "768";
            mPlot0.PeUserInterface.Dialog.ExportImageDpi = 300;

            // Chart text options...
            mPlot0.PeFont.FontSize = Gigasoft.ProEssentials.Enums.FontSize.Large;
            mPlot0.PeFont.MainTitle.Font = "Arial";
            mPlot0.PeFont.SubTitle.Font = "Arial";
            mPlot0.PeFont.Label.Font = "Arial";

            // Chart data options...
            mPlot0.PeData.AutoScaleData = false;
            mPlot0.PeData.Precision = Gigasoft.ProEssentials.Enums.DataPrecision.ThreeDecimals;

            mPlot0.PeColor.BitmapGradientMode = false;

            // Chart color options...
            mPlot0.PeColor.QuickStyle = Gigasoft.ProEssentials.Enums.QuickStyle.LightInset;
            mPlot0.PeColor.Desk = Colors.White;
            // The single subset is drawn in gray.
            mPlot0.PeColor.SubsetColors[0] = Colors.Gray;

            mPlot0.PeColor.PointBorderColor = Color.FromArgb(100, 0, 0, 0);

            // Special options...
            mPlot0.PeSpecial.DpiX = 600;
            mPlot0.PeSpecial.DpiY = 600;

            mPlot0.PeFunction.ReinitializeResetImage();
            #endregion
        }
        #endregion

        #region events
        /// <summary>
        /// The decimal count goes up through the shared UI utility, then the same refresh path as a
        /// unit change runs.
        /// </summary>
        private void AdjustPrecisionClick(object sender, RoutedEventArgs e)
        {
            UIUtilities.IncrementDecimals();
            UpdateUnitControls();
        }
        #endregion

        #region Units
        private void mUnitsCombo_SelectionChanged(Object sender, SelectionChangedEventArgs e)
        {
            ComboBox lChangeUnitsComboBox = sender as ComboBox;
            if (lChangeUnitsComboBox != null)
            {
                String lNewUnit = (String)lChangeUnitsComboBox.SelectedItem;
                String lCurrentUnit = Unit.UnitStyle;
                // Skipping equal values avoids a redundant redraw and controller notification.
                if (lNewUnit != lCurrentUnit)
                {
                    Unit.UnitStyle = lNewUnit;
                    UpdateUnitControls();
                }
            }
        }

        /// <summary>
        /// Unit.UnitStyle is static, so a change here affects the whole application. The inspector
        /// is refreshed so Location shows in the new unit, and then the controller is told of the
        /// change.
        /// </summary>
        private void UpdateUnitControls()
        {
            SetupPlot();
            mFilterInsp.Inspector?.Refresh();
            SB.Controller.UnitsChange();
        }

        public List<String> UnitStyles => Unit.UnitStyleNames.ToList();

        public String PrecisionToolTip => DisplayPrecision.PrecisionTooltip;

        public Boolean ControlsVisible { get; private set; }
        #endregion

        #region Printing
        /// <summary>
        /// The preview receives the same controls-hidden bitmap that CopyClick uses.
        /// </summary>
        private void OnPrintClick(object sender, RoutedEventArgs e)
        {
            PrintPreview.ShowPreview(GetPlotAreaBitmap());
        }

        private void CopyClick(object sender, RoutedEventArgs e)
        {
            // Clipboard access can throw when another process holds the clipboard. The catch-all
            // turns any such failure into a warning.
            try
            {
                Clipboard.Clear();
                Clipboard.SetImage(GetPlotAreaBitmap());
                MessageBoxLink.ShowInfo("The plots have been copied to the clipboard.", Product.Information.Name);
            }
            catch
            {
                MessageBoxLink.ShowWarning("Unable to access the clipboard.", Product.Information.Name);
            }
        }

        /// <summary>
        /// The whole window is rendered from its origin at 96 dpi. The bitmap is sized to the
        /// window width minus the grid's side margins and the grid height minus its top margin, so
        /// anything beyond that is cropped. Example: ActualWidth 900 with 10 on each side gives 880
        /// pixels wide.
        /// </summary>
        private RenderTargetBitmap GetPlotAreaBitmap()
        {
            SetItemVis(false);
            RenderTargetBitmap lPlotAreaBitmap = new RenderTargetBitmap(
                (int)(ActualWidth - mGrid.Margin.Right - mGrid.Margin.Left),
                (int)(mGrid.ActualHeight - mGrid.Margin.Top),
                96,
                96,
                PixelFormats.Pbgra32);
            lPlotAreaBitmap.Render(this);
            SetItemVis(true);
            return lPlotAreaBitmap;
        }

        /// <summary>
        /// UpdateLayout forces a layout pass, so the visibility change from ControlsVisible takes
        /// effect before Render captures the window.
        /// </summary>
        private void SetItemVis(Boolean controlsVisible)
        {
            ControlsVisible = controlsVisible;
            OnPropertyChanged("ControlsVisible");
            UpdateLayout();
        }
        #endregion

        #region INotifyPropertyChanged Member

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised by SetItemVis for ControlsVisible.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        /// <summary>
        /// Shared by every plot helper and edited through the inspector.
        /// </summary>
        private readonly Settings mSettings;

        /// <summary>
        /// Holds the editable slice parameters; the attributes supply the inspector's names,
        /// categories, descriptions, units and ranges.
        /// </summary>
        public class Settings : UIObject
        {
            private static readonly IReadOnlyList<string> mSliceOptions = new List<string>() { "Global X", "Global Y" };

            public Settings(ILine3D l)
            {
                // A line with equal start and end Y (within DoubleUtility's comparison) becomes an
                // X-direction slice at that Y; any other line becomes a Y-direction slice at its
                // start X. For example, (0,40)-(200,40) gives "Global X" with Location 40, and
                // (0,0)-(10,10) gives "Global Y" with Location 0.
                Boolean lIsXDirection = DoubleUtility.Equals(l.StartPoint.Y, l.EndPoint.Y);
                IsXDirectionDropdown = lIsXDirection ? "Global X" : "Global Y";
                Location = lIsXDirection ? l.StartPoint.Y : l.StartPoint.X;
                // 75 sample points is the starting resolution.
                PointCount = 75;
            }

            /// <summary>
            /// The direction is stored as the dropdown text; any value other than "Global X" counts
            /// as a Y-direction slice.
            /// </summary>
            public Boolean XDirectionSlice() => IsXDirectionDropdown == "Global X";

            [DisplayName("Slice Direction")]
            [Description("The direction of the result display.")]
            [StringComboBox]
            [Category("Result Location")]
            public String IsXDirectionDropdown { get; set; }

            [Units(ETUnit.LENGTH_SMALL_UNIT)]
            [Category("Result Location")]
            [Description("The location of the result display.")]
            public Double Location { get; set; }

            [IntValueRange(1000, 5)]
            [Category("Resolution")]
            [Description("How many points to use along the length of the plot. More points may more accurately capture behavior.")]
            [DisplayName("Point Count")]
            public int PointCount { get; set; }

            /// <summary>
            /// The Location field is labelled with the coordinate it fixes, so an X-direction slice
            /// shows "Y Coordinate".
            /// </summary>
            public override string DisplayName(string propertyName)
            {
                if (propertyName == nameof(Location))
                    return (XDirectionSlice() ? "Y" : "X") + " Coordinate";

                return base.DisplayName(propertyName);
            }

            /// <summary>
            /// Supplies the two fixed choices for the direction dropdown and defers every other
            /// property to the base class.
            /// </summary>
            public override IReadOnlyList<string> StringDropDownOptions(string propertyName)
            {
                if (propertyName == nameof(IsXDirectionDropdown))
                    return mSliceOptions;

                return base.StringDropDownOptions(propertyName);
            }
        }
    }
}
