using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Units;
using IXRARIX.Core.Utility;
using IXRARIX.Data.Annotations;
using IXRARIX.Data.Preferences;

namespace IXRARIX.Data.Report
{
    /// <summary>
    /// How the rows of one kind of model object are filtered in the tables of a report.
    /// </summary>
    public sealed class ObjectFilter
    {
        public ModelObjectFilter FilterSetting { get; set; }

        /// <summary>
        /// With ShowNameMatch, the text an object's name must contain (case ignored).
        /// </summary>
        public string NameFilter { get; set; } = string.Empty;

        public UnnamedObjectFilter UnnamedFilter { get; set; }
    }

    /// <summary>
    /// A text report: the tables it includes in their order, the table selected in the report view,
    /// and the filters of its model objects. The tables make their rows when the report is generated.
    /// </summary>
    public class BaseTextReport : ITextReport
    {
        private const int CURRENT_VERSION = 20261214;

        protected readonly Dictionary<Type, ObjectFilter> mFilters = new Dictionary<Type, ObjectFilter>();
        private readonly List<ReportTable> mTables = new List<ReportTable>();

        public BaseTextReport(ReportStatus status)
        {
            Status = status;
            Name = "Report";
        }

        #region Preferences

        public static FontPreference PageTitleFont { get; } = new FontPreference("Page Title Font", new IXRARIXFont("Arial", 14, IXRARIXFontStyle.Bold), false);

        public static FontPreference TableTitleFont { get; } = new FontPreference("Table Title Font", new IXRARIXFont("Arial", 11, IXRARIXFontStyle.Bold), false);

        public static FontPreference TableTextFont { get; } = new FontPreference("Table Text Font", new IXRARIXFont("Arial", 9, IXRARIXFontStyle.Regular), false);

        public static FontPreference HeaderFont { get; } = new FontPreference("Header Font", new IXRARIXFont("Arial", 9, IXRARIXFontStyle.Bold), false);

        public static FontPreference FooterFont { get; } = new FontPreference("Footer Font", new IXRARIXFont("Arial", 8, IXRARIXFontStyle.Regular), false);

        /// <summary>
        /// An image file shown in the page header, or empty for none.
        /// </summary>
        public static StringPreference CustomImageFilePath { get; } = new StringPreference("Custom Header Image", string.Empty, true, "Image files (*.png;*.jpg;*.bmp)|*.png;*.jpg;*.bmp");

        public static BoolPreference PrintLandscape { get; } = new BoolPreference("Print Landscape", false);

        public static PhysicalPreference LeftMargin { get; } = Margin("Left Margin");

        public static PhysicalPreference RightMargin { get; } = Margin("Right Margin");

        public static PhysicalPreference TopMargin { get; } = Margin("Top Margin");

        public static PhysicalPreference BottomMargin { get; } = Margin("Bottom Margin");

        /// <summary>
        /// Height of the page header band, a length (inches internally).
        /// </summary>
        public static PhysicalPreference HeaderHeight { get; } = new PhysicalPreference("Header Height", 0.6, ETUnit.Length, 0.0, 3.0);

        private static PhysicalPreference Margin(string name) => new PhysicalPreference(name, 0.5, ETUnit.Length, 0.0, 3.0);

        #endregion

        #region ITextReport

        public string Name { get; set; }

        public ReportStatus Status { get; }

        public bool IsCustomerStyle => Status == ReportStatus.CustomerStyle;

        public ModelObjectFilter Filter<T>() => FilterOf(typeof(T))?.FilterSetting ?? ModelObjectFilter.ShowAll;

        public string NameFilterString<T>() => FilterOf(typeof(T))?.NameFilter ?? string.Empty;

        public UnnamedObjectFilter UnnamedFilter<T>() => FilterOf(typeof(T))?.UnnamedFilter ?? UnnamedObjectFilter.ShowAll;

        /// <summary>
        /// The program has no service or result cases to filter by.
        /// </summary>
        public IReadOnlyList<string> ServiceCaseNameFilter => Array.Empty<string>();

        public IReadOnlyList<string> ResultCaseNameFilter => Array.Empty<string>();

        public IReadOnlyList<IReportTable> AvailableTables => TableFactory.Instance.Tables;

