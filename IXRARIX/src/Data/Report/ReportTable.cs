using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using IXRARIX.Core.Units;
using IXRARIX.Core.Utility;

namespace IXRARIX.Data.Report
{
    /// <summary>
    /// A table of a text report. A derived table declares its columns in its constructor and fills
    /// its rows in GenerateTable; the report decides when the rows are made, and which columns,
    /// width and place the table takes.
    /// </summary>
    public abstract class ReportTable : IReportTable
    {
        private readonly List<TableColumn> mColumns = new List<TableColumn>();
        private List<TableColumn> mIncluded = new List<TableColumn>();
        private readonly List<TableRow> mRows = new List<TableRow>();
        private bool mGenerated;
        private bool mHasContent;
        protected TableWidthType mWidthType;

        protected ReportTable(string title, TableGroup group, bool isPrimary = true)
        {
            Debugging.AssertString(title, "title sent to ReportTable");
            DefaultTitle = title;
            Title = title;
            Group = group;
            IsPrimary = isPrimary;
            ShowColumnHeaders = true;
        }

        #region Table definition

        public string Title { get; set; }

        public string DefaultTitle { get; }

        public virtual string Footnote => null;

        public abstract string Description { get; }

        public abstract Type DataType { get; }

        public abstract ReportTable CloneDefault();

        public TableGroup Group { get; }

        public bool IsPrimary { get; }

        public bool IsAvailableForProductLevel => true;

        public bool EchoInput => false;

        public Conciseness ConcisenessLevel => Conciseness.Typical;

        public PlaneFilter PlatePlaneFilter => PlaneFilter.MidPlane;

        public bool NeedsPlaneFilter => false;

        public bool TableContains(Type T, bool allowIsDerivedFrom)
        {
            return allowIsDerivedFrom ? DataType.IsAssignableFrom(T) : DataType == T;
        }

        public bool RowsContain(IBaseData obj) => obj != null && DataType.IsInstanceOfType(obj);

        /// <summary>
        /// Fills the rows; with testOnly it only tells whether there would be any.
        /// </summary>
        protected abstract bool GenerateTable(ITextReport report, bool testOnly);

        public virtual bool WouldGenerateRows(ITextReport report) => GenerateTable(report, true);

        #endregion

        #region Layout

        public bool PageBreakBefore { get; set; }

        public bool DataAlignTop => true;

        public bool ShowColumnHeaders { get; set; }

        public bool WhiteColumnHeaders => false;

        public TableWidthType WidthType
        {
            get => mWidthType;
            set => mWidthType = value;
        }

        public int GroupingID { get; set; }

        public bool IsCompressedHorizontally => WidthType != TableWidthType.Full;

        public bool CouldShowExtremesOnly => false;

        public ExtremeFilter ExtremeFilter { get; set; }

        public int MemberResultLocations => 1;

        public bool IsSubTable => false;

        public IReportTable ParentTable => null;

        public bool HasSubTables => false;

        public IEnumerable<IReportTable> SubTables => Enumerable.Empty<IReportTable>();

        /// <summary>
        /// Back to the columns, width and grouping the table starts with.
        /// </summary>
        protected void ResetTableDefaults()
        {
            mIncluded = mColumns.Where(c => c.IsDefaultColumn && !c.IsInvisible).ToList();
            ShowColumnHeaders = true;
            WidthType = TableWidthType.Full;
            GroupingID = 0;
            PageBreakBefore = false;
        }

        /// <summary>
        /// Takes title, layout and included columns from a table of the same kind.
        /// </summary>
        internal void CopyLayout(IReportTable other)
        {
            Title = other.Title;
            WidthType = other.WidthType;
            GroupingID = other.GroupingID;
            ShowColumnHeaders = other.ShowColumnHeaders;
            PageBreakBefore = other.PageBreakBefore;
            ExtremeFilter = other.ExtremeFilter;
            if (other.AvailableColumns.Count == mColumns.Count)
            {
                IncludedColumns = other.IncludedColumns.Select(c => (ITableColumn)mColumns[((TableColumn)c).Index]).ToList();
            }
        }

        #endregion

        #region Columns

        public IReadOnlyList<ITableColumn> AvailableColumns => mColumns;

        public IReadOnlyList<ITableColumn> IncludedColumns
        {
            get => mIncluded;
            set => mIncluded = mColumns.Where(c => value.Contains(c)).ToList();
        }

        public bool IsColumnIncluded(ITableColumn column) => mIncluded.Contains(column);

        public bool IsColumnIncluded(int availbleIndex) => mIncluded.Contains(mColumns[availbleIndex]);

        /// <param name="enableDisable">whether the column is shown by default; others show only with descriptions</param>
        /// <param name="invisible">a column kept for its data and never shown by default</param>
        protected void AddTableColumn(string name, bool enableDisable = true, bool invisible = false)
        {
            AddColumn(name, ColumnType.Text, ETUnit.UNITLESS_UNIT, enableDisable, invisible);
        }

        /// <summary>
        /// A column of numbers of the given quantity.
        /// </summary>
        protected void AddTableColumn(string name, ETUnit unit, bool enableDisable = true, bool invisible = false)
        {
            AddColumn(name, ColumnType.Physical, unit, enableDisable, invisible);
        }

