/*
 * Base for report tables that show a stress plot image instead of rows. Images come from the
 * static Plotter delegate, which every instance shares and which turns a ResultDisplay choice into
 * a bitmap source. The table counts as generated only when the project has mesh results and a
 * nonzero load and Plotter is set.
 */
using IXRARIX.Data.Report;
using System;
using System.Drawing;
using System.Windows.Media.Imaging;

namespace IXRARIX.ShapeBuilder.Data.Reporting
{
    public abstract class BaseStressPlotTable : GraphicTable
    {
        public delegate BitmapSource PlottingFunc(ResultDisplay type);


        public static PlottingFunc Plotter { get; set; }


        private readonly ResultDisplay mType;

        private readonly Lazy<Bitmap> mBitMap;


        protected BaseStressPlotTable(string title, ResultDisplay type)
            : base(title, TableGroup.Graphic)
        {
            mType = type;
            WidthType = TableWidthType.Full;
            GroupingID = 5;
            // The plot is drawn on the first read of Bitmap and reused after that, so Plotter must
            // be set by then. Source, by contrast, calls Plotter on every read.
            mBitMap = new Lazy<Bitmap>(() => GetFromSource(Plotter(mType)));
        }


        public override bool IsAvailableForProject(IReadOnlyProject project)
        {
            return project.MeshResults != null && project.Load != null && project.Load.NotZero();
        }

        public override bool WouldGenerateRows(ITextReport report)
        {
            var programReport = report as IProgramTextReport;
            return programReport != null && GenerateTable(programReport, true);
        }

        protected override bool GenerateTable(IProgramTextReport report, bool testOnly)
        {
            return IsAvailableForProject(report.Project) && Plotter != null;
        }


        public override Bitmap Bitmap => mBitMap.Value;

        public BitmapSource Source => Plotter(mType);
    }
}
