/*
 * Defines two results tables for shape projects. One lists the mesh report's results as property,
 * value, unit and definition rows when a mesh exists. The other gives one row per material with
 * the highest and lowest normal stress among that material's elements. In both, a testOnly call
 * answers whether rows would be produced and returns before adding any, and HasKeyInfo adds a
 * nonzero load to the availability check.
 */
using System;
using System.Linq;
using IXRARIX.Core.Engineering.MeshResults;
using IXRARIX.Core.Units;
using IXRARIX.Core.Utility;
using IXRARIX.Core.Utility.Reporting;
using IXRARIX.Data.Materials;
using IXRARIX.Data.Report;
using IXRARIX.ShapeBuilder.Data.Model;
using IXRARIX.ShapeBuilder.Data.Pipeline;

namespace IXRARIX.ShapeBuilder.Data.Reporting
{
    class FEAMeshPropertiesTable : BaseReportTable
    {
        public const String TitleString = "FEA Mesh Properties";

        public FEAMeshPropertiesTable()
        : base( FEAMeshPropertiesTable.TitleString, TableGroup.Results, false )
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

        public override ReportTable CloneDefault() => new FEAMeshPropertiesTable();
        public override string Description => "Meshing results used for FEA Analysis.";
        public override Type DataType => typeof( ShapeProject );
        public override bool IsAvailableForProject( IReadOnlyProject project ) => project.HasMesh();
        /// <summary>
        /// A meshed project with zero load is still available but is not flagged as key
        /// information.
        /// </summary>
        public override bool HasKeyInfo( IReadOnlyProject project ) => IsAvailableForProject( project ) && project.Load.NotZero();

        protected override bool GenerateTable( IProgramTextReport report, bool testOnly )
        {
            bool updated = false;
            var project = report.Project;
            if(IsAvailableForProject( project ))
            {
                var fea = project.MeshReport();
                // A null mesh report counts as having no results, so the table returns false and
                // adds no rows.
                updated = fea?.HasResults ?? false;
                if(testOnly) { return updated; }

                if(updated)
                {
                    foreach(ReportResult result in fea.Results)
                    {
                        var r = AddRow();
                        r.AddCell( 0, result.Name );

                        // SplitUnits yields a pair: the first item fills the Value column and the
                        // second fills the Units column.
                        var t = BaseSimpleTable.SplitUnits( result );
                        r.AddCell( 1, t.Item1 );
                        r.AddCell( 2, t.Item2 );

                        r.AddCell( 3, result.Description );
                    }
                }
            }

            return updated;
        }

    }

    class NormalStressByMaterialTable : BaseReportTable
    {
        public const String TitleString = "Normal Stresses by Material";

        public NormalStressByMaterialTable()
        : base( NormalStressByMaterialTable.TitleString, TableGroup.Results, false )
        {
            AddTableColumn( "Material", true );
            AddTableColumn( "σz Max", ETUnit.STRESS_UNIT, pTotal: true );
            AddTableColumn( "σz Min", ETUnit.STRESS_UNIT, pTotal: true );
            ResetTableDefaults();
            this.ShowColumnHeaders = true;
            WidthType = TableWidthType.Full;
            GroupingID = 3;
        }

        public override ReportTable CloneDefault() => new NormalStressByMaterialTable();
        public override string Description => "Maximum and minimum normal stresses for each material.";
        public override Type DataType => typeof( ShapeProject );
        public override bool IsAvailableForProject( IReadOnlyProject project ) => project.NormalStresses != null;
        /// <summary>
        /// With only one material in use, the table stays available but is not flagged as key
        /// information.
        /// </summary>
        public override bool HasKeyInfo( IReadOnlyProject project ) => IsAvailableForProject( project ) && project.Load.NotZero() && project.Model.MaterialsUsed().Count() > 1;

        protected override bool GenerateTable( IProgramTextReport report, bool testOnly )
        {
            bool updated = false;
            var project = report.Project;
            if(IsAvailableForProject( project ))
            {
                var r = new Results { norm = project.NormalStresses };
                // Availability alone decides the answer, so testOnly returns true even when the
                // project has no elements.
                updated = true;
                if(testOnly) { return updated; }

                //make a row for each material
                var g = project.ElementInfo.Select( ( info, index ) => (info, index) ).GroupBy( i => i.info.Material, EqualMaterials.Instance );
                // Each element is paired with its position in ElementInfo and grouped by material
                // through EqualMaterials. That position is then used as the plate index into
                // NormalStresses.Results, so ElementInfo and the stress results must list elements
                // in the same order.
                foreach(var mgroup in g)
                {
                    var row = AddRow();

                    // in each material grouping, the material will be the same...
                    row.AddCell( 0, mgroup.Key.ShortName );
                    // These are the positions of this material's elements; MaxOrZero and MinOrZero
                    // apply r.Max and r.Min to each of them.
                    var index = mgroup.Select( i => i.Item2 ).ToArray();
                    row.AddCell( 1, index.MaxOrZero( r.Max ) );
                    row.AddCell( 2, index.MinOrZero( r.Min ) );
                }
            }

            return updated;
        }

        /// <summary>
        /// Wraps the normal-stress mesh result so the per-material reduction can look up one
        /// plate's extreme stress by its index.
        /// </summary>
        private class Results
        {
            public MeshResult norm;
            public double Max( int plate ) => norm.Results[plate].MaxOrZero();
            public double Min( int plate ) => norm.Results[plate].MinOrZero();
        }
    }
}
