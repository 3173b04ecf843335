/*
 * Plot table for the total combined YZ shear stress result, shown under a shorter title. It
 * supplies only that title and a fresh-instance clone.
 */
using IXRARIX.Data.Report;

namespace IXRARIX.ShapeBuilder.Data.Reporting
{
    public class TotalCombinedShearStressYZPlot : BaseStressPlotTable
    {
        public const string TitleString = "Combined Shear Stress YZ";

        public TotalCombinedShearStressYZPlot()
            : base(TitleString, ResultDisplay.TotalCombinedShearStressYZ)
        { }

        public override ReportTable CloneDefault()
        {
            return new TotalCombinedShearStressYZPlot();
        }
    }
}
