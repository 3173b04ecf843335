/*
 * Plot table for the St. Venant tau XZ result. Apart from its title and a fresh-instance clone, it
 * relies entirely on the base plot table.
 */
using IXRARIX.Data.Report;

namespace IXRARIX.ShapeBuilder.Data.Reporting
{
    public class StVenantTauXZPlot : BaseStressPlotTable
    {
        public const string TitleString = "St. Venant Tau XZ";

        public StVenantTauXZPlot()
            : base(TitleString, ResultDisplay.StVenantTauXZ)
        { }

        public override ReportTable CloneDefault()
        {
            return new StVenantTauXZPlot();
        }
    }
}
