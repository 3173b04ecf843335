/*
 * Builds a four-column table of lowest stress values: a normal stress minimum row when normal
 * stresses exist, followed by one row per result in the first subcategory of the mesh results
 * report whose heading contains "Minimum". Availability needs either source, and key info also
 * needs a nonzero load. Generation takes its answer from availability alone, so the table counts
 * as generated whatever number of rows ends up written.
 */
using System;
using System.Linq;

using IXRARIX.Core.Geometry;
using IXRARIX.Core.Utility.Reporting;
using IXRARIX.Core.Units;

using IXRARIX.Data.Report;

using IXRARIX.Core.Interfaces;

using IXRARIX.ShapeBuilder.Data.Model;

namespace IXRARIX.ShapeBuilder.Data.Reporting
{
    internal class MinimumResultsTable : BaseReportTable
    {
        #region Fields

        /// <summary>
        /// BasicReport lists this constant in its fourth table group, next to the maximum results
        /// title, so its title match refers to this value.
        /// </summary>
        public const string TitleString = "Minimum Results";

        #endregion // Fields

        #region Class Overrides

        public MinimumResultsTable()
            : base(TitleString, TableGroup.Results, false)
        {
            AddTableColumn("Property", true);
            AddTableColumn("Value", MetricEnglish.English, true);
            AddTableColumn("Units", true);
            AddTableColumn("Definition", false);
            ResetTableDefaults();
            ShowColumnHeaders = false;
            WidthType = TableWidthType.Third;
            // This default is replaced when BasicReport adds the table, since AddTableGroup sets
            // GroupingID to that group's id, 2.
            GroupingID = 3;
        }

        /// <summary>
        /// A fresh instance carries only the constructor's columns and defaults, with none of this
        /// table's rows.
        /// </summary>
        public override ReportTable CloneDefault() { return new MinimumResultsTable(); }

        public override string Description
        {
            get { return "Minimum stress results from the bending and advanced stress analysis."; }
        }

        public override Type DataType { get { return typeof(string); } }

        /// <summary>
        /// Either result source is enough; each part below checks its own source for null.
        /// </summary>
        public override bool IsAvailableForProject(IReadOnlyProject project)
        { return project.MeshResults != null || project.NormalStresses != null; }

        /// <summary>
        /// An unloaded model still makes the table available, but without key info BasicReport's
        /// filter leaves it out.
        /// </summary>
        public override bool HasKeyInfo(IReadOnlyProject project)
        {
            return IsAvailableForProject(project) && project.Load.NotZero();
        }
        #endregion // class overrides

        #region Base Overrides

        /// <summary>
        /// Generate the table
        /// </summary>
        /// <param name="report"></param>
        /// <returns></returns>
        protected override bool GenerateTable(IProgramTextReport report, bool testOnly)
        {
            bool result = false;
            if (IsAvailableForProject(report.Project))
            {
                result = true;

                // Test mode returns after the availability check alone, before any row is added.
                if (testOnly)
                    return result;

                // The normal stress row is written in megapascals and converted to the current
                // unit system.
                if (report.Project.NormalStresses != null)
                {
                    TableRow row = AddRow();
                    row.AddCell(0, "Normal Stress \u03C3z");
                    row.AddCell(1, Unit.ConvertToCurrent(report.Project.NormalStresses.Min, Stress.Units.Megapascal));
                    row.AddCell(2, Unit.showUnit(Stress.Units.Megapascal));
                    row.AddCell(3, ResultDisplay.FlexuralNormalStress.Description());
                }

                // Only the first mesh report subcategory whose heading contains "Minimum" is used;
                // if none matches, only the normal stress row appears.
                var reporting = report.Project.MeshResults?.Report().SubCategories.FirstOrDefault(c => c.Heading.Contains("Minimum"));
                if (reporting != null)
                {
                    foreach (var res in reporting.Results)
                    {
                        TableRow row = AddRow();
                        row.AddCell(0, res.Name);
                        // SplitUnits yields a pair whose first item fills the Value column and
                        // whose second item fills the Units column.
                        var value = BaseSimpleTable.SplitUnits(res);
                        row.AddCell(1, value.Item1);
                        row.AddCell(2, value.Item2);
                        row.AddCell(3, res.Description);
                    }
                }
            }
            return result;
        }
        #endregion // base overrides
    }
}
