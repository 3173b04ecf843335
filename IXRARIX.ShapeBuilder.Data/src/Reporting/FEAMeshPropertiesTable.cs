/*
 * Shows the project's mesh report as a table with property, value, units and definition columns.
 * It is offered only when the project has a mesh, and it counts as key information only when a
 * nonzero load is also present. GenerateTable adds one row per mesh result, splitting each
 * result's value from its units.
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
    internal class FEAMeshPropertiesTable : BaseReportTable
    {
        #region Class Overrides

        public const string TitleString = "FEA Mesh Properties";

        public FEAMeshPropertiesTable()
            : base(TitleString, TableGroup.Results, false)
        {
            // The column order fixes cell indices 0 to 3, which GenerateTable uses when it adds
            // cells.
            AddTableColumn("Property", true);
            AddTableColumn("Value", MetricEnglish.English, true);
            AddTableColumn("Units", true);
            AddTableColumn("Definition", false);
            ResetTableDefaults();
            ShowColumnHeaders = false;
            WidthType = TableWidthType.Third;
            GroupingID = 3;
        }

        public override ReportTable CloneDefault() { return new FEAMeshPropertiesTable(); }

        public override string Description
        {
            get { return "Meshing results used for FEA Analysis."; }
        }

        public override Type DataType { get { return typeof(string); } }

        public override bool IsAvailableForProject(IReadOnlyProject project)
        { return project.HasMesh(); }

        /// <summary>
        /// Narrows the base default: a meshed project with zero load still offers this table, but
        /// BasicReport does not pick it.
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
                ReportCategory cat = report.Project.MeshReport();
                // A null mesh report or one with no results gives false. A testOnly call returns
                // here before any row is added, so it leaves the table unchanged.
                result = cat?.HasResults == true;
                if(testOnly)
                    return result;
                if (result)
                {
                    foreach (var res in cat.Results)
                    {
                        TableRow row = AddRow();
                        row.AddCell(0, res.Name);
                        // Item1 holds the value, which goes into column 1, and Item2 holds the
                        // units, which go into column 2.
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
