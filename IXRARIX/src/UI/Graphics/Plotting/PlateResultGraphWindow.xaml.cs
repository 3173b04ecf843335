/*
 * Opens a modal window that plots plate results along one straight slice across a plate boundary,
 * with up to seven charts stacked in one dialog. A shared static filter,
 * PlateResultGraphFilter.Filter, decides how many charts show, which result each shows, the slice
 * direction and the slice location. Whenever the filter, unit style or precision changes,
 * FilterChanged rebuilds the slice line and refills every visible chart. Each chart samples the
 * caller's result lookup at 501 evenly spaced points on the line and converts values to display
 * units. Print and copy render the window to a bitmap with the controls hidden for the capture.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using IXRARIX.Core.Engineering.Results;
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Licensing;
using IXRARIX.Core.Units;
using IXRARIX.Core.Units.Support;
using IXRARIX.Core.Utility;
using IXRARIX.UI.Inspector;
using IXRARIX.UI.Utilities;
using IXRARIX.UI.Utilities.Printers;
using Gigasoft.ProEssentials.Enums;

namespace IXRARIX.UI.Graphics.Plotting
{
	/// <summary>
	/// Interaction logic for PlateResultGraphWindow.xaml
	/// </summary>
    public partial class PlateResultGraphWindow : INotifyPropertyChanged
    {
        private readonly Action mUnitChange;
        private readonly IPolygon3D mBoundary;
        private readonly Func<IPoint3D, IPlateResultLocation> mPlateResult;

        private readonly string mFilePath;
        private readonly string mEngineer;
        private readonly string mResultCase;

        private bool mControlsVisible;

        /// <summary>
        /// Blocks until the dialog closes. The caller's plateResult lookup is invoked for every
        /// sample point on each redraw, and unitChange runs after each unit or precision change so
        /// the caller can refresh its own display.
        /// </summary>
        public static void Display(string filePath, string resultCaseName, IPolygon3D boundary, Func<IPoint3D, IPlateResultLocation> plateResult, Action unitChange)
        {
            new PlateResultGraphWindow(filePath, resultCaseName, boundary, plateResult, unitChange).ShowDialog();
        }

        private PlateResultGraphWindow(string filePath, string resultCaseName, IPolygon3D boundary, Func<IPoint3D, IPlateResultLocation> plateResult, Action unitChange)
        {
            // Parents the dialog to the application's main window so it stays in front of it while
            // modal.
            Owner = Application.Current.MainWindow;
            mEngineer = LicenseeInformation.Engineer;
            mResultCase = resultCaseName;
            mFilePath = StringHelpers.ShortenPathname(filePath, 50);
            // Set before InitializeComponent so bindings to ControlsVisible read true when they
            // first resolve; the setter raises no change notification.
            ControlsVisible = true;
            mUnitChange = unitChange;
            mBoundary = boundary;
            mPlateResult = plateResult;
            // The seven chart controls are created here, before InitializeComponent runs, and are
            // reused for every redraw rather than replaced.
            mPlot0 = new Gigasoft.ProEssentials.PesgoWpf();
            mPlot1 = new Gigasoft.ProEssentials.PesgoWpf();
            mPlot2 = new Gigasoft.ProEssentials.PesgoWpf();
            mPlot3 = new Gigasoft.ProEssentials.PesgoWpf();
            mPlot4 = new Gigasoft.ProEssentials.PesgoWpf();
            mPlot5 = new Gigasoft.ProEssentials.PesgoWpf();
            mPlot6 = new Gigasoft.ProEssentials.PesgoWpf();
            InitializeComponent();

            // ensure data bindings are current for dialog
            DataContext = this;
            // Selecting the current style may raise mUnitsCombo_SelectionChanged before
            // mFilterInsp.Inspector is assigned on the next line, so UpdateUnitControls calls
            // Refresh through a null-conditional.
            mUnitsCombo.SelectedItem = Unit.UnitStyle;
            // The inspector edits the shared static filter and calls FilterChanged after each
            // edit, so every filter change redraws the charts.
            mFilterInsp.Inspector = new NotifyInspector(PlateResultGraphFilter.Filter, FilterChanged);
            // Draws the charts once, because the inspector's callback only fires on later edits.
            FilterChanged();
        }

        public string FilePath
        {
            get
            {
                return mFilePath;
            }
        }

        public string Engineer
        {
            get
            {
                return mEngineer;
            }
        }

        public string ResultCase
        {
            get
            {
                return mResultCase;
            }
        }

        /// <summary>
        /// The slice line is computed once and shared by all seven charts. Visibility is updated
        /// first, and charts whose index is at or beyond Filter.N are collapsed and skipped by
        /// SetupPlot, so they keep their previous data.
        /// </summary>
        private void FilterChanged()
        {
            UpdatePlotVisibility();
            ILine3D resultLine = GetResultLine();
            SetupPlot(mPlot0, 0, resultLine);
            SetupPlot(mPlot1, 1, resultLine);
            SetupPlot(mPlot2, 2, resultLine);
            SetupPlot(mPlot3, 3, resultLine);
            SetupPlot(mPlot4, 4, resultLine);
            SetupPlot(mPlot5, 5, resultLine);
            SetupPlot(mPlot6, 6, resultLine);
        }

        /// <summary>
        /// Chart i shows the i-th entry of Filter.PlotTypes.Values in enumeration order. Only
        /// indexes 0 to 6 have a chart, so entries beyond the seventh are never drawn.
        /// </summary>
        private void SetupPlot(Gigasoft.ProEssentials.PesgoWpf plot, int i, ILine3D resultLine)
        {
            if (i >= PlateResultGraphFilter.Filter.N)
            {
                return;
            }

            var force = PlateResultGraphFilter.Filter.PlotTypes.Values.ElementAt(i);
            string plotTitle = PlotTitle(ref force);
            string xAxisTitle = XAxisTitle();
            string yAxisTitle = YAxisTitle(ref force);
            PlotData plotData = GetPlotData(force, resultLine);
            SetupPlot(plot, plotTitle, xAxisTitle, yAxisTitle, plotData.Data, plotData.XStart, plotData.XLength);
        }

        /// <summary>
        /// An X-direction slice runs along X at a fixed Y (see GetResultLine), so its horizontal
        /// axis is the X coordinate. Any other slice runs along Y.
        /// </summary>
        private static string XAxisTitle()
        {
            if (!PlateResultGraphFilter.Filter.XDirectionSlice())
            {
                return "Y Coordinate, " + Unit.showUnit(ETUnit.LENGTH_LARGE_UNIT);
            }
            return "X Coordinate, " + Unit.showUnit(ETUnit.LENGTH_LARGE_UNIT);
        }

        /// <summary>
        /// Holds one chart's sampled values with the horizontal start and length of the slice, both
        /// already converted to display length units.
        /// </summary>
        private class PlotData
        {
            public double XStart
            {
                get
                {
                    return mXStart;
                }
            }

            public double XLength
            {
                get
                {
                    return mXLength;
                }
            }

            public IReadOnlyList<double> Data
            {
                get
                {
                    return mData;
                }
            }

            public PlotData(ILine3D resultLine, IReadOnlyList<double> data)
            {
                mXStart = PlotData.GetXStart(resultLine);
                mXLength = PlotData.GetXLength(resultLine);
                mData = data;
            }

            private readonly double mXStart;
            private readonly double mXLength;
            private readonly IReadOnlyList<double> mData;

            /// <summary>
            /// A line whose end Y values differ is a Y-direction slice, so its axis starts at the
            /// start point's Y; otherwise it starts at X. Example: a line from (0, 2) to (10, 2)
            /// has equal Y values, so XStart is 0 times the length factor.
            /// </summary>
            private static double GetXStart(ILine3D resultLine)
            {
                if (!DoubleUtility.Equals(resultLine.StartPoint.Y, resultLine.EndPoint.Y))
                {
                    return resultLine.StartPoint.Y * Unit.unitFactor(ETUnit.LENGTH_LARGE_UNIT);
                }
                return resultLine.StartPoint.X * Unit.unitFactor(ETUnit.LENGTH_LARGE_UNIT);
            }

            private static double GetXLength(ILine3D resultLine)
            {
                return resultLine.Length * Unit.unitFactor(ETUnit.LENGTH_LARGE_UNIT);
            }
        }

        /// <summary>
        /// Samples 501 points at ratios j/500, so the first sample is at the start point, the last
        /// is at the end point and the step is 1/500 of the line. A sample stays 0 when the lookup
        /// returns null or when the selected enum is neither a PlateGlobalForce nor a
        /// PlateDisplacement.
        /// </summary>
        private PlotData GetPlotData(PlateResultGraphFilter.DisplayForce force, ILine3D resultLine)
        {
            var Data = new double[501];

            (Enum enumSelection, double factor) = ForceSelection(ref force);
            for (int j = 0; j <= 500; j++)
            {
                Data[j] = 0;
                IPoint3D point = resultLine.PointAtRatio(j / (double)500);
                IPlateResultLocation plateResult = mPlateResult.Invoke(point);
                if (plateResult != null)
                {
                    switch (enumSelection)
                    {
                        // A null selection stands for bearing pressure, which ForceSelection
                        // returns without an enum because it is read from its own property rather
                        // than by indexer.
                        case null:
                            Data[j] = plateResult.BearingPressure * factor;
                            break;
                        case PlateGlobalForce _Forces:
                            Data[j] = plateResult[_Forces] * factor;
                            break;
                        case PlateDisplacement _Forces:
                            Data[j] = plateResult[_Forces] * factor;
                            break;
                    }
                }
            }

            return new PlotData(resultLine, Data);
        }

        /// <summary>
        /// Because FormatPlot resets the chart first, nothing from an earlier redraw survives. The
        /// chart gets one data series, and y values equal to -99999 are treated by the chart as
        /// missing.
        /// </summary>
        private static void SetupPlot(Gigasoft.ProEssentials.PesgoWpf plot, string plotTitle, string xAxisTitle, string yAxisTitle, IReadOnlyList<double> yDataPoints, double xStart, double xLength)
        {
            FormatPlot(plot);
            plot.PeString.MainTitle = plotTitle;
            plot.PeString.SubTitle = "";
            plot.PeString.YAxisLabel = yAxisTitle;
            plot.PeString.XAxisLabel = xAxisTitle;
            plot.PeData.Subsets = 1;
            plot.PeData.Points = yDataPoints.Count;
            plot.PeData.NullDataValue = -99999;
            plot.PeData.NullDataValueX = -99999;
            for (int i = 0; i < yDataPoints.Count; i++)
            {
                // X values are spaced evenly from xStart to xStart + xLength. With 501 points,
                // point 250 lands at xStart + 0.5 * xLength and point 500 at the end. The spacing
                // divides by Count - 1, so it needs at least two points.
                float num = (float)(xStart + xLength * (i / (double)(yDataPoints.Count - 1)));
                plot.PeData.X[0, i] = num;
                plot.PeData.Y[0, i] = (float)yDataPoints[i];
            }
            // Invalidate and UpdateLayout make the chart redraw with the new data instead of
            // waiting for a later layout pass.
            plot.Invalidate();
            plot.UpdateLayout();
        }

        /// <summary>
        /// Reset and Reinitialize clear the configuration left by the previous redraw of this
        /// reused control before the settings below are applied, and ReinitializeResetImage at the
        /// end applies them.
        /// </summary>
        private static void FormatPlot(Gigasoft.ProEssentials.PesgoWpf plot)
        {
            plot.PeFunction.Reset();
            plot.PeFunction.Reinitialize();
            plot.PeConfigure.AntiAliasGraphics = true;
            plot.PeConfigure.AntiAliasText = true;
            plot.PeConfigure.BorderTypes = TABorder.SingleLine;
            plot.PeConfigure.ImageAdjustTop = 100;
            plot.PeConfigure.ImageAdjustBottom = 100;
            plot.PeConfigure.ImageAdjustLeft = 100;
            plot.PeConfigure.ImageAdjustRight = 100;
            plot.PeConfigure.PrepareImages = true;
            plot.PeConfigure.RenderEngine = RenderEngine.Direct2D;
            plot.PeConfigure.TextShadows = TextShadows.Shadows;
            plot.PePlot.Method = SGraphPlottingMethod.Area;
            plot.PePlot.Show3dShadows = false;
            plot.PePlot.DataShadows = DataShadows.None;
            plot.PePlot.Option.LineSymbolThickness = 3;
            plot.PePlot.Option.NullDataGaps = true;
            plot.PePlot.Option.LineGapThreshold = 0;
            plot.PePlot.Option.GradientBars = 8;
            plot.PePlot.Option.LineShadows = true;
            plot.PeGrid.LineControl = GridLineControl.Both;
            plot.PeGrid.Style = GridStyle.Thin;
            plot.PeGrid.InFront = true;
            // Export defaults set here (clipboard destination, JPEG, 1280 by 768, 300 dpi) only
            // preset the chart's own export dialog and do not affect the window-level Print and
            // Copy buttons.
            plot.PeUserInterface.Dialog.AllowSvgExport = true;
            plot.PeUserInterface.Allow.FocalRect = false;
            plot.PeUserInterface.Allow.Zooming = AllowZooming.HorzAndVert;
            plot.PeUserInterface.Allow.ZoomStyle = ZoomStyle.FramedRect;
            plot.PeUserInterface.Scrollbar.MouseDraggingX = true;
            plot.PeUserInterface.Scrollbar.MouseDraggingY = true;
            plot.PeUserInterface.HotSpot.Data = true;
            plot.PeUserInterface.Scrollbar.ScrollingHorzZoom = true;
            plot.PeUserInterface.Dialog.ExportSizeDef = ExportSizeDef.NoSizeOrPixel;
            plot.PeUserInterface.Dialog.ExportTypeDef = ExportTypeDef.Jpeg;
            plot.PeUserInterface.Dialog.ExportDestDef = ExportDestDef.Clipboard;
            plot.PeUserInterface.Dialog.ExportUnitXDef = "1280";
            plot.PeUserInterface.Dialog.ExportUnitYDef = "768";
            plot.PeUserInterface.Dialog.ExportImageDpi = 300;
            plot.PeFont.FontSize = FontSize.Large;
            plot.PeFont.MainTitle.Font = "Arial";
            plot.PeFont.SubTitle.Font = "Arial";
            plot.PeFont.Label.Font = "Arial";
            // Automatic data scaling is off, so the chart plots the already unit-converted values
            // unchanged.
            plot.PeData.AutoScaleData = false;
            plot.PeData.Precision = DataPrecision.ThreeDecimals;
            plot.PeColor.BitmapGradientMode = false;
            plot.PeColor.QuickStyle = QuickStyle.LightInset;
            plot.PeColor.Desk = System.Windows.Media.Colors.White;
            plot.PeColor.SubsetColors[0] = System.Windows.Media.Colors.Gray;
            plot.PeColor.PointBorderColor = System.Windows.Media.Color.FromArgb(100, 0, 0, 0);
            plot.PeSpecial.DpiX = 600;
            plot.PeSpecial.DpiY = 600;
            plot.PeFunction.ReinitializeResetImage();
        }

        /// <summary>
        /// Increments the application-wide display precision, then goes through the same refresh
        /// path as a unit change so the charts, inspector and caller all pick it up.
        /// </summary>
        private void AdjustPrecisionClick(object sender, RoutedEventArgs e)
        {
            UIUtilities.IncrementDecimals();
            UpdateUnitControls();
        }

        private void mUnitsCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            if (comboBox != null)
            {
                // Writes the application-wide unit style, not a setting local to this window. The
                // caller hears about it through the unitChange callback.
                Unit.UnitStyle = (string)comboBox.SelectedItem;
                UpdateUnitControls();
            }
        }

        /// <summary>
        /// Order matters: the charts are rebuilt with the new unit factors and axis titles, the
        /// inspector then shows its values in the new units, and last the caller is told so it can
        /// update its own views.
        /// </summary>
        private void UpdateUnitControls()
        {
            FilterChanged();
            mFilterInsp.Inspector?.Refresh();
            mUnitChange();
        }

        /// <summary>
        /// Returns a new list on every read, so binding consumers never share a list with the unit
        /// system.
        /// </summary>
        public List<string> UnitStyles
        {
            get
            {
                return Unit.UnitStyleNames.ToList();
            }
        }

        public string PrecisionToolTip
        {
            get
            {
                return DisplayPrecision.PrecisionTooltip;
            }
        }

        /// <summary>
        /// The private setter raises no PropertyChanged, so a change reaches the bindings only when
        /// SetItemVis raises it afterwards.
        /// </summary>
        public bool ControlsVisible
        {
            get
            {
                return mControlsVisible;
            }
            private set
            {
                mControlsVisible = value;
            }
        }

        private void OnPrintClick(object sender, RoutedEventArgs e)
        {
            PrintPreview.ShowPreview(GetPlotAreaBitmap(), true);
        }

        /// <summary>
        /// Any exception from clearing or setting the clipboard, including one from building the
        /// bitmap, is reported as a warning instead of being thrown.
        /// </summary>
        private void CopyClick(object sender, RoutedEventArgs e)
        {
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
        /// The controls are hidden and layout is updated before rendering so they are absent from
        /// the image, then restored afterwards. The window is rendered at 96 dpi from its top-left
        /// corner into a bitmap whose width is the window width minus the grid's left and right
        /// margins and whose height is the grid height minus its top margin, so anything outside
        /// that area is cut off.
        /// </summary>
        private RenderTargetBitmap GetPlotAreaBitmap()
        {
            SetItemVis(false);
            var renderTargetBitmap = new RenderTargetBitmap((int)(ActualWidth - mGrid.Margin.Right - mGrid.Margin.Left), (int)(mGrid.ActualHeight - mGrid.Margin.Top), 96.0, 96.0, System.Windows.Media.PixelFormats.Pbgra32);
            renderTargetBitmap.Render(this);
            SetItemVis(true);
            return renderTargetBitmap;
        }

        /// <summary>
        /// Raises ControlsVisible by hand because its setter does not. The axis labels change
        /// together with it, and UpdateLayout makes both take effect before the caller renders.
        /// </summary>
        private void SetItemVis(bool controlsVisible)
        {
            ControlsVisible = controlsVisible;
            OnPropertyChanged("ControlsVisible");
            SetSubtitles(controlsVisible);
            UpdateLayout();
        }

        /// <summary>
        /// When the controls are hidden for a capture, each x-axis label gets the suffix " (@
        /// &lt;location display name&gt; = &lt;location with unit&gt;)" so the image records the
        /// slice location. Restoring visibility puts the plain label back. All seven charts are
        /// relabeled, collapsed ones included.
        /// </summary>
        private void SetSubtitles(bool controlsVisible)
        {
            string xAxisLabel = XAxisTitle();
            string suffix = controlsVisible ? "" : " (@ " + PlateResultGraphFilter.Filter.DisplayName(nameof(PlateResultGraphFilter.Filter.Location)) + " = " + Unit.show(ETUnit.LENGTH_LARGE_UNIT, PlateResultGraphFilter.Filter.Location, ETUnitFormat.NICE_UNIT, -1, ETShowUnit.SHOW_UNIT) + ")";
            mPlot0.PeString.XAxisLabel = xAxisLabel + suffix;
            mPlot1.PeString.XAxisLabel = xAxisLabel + suffix;
            mPlot2.PeString.XAxisLabel = xAxisLabel + suffix;
            mPlot3.PeString.XAxisLabel = xAxisLabel + suffix;
            mPlot4.PeString.XAxisLabel = xAxisLabel + suffix;
            mPlot5.PeString.XAxisLabel = xAxisLabel + suffix;
            mPlot6.PeString.XAxisLabel = xAxisLabel + suffix;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void UpdatePlotVisibility()
        {
            mPlot0.Visibility = PlotVisibility(0);
            mPlot1.Visibility = PlotVisibility(1);
            mPlot2.Visibility = PlotVisibility(2);
            mPlot3.Visibility = PlotVisibility(3);
            mPlot4.Visibility = PlotVisibility(4);
            mPlot5.Visibility = PlotVisibility(5);
            mPlot6.Visibility = PlotVisibility(6);
        }

        /// <summary>
        /// Chart i is visible only when i is below the filter's chart count, so a count of 3 shows
        /// charts 0, 1 and 2 and collapses the rest.
        /// </summary>
        internal static Visibility PlotVisibility(int i)
        {
            if (i >= PlateResultGraphFilter.Filter.N)
            {
                return Visibility.Collapsed;
            }

            return Visibility.Visible;
        }

        /// <summary>
        /// The slice spans the boundary's full extent along the slice direction, from the corner
        /// with the smallest coordinate to the corner with the largest, at the fixed coordinate
        /// Filter.Location on the other axis. Example: rectangle corners (0,0), (10,0), (10,6),
        /// (0,6) with an X slice at Location 3 give a line from (0,3) to (10,3). The extent does
        /// not depend on where that line actually crosses the boundary.
        /// </summary>
        private ILine3D GetResultLine()
        {
            var isXSlice = PlateResultGraphFilter.Filter.XDirectionSlice();

            double SliceCoordinate(IPoint3D p)
            {
                return isXSlice ? p.X : p.Y;
            }

            IPoint3D start = mBoundary.CornerPoints.MinBy(p => SliceCoordinate(p));
            IPoint3D end = mBoundary.CornerPoints.MaxBy(p => SliceCoordinate(p));
            IPoint3D sliceStartPoint = new Point3D(isXSlice ? start.X : PlateResultGraphFilter.Filter.Location, isXSlice ? PlateResultGraphFilter.Filter.Location : start.Y);
            IPoint3D sliceEndPoint = new Point3D(isXSlice ? end.X : PlateResultGraphFilter.Filter.Location, isXSlice ? PlateResultGraphFilter.Filter.Location : end.Y);
            return new Line3D(sliceStartPoint, sliceEndPoint);
        }

        /// <summary>
        /// Any force value not listed here throws, which stops the redraw of that chart and of
        /// every later chart in FilterChanged.
        /// </summary>
        private static string PlotTitle(ref PlateResultGraphFilter.DisplayForce forceType)
        {
            switch (forceType)
            {
                case PlateResultGraphFilter.DisplayForce.MomentX:
                    return "Plate Moment Resultants, MX";
                case PlateResultGraphFilter.DisplayForce.MomentY:
                    return "Plate Moment Resultants, MY";
                case PlateResultGraphFilter.DisplayForce.MomentXY:
                    return "Plate Moment Resultants, MXY";
                case PlateResultGraphFilter.DisplayForce.ShearX:
                    return "Plate Shear Force Resultants, VX";
                case PlateResultGraphFilter.DisplayForce.ShearY:
                    return "Plate Shear Force Resultants, VY";
                case PlateResultGraphFilter.DisplayForce.Bearing:
                    return "Bearing Pressure";
                case PlateResultGraphFilter.DisplayForce.LocalZDisplacement:
                    return "Plate Displacements, dz (local)";
                default:
                    throw new ArgumentOutOfRangeException(nameof(forceType), forceType, null);
            }
        }

        /// <summary>
        /// The unit chosen for each title matches the unit factor ForceSelection returns for the
        /// same force, so axis labels and plotted numbers agree.
        /// </summary>
        private static string YAxisTitle(ref PlateResultGraphFilter.DisplayForce forceType)
        {
            switch (forceType)
            {
                case PlateResultGraphFilter.DisplayForce.MomentX:
                case PlateResultGraphFilter.DisplayForce.MomentY:
                case PlateResultGraphFilter.DisplayForce.MomentXY:
                    return "Moment, " + Unit.showUnit(ETUnit.LINEAR_MOMENT_UNIT);
                case PlateResultGraphFilter.DisplayForce.ShearX:
                case PlateResultGraphFilter.DisplayForce.ShearY:
                    return "Shear, " + Unit.showUnit(ETUnit.LINEAR_FORCE_UNIT);
                case PlateResultGraphFilter.DisplayForce.Bearing:
                    return "Bearing, " + Unit.showUnit(ETUnit.PRESSURE_UNIT);
                case PlateResultGraphFilter.DisplayForce.LocalZDisplacement:
                    return "Displacement, " + Unit.showUnit(ETUnit.LENGTH_SMALL_UNIT);
                default:
                    throw new ArgumentOutOfRangeException(nameof(forceType), forceType, null);
            }
        }

        /// <summary>
        /// Maps each displayed force to the result enum used to read it and the factor that
        /// converts it to display units. Bearing has no enum and returns null, which GetPlotData
        /// handles as its own case.
        /// </summary>
        private static (Enum EnumSelection, double Factor) ForceSelection(ref PlateResultGraphFilter.DisplayForce force)
        {
            switch (force)
            {
                case PlateResultGraphFilter.DisplayForce.MomentX:
                    return (PlateGlobalForce.MomentX, Unit.unitFactor(ETUnit.LINEAR_MOMENT_UNIT));
                case PlateResultGraphFilter.DisplayForce.MomentY:
                    return (PlateGlobalForce.MomentY, Unit.unitFactor(ETUnit.LINEAR_MOMENT_UNIT));
                case PlateResultGraphFilter.DisplayForce.MomentXY:
                    return (PlateGlobalForce.MomentXY, Unit.unitFactor(ETUnit.LINEAR_MOMENT_UNIT));
                case PlateResultGraphFilter.DisplayForce.ShearX:
                    return (PlateGlobalForce.ShearX, Unit.unitFactor(ETUnit.LINEAR_FORCE_UNIT));
                case PlateResultGraphFilter.DisplayForce.ShearY:
                    return (PlateGlobalForce.ShearY, Unit.unitFactor(ETUnit.LINEAR_FORCE_UNIT));
                case PlateResultGraphFilter.DisplayForce.Bearing:
                    return (null, Unit.unitFactor(ETUnit.PRESSURE_UNIT));
                case PlateResultGraphFilter.DisplayForce.LocalZDisplacement:
                    return (PlateDisplacement.LocalZ, Unit.unitFactor(ETUnit.LENGTH_SMALL_UNIT));
                default:
                    throw new ArgumentOutOfRangeException(nameof(force), force, null);
            }
        }
    }
}
