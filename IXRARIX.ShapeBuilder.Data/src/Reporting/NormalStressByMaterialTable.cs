/*
 * Builds one row per material used by the project's elements, showing the highest and lowest
 * normal stress found across that material's elements. Elements are grouped by material with the
 * EqualMaterials comparer and keep their position. That position indexes NormalStresses.Results,
 * so that list must follow ElementInfo order. Availability needs only normal stresses.
 */
using System;
using System.Linq;

using IXRARIX.Core.Geometry;
using IXRARIX.Core.Utility;
using IXRARIX.Core.Utility.Reporting;
using IXRARIX.Core.Units;

using IXRARIX.Data.Report;
using IXRARIX.Data.Materials;

using IXRARIX.Core.Interfaces;


using IXRARIX.ShapeBuilder.Data.Model;
using IXRARIX.ShapeBuilder.Data.Pipeline;

namespace IXRARIX.ShapeBuilder.Data.Reporting
{
    internal class NormalStressByMaterialTable : BaseReportTable
    {
        #region Fields

        /// <summary>
        /// This title is absent from BasicReport's table groups, so the basic report never adds
        /// this table.
        /// </summary>
        public const string TitleString = "Normal Stresses by Material";

        #endregion // Fields

        #region Class Overrides

        public NormalStressByMaterialTable()
            : base(TitleString, TableGroup.Results, false)
        {
            AddTableColumn("Material", true);
            // Both stress columns carry megapascal units, unlike the other result tables, whose
            // Value column carries MetricEnglish.English.
            AddTableColumn("\u03C3z Max", Stress.Units.Megapascal, true);
            AddTableColumn("\u03C3z Min", Stress.Units.Megapascal, true);
            ResetTableDefaults();
            ShowColumnHeaders = true;
            WidthType = TableWidthType.Full;
            GroupingID = 3;
        }

        public override ReportTable CloneDefault() { return new NormalStressByMaterialTable(); }

        public override string Description
        {
            get { return "Maximum and minimum normal stresses for each material."; }
        }

        public override Type DataType { get { return typeof(string); } }
        
        public override bool IsAvailableForProject(IReadOnlyProject project)
        { return project.NormalStresses != null; }

        public override bool HasKeyInfo(IReadOnlyProject project)
        {
            // Key info needs more than one material, since a single-material table repeats the
            // overall extremes.
            return IsAvailableForProject(project) && project.Load.NotZero()
                && project.Model.MaterialsUsed().Count() > 1;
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

                if (testOnly)
                    return result;

                // Read once so that every row's lookups use the same result set.
                var norm = report.Project.NormalStresses;

                // Elements are paired with their index so each material group can look up results
                // by position in NormalStresses.Results.
                foreach (var mat in report.Project.ElementInfo
                                    .Select((info, index) => (info: info, index: index))
                                    .GroupBy(pair => pair.info.Material, EqualMaterials.Instance))
                {
                    TableRow row = AddRow();
                    // Groups come out in the order in which their first element appears, and each
                    // row is labeled with the group key's ShortName.
                    row.AddCell(0, mat.Key.ShortName);

                    // Example: if elements 0 and 2 are steel and element 1 is aluminum, the steel
                    // row uses indices 0 and 2 and the aluminum row uses index 1.
                    var plates = mat.Select(g => g.index).ToArray();

                    // MaxOrZero gives zero for an empty set, so a material with no results shows 0
                    // rather than failing.
                    row.AddCell(1, plates.MaxOrZero(plate => norm.Results[plate].MaxOrZero()));
                    // Each element's own minimum is taken first, then the lowest of those; for
                    // example, element minima of -40 and -15 give -40.
                    row.AddCell(2, plates.MinOrZero(plate => norm.Results[plate].MinOrZero()));
                }
            }
            return result;
        }
        #endregion // base overrides
    }
}
