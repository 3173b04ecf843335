/*
 * Lists minimum stress values: an optional normal stress row from NormalStresses.Min, then the
 * results under the first mesh-report subcategory whose heading contains "Minimum". Availability
 * needs either normal stresses or mesh results, and key information also needs a nonzero load. A
 * testOnly call returns true as soon as the table is available.
 */
using System;
using System.Linq;
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Units;
using IXRARIX.Core.Utility.Reporting;
using IXRARIX.Data.Report;
using IXRARIX.ShapeBuilder.Data.Model;
using IXRARIX.ShapeBuilder.Data.Pipeline;

namespace IXRARIX.ShapeBuilder.Data.Reporting
{
    class MinimumResultsTable : BaseReportTable
    {
        public const String TitleString = "Minimum Results";

        public MinimumResultsTable()
        : base( MinimumResultsTable.TitleString, TableGroup.Results, false )
        {
            AddTableColumn( "Property", true );
            AddTableColumn( "Value", ETUnit.UNITLESS_UNIT, pTotal: true );
            AddTableColumn( "Units", true );
            AddTableColumn( "Definition", pTotal: false );
            ResetTableDefaults();
            this.ShowColumnHeaders = false;
            WidthType = TableWidthType.Third;
            GroupingID = 3;
        }

        public override ReportTable CloneDefault() => new MinimumResultsTable();
        public override string Description => "Minimum stress results from the bending and advanced stress analysis.";
        public override Type DataType => typeof( ShapeProject );
        public override bool IsAvailableForProject( IReadOnlyProject project ) => project.MeshResults != null || project.NormalStresses != null;
        public override bool HasKeyInfo( IReadOnlyProject project ) => IsAvailableForProject( project ) && project.Load.NotZero();

        protected override bool GenerateTable( IProgramTextReport report, bool testOnly )
        {
            bool updated = false;
            var project = report.Project;
            if(IsAvailableForProject( project ))
            {
                updated = true;
                if(testOnly) { return updated; }

                if(project.NormalStresses != null)
                {
                    var row = AddRow();
                    row.AddCell( 0, "Normal Stress σz" );
                    // The value is converted to the current stress unit so it agrees with the unit
                    // label in the next cell.
                    row.AddCell( 1, project.NormalStresses.Min.ConvertToCurrent( ETUnit.STRESS_UNIT ) );
                    row.AddCell( 2, Unit.showUnit( ETUnit.STRESS_UNIT ) );
                    row.AddCell( 3, ResultDisplay.FlexuralNormalStress.Description() );
                }

                // Contains is ordinal and case-sensitive, so a heading spelled "minimum" would not
                // match. The null-conditional leaves meshResults null when MeshResults is null.
                var meshResults = project.MeshResults?.Report().SubCategories.FirstOrDefault( c => c.Heading.Contains( "Minimum" ) );
                if(meshResults != null)
                {
                    foreach(var result in meshResults.Results)
                    {
                        var row = AddRow();
                        row.AddCell( 0, result.Name );

                        // Each result's value and unit text are split apart so the number and its
                        // unit land in separate columns.
                        var t = BaseSimpleTable.SplitUnits( result );
                        row.AddCell( 1, t.Item1 );
                        row.AddCell( 2, t.Item2 );

                        row.AddCell( 3, result.Description );
                    }
                }
            }

            // This is true whenever the table is available, even if neither source contributed a
            // row.
            return updated;
        }
    }
}
