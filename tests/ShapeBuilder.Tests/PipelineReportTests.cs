using System;
using IXRARIX.Core.Units;
using IXRARIX.Data.Report;
using Xunit;

namespace ShapeBuilder.Tests
{
	public class PipelineReportTests
	{
		private sealed class PartTable : ReportTable
		{
			public static double Area = 2.0;

			public PartTable() : base("Parts", TableGroup.Results)
			{
				AddTableColumn("Name");
				AddTableColumn("Area", ETUnit.Area);
				AddTableColumn("Definition", enableDisable: false);
			}

			public override string Description => "Parts";

			public override Type DataType => typeof(string);

			public override ReportTable CloneDefault() => new PartTable();

			protected override bool GenerateTable(ITextReport report, bool testOnly)
			{
				if (!testOnly)
				{
					TableRow row = AddRow();
					row.AddCell(0, "Plate, left");
					row.AddCell(1, Area);
					row.AddCell(2, "area of the part");
				}
				return true;
			}
		}

		private static string Show(double area) => Unit.show(ETUnit.Area, area, ETUnitFormat.Normal, -1, ETShowUnit.NO_UNIT);

		[Fact]
		public void ReportTableRowsAreFormattedInTheColumnUnits()
		{
			var report = new BaseTextReport(ReportStatus.ProjectReport);
			var prototype = new PartTable();
			ReportTable table = report.AddTable(prototype);
			table.Title = "Part List";
			Assert.NotSame(prototype, table);

			// The description column shows only when asked for; a text field holding the
			// delimiter is quoted.
			string expected = "Part List\n" +
				$"Name,Area ({Unit.showUnit(ETUnit.Area)})\n" +
				$"\"Plate, left\",{Show(2.0)}\n";
			Assert.Equal(expected, report.AsDelimitedText(',').Replace("\r\n", "\n"));

			// Rows are kept until the report marks its tables dirty.
			PartTable.Area = 3.0;
			table.IncludedColumns = table.AvailableColumns;
			Assert.Contains(Show(2.0) + ",area of the part", report.AsDelimitedText(','));
			report.SetTablesDirty();
			Assert.Contains(Show(3.0) + ";area of the part", report.AsDelimitedText(';'));
		}
	}
}
