/*
 * Base for the small result tables that each show one group of section properties. GenerateTable
 * asks the project's SimpleSectionProperties for its report and picks the subcategory whose
 * heading contains the group name. It writes one row per result, splitting each value into a
 * converted number and a unit label. The footnote is worked out from the same results on every
 * generation, including test-only runs, and Footnote then returns it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Core.Units;
using IXRARIX.Core.Utility.Reporting;
using IXRARIX.Data.Report;

namespace IXRARIX.ShapeBuilder.Data.Reporting
{
    public abstract class BaseSimpleTable : BaseReportTable
    {
        private readonly string mGroupName;
        private string mFootnote;


        /// <summary>
        /// The columns are Property, Value, Units and Definition, and the cell indexes 0 to 3 in
        /// GenerateTable rely on this order.
        /// </summary>
        protected BaseSimpleTable(string groupName, string tableTitle) : base(tableTitle, TableGroup.Results, false)
        {
            mGroupName = groupName;

            AddTableColumn("Property", true, false);
            AddTableColumn("Value", ETUnit.UNITLESS_UNIT, true, false);
            AddTableColumn("Units", true, false);
            AddTableColumn("Definition", false, false);

            ResetTableDefaults();

            ShowColumnHeaders = false;
            WidthType = TableWidthType.Third;
            GroupingID = 1;
        }


        public override string Description => "Basic geometric properties of the section: "  + mGroupName;

        public override Type DataType => typeof (SimpleProperties);

        public override bool IsAvailableForProject(IReadOnlyProject project)
        {
            return project?.SimpleSectionProperties != null;
        }

        protected override bool GenerateTable(IProgramTextReport report, bool testOnly)
        {
            // The heading match is a substring test, and the first heading containing the group
            // name wins. A missing report, missing project properties or no matching subcategory
            // all give an empty list, so the table gets no rows and GenerateTable returns false.
            var results = report?.Project.SimpleSectionProperties?.Report()
                                 .SubCategories
                                 .FirstOrDefault(cat => cat.Heading.Contains(mGroupName))
                                 ?.Results
                                 .ToList()
                          ?? Enumerable.Empty<ReportResult>();
                
            mFootnote = GetNote(results);

            if (!testOnly)
            {
                foreach (var result in results)
                {
                    var row = AddRow();
                    row.AddCell(0, result.Name, "");
                    var value = SplitUnits(result);
                    row.AddCell(1, value.Item1);
                    row.AddCell(2, value.Item2);
                    row.AddCell(3, Describe(result));
                }
            }

            return results.Any();
        }

        private static string Describe(ReportResult result)
        {
            var sr = result as SectionResult;
            return sr?.ShortDescription ?? result.Description;
        }

        /// <summary>
        /// Only SectionResult entries carry modifier flags, so other results are dropped before the
        /// note is chosen.
        /// </summary>
        private static string GetNote(IEnumerable<ReportResult> results)
        {
            return GetNote(results.OfType<SectionResult>());
        }

        private static string GetNote(IEnumerable<SectionResult> results)
        {
            // The Fy note wins: if any result is Fy-modified, the single-star E note is not shown
            // even when E-modified results are present. With neither flag set, the footnote is
            // null.
            if (results.Any(r => r.FyMod))
            {
                return @"** means transformed by Fy/Fy_base";
            }

            return results.Any(r => r.EMod) 
                   ? @"* means transformed by E/E_base" 
                   : null;
        }

        public override string Footnote => mFootnote;

        
        /// <summary>
        /// Int results are unitless and double results keep their own dimension; any other result
        /// type throws NotImplementedException.
        /// </summary>
        public static Tuple<double, string> SplitUnits(ReportResult result)
        {
            if (result is IntReportResult i)
                return Build(i.NumericValue, ETUnit.UNITLESS_UNIT);

            if (result is DoubleReportResult d)
                return Build(d.NumericValue, d.Dimension);

            throw new NotImplementedException();
        }

        private static Tuple<double, string> Build(double? value, ETUnit unit)
        {
            // A null value becomes NaN rather than zero; otherwise the value is converted from its
            // stored unit into the current display units.
            return Tuple.Create(!value.HasValue 
                                ? double.NaN
                                : Core.Units.Unit.ConvertToCurrent(value.Value, unit), 
                                Core.Units.Unit.showUnit(unit));
        }
    }
}
