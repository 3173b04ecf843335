/*
 * Shows analysis results. A plate result layer, a meshed plate layer and shear flow lines sit
 * under this layer, and the caller supplies a color contour bar that provides the range and
 * gradient for the plate contour. Update refreshes the mesh and the lines and clears the plate
 * contour. Only in the results view does it redraw the contour and set the bar's limits from the
 * mesh result's minimum and maximum. Any change to the bar's gradient redraws the contour while
 * the selected result type is a stress result.
 */
using System.ComponentModel;
using System.Windows.Media.Media3D;
using IXRARIX.Core.Units;
using IXRARIX.ShapeBuilder.Data;
using IXRARIX.ShapeBuilder.Management;
using IXRARIX.UI.Controls;
using IXRARIX.UI.Graphics;

namespace IXRARIX.ShapeBuilder.Graphics
{
    public class ResultLayers : GraphicObjectLayer
    {
        public ColorContourBar mPlateColorBar;

        private readonly PlateResultLayer mPlateResultLayer;

        private readonly MeshedPlateVisuals mMesh;
        private readonly ShearFlowVisuals mLines;

        public ResultLayers(ColorContourBar colorBar)
        {
            mPlateColorBar = colorBar;
            mPlateResultLayer = new PlateResultLayer();
            mMesh = new MeshedPlateVisuals();
            mLines = new ShearFlowVisuals();
            Children.Add(mPlateResultLayer);
            Children.Add(mMesh);
            Children.Add(mLines);
            mPlateColorBar.LinearGradientBrushChanged += PlateRangeSliderChanged;
        }
        
        public void Update()
        {
            mMesh.Refresh();
            mLines.Refresh();

            // The contour is cleared in every view, so outside the results view none remains and
            // Bounds returns null.
            mPlateResultLayer.Content = null;

            if (BaseGraphics.ActiveViewType == GraphicMode.Results)
            {
                // Draw uses the bar's range as it stands before UpdatePlateDiagrams sets new
                // limits from the mesh result.
                Draw();
                UpdatePlateDiagrams();
            }

        }

        protected override void visiblePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        private void UpdatePlateLegends()
        {
            mPlateColorBar.Visibility = NeedsHorizontalContourBar ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
        }

        private void Draw()
        {
            mPlateResultLayer.Content =
                ResultVisual.Draw(
                    mPlateColorBar.RangeStart,
                    mPlateColorBar.RangeEnd,
                    mPlateColorBar.CurrentGradientBrush());
        }

        /// <summary>
        /// True only in the results view with a stress result type; it decides bar visibility and
        /// whether limits are computed.
        /// </summary>
        public bool NeedsHorizontalContourBar
        {
            get { return BaseGraphics.ActiveViewType == GraphicMode.Results && SBFilter.Filter.ResultType.IsStressResult(); }
        }



        public void UpdatePlateDiagrams()
        {
            UpdatePlateLegends();

            if (!NeedsHorizontalContourBar)
            {
                return;
            }

            string text = SBFilter.Filter.ResultType.Name();
            mPlateColorBar.SetColorBandSteps(0);

            var meshResult = SB.Controller.Project.MeshResults(SBFilter.Filter.ResultType);
            // Without a mesh result the bar keeps the visibility set by UpdatePlateLegends and its
            // previous limits.
            if (meshResult == null)
            {
                return;
            }

            double upper = meshResult.Max;
            double lower = meshResult.Min;
            ETUnit unit = SBFilter.Filter.ResultType.Dimension();
            
            // Min 2 and max 5 give 3, so the limits are set; equal min and max give 0 and still
            // pass. Max below min, or a NaN limit (any comparison with NaN is false), hides the
            // bar.
            if (upper - lower >= 0)
            {
                mPlateColorBar.SetData(lower, upper, text, unit, System.Windows.Media.Colors.Red);
            }
            else
            {
                mPlateColorBar.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        private void PlateRangeSliderChanged(object sender, LinearGradientBrushChangedEventArgs e)
        {
            if (SBFilter.Filter.ResultType.IsStressResult())
            {
                Draw();
            }
        }

        /// <summary>
        /// Null when no plate contour is currently drawn.
        /// </summary>
        public Rect3D? Bounds() =>
            mPlateResultLayer.Content?.Bounds;
    }
}
