/*
 * Stress plot table for flexural normal stress. It is offered only when the project has normal
 * stresses and a load that is non-null and nonzero.
 */
using IXRARIX.Core.Interfaces;
using IXRARIX.Data.Report;
using IXRARIX.ShapeBuilder.Data.Model;

namespace IXRARIX.ShapeBuilder.Data.Reporting
{
    public class FlexuralNormalStressPlot : BaseStressPlotTable
    {
        public const string TitleString = "Flexural Normal Stress";

        public FlexuralNormalStressPlot()
            : base(TitleString, ResultDisplay.FlexuralNormalStress){}

        public override ReportTable CloneDefault()
        {
            return new FlexuralNormalStressPlot();
        }

        public override bool IsAvailableForProject(IReadOnlyProject project)
        {
            // Because && short-circuits, NotZero is called only after Load has been checked for
            // null.
            return project.NormalStresses != null &&
                   project.Load != null &&
                   project.Load.NotZero();
        }
    }
}
