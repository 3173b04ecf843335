/*
 * Report table holding one image instead of rows. It keeps a copy of a WPF BitmapSource and turns
 * it into a System.Drawing Bitmap by encoding it as PNG in memory and decoding the result. It is
 * always available and has content only while a source is set. Subclasses can replace the source
 * through SetSource or override Bitmap to draw on demand.
 */
using System;
using IXRARIX.Core;
using IXRARIX.Core.Utility;
using IXRARIX.Core.Utility.Reporting;
using IXRARIX.Core.Units;
using IXRARIX.Data;
using IXRARIX.Data.Report;
using System.IO;
using System.Drawing.Imaging;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Drawing;

namespace IXRARIX.ShapeBuilder.Data.Reporting
{
	public class GraphicTable : BaseReportTable
	{
		private BitmapSource mSource;
		public GraphicTable()
			: this("Graphic Table", null)
		{ }
		public GraphicTable(string title, TableGroup group)
			: base(title, group)
		{
			mSource = null;
			ResetTableDefaults();
			ShowColumnHeaders = false;
		}
		public GraphicTable(string title, BitmapSource source, TableWidthType width = TableWidthType.Full)
			:base(title, TableGroup.Graphic)
		{
			// CloneCurrentValue stores a copy, so later changes to the caller's source do not
			// reach the table.
			mSource = source?.CloneCurrentValue();
			ResetTableDefaults();
			ShowColumnHeaders = false;
			WidthType = width;
		}

		public override string Description
		{
			get { return "Displays a graphic image."; }
		}

		public override ReportTable CloneDefault()
		{
			return new GraphicTable(Title, mSource, mWidthType);
		}

		public override Type DataType
		{
			get { return typeof(string); }
		}

		public override bool WouldGenerateRows(ITextReport report)
		{
			return mSource != null;
		}

		protected override bool GenerateTable(IProgramTextReport report, bool testOnly)
		{
			return WouldGenerateRows(report);
		}

		public override bool IsAvailableForProject(IReadOnlyProject project)
		{
			return true;
		}

		public virtual Bitmap Bitmap => GetFromSource(mSource);

		protected Bitmap GetFromSource(BitmapSource source)
		{
			if (source == null) return null;
			PngBitmapEncoder png = new PngBitmapEncoder();
			png.Frames.Add(BitmapFrame.Create(source));
			using (MemoryStream stream = new MemoryStream())
			{
				png.Save(stream);
				// The decoded bitmap is copied into a new Bitmap so the result does not depend on
				// the memory stream, which is disposed on return.
				using (Bitmap decoded = new Bitmap(stream))
					return new Bitmap(decoded);
			}
		}

		protected void SetSource(BitmapSource source)
		{
			mSource = source?.CloneCurrentValue();
		}
	}
}
