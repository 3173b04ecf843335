/*
 * Builds a full-width table with one row per shear flow location from the project's ShearFlow
 * collection, giving the name, the first moments Qx and Qy, and f(Vx) and f(Vy). The table is
 * available only when ShearFlow is non-null and has at least one entry. On a real run
 * GenerateTable first calls UpdateColumnHeaders, which clears the footnote and, when the section
 * properties had multiple moduli, stars the Qx and Qy headers and sets the footnote. Only after
 * that are the rows added.
 */
using IXRARIX.Core;
using IXRARIX.Core.Utility;
using IXRARIX.Core.Utility.Reporting;
using IXRARIX.Core.Units;
using IXRARIX.Data;
using IXRARIX.Data.Report;
using System.Linq;


namespace IXRARIX.ShapeBuilder.Data.Reporting
{
	/// <summary>
	/// One row per shear flow location, giving first moments Qx and Qy and the flows per unit shear
	/// force.
	/// </summary>
	internal class ShearFlowTable : BaseReportTable
	{
		public const string TitleString = "Shear Flow";
		public ShearFlowTable()
			: base(TitleString, TableGroup.Results)
		{
			AddTableColumn("Name");
			AddTableColumn("Qx", ETUnit.AreaCubed);
			AddTableColumn("Qy", ETUnit.AreaCubed);
			AddTableColumn("f(Vx)", ETUnit.InverseLength);
			AddTableColumn("f(Vy)", ETUnit.InverseLength);
			ResetTableDefaults();
			ShowColumnHeaders = true;
			WidthType = TableWidthType.Full;
			GroupingID = 4;
		}

		public override ReportTable CloneDefault()
		{
			return new ShearFlowTable();
		}

		public override string Description
		{
			get { return "Displays the shear flow for each individual part and/or each specified shear flow location."; }
		}

		public override System.Type DataType
		{
			get { return typeof(string); }
		}

		public override bool IsAvailableForProject(IReadOnlyProject project)
		{
			return project?.ShearFlow != null && project.ShearFlow.Any();
		}

		protected override bool GenerateTable(IProgramTextReport report, bool testOnly)
		{
			var availableForProject = IsAvailableForProject(report.Project);
			// A test run stops here, so it reports the same availability as a real run but adds no
			// rows and leaves the headers and footnote as they are.
			if (testOnly) return availableForProject;
			if (!availableForProject)
				return false;
			// The footnote is reset on every real run, but headers are only ever starred here,
			// never unstarred.
			UpdateColumnHeaders(report);
			foreach (var shearflowPart in report.Project.ShearFlow)
			{
				TableRow row = AddRow();
				// yy steps through columns 0 to 4 in the order they were added in the constructor,
				// so the cells must stay in that order.
				int yy = 0;
				row.AddCell(yy++, shearflowPart.Name);
				row.AddCell(yy++, shearflowPart.Qx);
				row.AddCell(yy++, shearflowPart.Qy);
				row.AddCell(yy++, shearflowPart.Fvx);
				row.AddCell(yy, shearflowPart.Fvy);
			}
			return true;
		}

		private string mFootnote;
		public override string Footnote
		{
			get { return mFootnote; }
		}

		private void UpdateColumnHeaders(IProgramTextReport report)
		{
			mFootnote = null;
			// This reads SimpleSectionProperties without a null check, so shear flow results are
			// expected to come with section properties.
			if (report.Project.SimpleSectionProperties.HadMultipleModuli)
			{
				ModifyTableColumnHeader("Qx", "Qx*");
				ModifyTableColumnHeader("Qy", "Qy*");
				mFootnote = "* means transformed by E/E_base";
			}
		}
	}
}
