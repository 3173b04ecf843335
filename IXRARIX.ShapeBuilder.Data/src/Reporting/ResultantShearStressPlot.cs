/*
 * Plot table bound to the resultant shear stress result. It supplies only its title and a
 * fresh-instance clone to the base plot table.
 */
using IXRARIX.Data.Report;

namespace IXRARIX.ShapeBuilder.Data.Reporting
{
    public class ResultantShearStressPlot : BaseStressPlotTable
    {
        public const string TitleString = "Resultant Shear Stress";

        public ResultantShearStressPlot()
            : base(TitleString, ResultDisplay.ResultantShearStress)
        { }

        public override ReportTable CloneDefault()
        {
            return new ResultantShearStressPlot();
        }
    }
}
