/*
 * Plot table for the St. Venant tau YZ result. Apart from its title and a fresh-instance clone, it
 * relies entirely on the base plot table.
 */
using IXRARIX.Data.Report;

namespace IXRARIX.ShapeBuilder.Data.Reporting
{
    public class StVenantTauYZPlot : BaseStressPlotTable
    {
        public const string TitleString = "St. Venant Tau YZ";

        public StVenantTauYZPlot()
            : base(TitleString, ResultDisplay.StVenantTauYZ)
        { }

        public override ReportTable CloneDefault()
        {
            return new StVenantTauYZPlot();
        }
    }
}
