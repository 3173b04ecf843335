// Stand-in for the Stimulsoft Reports.Wpf report engine: the drawing values of report components
// (rectangles and sizes in report units, brushes, borders, alignments) and the licence key holder.
// The stand-in only takes these values; it lays out and draws nothing.
using System;

namespace Stimulsoft.Base
{
	public static class StiLicense
	{
		/// <summary>
		/// Kept only; the stand-in engine checks no licence and unlocks nothing.
		/// </summary>
		public static string Key { get; set; }
	}
}

namespace Stimulsoft.Base.Drawing
{
	public struct RectangleD
	{
		public RectangleD(double x, double y, double width, double height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}

		public double X { get; }

		public double Y { get; }

		public double Width { get; }

		public double Height { get; }
	}

	public struct SizeD
	{
		public SizeD(double width, double height)
		{
			Width = width;
			Height = height;
		}

		public double Width { get; }

		public double Height { get; }
	}

	public abstract class StiBrush
	{
	}

	public class StiSolidBrush : StiBrush
	{
		public StiSolidBrush(System.Drawing.Color color)
		{
		}
	}

	[Flags]
	public enum StiBorderSides
	{
		None = 0,
		Left = 1,
		Right = 2,
		Top = 4,
		Bottom = 8,
		All = Left | Right | Top | Bottom
	}

	public class StiBorder
	{
		public StiBorderSides Side { get; set; }

		public System.Drawing.Color Color { get; set; }
	}

	public enum StiHorAlignment
	{
		Center
	}

	public enum StiTextHorAlignment
	{
		Left,
		Center,
		Right
	}

	public enum StiVertAlignment
	{
		Top,
		Center,
		Bottom
	}
}
