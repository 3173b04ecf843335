/*
 * A text report that knows its project and picks which tables to include. Its constructors either
 * copy another report's style, add tables for the data types of selected model items, or add the
 * primary result tables. GetGeneratedReportTables then runs generation and returns the tables that
 * produced output, expanding any table that has subtables. Project is assigned before any tables
 * are selected, because the tables' WouldGenerateRows calls read it back through this report.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using IXRARIX.Data.Report;
using IXRARIX.ShapeBuilder.Data.Loads;

namespace IXRARIX.ShapeBuilder.Data.Reporting
{
    public class TextReport : BaseTextReport, IProgramTextReport
    {
        private List<IReportTable> mReportedTables;

        public TextReport(IReadOnlyProject project, ReportStatus status = ReportStatus.SystemReport)
            : base(status)
        {
            this.Project = project;
        }

        public TextReport(IReadOnlyProject project, ReportStatus status, ITextReport style)
            : base(status)
        {
            // Project is asserted only when the status is neither CustomerStyle nor IXRARIXStyle.
            Core.Utility.Debugging.AssertObject(style, "must not be null");

            if (status != ReportStatus.CustomerStyle && status != ReportStatus.IXRARIXStyle)
            {
                Core.Utility.Debugging.AssertObject(project, "project must be defined");
            }

            this.Project = project;
            this.CopyStyle(style);
        }

        public TextReport(IReadOnlyProject project, IEnumerable<IXRARIX.Data.IBaseData> selectedModelItems)
            : base(ReportStatus.SystemReport)
        {
            this.Project = project;
            AddTablesForTypes(selectedModelItems);
        }

        public TextReport(IReadOnlyProject project)
            : base(ReportStatus.SystemReport)
        {
            this.Project = project;
            AddResultTables();
        }
        
        public IReadOnlyList<IReportTable> GetGeneratedReportTables()
        {
            // Generation must run first, because HaveGeneratedRows is read while the list is
            // built.
            this.GenerateReport();

            SetupReportedTables();

            return this.mReportedTables;
        }

        private void SetupReportedTables()
        {
            // Check if there are subtables to use instead of this:
            mReportedTables = new List<IReportTable>();

            foreach (var table in this.IncludedTables)
            {
                // A table with subtables contributes all of its subtables regardless of its own
                // generated rows, and is not added itself.
                if (table.HasSubTables)
                {
                    foreach (var subTable in table.SubTables)
                    {
                        mReportedTables.Add(subTable);
                    }
                    continue;
                }

                if (table.HaveGeneratedRows)
                {
                    mReportedTables.Add(table);
                }
            }
        }
        
        private void AddTablesForTypes(IEnumerable<IXRARIX.Data.IBaseData> items)
        {
            List<Type> cachedTypes = new List<Type>(); // for performance improvements

            foreach (var item in items)
            {
                var type = item.GetType();

                // Each runtime type is handled once, so a selection of many items of the same type
                // scans AvailableTables only for the first of them.
                if (cachedTypes.Contains(type))
                {
                    continue;
                }

                cachedTypes.Add(type);

                foreach (var table in this.AvailableTables)
                {
                    // DataType must equal the item's exact runtime type, so a table for a base
                    // type does not match a derived item. Results and Design tables are left out
                    // here.
                    if (table.DataType == type && 
                        table.WouldGenerateRows(this) && 
                        table.Group != TableGroup.Results && 
                        table.Group != TableGroup.Design)
                    {
                        AddTable(table);

                        if (mFilters.ContainsKey(type))
                        {
                            // When the report keeps a filter for this type, the filter is switched
                            // to show only the selected items.
                            mFilters[type].FilterSetting = ModelObjectFilter.ShowSelected;
                        }
                    }
                }
            }
        }

        private void AddResultTables()
        {
            // Only primary result tables that would produce rows are added, and each gets the
            // default max/min extreme filter.
            var tables = AvailableTables.Where(table => table.WouldGenerateRows(this) && 
                                                        table.Group == TableGroup.Results && 
                                                        table.IsPrimary)
                                        .OrderByDescending(t => t.DataType, ResultTableComparer.Instance);

            foreach (var table in tables)
            {
                var found = AddTable(table);
                found.ExtremeFilter = ExtremeFilter.MaxMinDefault;
            }
        }

        private class ResultTableComparer : IComparer<Type>
        {
            public static ResultTableComparer Instance { get; } = new ResultTableComparer();

            public int Compare(Type x, Type y)
            {
                return InternalCompare(x, y);
            }

            /// <summary>
            /// Null ranks below any type and Load ranks above every other type, so the descending
            /// sort in AddResultTables puts Load tables ahead of the rest.
            /// </summary>
            private static int InternalCompare(Type x, Type y)
            {
                if (ReferenceEquals(x, y))
                {
                    return 0;
                }

                if (x == null)
                {
                    return -1;
                }

                if (y == null)
                {
                    return 1;
                }

                if (x == typeof (Load) && y == typeof (Load))
                {
                    return 0;
                }

                if (x == typeof (Load))
                {
                    return 1;
                }

                return -1;
            }
        }


        public IReadOnlyProject Project { get; }
    }
}
