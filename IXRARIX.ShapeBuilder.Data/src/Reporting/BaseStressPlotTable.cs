/*
 * Base for tables that show a stress result plot, drawn by a shared static Plotter for a given
 * ResultDisplay type. The table has content only with mesh results, a non-zero load and a plotter
 * set. Its bitmap is drawn once on first access and then cached.
 */
using System;
using System.Drawing;
using System.Windows.Media.Imaging;
using IXRARIX.Core;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Core.Utility;
using IXRARIX.Core.Utility.Reporting;
using IXRARIX.Core.Units;
using IXRARIX.Data;
using IXRARIX.Data.Report;

namespace IXRARIX.ShapeBuilder.Data.Reporting
{
	public abstract class BaseStressPlotTable : GraphicTable
	{
		public delegate BitmapSource PlottingFunc(ResultDisplay type);

		private readonly ResultDisplay mType;

		private readonly Lazy<Bitmap> mBitMap;

		public static PlottingFunc Plotter { get; set; }

		protected BaseStressPlotTable(string title, ResultDisplay type)
			: base(title, TableGroup.Graphic)
		{
			mType = type;
			WidthType = TableWidthType.Full;
			GroupingID = 5;
		    mBitMap = new Lazy<Bitmap>(() => GetFromSource(Plotter(mType)));
        }

		public override bool IsAvailableForProject(IReadOnlyProject project)
		{
			return project.MeshResults != null && project.Load != null && project.Load.NotZero();
		}

		public override bool WouldGenerateRows(ITextReport report)
		{
			return GenerateTable(report, true);
		}

		protected override bool GenerateTable(IProgramTextReport report, bool testOnly)
		{
			return IsAvailableForProject(report.Project) && Plotter != null;
		}
		public override Bitmap Bitmap => mBitMap.Value;

		/// <summary>
		/// Unlike Bitmap, this calls the plotter on every access.
		/// </summary>
		public BitmapSource Source => Plotter(mType);
	}
}
