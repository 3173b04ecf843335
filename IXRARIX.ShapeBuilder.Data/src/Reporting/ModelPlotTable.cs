/*
 * Shows the model sketch as an image, drawn by a static plotter registered through SetPlotter. The
 * table has content only once a plotter is set. Bitmap is drawn on first access and cached per
 * instance, while Source calls the plotter again each time.
 */
using IXRARIX.Core;
using IXRARIX.Core.Utility;
using IXRARIX.Core.Utility.Reporting;
using IXRARIX.Core.Units;
using IXRARIX.Data;
using IXRARIX.Data.Report;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Media.Imaging;


namespace IXRARIX.ShapeBuilder.Data.Reporting
{
	public class ModelPlotTable : GraphicTable
	{
		public const string TitleString = "Sketch View";
		private static PlottingFunc mPlotter;
		public delegate BitmapSource PlottingFunc();
		readonly Lazy<Bitmap> mBitMap;

		public ModelPlotTable()
			: base("Sketch View", TableGroup.Graphic)
		{
			WidthType = TableWidthType.Full;
			GroupingID = 0;
			// The lambda reads the static field when it first runs, so a plotter set after
			// construction but before first access is still used.
			mBitMap = new Lazy<Bitmap>(() => GetFromSource(mPlotter()));
		}

		public override bool IsAvailableForProject(IReadOnlyProject project)
		{
			return true;
		}

		public override bool WouldGenerateRows(ITextReport report)
		{
			return GenerateTable(report, true);
		}

		public override ReportTable CloneDefault()
		{
			return new ModelPlotTable();
		}

		protected override bool GenerateTable(IProgramTextReport report, bool testOnly)
		{
			return IsAvailableForProject(report.Project) && mPlotter != null;
		}

		public static void SetPlotter(PlottingFunc func)
		{
			mPlotter = func;
		}

		public override Bitmap Bitmap => mBitMap.Value;

		public BitmapSource Source => mPlotter();
	}
}
