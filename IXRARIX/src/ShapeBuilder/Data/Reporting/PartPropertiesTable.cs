/*
 * Lists every part of the section with its material, modulus, modular ratio and per-part geometric
 * properties. GenerateTable checks availability, refreshes the column headers and footnote, then
 * writes one row per part in the column order set by the constructor.
 */
using System;
using System.Linq;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Core.Units;
using IXRARIX.Data.Materials;
using IXRARIX.Data.Report;

namespace IXRARIX.ShapeBuilder.Data.Reporting
{
    public class PartPropertiesTable : BaseReportTable
    {
        public const string TitleString = "Individual Part Properties";


        private string mFootnote;


        public PartPropertiesTable()
        : base(TitleString, TableGroup.Results, false)
        {
            // There are eleven columns, and GenerateTable fills them with a running index, so
            // adding or moving a column here means changing the row code in the same order.
            AddTableColumn("Name", true, false);
            AddTableColumn("Material", true, false);
            AddTableColumn("E", ETUnit.STRESS_UNIT, true, false);
            AddTableColumn("n", ETUnit.UNITLESS_UNIT, true, false);
            AddTableColumn("Area", ETUnit.AREA_SMALL_UNIT, true, false);
            AddTableColumn("I1", ETUnit.INERTIA_UNIT, true, false);
            AddTableColumn("I2", ETUnit.INERTIA_UNIT, true, false);
            AddTableColumn("Xc", ETUnit.LENGTH_SMALL_UNIT, true, false);
            AddTableColumn("Yc", ETUnit.LENGTH_SMALL_UNIT, true, false);
            AddTableColumn("IX", ETUnit.INERTIA_UNIT, true, false);
            AddTableColumn("IY", ETUnit.INERTIA_UNIT, true, false);

            ResetTableDefaults();

            ShowColumnHeaders = true;
            WidthType = TableWidthType.Full;
            GroupingID = 4;
        }

        public override ReportTable CloneDefault()
        {
            return new PartPropertiesTable();
        }

        public override string Description => "Displays one row per part of the overall shape, with the part's individual properties, transformed when necessary.";

        public override Type DataType => typeof (SimpleProperties);

        public override bool IsAvailableForProject(IReadOnlyProject project)
        {
            // Needs section properties with at least one part; a project without parts shows no
            // table.
            return project?.SimpleSectionProperties != null && project.SimpleSectionProperties.Parts.Any();
        }
        
        protected override bool GenerateTable(IProgramTextReport report, bool testOnly)
        {
            bool available = IsAvailableForProject(report.Project);

            // Test-only calls return availability alone and leave the headers and footnote
            // untouched.
            if (testOnly) return available;
            if (!available) return false;

            UpdateColumnHeaders(report);

            foreach (var part in report.Project.SimpleSectionProperties.Parts)
            {
                var m = part.Material;
                
                var row = AddRow();
                int i = 0;
                row.AddCell(i++, part.Name, "");
                // A material that is not a Material still supplies E below but is labelled
                // Unknown.
                row.AddCell(i++, (m as Material)?.ShortName ?? "Unknown", "");
                row.AddCell(i++, m.E, "");
                // The modular ratio n is the part's E divided by the base material's E; a part
                // twice as stiff as the base gives n = 2.
                row.AddCell(i++, m.E / report.Project.Model.BaseMaterial.E, "");
                row.AddCell(i++, part.Properties.Area, "");
                row.AddCell(i++, part.Properties.I1, "");
                row.AddCell(i++, part.Properties.I2, "");
                row.AddCell(i++, part.Properties.CentroidX, "");
                row.AddCell(i++, part.Properties.CentroidY, "");
                row.AddCell(i++, part.Properties.Ix, "");
                row.AddCell(i++, part.Properties.Iy, "");  
            }


            return true;
        }

        public override string Footnote => mFootnote;

        private void UpdateColumnHeaders(IProgramTextReport report)
        {
            // The footnote is cleared first so that a project that no longer has several moduli
            // does not keep the old note.
            mFootnote = null;

            // With several moduli, the Area, I1 and I2 headers get a star and the E/E_base note is
            // attached.
            if (report.Project.SimpleSectionProperties.HadMultipleModuli)
            {
                ModifyTableColumnHeader("Area", "Area*");
                ModifyTableColumnHeader("I1", "I1*");
                ModifyTableColumnHeader("I2", "I2*");
                mFootnote = @"* means transformed by E/E_base";
            }
        }
    }
}
