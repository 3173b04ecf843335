/*
 * Plot table bound to the flexural XZ shear stress result. It adds only its title and a
 * fresh-instance clone, and inherits the rest.
 */
using IXRARIX.Data.Report;

namespace IXRARIX.ShapeBuilder.Data.Reporting
{
    public class FlexuralShearStressXZPlot : BaseStressPlotTable
    {
        public const string TitleString = "Flexural Shear Stress XZ";

        public FlexuralShearStressXZPlot()
            : base(TitleString, ResultDisplay.FlexuralShearStressXZ)
        { }

        public override ReportTable CloneDefault()
        {
            return new FlexuralShearStressXZPlot();
        }
    }
}
