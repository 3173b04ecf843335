using IXRARIX.ShapeBuilder.Data.Reporting;
using IXRARIX.ShapeBuilder.Management;

namespace IXRARIX.ShapeBuilder
{
    /// <summary>
    /// The analysis results of the open project as text, without building a report page.
    /// </summary>
    public static class QuickReport
    {
        /// <summary>
        /// The result tables of the open project, one tab-separated line per row.
        /// </summary>
        public static string TextResults => SB.Controller.IsProjectOpen
            ? new TextReport(SB.Controller.Project).AsDelimitedText('\t')
            : "No project is open.";
    }
}
