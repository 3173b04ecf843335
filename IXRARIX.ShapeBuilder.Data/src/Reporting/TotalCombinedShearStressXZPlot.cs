/*
 * Plot table for the total combined XZ shear stress result, shown under a shorter title. It
 * supplies only that title and a fresh-instance clone.
 */
using IXRARIX.Data.Report;

namespace IXRARIX.ShapeBuilder.Data.Reporting
{
    public class TotalCombinedShearStressXZPlot : BaseStressPlotTable
    {
        public const string TitleString = "Combined Shear Stress XZ";

        public TotalCombinedShearStressXZPlot()
            : base(TitleString, ResultDisplay.TotalCombinedShearStressXZ)
        { }

        public override ReportTable CloneDefault()
        {
            return new TotalCombinedShearStressXZPlot();
        }
    }
}
