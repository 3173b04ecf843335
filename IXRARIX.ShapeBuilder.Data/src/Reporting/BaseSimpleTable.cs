/*
 * Builds a four-column table (property name, value in current units, unit label, definition) from
 * one subcategory of the project's simple section property report, picked by matching a group name
 * against category headings. GenerateTable finds that category and sets the footnote from its
 * section results. Unless it is only testing, it then adds one row per result. SplitUnits is
 * public and static so other tables can reuse the value and unit split, and subclasses only supply
 * the group name and title.
 */
using System;
using IXRARIX.Core;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Core.Utility;
using IXRARIX.Core.Utility.Reporting;
using IXRARIX.Core.Units;
using IXRARIX.Data;
using IXRARIX.Data.Report;
using System.IO;
using System.Collections.Generic;
using System.Linq;

namespace IXRARIX.ShapeBuilder.Data.Reporting
{
	public abstract class BaseSimpleTable : BaseReportTable
	{
		/// <summary>
		/// Matched as a substring of category headings; the first heading that contains it wins.
		/// </summary>
		private readonly string mGroupName;
		private string mFootnote;

		protected BaseSimpleTable(string groupName, string tableTitle)
			: base(tableTitle, TableGroup.Results)
		{
			mGroupName = groupName;
			AddTableColumn("Property");
			AddTableColumn("Value", ETUnit.unitless);
			AddTableColumn("Units");
			AddTableColumn("Definition", enableDisable: false);
			ResetTableDefaults();
			ShowColumnHeaders = false;
			WidthType = TableWidthType.Third;
			GroupingID = 1;
		}

		public override string Description
		{
			get { return "Basic geometric properties of the section: " + mGroupName; }
		}

		public override System.Type DataType
		{
			get { return typeof(string); }
		}

		public override bool IsAvailableForProject(IReadOnlyProject project)
		{
			return project?.SimpleSectionProperties != null;
		}

		protected override bool GenerateTable(IProgramTextReport report, bool testOnly)
		{
			var buffer = Category(report);
			// A missing project, property set or category gives null, and the empty sequence makes
			// the method add no rows and return false.
			var source = buffer ?? Enumerable.Empty<ReportResult>();
			// Runs in test-only mode too, so a test pass also replaces the earlier footnote.
			mFootnote = GetNote(source);
			if (!testOnly)
			{
				foreach (var prop in source)
				{
					TableRow row = AddRow();
					row.AddCell( 0, prop.Name );
					var buildUnits = SplitUnits( prop );
					row.AddCell( 1, buildUnits.Item1 );
					row.AddCell( 2, buildUnits.Item2 );
					row.AddCell( 3, Describe( prop ) );
				}
			}
			// True whenever the category has results, whether or not rows were added on this call.
			return source.Any();
		}

		private List<ReportResult> Category(IProgramTextReport report)
		{
			var properties = report?.Project.SimpleSectionProperties;
			var category = properties?.Report().SubCategories.FirstOrDefault(IsInGroup);
			return category?.Results.ToList();
		}

		private static string Describe(ReportResult result)
		{
			var sr = result as SectionResult;
			// Section results show their description without the appended transformation note,
			// because the note goes to the footnote.
			return sr?.ShortDescription ?? result.Description;
		}

		private static string GetNote(IEnumerable<ReportResult> results)
		{
			return GetNote(results.OfType<SectionResult>());
		}
		private static string GetNote(IEnumerable<SectionResult> results)
		{
			// The Fy note wins: if any result is Fy-modified, only that note is shown, even when
			// others are E-modified.
			if (results.Any(r => r.FyMod)) return SectionResult.Fy_Mod_Note;
			if (results.Any(r => r.EMod)) return SectionResult.E_Mod_Note;
			return null;
		}

		public override string Footnote
		{
			get { return mFootnote; }
		}

		/// <summary>
		/// Integer results are treated as unitless, and double results are converted from their own
		/// dimension. Any other result type throws ArgumentException.
		/// </summary>
		public static Tuple<double,string> SplitUnits(ReportResult result)
		{
			var intRes = result as IntReportResult;
			if (intRes != null)
				return Build(intRes.NumericValue, ETUnit.unitless);
			var doubRes = result as DoubleReportResult;
			if (doubRes != null) return Build(doubRes.NumericValue, doubRes.Dimension);
			throw new ArgumentException("Unsupported result type", nameof(result));
		}

		private static Tuple<double, string> Build(double? value, ETUnit unit)
		{
			// A missing value becomes NaN instead of failing, and the label comes from the same
			// unit, so value and label agree.
			return Tuple.Create(value.HasValue ? Unit.ConvertToCurrent(value.Value, unit) : Double.NaN, Unit.showUnit(unit));
		}

		private bool IsInGroup(ReportCategory cat)
		{
			return cat.Heading.Contains(mGroupName);
		}
	}
}
