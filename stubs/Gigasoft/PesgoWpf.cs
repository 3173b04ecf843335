// Stand-in for the Gigasoft ProEssentials WPF scientific graph control (PesgoWpf). It takes the
// titles, the data and the options the plot window sets, and draws nothing: the charting engine is a
// commercial product that this build does not include, and nothing reads the settings back.
using System.Windows;
using System.Windows.Media;
using Gigasoft.ProEssentials.Enums;

namespace Gigasoft.ProEssentials
{
	public class PesgoWpf : FrameworkElement
	{
		public PeStringOptions PeString { get; } = new PeStringOptions();

		public PeDataOptions PeData { get; } = new PeDataOptions();

		public PeFunctionOptions PeFunction { get; } = new PeFunctionOptions();

		public PeConfigureOptions PeConfigure { get; } = new PeConfigureOptions();

		public PePlotOptions PePlot { get; } = new PePlotOptions();

		public PeGridOptions PeGrid { get; } = new PeGridOptions();

		public PeUserInterfaceOptions PeUserInterface { get; } = new PeUserInterfaceOptions();

		public PeFontOptions PeFont { get; } = new PeFontOptions();

		public PeColorOptions PeColor { get; } = new PeColorOptions();

		public PeSpecialOptions PeSpecial { get; } = new PeSpecialOptions();

		public void Invalidate()
		{
		}
	}

	public class PeFunctionOptions
	{
		public void Reset()
		{
		}

		public void Reinitialize()
		{
		}

		public void ReinitializeResetImage()
		{
		}
	}

	public class PeStringOptions
	{
		public string MainTitle { get; set; }

		public string SubTitle { get; set; }

		public string XAxisLabel { get; set; }

		public string YAxisLabel { get; set; }
	}

	public class PeDataOptions
	{
		public int Subsets { get; set; }

		public int Points { get; set; }

		public PeDataArray X { get; } = new PeDataArray();

		public PeDataArray Y { get; } = new PeDataArray();

		public double NullDataValue { get; set; }

		public double NullDataValueX { get; set; }

		public bool AutoScaleData { get; set; }

		public DataPrecision Precision { get; set; }
	}

	public class PeDataArray
	{
		/// <summary>
		/// Values written here are dropped and cannot be read back, unlike the ProEssentials data
		/// arrays, which store each subset and point value.
		/// </summary>
		public float this[int subset, int point]
		{
			set
			{
			}
		}
	}

	public class PeConfigureOptions
	{
		public bool AntiAliasGraphics { get; set; }

		public bool AntiAliasText { get; set; }

		public TABorder BorderTypes { get; set; }

		public int ImageAdjustTop { get; set; }

		public int ImageAdjustBottom { get; set; }

		public int ImageAdjustLeft { get; set; }

		public int ImageAdjustRight { get; set; }

		public bool PrepareImages { get; set; }

		public RenderEngine RenderEngine { get; set; }

		public TextShadows TextShadows { get; set; }
	}

	public class PePlotOptions
	{
		public SGraphPlottingMethod Method { get; set; }

		public bool Show3dShadows { get; set; }

		public DataShadows DataShadows { get; set; }

		public PePlotOptionOptions Option { get; } = new PePlotOptionOptions();
	}

	public class PePlotOptionOptions
	{
		public int LineSymbolThickness { get; set; }

		public bool NullDataGaps { get; set; }

		public double LineGapThreshold { get; set; }

		public int GradientBars { get; set; }

		public bool LineShadows { get; set; }
	}

	public class PeGridOptions
	{
		public GridLineControl LineControl { get; set; }

		public GridStyle Style { get; set; }

		public bool InFront { get; set; }
	}

	public class PeUserInterfaceOptions
	{
		public PeDialogOptions Dialog { get; } = new PeDialogOptions();

		public PeAllowOptions Allow { get; } = new PeAllowOptions();

		public PeScrollbarOptions Scrollbar { get; } = new PeScrollbarOptions();

		public PeHotSpotOptions HotSpot { get; } = new PeHotSpotOptions();
	}

	public class PeDialogOptions
	{
		public bool AllowSvgExport { get; set; }

		public ExportSizeDef ExportSizeDef { get; set; }

		public ExportTypeDef ExportTypeDef { get; set; }

		public ExportDestDef ExportDestDef { get; set; }

		public string ExportUnitXDef { get; set; }

		public string ExportUnitYDef { get; set; }

		public int ExportImageDpi { get; set; }
	}

	public class PeAllowOptions
	{
		public bool FocalRect { get; set; }

		public AllowZooming Zooming { get; set; }

		public ZoomStyle ZoomStyle { get; set; }
	}

	public class PeScrollbarOptions
	{
		public bool MouseDraggingX { get; set; }

		public bool MouseDraggingY { get; set; }

		public bool ScrollingHorzZoom { get; set; }
	}

	public class PeHotSpotOptions
	{
		public bool Data { get; set; }
	}

	public class PeFontOptions
	{
		public FontSize FontSize { get; set; }

		public PeFontItem MainTitle { get; } = new PeFontItem();

		public PeFontItem SubTitle { get; } = new PeFontItem();

		public PeFontItem Label { get; } = new PeFontItem();
	}

	public class PeFontItem
	{
		public string Font { get; set; }
	}

	public class PeColorOptions
	{
		public bool BitmapGradientMode { get; set; }

		public QuickStyle QuickStyle { get; set; }

		public Color Desk { get; set; }

		/// <summary>
		/// The plot window colours the one series it draws.
		/// </summary>
		public Color[] SubsetColors { get; } = new Color[1];

		public Color PointBorderColor { get; set; }
	}

	public class PeSpecialOptions
	{
		public int DpiX { get; set; }

		public int DpiY { get; set; }
	}
}
