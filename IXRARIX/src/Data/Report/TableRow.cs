using System.Collections.Generic;
using System.Linq;
using IXRARIX.Core.Units;

namespace IXRARIX.Data.Report
{
    /// <summary>
    /// How a report table filters results that come in many cases: all of them, or only the
    /// extremes.
    /// </summary>
    public enum ExtremeFilter
    {
        ShowAll,
        MaxMinDefault
    }

    /// <summary>
    /// One cell: the text shown, and the number behind it when the cell holds one.
    /// </summary>
    public sealed class TableCell
    {
        public static TableCell Empty { get; } = new TableCell(string.Empty, null);

        public TableCell(string text, double? value)
        {
            Text = text ?? string.Empty;
            Value = value;
        }

        public string Text { get; }

        public double? Value { get; }

        public override string ToString() => Text;
    }

    /// <summary>
    /// A row of a report table, one cell per available column of the table. A number is shown as its
    /// column says: in the current units of the column's quantity.
    /// </summary>
    public sealed class TableRow
    {
        private readonly IReadOnlyList<TableColumn> mColumns;
        private readonly TableCell[] mCells;

        internal TableRow(IReadOnlyList<TableColumn> columns)
        {
            mColumns = columns;
            mCells = Enumerable.Repeat(TableCell.Empty, columns.Count).ToArray();
        }

        public IReadOnlyList<TableCell> Cells => mCells;

        public void AddCell(int column, string text)
        {
            mCells[column] = new TableCell(text, null);
        }

        public void AddCell(int column, double value)
        {
            mCells[column] = new TableCell(mColumns[column].PhysicalText(value), value);
        }

        internal TableCell Cell(TableColumn column) => mCells[column.Index];
    }

    /// <summary>
    /// A column of a report table. A column with a quantity (UnitType) holds numbers in internal
    /// units and names the current unit in its sub header; a unitless column holds numbers already
    /// converted, or text.
    /// </summary>
    public sealed class TableColumn : ITableColumn
    {
        internal TableColumn(int index, string header, ColumnType type, ETUnit unit, bool isDefault, bool invisible)
        {
            Index = index;
            Header = header;
            ColumnType = type;
            UnitType = unit;
            IsDefaultColumn = isDefault;
            IsInvisible = invisible;
        }

        internal int Index { get; }

        /// <summary>
        /// A hidden column is never shown unless included on purpose.
        /// </summary>
        internal bool IsInvisible { get; }

        public string Header { get; internal set; }

        public string TipText => Header;

        public string SubHeader
        {
            get
            {
                string label = ColumnType == ColumnType.Physical ? Unit.showUnit(UnitType) : string.Empty;
                return label.Length > 0 ? "(" + label + ")" : string.Empty;
            }
        }

        public ColumnType ColumnType { get; }

        public ETUnit UnitType { get; }

        public bool IsDefaultColumn { get; }

        public bool AllowsExtremes => ColumnType != ColumnType.Text;

        public string PhysicalText(double value) => Unit.show(UnitType, value, ETUnitFormat.Normal, -1, ETShowUnit.NO_UNIT);

        public double TableFractionWidth { get; internal set; } = 1.0;

        public Justification Justification => ColumnType == ColumnType.Text ? Justification.Left : Justification.Right;

        public override string ToString() => Header;
    }
}
