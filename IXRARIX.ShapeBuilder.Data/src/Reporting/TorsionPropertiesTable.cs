/*
 * Builds a four-column table of the advanced analysis section properties, one row per result in
 * that data's report category, with the value and the unit split into separate columns.
 * Availability depends only on AdvSectionProperties being present, and no HasKeyInfo override is
 * made here.
 */
using System;

using IXRARIX.Core.Geometry;
using IXRARIX.Core.Utility.Reporting;
using IXRARIX.Core.Units;

using IXRARIX.Data.Report;

using IXRARIX.Core.Interfaces;

using IXRARIX.ShapeBuilder.Data.Model;

namespace IXRARIX.ShapeBuilder.Data.Reporting
{
    internal class TorsionPropertiesTable : BaseReportTable
    {
        #region Fields

        /// <summary>
        /// BasicReport lists this constant in its second table group, id 1, next to the plastic and
        /// polar property titles.
        /// </summary>
        public const string TitleString = "Torsion Properties";

        #endregion // Fields

        #region Class Overrides

        public TorsionPropertiesTable()
            : base(TitleString, TableGroup.Results, false)
        {
            AddTableColumn("Property", true);
            AddTableColumn("Value", MetricEnglish.English, true);
            AddTableColumn("Units", true);
            AddTableColumn("Definition", false);
            ResetTableDefaults();
            ShowColumnHeaders = false;
            WidthType = TableWidthType.Third;
            // BasicReport replaces this grouping id with 1 when it adds the table.
            GroupingID = 3;
        }

        /// <summary>
        /// Returns a new instance with only the constructor's defaults and no rows.
        /// </summary>
        public override ReportTable CloneDefault() { return new TorsionPropertiesTable(); }

        public override string Description
        {
            get { return "Properties determined from the Advanced Analysis."; }
        }

        public override Type DataType { get { return typeof(string); } }

        /// <summary>
        /// This check also guards the Report call below, which is made on AdvSectionProperties
        /// without a null-conditional.
        /// </summary>
        public override bool IsAvailableForProject(IReadOnlyProject project)
        { return project.AdvSectionProperties != null; }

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
                // Available only when advanced section properties exist; an empty or null report
                // category still returns false.
                ReportCategory cat = report.Project.AdvSectionProperties.Report();
                result = cat?.HasResults == true;
                // In test mode the answer is returned before any rows are added, so probing has no
                // side effects.
                if (testOnly)
                    return result;
                if (result)
                {
                    foreach (var res in cat.Results)
                    {
                        TableRow row = AddRow();
                        row.AddCell(0, res.Name);
                        // SplitUnits separates each result into a value for column 1 and a unit
                        // string for column 2.
                        var value = BaseSimpleTable.SplitUnits(res);
                        row.AddCell(1, value.Item1);
                        row.AddCell(2, value.Item2);
                        row.AddCell(3, res.Description);
                    }
                }
            }
            // True only when the category had results, which in normal mode means at least one row
            // was written.
            return result;
        }
        #endregion // base overrides
    }
}
