/*
 * Lists the advanced section properties report as property, value, unit and definition rows. The
 * table is available whenever advanced section properties exist. Since HasKeyInfo is not
 * overridden, the base class treats availability alone as key information, with no load check.
 * Rows are produced only when the report has results.
 */
using System;
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Units;
using IXRARIX.Core.Utility.Reporting;
using IXRARIX.Data.Report;
using IXRARIX.FEA.ShapeAnalysis;
using IXRARIX.ShapeBuilder.Data.Model;
using IXRARIX.ShapeBuilder.Data.Pipeline;

namespace IXRARIX.ShapeBuilder.Data.Reporting
{
    class TorsionPropertiesTable : BaseReportTable
    {
        public const String TitleString = "Torsion Properties";

        public TorsionPropertiesTable()
            : base( TorsionPropertiesTable.TitleString, TableGroup.Results, false )
        {
            AddTableColumn( "Property", true );
            AddTableColumn( "Value", ETUnit.UNITLESS_UNIT, pTotal: true );
            AddTableColumn( "Units", true );
            AddTableColumn( "Definition", pTotal: false );
            ResetTableDefaults();
            this.ShowColumnHeaders = false;
            WidthType = TableWidthType.Third;
            // GroupingID 3 holds only until a report assigns its own group; BasicReport places
            // this table in group 1.
            GroupingID = 3;
        }

        public override ReportTable CloneDefault() => new TorsionPropertiesTable();
        public override string Description => "Properties determined from the Advanced Analysis.";
        public override Type DataType => typeof( ShapeProject );
        public override bool IsAvailableForProject( IReadOnlyProject project ) => project.AdvSectionProperties != null;


        protected override bool GenerateTable( IProgramTextReport report, bool testOnly )
        {
            bool updated = false;
            var project = report.Project;
            if(IsAvailableForProject( project ))
            {
                var torsion = project.AdvSectionProperties.Report();
                // A null report counts as having no results, so testOnly then answers false and no
                // rows are added.
                updated = torsion?.HasResults ?? false;
                if(testOnly) { return updated; }

                if(updated)
                {
                    // Each result gives one row: its name, then the value and unit split apart by
                    // SplitUnits, then its description.
                    foreach(ReportResult result in torsion.Results)
                    {
                        var r = AddRow();
                        r.AddCell( 0, result.Name );

                        var t = BaseSimpleTable.SplitUnits( result );
                        r.AddCell( 1, t.Item1 );
                        r.AddCell( 2, t.Item2 );

                        r.AddCell( 3, result.Description );
                    }
                }
            }

            // This is false when the project lacks advanced properties or the report is empty.
            return updated;
        }
    }
}
