using IXRARIX.Core.Utility;
using IXRARIX.Data;
using IXRARIX.Data.Report;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXRARIX.ShapeBuilder.Data.Reporting
{
    /// <summary>
    /// Shape Builder's text report class.  Adds concept of IReadOnlyProject.
    /// </summary>
    public class TextReport : BaseTextReport, IProgramTextReport
    {
        /// <summary>
        /// Filled only by SetupReportedTables, so it stays null until GetGeneratedReportTables has
        /// run once.
        /// </summary>
        private List<IReportTable> mReportedTables;

        /// <summary>
        /// Create a basic report with a given status.
        /// </summary>
        public TextReport(IReadOnlyProject project, ReportStatus status = ReportStatus.SystemReport) : base(status)
        {
            Project = project;
        }

        /// <summary>
        /// Create a TextReport from another without needing to setup ReportStatus and Filters.
        /// </summary>
        /// <param name="project"></param>
        /// <param name="status"></param>
        /// <param name="style"></param>
        public TextReport(IReadOnlyProject project, ReportStatus status, ITextReport style) : base(status)
        {
            Debugging.AssertObject(style, "must not be null");

            // Style reports (customer and IXRARIX) may have no project; every other status needs one.
            if (status != ReportStatus.CustomerStyle && status != ReportStatus.IXRARIXStyle)
            {
                Debugging.AssertObject(project, "project must be defined");
            }


            Project = project;
            CopyStyle(style);
        }
        /// <summary>
        /// Create a report with all tables for types of selected items (in model order).
        /// tables are ignored if WouldGenerateRows returns false.
        /// All tables will be set to generate results for all items.
        /// </summary>
        /// <param name="project"></param>
        /// <param name="selectedModelItems"></param>
        public TextReport(IReadOnlyProject project, IEnumerable<IBaseData> selectedModelItems) : base(ReportStatus.SystemReport)
        {
            Project = project;
            AddTablesForTypes(selectedModelItems);
        }

        /// <summary>
        /// Create a report that only shows results tables.  Will do a max/min report.
        /// </summary>
        /// <param name="project"></param>
        public TextReport(IReadOnlyProject project) : base(ReportStatus.SystemReport)
        {
            Project = project;
            AddResultTables();
        }
        public IReadOnlyList<IReportTable> GetGeneratedReportTables()
        {
            // The base report has to generate first, because SetupReportedTables reads
            // HasSubTables and HaveGeneratedRows from the generated tables.
            base.GenerateReport();

            SetupReportedTables();
            return mReportedTables;
        }
        private void SetupReportedTables()
        {
            // Rebuilt on every call, so tables from an earlier generation never linger.
            mReportedTables = new List<IReportTable>();

            foreach (var table in base.IncludedTables)
            {
                // A table with sub-tables reports only its sub-tables, never itself, even when it
                // has rows of its own.
                if (table.HasSubTables)
                {
                    foreach (var subtable in table.SubTables)
                    {
                        mReportedTables.Add(subtable);
                    }
                }
                else if (table.HaveGeneratedRows == true)
                {
                    mReportedTables.Add(table);
                }
            }
        }
        private void AddTablesForTypes(IEnumerable<IBaseData> items)
        {
            // Tables are only looked up for the first item of each runtime type, so many selected
            // items of one type add each table just once.
            var types = new List<Type>();

            foreach (var item in items)
            {
                var type = item.GetType();

                if (!types.Contains(type))
                {
                    types.Add(type);

                    foreach (var table in this.AvailableTables)
                    {
                        if (table.DataType == type)
                        {
                            // Result and stress tables are left out of this report; the
                            // result-only constructor adds those with a max/min filter.
                            if (table.WouldGenerateRows(this) == true && table.Group != TableGroup.Results && table.Group != TableGroup.Design)
                            {
                                AddTable(table);


                                // Set the current report not to filter on the specific model object type.
                                // this way there aren't two modifiers on one table.
                                if (mFilters.ContainsKey(type))
                                {
                                    // The table already shows every item of this type, so the
                                    // per-type filter is switched off to avoid a second filter on
                                    // the same table.
                                    mFilters[type].FilterSetting = ModelObjectFilter.ShowAll;
                                }
                            }

                        }
                    }
                }
            }
        }

        private void AddResultTables()
        {
            var tables = from table in this.AvailableTables
                         where table.WouldGenerateRows(this) == true && table.Group == TableGroup.Results && table.IsPrimary
                         select table;

            // Sorted descending with ResultTableComparer, so tables whose DataType is string come
            // first and the order among the others is left to the comparer.
            foreach (var table in tables.OrderByDescending(t => t.DataType, ResultTableComparer.Instance))
            {
                AddTable(table).ExtremeFilter = ExtremeFilter.MaxMinDefault;
            }
        }
        private class ResultTableComparer : IComparer<Type>
        {
            public static ResultTableComparer Instance { get; } = new ResultTableComparer();

            public int Compare(Type? x, Type? y)
            {
                return InternalCompare(x, y);
            }
            /// <summary>
            /// Null sorts lowest and string sorts highest. Any two other distinct types return -1
            /// in both orders, so this is not a consistent total order for them.
            /// </summary>
            private static int InternalCompare(Type? x, Type? y)
            {
                if (x == y)
                {
                    return 0;
                }
                else if (x == null)
                {
                    return -1;
                }
                else if (y == null)
                {
                    return 1;
                }

                if (x == typeof(string) && y == typeof(string))
                {
                    return 0;
                }
                else if (x == typeof(string))
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }
        }


        public IReadOnlyProject Project { get; }
    }
}