        public IReadOnlyList<IReportTable> IncludedTables => mTables;

        public bool NeedsGeneration => mTables.Any(t => !t.IsGenerated);

        public IReportTable SelectedTable { get; private set; }

        public bool ContainsFilterableType(Type t) => mFilters.ContainsKey(t);

        public bool HasSideBySideTables => mTables.Any(t => t.IsCompressedHorizontally);

        public string AsDelimitedText(char delim)
        {
            GenerateReport();
            return string.Join(Environment.NewLine, mTables.Where(t => t.GeneratedRowCount > 0).Select(t => t.AsDelimitedText(this, delim)));
        }

        /// <summary>
        /// Whether the filter of the object's kind lets it into the tables.
        /// </summary>
        public bool Show<T>(T obj) where T : BaseData
        {
            ObjectFilter filter = FilterOf(obj.GetType()) ?? FilterOf(typeof(T));
            if (filter == null)
            {
                return true;
            }
            if (string.IsNullOrEmpty(obj.Name) && filter.UnnamedFilter == UnnamedObjectFilter.ShowSelected)
            {
                return obj.IsSelected;
            }
            switch (filter.FilterSetting)
            {
                case ModelObjectFilter.ShowSelected:
                    return obj.IsSelected;
                case ModelObjectFilter.ShowNameMatch:
                    return (obj.Name ?? string.Empty).Contains(filter.NameFilter, StringComparison.CurrentCultureIgnoreCase);
                default:
                    return true;
            }
        }

        private ObjectFilter FilterOf(Type type) => mFilters.TryGetValue(type, out ObjectFilter filter) ? filter : null;

        #endregion

        #region Tables

        /// <summary>
        /// Makes the rows of every table that has none made since it was last cleared.
        /// </summary>
        public void GenerateReport()
        {
            foreach (ReportTable table in mTables.Where(t => !t.IsGenerated))
            {
                table.Generate(this);
            }
        }

        /// <summary>
        /// Marks every table for new rows, as after a change of the data they show.
        /// </summary>
        public void SetTablesDirty()
        {
            mTables.ForEach(t => t.ClearRows());
        }

        /// <summary>
        /// Includes a copy of table, with its title and layout, at the end of the report; a model
        /// object table brings in a filter for its kind of object.
        /// </summary>
        public ReportTable AddTable(IReportTable table)
        {
            Debugging.AssertObject(table, "table sent to AddTable");
            ReportTable added = Copy(table);
            mTables.Add(added);
            if (typeof(BaseData).IsAssignableFrom(added.DataType) && !mFilters.ContainsKey(added.DataType))
            {
                mFilters.Add(added.DataType, new ObjectFilter());
            }
            return added;
        }

        public void RemoveTable(IReportTable table)
        {
            mTables.Remove(table as ReportTable);
            if (SelectedTable == table)
            {
                SelectedTable = null;
            }
        }

        /// <summary>
        /// The report takes exactly these tables in this order; a table it did not hold yet is
        /// copied in.
        /// </summary>
        public void RearrangeTables(IReadOnlyList<IReportTable> includedTables)
        {
            List<ReportTable> arranged = includedTables
                .Select(t => mTables.Contains(t as ReportTable) ? (ReportTable)t : Copy(t))
                .ToList();
            mTables.Clear();
            mTables.AddRange(arranged);
            if (!mTables.Contains(SelectedTable as ReportTable))
            {
                SelectedTable = null;
            }
        }

        /// <summary>
        /// Selects the included table of that title; no such table (or null) clears the selection.
        /// </summary>
        public void SetSelectedTable(string tableName)
        {
            SelectedTable = mTables.FirstOrDefault(t => t.Title == tableName);
        }

        /// <summary>
        /// Null on success, else why the selected table was not renamed.
        /// </summary>
        public string RenameActiveTable(string tableName)
        {
            if (SelectedTable == null)
            {
                return "No table is selected.";
            }
            if (string.IsNullOrWhiteSpace(tableName))
            {
                return "A table needs a title.";
            }
            ((ReportTable)SelectedTable).Title = tableName;
            return null;
        }

