// Stand-in for the Gigasoft ProEssentials WPF scientific graph control (PesgoWpf). It keeps the
// titles, the data (Subsets x Points values of X and Y) and the option groups the plot windows set,
// and draws nothing: the charting engine is a commercial product that this build does not include.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Gigasoft.ProEssentials.Enums;

namespace Gigasoft.ProEssentials
{
	public class PesgoWpf : FrameworkElement
	{
		public PesgoWpf()
		{
			PeFunction = new PeFunctionOptions(this);
			SetDefaults();
		}

		public PeStringOptions PeString { get; private set; }

		public PeDataOptions PeData { get; private set; }

		public PeFunctionOptions PeFunction { get; }

		public PeConfigureOptions PeConfigure { get; private set; }

		public PePlotOptions PePlot { get; private set; }

		public PeGridOptions PeGrid { get; private set; }

		public PeUserInterfaceOptions PeUserInterface { get; private set; }

		public PeFontOptions PeFont { get; private set; }

		public PeColorOptions PeColor { get; private set; }

		public PeSpecialOptions PeSpecial { get; private set; }

		public void Invalidate()
		{
			InvalidateVisual();
		}

		internal void SetDefaults()
		{
			PeString = new PeStringOptions();
			PeData = new PeDataOptions();
			PeConfigure = new PeConfigureOptions();
			PePlot = new PePlotOptions();
			PeGrid = new PeGridOptions();
			PeUserInterface = new PeUserInterfaceOptions();
			PeFont = new PeFontOptions();
			PeColor = new PeColorOptions();
			PeSpecial = new PeSpecialOptions();
		}
	}

	public class PeFunctionOptions
	{
		private readonly PesgoWpf mOwner;

		internal PeFunctionOptions(PesgoWpf owner)
		{
			mOwner = owner;
		}

		/// <summary>
		/// Every option and all data go back to their defaults.
		/// </summary>
		public void Reset()
		{
			mOwner.SetDefaults();
		}

		public void Reinitialize()
		{
			mOwner.InvalidateVisual();
		}

		public void ReinitializeResetImage()
		{
			mOwner.InvalidateVisual();
		}
	}

	public class PeStringOptions
	{
		public string MainTitle { get; set; } = "";

		public string SubTitle { get; set; } = "";

		public string XAxisLabel { get; set; } = "";

		public string YAxisLabel { get; set; } = "";
	}

	public class PeDataOptions
	{
		public PeDataOptions()
		{
			X = new PeDataArray(this);
			Y = new PeDataArray(this);
		}

		/// <summary>
		/// The number of data series; X and Y hold Subsets x Points values.
		/// </summary>
		public int Subsets { get; set; } = 1;

		public int Points { get; set; }

		public PeDataArray X { get; }

		public PeDataArray Y { get; }

		/// <summary>
		/// A value equal to this is a gap in the data rather than a point.
		/// </summary>
		public double NullDataValue { get; set; }

		public double NullDataValueX { get; set; }

		public bool AutoScaleData { get; set; } = true;

		public DataPrecision Precision { get; set; }
	}

	/// <summary>
	/// Values by [subset, point]; the array follows Subsets and Points and keeps the values that
	/// still fit when they change.
	/// </summary>
	public class PeDataArray
	{
		private readonly PeDataOptions mData;
		private float[,] mValues = new float[0, 0];

		internal PeDataArray(PeDataOptions data)
		{
			mData = data;
		}

		public float this[int subset, int point]
		{
			get
			{
				return Values[subset, point];
			}
			set
			{
				Values[subset, point] = value;
			}
		}

		private float[,] Values
		{
			get
			{
				if (mValues.GetLength(0) != mData.Subsets || mValues.GetLength(1) != mData.Points)
				{
					float[,] values = new float[mData.Subsets, mData.Points];
					for (int s = 0; s < System.Math.Min(mData.Subsets, mValues.GetLength(0)); s++)
					{
						for (int p = 0; p < System.Math.Min(mData.Points, mValues.GetLength(1)); p++)
						{
							values[s, p] = mValues[s, p];
						}
					}
					mValues = values;
				}
				return mValues;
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
		public int LineSymbolThickness { get; set; } = 1;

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

		public string ExportUnitXDef { get; set; } = "";

		public string ExportUnitYDef { get; set; } = "";

		public int ExportImageDpi { get; set; } = 96;
	}

	public class PeAllowOptions
	{
		public bool FocalRect { get; set; } = true;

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
		/// <summary>
		/// The font family name.
		/// </summary>
		public string Font { get; set; } = "Arial";
	}

	public class PeColorOptions
	{
		public bool BitmapGradientMode { get; set; }

		public QuickStyle QuickStyle { get; set; }

		public Color Desk { get; set; } = Colors.White;

		/// <summary>
		/// The colour of each data series by subset index.
		/// </summary>
		public IList<Color> SubsetColors { get; } = new PeColorList();

		public Color PointBorderColor { get; set; } = Colors.Black;
	}

	/// <summary>
	/// Setting a colour past the end extends the list with black.
	/// </summary>
	internal class PeColorList : List<Color>, IList<Color>
	{
		Color IList<Color>.this[int index]
		{
			get
			{
				return index < Count ? this[index] : Colors.Black;
			}
			set
			{
				while (Count <= index)
				{
					Add(Colors.Black);
				}
				this[index] = value;
			}
		}
	}

	public class PeSpecialOptions
	{
		public int DpiX { get; set; } = 96;

		public int DpiY { get; set; } = 96;
	}
}
