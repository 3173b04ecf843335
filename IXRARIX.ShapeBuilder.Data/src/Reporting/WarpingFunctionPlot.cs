/*
 * Plot table for the warping function result. Unlike the stress plot that checks loads, it is
 * offered whenever the project has mesh results, whatever the load.
 */
using IXRARIX.Core.Interfaces;
using IXRARIX.Data.Report;
using IXRARIX.ShapeBuilder.Data.Model;

namespace IXRARIX.ShapeBuilder.Data.Reporting
{
    public class WarpingFunctionPlot : BaseStressPlotTable
    {
        public const string TitleString = "Warping Function";

        public WarpingFunctionPlot()
            : base(TitleString, ResultDisplay.WarpingFunction)
        { }

        public override ReportTable CloneDefault()
        {
            return new WarpingFunctionPlot();
        }

        public override bool IsAvailableForProject(IReadOnlyProject project)
        { return project.MeshResults != null; }
    }
}
