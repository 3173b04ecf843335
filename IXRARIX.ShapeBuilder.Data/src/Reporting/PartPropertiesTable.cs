/*
 * Reports one row per section part with its material, modulus, modular ratio to the base material,
 * area, inertias and centroid. The file also defines SectionResult, a double result that marks
 * values transformed by the modulus or yield-strength ratio. When the section had multiple moduli,
 * the Area, I1 and I2 headers get a star and a footnote explains it. SectionResult adds stars to
 * result names and appends the matching note to descriptions. It also keeps the plain description
 * for tables that show the note as a footnote.
 */
using System;
using System.Linq;
using IXRARIX.ShapeBuilder.Data;
using IXRARIX.Core;
using IXRARIX.Core.Engineering;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Core.Utility;
using IXRARIX.Core.Utility.Reporting;
using IXRARIX.Core.Units;
using IXRARIX.Data;
using IXRARIX.Data.Materials;
using IXRARIX.Data.Report;

namespace IXRARIX.ShapeBuilder.Data.Reporting
{
	public class PartPropertiesTable : BaseReportTable
	{
		public const string TitleString = "Individual Part Properties";
		public PartPropertiesTable()
			: base(TitleString, TableGroup.Results)
		{
			AddTableColumn("Name");
			AddTableColumn("Material");
			AddTableColumn("E", ETUnit.Pressure);
			AddTableColumn("n", ETUnit.unitless);
			AddTableColumn("Area", ETUnit.Area);
			AddTableColumn("I1", ETUnit.AreaSquared);
			AddTableColumn("I2", ETUnit.AreaSquared);
			AddTableColumn("Xc", ETUnit.Length);
			AddTableColumn("Yc", ETUnit.Length);
			AddTableColumn("IX", ETUnit.AreaSquared);
			AddTableColumn("IY", ETUnit.AreaSquared);
			ResetTableDefaults();
			ShowColumnHeaders = true;
			WidthType = TableWidthType.Full;
			GroupingID = 4;
		}

		public override ReportTable CloneDefault()
		{
			return new PartPropertiesTable();
		}

		public override string Description
		{
			get { return "Displays one row per part of the overall shape, with the part's individual properties, transformed when necessary."; }
		}

		public override System.Type DataType
		{
			get { return typeof(string); }
		}

		public override bool IsAvailableForProject(IReadOnlyProject project)
		{
			return project?.SimpleSectionProperties!=null 
				&& project.SimpleSectionProperties.Parts.Any();
		}

		protected override bool GenerateTable(IProgramTextReport report, bool testOnly)
		{
			var availableForProject = IsAvailableForProject(report.Project);
			// Test-only mode returns availability without touching headers, footnote or rows.
			if (testOnly) return availableForProject;
			if (!availableForProject)
				return false;
			// Headers and footnote are updated before rows are added, and every generation clears
			// the footnote first.
			UpdateColumnHeaders(report);
			foreach (var part in report.Project.SimpleSectionProperties.Parts)
			{
				var mat = part.Material;
				TableRow row = AddRow();
				// Cell indexes must follow the column order added in the constructor, from Name at
				// 0 to IY at 10.
				int yy = 0;
				row.AddCell(yy++, part.Name);
				// A material that is not a Material shows "Unknown" as its name but still supplies
				// E.
				row.AddCell(yy++, (mat as Material)?.ShortName ?? "Unknown");
				row.AddCell(yy++, mat.E);
				// Modular ratio n = E / E_base; for example, E = 200 with a base E of 100 gives n
				// = 2.
				row.AddCell(yy++, mat.E / report.Project.Model.BaseMaterial.E);
				row.AddCell(yy++, part.Properties.Area);
				row.AddCell(yy++, part.Properties.I1);
				row.AddCell(yy++, part.Properties.I2);
				row.AddCell(yy++, part.Properties.CentroidX);
				row.AddCell(yy++, part.Properties.CentroidY);
				row.AddCell(yy++, part.Properties.Ix);
				row.AddCell(yy, part.Properties.Iy);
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
			if (report.Project.SimpleSectionProperties.HadMultipleModuli)
			{
				ModifyTableColumnHeader("Area", "Area*");
				ModifyTableColumnHeader("I1", "I1*");
				ModifyTableColumnHeader("I2", "I2*");
				mFootnote = "* means transformed by E/E_base";
			}
		}
	}

	public class SectionResult : DoubleReportResult
	{
		public SectionResult(string name, double? value, ETUnit dimension, string description, bool emod,
			bool fymod)
			: base(FullName(name, emod, fymod), value, dimension, FullDescription(description, emod, fymod))
		{
			EMod = emod;
			FyMod = fymod;
			ShortDescription = description;
		}
		public const string E_Mod_Note = "* means transformed by E/E_base";
		public const string Fy_Mod_Note = "** means transformed by Fy/Fy_base";

		public bool EMod
		{
			get;
		}

		public bool FyMod
		{
			get;
		}


		public string ShortDescription
		{
			get;
		}

		private static string FullName(string name, bool emod, bool fymod)
		{
			// emod is checked first, so a result with both flags gets one star and only the E
			// note.
			if (emod) return name + "*";
			if (fymod) return name + "**";
			return name;
		}
		private static string FullDescription(string description, bool emod, bool fymod)
		{
			if (emod) return App(description, E_Mod_Note);
			if (fymod) return App(description, Fy_Mod_Note);
			return description;
		}
		private static string App(string description, string note)
		{
			return description + ", " + note;
		}
	}
}
