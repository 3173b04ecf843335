// Stand-in for the Gigasoft ProEssentials chart control: the option enums the plot windows set.
// The stand-in chart takes these settings and draws nothing, so the values only need to exist.
namespace Gigasoft.ProEssentials.Enums
{
	public enum AllowZooming
	{
		HorzAndVert
	}

	public enum DataPrecision
	{
		ThreeDecimals
	}

	public enum DataShadows
	{
		None
	}

	public enum ExportDestDef
	{
		Clipboard
	}

	public enum ExportSizeDef
	{
		NoSizeOrPixel
	}

	public enum ExportTypeDef
	{
		JPEG
	}

	public enum FontSize
	{
		Large
	}

	public enum GridLineControl
	{
		Both
	}

	public enum GridStyle
	{
		Thin
	}

	public enum QuickStyle
	{
		LightInset
	}

	public enum RenderEngine
	{
		Direct2D
	}

	public enum SGraphPlottingMethod
	{
		PointsPlusLine
	}

	public enum TABorder
	{
		SingleLine
	}

	public enum TextShadows
	{
		ShadowedText
	}

	public enum ZoomStyle
	{
		FramedRect
	}
}
