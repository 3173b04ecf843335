/*
 * Lists the loads applied to the section, one row per load result, with name, value in current
 * units, unit label and description. A result named "System" is not shown as a row; its value
 * becomes the footnote instead. The table is always available, but it only counts as key
 * information when the load is non-zero.
 */
using System;
using IXRARIX.ShapeBuilder.Data;
using IXRARIX.ShapeBuilder.Data.Loads;
using IXRARIX.Core;
using IXRARIX.Core.Utility;
using IXRARIX.Core.Utility.Reporting;
using IXRARIX.Core.Units;
using IXRARIX.Data;
using IXRARIX.FEA.Load;
using IXRARIX.Data.Materials;
using IXRARIX.Data.Report;
using System.Linq;

namespace IXRARIX.ShapeBuilder.Data.Reporting
{
	internal class LoadsTable : BaseReportTable
	{
		private string mFootnote;
		public const string TitleString = "Applied Loads";
		public LoadsTable()
			: base(TitleString, TableGroup.Loads, false)
		{
			AddTableColumn("Property", enableDisable:true, invisible:false);
			AddTableColumn("Value", ETUnit.unitless, enableDisable:true, invisible:false);
			AddTableColumn("Units", enableDisable:true, invisible:false);
			AddTableColumn("Definition", enableDisable: false, invisible: false);
			ResetTableDefaults();
			ShowColumnHeaders = false;
			WidthType = TableWidthType.Third;
			GroupingID = 2;
		}

		public override string Description
		{
			get { return "The body-force loads applied to the section for analysis."; }
		}

		public override System.Type DataType
		{
			get { return typeof(Load); }
		}

		public override bool IsAvailableForProject(IReadOnlyProject project)
		{
			return true;
		}

		public override bool HasKeyInfo(IReadOnlyProject project)
		{
			return project.Load.NotZero();
		}

		public override ReportTable CloneDefault()
		{
			return new LoadsTable();
		}

		public override string Footnote
		{
			get { return mFootnote; }
		}

		protected override bool GenerateTable(IProgramTextReport report, bool testOnly)
		{
			var hadRows = false;
			var project = report.Project;
			if (IsAvailableForProject(project))
			{
				var results = project.Load.Report().Results;
				// Any result at all sets hadRows, including a lone "System" entry. Such a report
				// returns true even though it adds no rows.
				if (results!=null && results.Any()) hadRows = true;
				if (!testOnly && hadRows)
				{
					foreach (ReportResult result in results)
					{
						if (result.Name == "System")
						{
							// The footnote is only set here, so it keeps its earlier value when no
							// "System" result appears.
							mFootnote = "Loads applied to: " + result.Value;
							continue;
						}
						TableRow row = AddRow();
						row.AddCell(0, result.Name);
						// Uses the shared value and unit split; a result that is neither an
						// integer nor a double result throws.
						Tuple<double, string> buildUnits = BaseSimpleTable.SplitUnits(result);
						row.AddCell(1, buildUnits.Item1);
						row.AddCell(2, buildUnits.Item2);
						row.AddCell(3, result.Description);
					}
				}
			}
			return hadRows;
		}
	}
}
