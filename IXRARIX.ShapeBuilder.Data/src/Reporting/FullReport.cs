/*
 * Builds the longest report: the basic report's grouped property and result tables, then a
 * full-width copy of the model sketch and of each supported stress plot, added in the order
 * listed. Each plot object only decides availability and supplies a bitmap. A new GraphicTable
 * holding that bitmap is what joins the report.
 */
using System;
using System.Windows.Media.Imaging;

using IXRARIX.Core.Interfaces;
using IXRARIX.Data.Report;
using IXRARIX.ShapeBuilder.Data.Model;

namespace IXRARIX.ShapeBuilder.Data.Reporting
{
    public class FullReport : BasicReport
    {
        /// <summary>
        /// Calls the one-argument BasicReport constructor, so the half- or two-thirds-width Sketch
        /// View table is not added; the model plot below takes its place.
        /// </summary>
        public FullReport(IReadOnlyProject project)
            : base(project)
        {
            var plot = new ModelPlotTable();
            // The model plot keeps its own title and grouping id 0, while the stress plots use id
            // 5.
            Add(project, plot, plot.Title, () => plot.Source, 0);

            Add(project, new WarpingFunctionPlot());
            Add(project, new StVenantTauXZPlot());
            Add(project, new StVenantTauYZPlot());
            Add(project, new FlexuralNormalStressPlot());
            Add(project, new FlexuralShearStressXZPlot());
            Add(project, new FlexuralShearStressYZPlot());
            Add(project, new TotalCombinedShearStressXZPlot());
            Add(project, new TotalCombinedShearStressYZPlot());
            Add(project, new ResultantShearStressPlot());
        }

        /// <summary>
        /// Stress plots get their title with " Plot" appended, so a title X becomes "X Plot".
        /// </summary>
        private void Add(IReadOnlyProject proj, BaseStressPlotTable plot)
        { Add(proj, plot, plot.Title + " Plot", () => plot.Source, 5);}

        private void Add(IReadOnlyProject proj, GraphicTable plot, string title, Func<BitmapSource> source, int id)
        {
            // Plots unavailable for the project, or whose source is null, are skipped quietly.
            if (!plot.IsAvailableForProject(proj))
                return;

            BitmapSource src = source();
            if (src == null)
                return;

            var table = new GraphicTable(title, src, TableWidthType.Full)
            {
                GroupingID = id,
                WidthType = TableWidthType.Full
            };
            
            AddTable(table);
        }
    }
}
