using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IXRARIX.Data;

namespace IXRARIX.ShapeBuilder.Graphics
{
	/// <summary>
	/// The fly-by tip over the drawing: a framed box holding the text about the object under the mouse.
	/// </summary>
	public class BalloonDecorator : Border
	{
		public BalloonDecorator()
		{
			Background = new SolidColorBrush(Color.FromRgb(255, 255, 225));
			BorderBrush = Brushes.DimGray;
			BorderThickness = new Thickness(1);
			CornerRadius = new CornerRadius(4);
			Padding = new Thickness(6, 3, 6, 3);
			HorizontalAlignment = HorizontalAlignment.Left;
			VerticalAlignment = VerticalAlignment.Top;
			IsHitTestVisible = false;
		}

		/// <summary>
		/// The object the tip is about.
		/// </summary>
		public BaseData DataObject { get; set; }

		/// <summary>
		/// Places the tip just below and right of a point of the drawing.
		/// </summary>
		public void MoveToMouse(Point point)
		{
			Margin = new Thickness(point.X + 12, point.Y + 16, 0, 0);
		}
	}
}