        /// <summary>
        /// Takes the tables, their layout and the filters of another report.
        /// </summary>
        public void CopyStyle(ITextReport style)
        {
            Debugging.AssertObject(style, "style sent to CopyStyle");
            Name = style.Name;
            mTables.Clear();
            mTables.AddRange(style.IncludedTables.Select(Copy));
            SelectedTable = null;
            mFilters.Clear();
            if (style is BaseTextReport other)
            {
                foreach (var pair in other.mFilters)
                {
                    mFilters.Add(pair.Key, new ObjectFilter { FilterSetting = pair.Value.FilterSetting, NameFilter = pair.Value.NameFilter, UnnamedFilter = pair.Value.UnnamedFilter });
                }
            }
        }

        private static ReportTable Copy(IReportTable table)
        {
            ReportTable copy = table.CloneDefault();
            copy.CopyLayout(table);
            return copy;
        }

        #endregion

        #region Persistence

        /// <summary>
        /// Writes the name, the tables with their layout, and the filters. The rows are not kept; they
        /// are made again from the project.
        /// </summary>
        public void Write(BinaryWriter stream)
        {
            stream.Write(CURRENT_VERSION);
            stream.Write(Name ?? string.Empty);
            stream.Write(mTables.Count);
            foreach (ReportTable table in mTables)
            {
                stream.Write(table.GetType().FullName);
                stream.Write(table.Title);
                stream.Write((int)table.WidthType);
                stream.Write(table.GroupingID);
                stream.Write(table.ShowColumnHeaders);
                stream.Write(table.PageBreakBefore);
                stream.Write((int)table.ExtremeFilter);
                stream.Write(table.IncludedColumns.Count);
                foreach (ITableColumn column in table.IncludedColumns)
                {
                    stream.Write(IndexOf(table.AvailableColumns, column));
                }
            }
            stream.Write(mFilters.Count);
            foreach (var pair in mFilters)
            {
                stream.Write(pair.Key.FullName);
                stream.Write((int)pair.Value.FilterSetting);
                stream.Write(pair.Value.NameFilter);
                stream.Write((int)pair.Value.UnnamedFilter);
            }
            stream.Write(CURRENT_VERSION);
        }

        /// <summary>
        /// Reads what Write wrote. A table of a kind the program no longer offers is left out.
        /// </summary>
        public void Read(BinaryReader stream)
        {
            int version = stream.CheckVersion("TextReport", CURRENT_VERSION);
            Name = stream.ReadString();
            mTables.Clear();
            SelectedTable = null;
            int count = stream.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                ReportTable table = TableFactory.Instance.Find(stream.ReadString())?.CloneDefault();
                string title = stream.ReadString();
                var width = (TableWidthType)stream.ReadInt32();
                int grouping = stream.ReadInt32();
                bool headers = stream.ReadBoolean();
                bool pageBreak = stream.ReadBoolean();
                var extreme = (ExtremeFilter)stream.ReadInt32();
                int[] columns = Enumerable.Range(0, stream.ReadInt32()).Select(c => stream.ReadInt32()).ToArray();
                if (table == null)
                {
                    continue;
                }
                table.Title = title;
                table.WidthType = width;
                table.GroupingID = grouping;
                table.ShowColumnHeaders = headers;
                table.PageBreakBefore = pageBreak;
                table.ExtremeFilter = extreme;
                table.IncludedColumns = columns.Where(c => c >= 0 && c < table.AvailableColumns.Count).Select(c => table.AvailableColumns[c]).ToList();
                mTables.Add(table);
            }
            mFilters.Clear();
            int filters = stream.ReadInt32();
            for (int i = 0; i < filters; i++)
            {
                Type type = Type.GetType(stream.ReadString());
                var filter = new ObjectFilter
                {
                    FilterSetting = (ModelObjectFilter)stream.ReadInt32(),
                    NameFilter = stream.ReadString(),
                    UnnamedFilter = (UnnamedObjectFilter)stream.ReadInt32()
                };
                if (type != null)
                {
                    mFilters[type] = filter;
                }
            }
            stream.DoubleCheckVersion(version);
        }

        private static int IndexOf(IReadOnlyList<ITableColumn> columns, ITableColumn column)
        {
            for (int i = 0; i < columns.Count; i++)
            {
                if (columns[i] == column)
                {
                    return i;
                }
            }
            return -1;
        }

        #endregion
    }
}
