/*
 * Reports shear flow for each part or shear flow location: the first moments Qx and Qy and the
 * shear flows from Vx and Vy. It is listed under the Load data type and appears only when the
 * project has at least one shear flow entry. Headers and footnote are refreshed on each full
 * generation.
 */
using System;
using System.Linq;
using IXRARIX.Core.Units;
using IXRARIX.Data.Report;

namespace IXRARIX.ShapeBuilder.Data.Reporting
{
    internal class ShearFlowTable : BaseReportTable
    {
        public const string TitleString = "Shear Flow";


        private string mFootnote;

        public ShearFlowTable() 
        : base(TitleString, TableGroup.Results, false)
        {
            AddTableColumn("Name", true, false);
            // The column order here matches the running index used in GenerateTable.
            AddTableColumn("Qx", ETUnit.SECTION_MODULUS_UNIT, true, false);
            AddTableColumn("Qy", ETUnit.SECTION_MODULUS_UNIT, true, false);
            AddTableColumn("f(Vx)", ETUnit.LINEAR_FORCE_UNIT, true, false);
            AddTableColumn("f(Vy)", ETUnit.LINEAR_FORCE_UNIT, true, false);

            ResetTableDefaults();

            ShowColumnHeaders = true;
            WidthType = TableWidthType.Full;
            GroupingID = 4;
        }

        public override ReportTable CloneDefault()
        {
            return new ShearFlowTable();
        }

        public override string Description => "Displays the shear flow for each individual part and/or each specified shear flow location.";

        public override Type DataType => typeof(Data.Loads.Load);

        public override bool IsAvailableForProject(IReadOnlyProject project)
        {
            return project?.ShearFlow != null && project.ShearFlow.Any();
        }

        protected override bool GenerateTable(IProgramTextReport report, bool testOnly)
        {
            bool available = IsAvailableForProject(report.Project);

            // Test-only calls report availability without touching the headers or the footnote.
            if (testOnly) return available;
            if (!available) return false;

            UpdateColumnHeaders(report);

            foreach (var sf in report.Project.ShearFlow)
            {
                var row = AddRow();
                int at = 0;
                row.AddCell(at++, sf.Name, "");
                row.AddCell(at++, sf.Qx, "");
                row.AddCell(at++, sf.Qy, "");
                row.AddCell(at++, sf.Fvx, "");
                row.AddCell(at++, sf.Fvy, "");
            }

            return true;
        }

        public override string Footnote => mFootnote;

        private void UpdateColumnHeaders(IProgramTextReport report)
        {
            // Reset on each run so the note appears only when the current project has several
            // moduli.
            mFootnote = null;

            if (report.Project.SimpleSectionProperties.HadMultipleModuli)
            {
                // Only the first moments are starred; the shear flow columns keep their plain
                // names.
                ModifyTableColumnHeader("Qx", "Qx*");
                ModifyTableColumnHeader("Qy", "Qy*");
                mFootnote = @"* means transformed by E/E_base";
            }
        }
    }
}
