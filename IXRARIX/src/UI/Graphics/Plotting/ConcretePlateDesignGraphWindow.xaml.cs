/*
 * Draws up to two graphs of concrete plate design results, sampled along a straight slice across a
 * plate boundary. Display opens the window modally. The constructor copies the caller's flags into
 * the shared ConcretePlateDesignGraphFilter.Filter and wires an inspector so that every filter
 * edit runs FilterChanged. FilterChanged builds the slice line from the boundary's extreme corners
 * and the filter's location, samples it through a caller-supplied lookup, and refills each visible
 * ProEssentials graph. Unit and precision changes rebuild the plots and then call the caller's
 * callback, while print and copy render the window to a bitmap with the controls briefly hidden.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Licensing;
using IXRARIX.Core.Units;
using IXRARIX.Core.Units.Support;
using IXRARIX.Core.Utility;
using IXRARIX.UI.Inspector;
using IXRARIX.UI.Utilities;
using IXRARIX.UI.Utilities.Printers;
using Gigasoft.ProEssentials;
using Gigasoft.ProEssentials.Enums;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

// ReSharper disable JoinDeclarationAndInitializer
// ReSharper disable IdentifierTypo
// ReSharper disable UnusedMember.Global
// ReSharper disable CyclomaticComplexity

namespace IXRARIX.UI.Graphics.Plotting
{
    public partial class ConcretePlateDesignGraphWindow : INotifyPropertyChanged
    {
        /// <summary>
        /// Called last in UpdateUnitControls, after the plots and inspector are rebuilt, so the
        /// caller can redisplay its own values in the new units.
        /// </summary>
        private readonly Action      mUnitChange;
        private readonly IPolygon3D  mBoundary;
        private readonly bool        mUseMetric;
        /// <summary>
        /// Maps a point on the slice to its design result; a null return means no result at that
        /// point, and the sample is then plotted as zero.
        /// </summary>
        private readonly Func<IPoint3D, LocationResult> mPlateDesignResults;

        public string FilePath    { get; }
        public string Engineer    { get; } = LicenseeInformation.Engineer;
        public string ResultCase  { get; } = "All Design Cases";

        /// <summary>
        /// Builds the window and shows it with ShowDialog, so this call returns only after the user
        /// closes it.
        /// </summary>
        public static void Display(string        filePath,
                                   IPolygon3D    boundary,
                                   bool          wantXReinf,
                                   bool          wantTopReinf,
                                   bool          displayReinforcementLayer,
                                   bool          useMetric,
                                   Func<IPoint3D, LocationResult> plateResult,
                                   Action        unitChange)
        {
            new ConcretePlateDesignGraphWindow(
                filePath, boundary, wantXReinf, wantTopReinf, displayReinforcementLayer, useMetric, plateResult, unitChange)
               .ShowDialog();
        }

        /// <summary>
        /// The filter is written before the inspector is created, so the inspector first shows the
        /// caller's choices, and the closing FilterChanged call fills the plots for the first time.
        /// </summary>
        private ConcretePlateDesignGraphWindow(string       filePath,
                                               IPolygon3D   boundary,
                                               bool         wantXReinf,
                                               bool         wantTopReinf,
                                               bool         displayReinforcementLayer,
                                               bool         useMetric,
                                               Func<IPoint3D, LocationResult> plateDesignResults,
                                               Action       unitChange)
        {
            Owner               = Application.Current.MainWindow;
            // Shortens the path to 50 characters so it fits the window's header binding.
            FilePath            = StringHelpers.ShortenPathname(filePath, 50);
            ControlsVisible     = true;
            mUnitChange         = unitChange;
            mBoundary           = boundary;
            mUseMetric          = useMetric;
            mPlateDesignResults = plateDesignResults;
            mPlot0               = new PesgoWpf();
            mPlot1               = new PesgoWpf();
            // The filter holds these choices as display strings, so the flags become "X"/"Y" and
            // "Top"/"Bottom".
            ConcretePlateDesignGraphFilter.Filter.IsXDirectionReinforcementDropdown = wantXReinf ? "X" : "Y";
            ConcretePlateDesignGraphFilter.Filter.ReinforcementLayer                = wantTopReinf ? "Top" : "Bottom";
            ConcretePlateDesignGraphFilter.Filter.DisplayReinforcementLayer         = displayReinforcementLayer;

            InitializeComponent();

            // XAML bindings such as FilePath, Engineer, UnitStyles and ControlsVisible resolve
            // against this window.
            DataContext             = this;
            mUnitsCombo.SelectedItem = Unit.UnitStyle;
            // The inspector calls FilterChanged after each edit, which is what keeps the graphs in
            // step with the filter.
            mFilterInsp.Inspector   = new NotifyInspector(ConcretePlateDesignGraphFilter.Filter, FilterChanged);
            FilterChanged();
        }

        #region Data

        /// <summary>
        /// Visibility is set first, and the slice line is computed once and shared, so both plots
        /// sample exactly the same points.
        /// </summary>
        private void FilterChanged()
        {
            SetPlotVisibilities();
            ILine3D resultLine = GetResultLine();
            SetupPlot(mPlot0, 0, resultLine);
            SetupPlot(mPlot1, 1, resultLine);
        }

        private void SetupPlot(PesgoWpf plot, int i, ILine3D resultLine)
        {
            // Filter.N is how many plot types are chosen; a plot past that count keeps its old
            // contents but has already been collapsed by SetPlotVisibilities.
            if (i >= ConcretePlateDesignGraphFilter.Filter.N)
            {
                return;
            }

            // Plot i shows the i-th entry of PlotTypes.Values in its enumeration order, so the
            // first entry goes to mPlot0.
            var designType    = ConcretePlateDesignGraphFilter.Filter.PlotTypes.Values.ElementAt(i);
            string plotTitle  = GetPlotTitle(designType);
            string xAxisTitle = XAxisTitle();
            string yAxisTitle = GetYAxisTitle(designType);
            PlotData plotData = GetPlotData(designType, resultLine);
            SetupPlot(plot, plotTitle, xAxisTitle, yAxisTitle, plotData.Data, plotData.XStart, plotData.XLength);
        }

        private string XAxisTitle()
        {
            // The axis label follows the slice direction, matching the coordinate GetResultLine
            // varies along the line.
            return ConcretePlateDesignGraphFilter.Filter.XDirectionSlice()
                 ? $"X Coordinate, {Unit.showUnit(ETUnit.LENGTH_LARGE_UNIT)}"
                 : $"Y Coordinate, {Unit.showUnit(ETUnit.LENGTH_LARGE_UNIT)}";
        }

        private PlotData GetPlotData(ConcretePlateDesignGraphFilter.DesignResult designType, ILine3D resultLine)
        {
            // 501 samples at ratios i/500, so the steps are 0.002 of the line apart; i = 250 is
            // the midpoint and i = 500 the end point.
            var data = new double[501];
            double multiplier = GetMultiplier(designType);

            for (int i = 0; i <= 500; i++)
            {
                // Starts each sample at zero, so points where the lookup returns null plot as zero
                // rather than as a gap.
                data[i] = 0;

                var point           = resultLine.PointAtRatio(i / 500.0);
                LocationResult plateResult = mPlateDesignResults(point);

                if (plateResult != null)
                {
                    switch (designType)
                    {
                        case ConcretePlateDesignGraphFilter.DesignResult.AsRequired: data[i] = plateResult.AsRequired * multiplier; break;
                        case ConcretePlateDesignGraphFilter.DesignResult.ShearUnity: data[i] = plateResult.ShearUnity * multiplier;  break;
                        // Only the two listed design types are handled here; any other value
                        // throws, and a new type also needs cases in GetYAxisTitle and
                        // GetMultiplier.
                        default                                                    : 
                            throw new ArgumentOutOfRangeException(nameof(designType), designType, null);
                    }
                }
            }

            return new PlotData(resultLine, data);
        }

        /// <summary>
        /// Immutable pair of results at one location, returned by the lookup delegate passed to
        /// Display.
        /// </summary>
        public class LocationResult
        {
            public double AsRequired { get; }
            public double ShearUnity { get; }

            public LocationResult(double asRequired, double shearUnity)
            {
                AsRequired = asRequired;
                ShearUnity = shearUnity;
            }
        }

        /// <summary>
        /// Holds the samples together with the horizontal start and span, both already in large
        /// length display units.
        /// </summary>
        private class PlotData
        {
            public double                  XStart { get; }
            public double                  XLength { get; }
            public IReadOnlyList< double > Data { get; }

            public PlotData(ILine3D resultLine, IReadOnlyList<double> data)
            {
                XStart  = GetXStart(resultLine);
                XLength = GetXLength(resultLine);
                Data    = data;
            }

            private static double GetXStart(ILine3D resultLine)
            {
                // If the ends differ in Y, the line runs along Y and its start Y becomes the axis
                // origin; otherwise start X is used. For example, a Y slice from (3, 0) to (3, 8)
                // gives XStart = 0 times the unit factor.
                return !DoubleUtility.Equals(resultLine.StartPoint.Y, resultLine.EndPoint.Y)
                     ? resultLine.StartPoint.Y * Unit.unitFactor(ETUnit.LENGTH_LARGE_UNIT)
                     : resultLine.StartPoint.X * Unit.unitFactor(ETUnit.LENGTH_LARGE_UNIT);
            }

            private static double GetXLength(ILine3D resultLine)
            {
                // Scaled by the same factor as XStart, so the axis ends at XStart + XLength in
                // display units.
                return resultLine.Length * Unit.unitFactor(ETUnit.LENGTH_LARGE_UNIT);
            }
        }

        #endregion

        /// <summary>
        /// Reformats the plot from scratch on every call, then loads a single subset with one point
        /// per sample.
        /// </summary>
        private static void SetupPlot(PesgoWpf plot, string plotTitle,             string xAxisTitle,
                                      string       yAxisTitle, IReadOnlyList<double> yDataPoints,
                                      double       xStart,     double              xLength)
        {
            FormatPlot(plot);

            plot.PeString.MainTitle             = plotTitle;
            plot.PeString.SubTitle              = "";
            plot.PeString.YAxisLabel            = yAxisTitle;
            plot.PeString.XAxisLabel            = xAxisTitle;
            plot.PeData.Subsets                 = 1;
            plot.PeData.Points                  = yDataPoints.Count;
            plot.PeData.NullDataValue           = -99999;
            plot.PeData.NullDataValueX          = -99999;

            for (int i = 0; i < yDataPoints.Count; i++)
            {
                // Samples are spaced evenly: x = xStart + xLength · i/(n − 1). With n = 501,
                // xStart = 0 and xLength = 10, i = 50 gives 1.0 and i = 500 gives 10.
                plot.PeData.X[0, i] = (float)(xStart + xLength * (i / (double)(yDataPoints.Count - 1)));
                plot.PeData.Y[0, i] = (float)yDataPoints[i];
            }

            // Runs after the data is written, so the image is rebuilt from the new points;
            // Invalidate and UpdateLayout then make WPF redraw the control.
            plot.PeFunction.ReinitializeResetImage();
            plot.Invalidate();
            plot.UpdateLayout();
        }

        /// <summary>
        /// Starts with Reset and Reinitialize, so a plot reused after a filter change keeps none of
        /// its previous settings or data before the fixed style below is applied.
        /// </summary>
        private static void FormatPlot(PesgoWpf plot)
        {
            plot.PeFunction.Reset();
            plot.PeFunction.Reinitialize();

            plot.PeConfigure.AntiAliasGraphics    = true;
            plot.PeConfigure.AntiAliasText        = true;
            plot.PeConfigure.BorderTypes          = TABorder.SingleLine;
            plot.PeConfigure.ImageAdjustTop       = 100;
            plot.PeConfigure.ImageAdjustBottom    = 100;
            plot.PeConfigure.ImageAdjustLeft      = 100;
            plot.PeConfigure.ImageAdjustRight     = 100;
            plot.PeConfigure.PrepareImages        = true;
            plot.PeConfigure.RenderEngine         = RenderEngine.Direct2D;
            plot.PeConfigure.TextShadows          = TextShadows.ShadowedText;

            // The curve is drawn as a spline through the 501 samples rather than as straight
            // segments.
            plot.PePlot.Method                    = SGraphPlottingMethod.Spline;
            plot.PePlot.Show3dShadows             = false;
            plot.PePlot.DataShadows               = DataShadows.None;
            plot.PePlot.Option.LineSymbolThickness = 3;
            plot.PePlot.Option.NullDataGaps       = true;
            plot.PePlot.Option.LineGapThreshold   = 0;
            plot.PePlot.Option.GradientBars       = 8;
            plot.PePlot.Option.LineShadows        = true;

            plot.PeGrid.LineControl               = GridLineControl.Both;
            plot.PeGrid.Style                     = GridStyle.Thin;
            plot.PeGrid.InFront                   = true;

            plot.PeUserInterface.Dialog.AllowSvgExport          = true;
            plot.PeUserInterface.Allow.FocalRect                = false;
            plot.PeUserInterface.Allow.Zooming                  = AllowZooming.HorzAndVert;
            plot.PeUserInterface.Allow.ZoomStyle                = ZoomStyle.FramedRect;
            plot.PeUserInterface.Scrollbar.MouseDraggingX       = true;
            plot.PeUserInterface.Scrollbar.MouseDraggingY       = true;
            plot.PeUserInterface.HotSpot.Data                   = true;
            plot.PeUserInterface.Scrollbar.ScrollingHorzZoom    = true;
            plot.PeUserInterface.Dialog.ExportSizeDef           = ExportSizeDef.NoSizeOrPixel;
            plot.PeUserInterface.Dialog.ExportTypeDef           = ExportTypeDef.Jpeg;
            // The export dialog defaults to a 1280 × 768 JPEG copied to the clipboard at 300 dpi.
            plot.PeUserInterface.Dialog.ExportDestDef           = ExportDestDef.Clipboard;
            plot.PeUserInterface.Dialog.ExportUnitXDef          = "1280";
            plot.PeUserInterface.Dialog.ExportUnitYDef          = "768";
            plot.PeUserInterface.Dialog.ExportImageDpi          = 300;

            plot.PeFont.FontSize                                = FontSize.Large;
            plot.PeFont.MainTitle.Font                          = "Arial";
            plot.PeFont.SubTitle.Font                           = "Arial";
            plot.PeFont.Label.Font                              = "Arial";
            plot.PeData.AutoScaleData                           = false;
            plot.PeData.Precision                               = DataPrecision.ThreeDecimals;
            plot.PeColor.BitmapGradientMode                     = false;
            plot.PeColor.QuickStyle                             = QuickStyle.LightInset;
            plot.PeColor.Desk                                   = Colors.White;
            plot.PeColor.SubsetColors[0]                        = Colors.Gray;
            plot.PeColor.PointBorderColor                       = Color.FromArgb(100, 0, 0, 0);

            plot.PeSpecial.DpiX                                 = 600;
            plot.PeSpecial.DpiY                                 = 600;

            plot.PeFunction.ReinitializeResetImage();
        }

        #region UI Handling

        /// <summary>
        /// Raises the shared display precision, then goes through the same rebuild path as a unit
        /// change.
        /// </summary>
        private void AdjustPrecisionClick(object sender, RoutedEventArgs e)
        {
            UIUtilities.IncrementDecimals();
            UpdateUnitControls();
        }

        private void mUnitsCombo_SelectionChanged(object          sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (sender is System.Windows.Controls.ComboBox combo)
            {
                // The combo items are the unit style names from UnitStyles, so the cast to string
                // matches what the list holds.
                Unit.UnitStyle = (string)combo.SelectedItem;
                UpdateUnitControls();
            }
        }

        /// <summary>
        /// Order matters: the plots are rebuilt in the new units, the inspector refreshes its shown
        /// values, and only then is the caller told.
        /// </summary>
        private void UpdateUnitControls()
        {
            FilterChanged();
            // The null check matters if this runs inside the constructor, where the unit selection
            // is set before the inspector is assigned.
            mFilterInsp.Inspector?.Refresh();
            mUnitChange();
        }

        /// <summary>
        /// Builds a new list on each read; it feeds the units combo through the binding.
        /// </summary>
        public List<string> UnitStyles => Unit.UnitStyleNames.ToList();

        public string PrecisionToolTip => DisplayPrecision.PrecisionTooltip;

        /// <summary>
        /// Bound by the XAML to hide controls during capture; changed only through SetItemVis,
        /// which raises PropertyChanged for it.
        /// </summary>
        public bool ControlsVisible { get; private set; }

        private void OnPrintClick(object sender, RoutedEventArgs e)
        {
            PrintPreview.ShowPreview(GetPlotAreaBitmap(), wantScale: true);
        }

        private void CopyClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Clipboard.Clear();
                Clipboard.SetImage(GetPlotAreaBitmap());
                MessageBoxLink.ShowInfo.Invoke("The plots have been copied to the clipboard.", Product.Information.Name);
            }
            catch
            {
                MessageBoxLink.ShowWarning.Invoke("Unable to access the clipboard.", Product.Information.Name);
            }
        }

        /// <summary>
        /// The bitmap width is the window width minus the grid's left and right margins, and the
        /// height is the grid height minus its top margin. At 96 dpi, one pixel matches one
        /// device-independent unit.
        /// </summary>
        private RenderTargetBitmap GetPlotAreaBitmap()
        {
            // Hiding the controls also adds the slice location to the first plot's x-axis label,
            // so the captured image still records where the slice was taken.
            SetItemVis(false);

            var renderBitmap = new RenderTargetBitmap((int)(ActualWidth - mGrid.Margin.Right - mGrid.Margin.Left),
                                                      (int)(mGrid.ActualHeight - mGrid.Margin.Top),
                                                      96,
                                                      96,
                                                      PixelFormats.Pbgra32);

            renderBitmap.Render(this);

            // Restores the controls and the plain axis label once rendering is done.
            SetItemVis(true);

            return renderBitmap;
        }

        private void SetItemVis(bool controlsVisible)
        {
            ControlsVisible = controlsVisible;
            OnPropertyChanged("ControlsVisible");
            SetSubtitles(controlsVisible);
            // Forces a layout pass so the hidden controls and new label take effect before Render
            // captures the window.
            UpdateLayout();
        }

        private void SetSubtitles(bool controlsVisible)
        {
            // Empty while the controls are shown; otherwise it appends the filter's display name
            // for Location and the location formatted in large length units with its unit.
            string xAxisAddon = controlsVisible ? "" : $" (@ {ConcretePlateDesignGraphFilter.Filter.DisplayName("Location")} = {Unit.show(ETUnit.LENGTH_LARGE_UNIT, ConcretePlateDesignGraphFilter.Filter.Location, ETUnitFormat.NICE_UNIT, -1, ETShowUnit.SHOW_UNIT)})";
            string xAxisTitle = XAxisTitle();

            // Only mPlot0's label is changed; the second plot keeps the title given in SetupPlot.
            mPlot0.PeString.XAxisLabel = $"{xAxisTitle}{xAxisAddon}";
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        /// <summary>
        /// Collapsed plots take no layout space, so a single chosen type fills the plot area.
        /// </summary>
        private void SetPlotVisibilities()
        {
            mPlot0.Visibility = PlotVisibility(0);
            mPlot1.Visibility = PlotVisibility(1);
        }

        private static Visibility PlotVisibility(int i) => i < ConcretePlateDesignGraphFilter.Filter.N
                                                         ? Visibility.Visible
                                                         : Visibility.Collapsed;

        /// <summary>
        /// The corners with the smallest and largest coordinate along the slice give the span, and
        /// the other coordinate is fixed at the filter's Location. For example, an X slice over
        /// corners (0,0), (10,0), (10,6) and (0,6) with Location 2 gives the line (0,2)–(10,2).
        /// </summary>
        private ILine3D GetResultLine()
        {
            bool   isXSlice = ConcretePlateDesignGraphFilter.Filter.XDirectionSlice();
            IPoint3D start  = mBoundary.CornerPoints.MinBy(p => isXSlice ? p.X : p.Y);
            IPoint3D end    = mBoundary.CornerPoints.MaxBy(p => isXSlice ? p.X : p.Y);

            var startPoint  = new Point3D(isXSlice ? start.X : ConcretePlateDesignGraphFilter.Filter.Location,
                                          isXSlice ? ConcretePlateDesignGraphFilter.Filter.Location : start.Y);

            var endPoint    = new Point3D(isXSlice ? end.X : ConcretePlateDesignGraphFilter.Filter.Location,
                                          isXSlice ? ConcretePlateDesignGraphFilter.Filter.Location : end.Y);

            return new Line3D(startPoint, endPoint);
        }

        private string GetPlotTitle(ConcretePlateDesignGraphFilter.DesignResult designType)
        {
            return (designType).GetNiceName();
        }

        private string GetYAxisTitle(ConcretePlateDesignGraphFilter.DesignResult designType)
        {
            switch (designType)
            {
                case ConcretePlateDesignGraphFilter.DesignResult.AsRequired:
                {
                    // The "per meter" or "per foot" wording follows mUseMetric, matching the
                    // length GetMultiplier scales to.
                    string units = (mUseMetric ? "meter" : "ft");
                    return $"Steel Required/{units} [{Unit.showUnit(ETUnit.AREA_SMALL_UNIT)}]";
                }
                case ConcretePlateDesignGraphFilter.DesignResult.ShearUnity: 
                    return "Unity";
                default   :
                    return designType.GetNiceName();
            }
        }

        // NOTE: 12 is for areas per foot normally appear on yAxis
        private double GetMultiplier(ConcretePlateDesignGraphFilter.DesignResult designType) {
            // Steel area is scaled to area per foot, or per meter when mUseMetric is set. The area
            // unit factor is the square of the small length factor, multiplied by 12 or by the
            // inch length of 1000 mm. For example, with a small length factor of 1, a value of
            // 0.05 becomes 0.05 × 12 = 0.6. Shear unity is a ratio and is left unscaled.
            switch (designType)
            {
                case ConcretePlateDesignGraphFilter.DesignResult.AsRequired:
                    double metricFactor      = mUseMetric ? MetricUtility.ToInches(1000) : 12; //12 inches per foot / 1000mm per meter
                    double areasPerFootOrMeter = Math.Pow(Unit.unitFactor(ETUnit.LENGTH_SMALL_UNIT), 2) * metricFactor;
                    return areasPerFootOrMeter;
                case ConcretePlateDesignGraphFilter.DesignResult.ShearUnity:
                default     :
                    return 1.0;
            }
        }
    }
}
