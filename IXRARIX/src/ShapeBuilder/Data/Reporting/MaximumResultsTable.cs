/*
 * Lists maximum stress results: a normal stress row when normal stresses exist, followed by the
 * entries of the mesh report's first subcategory whose heading contains "Maximum". Either source
 * alone makes the table available. A testOnly call returns true as soon as one source exists,
 * before any rows are added.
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
    class MaximumResultsTable : BaseReportTable
    {
        public const String TitleString = "Maximum Results";

        public MaximumResultsTable()
        : base( MaximumResultsTable.TitleString, TableGroup.Results, false )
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

        public override ReportTable CloneDefault() => new MaximumResultsTable();
        public override string Description => "Maximum stress results from the bending and advanced stress analysis.";
        public override Type DataType => typeof( ShapeProject );
        public override bool IsAvailableForProject( IReadOnlyProject project ) => project.MeshResults != null || project.NormalStresses != null;
        /// <summary>
        /// Results computed under zero load are available but are not flagged as key information.
        /// </summary>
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
                    // The stored maximum is converted to the current stress unit, and the unit
                    // label in the next cell comes from that same unit, so value and label agree.
                    row.AddCell( 1, project.NormalStresses.Max.ConvertToCurrent( ETUnit.STRESS_UNIT ) );
                    row.AddCell( 2, Unit.showUnit( ETUnit.STRESS_UNIT ) );
                    row.AddCell( 3, ResultDisplay.FlexuralNormalStress.Description() );
                }

                // The heading match is an ordinal, case-sensitive substring test, and only the
                // first matching subcategory is used. If none matches, or MeshResults is null, no
                // mesh rows are added.
                var meshResults = project.MeshResults?.Report()
                    .SubCategories.FirstOrDefault( c => c.Heading.Contains( "Maximum" ) );
                if(meshResults != null)
                {
                    foreach(var result in meshResults.Results)
                    {
                        var row = AddRow();
                        row.AddCell( 0, result.Name );

                        var t = BaseSimpleTable.SplitUnits( result );
                        row.AddCell( 1, t.Item1 );
                        row.AddCell( 2, t.Item2 );

                        row.AddCell( 3, result.Description );
                    }
                }
            }

            // This can be true with no rows added, when mesh results exist but no heading matches
            // and there are no normal stresses.
            return updated;
        }
    }
}
