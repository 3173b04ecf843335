/*
 * Plot table bound to the flexural YZ shear stress result. It adds only its title and a
 * fresh-instance clone, and inherits the rest.
 */
using IXRARIX.Data.Report;

namespace IXRARIX.ShapeBuilder.Data.Reporting
{
    public class FlexuralShearStressYZPlot : BaseStressPlotTable
    {
        public const string TitleString = "Flexural Shear Stress YZ";

        public FlexuralShearStressYZPlot()
            : base(TitleString, ResultDisplay.FlexuralShearStressYZ)
        { }

        public override ReportTable CloneDefault()
        {
            return new FlexuralShearStressYZPlot();
        }
    }
}
