using IXRARIX.ShapeBuilder.Data.Model;
using IXRARIX.ShapeBuilder.Data.Reporting;

namespace IXRARIX.ShapeBuilder
{
	/// <summary>
	/// Hands the program's graphics to the data code that asks for them through hooks: the report's sketch and
	/// stress-plot images. Dimensions have no graphic until a graphics view exists (it sets its own factories).
	/// </summary>
	public static class UIAssignment
	{
		public static void SetUI()
		{
			SBDimension.GraphicsFactory = dimension => { };
			ModelPlotTable.SetPlotter(() => MainWindow.AppWindow?.TabbedWindowFrame?.PlotImage(null));
			BaseStressPlotTable.Plotter = result => MainWindow.AppWindow?.TabbedWindowFrame?.PlotImage(result);
		}
	}
}