        private void AddColumn(string name, ColumnType type, ETUnit unit, bool isDefault, bool invisible)
        {
            Debugging.AssertString(name, "column name sent to " + DefaultTitle);
            var column = new TableColumn(mColumns.Count, name, type, unit, isDefault, invisible);
            mColumns.Add(column);
            if (isDefault && !invisible)
            {
                mIncluded.Add(column);
            }
        }

        protected void ModifyTableColumnHeader(string header, string newHeader)
        {
            TableColumn column = mColumns.FirstOrDefault(c => c.Header == header);
            if (column != null)
            {
                column.Header = newHeader;
            }
        }

        #endregion

        #region Rows

        public int SortColumn { get; set; } = -1;

        public ColumnSortOrder SortOrder { get; private set; }

        public void ToggleSortOrder()
        {
            SortOrder = SortOrder == ColumnSortOrder.Ascending ? ColumnSortOrder.Descending : ColumnSortOrder.Ascending;
        }

        protected TableRow AddRow()
        {
            var row = new TableRow(mColumns);
            mRows.Add(row);
            return row;
        }

        public void ClearRows()
        {
            mRows.Clear();
            mGenerated = false;
            mHasContent = false;
        }

        internal bool IsGenerated => mGenerated;

        public bool Generate(ITextReport report)
        {
            ClearRows();
            mHasContent = GenerateTable(report, false);
            mGenerated = true;
            return mHasContent;
        }

        /// <summary>
        /// A table without columns (a picture) counts as having rows when its generation succeeded.
        /// </summary>
        public bool HaveGeneratedRows => mRows.Count > 0 || (mHasContent && mColumns.Count == 0);

        public int GeneratedRowCount => mRows.Count;

        /// <summary>
        /// The rows in the order made, or sorted by SortColumn when one is set: by number where the
        /// cells hold numbers, else by text.
        /// </summary>
        public IReadOnlyList<TableRow> GeneratedRows
        {
            get
            {
                if (SortColumn < 0 || SortColumn >= mColumns.Count)
                {
                    return mRows;
                }
                Func<TableRow, TableCell> cell = r => r.Cells[SortColumn];
                IOrderedEnumerable<TableRow> sorted = SortOrder == ColumnSortOrder.Ascending
                    ? mRows.OrderBy(r => cell(r).Value ?? double.MinValue).ThenBy(r => cell(r).Text, StringComparer.CurrentCulture)
                    : mRows.OrderByDescending(r => cell(r).Value ?? double.MinValue).ThenByDescending(r => cell(r).Text, StringComparer.CurrentCulture);
                return sorted.ToList();
            }
        }

        public TableCell GeneratedCell(int row, int col) => GeneratedRows[row].Cell(mIncluded[col]);

        #endregion

        #region Output

        /// <summary>
        /// The included columns and generated rows as text. Each column's share of the table width is
        /// set here from the longest text it holds.
        /// </summary>
        public DataTable AsDataTable(bool forReportViewer, int maximumRowCount)
        {
            var table = new DataTable(Title);
            var names = new HashSet<string>();
            for (int i = 0; i < mIncluded.Count; i++)
            {
                string header = mIncluded[i].Header;
                string name = forReportViewer ? "Column" + i : (names.Add(header) ? header : header + " " + i);
                table.Columns.Add(new DataColumn(name, typeof(string)) { Caption = header });
            }
            IEnumerable<TableRow> rows = GeneratedRows;
            if (maximumRowCount > 0)
            {
                rows = rows.Take(maximumRowCount);
            }
            foreach (TableRow row in rows)
            {
                table.Rows.Add(mIncluded.Select(c => (object)row.Cell(c).Text).ToArray());
            }
            SetColumnWidths();
            return table;
        }

        private void SetColumnWidths()
        {
            const int MIN_WIDTH = 4;
            double[] widths = mIncluded
                .Select(c => (double)mRows.Select(r => r.Cell(c).Text.Length).Append(c.Header.Length).Append(MIN_WIDTH).Max())
                .ToArray();
            double total = widths.Sum();
            for (int i = 0; i < mIncluded.Count; i++)
            {
                mIncluded[i].TableFractionWidth = widths[i] / total;
            }
        }

        /// <summary>
        /// Title, column headers, rows and footnote, a line each, the fields separated by delim.
        /// The rows are made first if the report has not made them yet.
        /// </summary>
        public string AsDelimitedText(ITextReport report, char delim)
        {
            if (!mGenerated)
            {
                Generate(report);
            }
            var text = new StringBuilder();
            text.AppendLine(Quote(Title, delim));
            if (ShowColumnHeaders)
            {
                text.AppendLine(string.Join(delim, mIncluded.Select(c => Quote((c.Header + " " + c.SubHeader).Trim(), delim))));
            }
            foreach (TableRow row in GeneratedRows)
            {
                text.AppendLine(string.Join(delim, mIncluded.Select(c => Quote(row.Cell(c).Text, delim))));
            }
            if (!string.IsNullOrEmpty(Footnote))
            {
                text.AppendLine(Quote(Footnote, delim));
            }
            return text.ToString();
        }

        private static string Quote(string field, char delim)
        {
            return field.IndexOf(delim) >= 0 || field.Contains('"') ? "\"" + field.Replace("\"", "\"\"") + "\"" : field;
        }

        #endregion

        public override string ToString() => Title;
    }
}
