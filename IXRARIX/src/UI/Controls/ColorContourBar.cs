using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using IXRARIX.Core.Units;

namespace IXRARIX.UI.Controls
{
	public class LinearGradientBrushChangedEventArgs : EventArgs
	{
	}

	public delegate void LinearGradientBrushChangedEventHandler(object sender, LinearGradientBrushChangedEventArgs e);

	/// <summary>
	/// The legend of a contour plot: a colour bar from blue (minimum) to red (maximum), its title and the values
	/// at its ends. Two sliders narrow the range the colours span.
	/// </summary>
	public class ColorContourBar : UserControl
	{
		private readonly TextBlock mTitle = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center, FontWeight = FontWeights.Bold };
		private readonly TextBlock mMinimum = new TextBlock();
		private readonly TextBlock mMaximum = new TextBlock { HorizontalAlignment = HorizontalAlignment.Right };
		private readonly Rectangle mBar = new Rectangle { Height = 16, Stroke = Brushes.Black, StrokeThickness = 0.5 };
		private readonly Slider mStart = new Slider { Minimum = 0, Maximum = 1, Value = 0 };
		private readonly Slider mEnd = new Slider { Minimum = 0, Maximum = 1, Value = 1 };
		private double mLower;
		private double mUpper = 1;
		private ETUnit mUnit;
		private int mSteps;

		public event LinearGradientBrushChangedEventHandler LinearGradientBrushChanged;

		public ColorContourBar()
		{
			var panel = new StackPanel { Background = new SolidColorBrush(Color.FromArgb(200, 255, 255, 255)) };
			panel.Children.Add(mTitle);
			panel.Children.Add(mBar);
			var ends = new Grid();
			ends.Children.Add(mMinimum);
			ends.Children.Add(mMaximum);
			panel.Children.Add(ends);
			panel.Children.Add(mStart);
			panel.Children.Add(mEnd);
			Content = panel;
			mStart.ValueChanged += OnSlider;
			mEnd.ValueChanged += OnSlider;
			Redraw();
		}

		/// <summary>
		/// The value where the colours start (blue), within the data range.
		/// </summary>
		public double RangeStart => mLower + (mUpper - mLower) * Math.Min(mStart.Value, mEnd.Value);

		public double RangeEnd => mLower + (mUpper - mLower) * Math.Max(mStart.Value, mEnd.Value);

		/// <summary>
		/// Number of distinct colour bands; 0 for a smooth gradient.
		/// </summary>
		public void SetColorBandSteps(int steps)
		{
			mSteps = Math.Max(0, steps);
			Redraw();
		}

		public void SetData(double lower, double upper, string title, ETUnit unit, Color titleColor)
		{
			mLower = lower;
			mUpper = upper;
			mUnit = unit;
			mTitle.Text = title;
			mTitle.Foreground = new SolidColorBrush(titleColor);
			mStart.Value = 0;
			mEnd.Value = 1;
			Visibility = Visibility.Visible;
			Redraw();
			// The layers that draw from the range hear the new data as they hear the sliders.
			LinearGradientBrushChanged?.Invoke(this, new LinearGradientBrushChangedEventArgs());
		}

		/// <summary>
		/// The brush of the bar: value 0 at offset 0 (RangeStart) to 1 (RangeEnd).
		/// </summary>
		public LinearGradientBrush CurrentGradientBrush()
		{
			var brush = new LinearGradientBrush { StartPoint = new Point(0, 0), EndPoint = new Point(1, 0) };
			Color[] colors = { Colors.Blue, Colors.Cyan, Colors.Lime, Colors.Yellow, Colors.Red };
			if (mSteps > 1)
			{
				for (int i = 0; i < mSteps; i++)
				{
					var c = ColorAt(colors, (i + 0.5) / mSteps);
					brush.GradientStops.Add(new GradientStop(c, (double)i / mSteps));
					brush.GradientStops.Add(new GradientStop(c, (double)(i + 1) / mSteps));
				}
			}
			else
			{
				for (int i = 0; i < colors.Length; i++)
					brush.GradientStops.Add(new GradientStop(colors[i], (double)i / (colors.Length - 1)));
			}
			return brush;
		}

		private static Color ColorAt(Color[] colors, double t)
		{
			double x = t * (colors.Length - 1);
			int i = Math.Min((int)x, colors.Length - 2);
			double f = x - i;
			Color a = colors[i], b = colors[i + 1];
			return Color.FromRgb((byte)(a.R + (b.R - a.R) * f), (byte)(a.G + (b.G - a.G) * f), (byte)(a.B + (b.B - a.B) * f));
		}

		private void OnSlider(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			Redraw();
			LinearGradientBrushChanged?.Invoke(this, new LinearGradientBrushChangedEventArgs());
		}

		private void Redraw()
		{
			mBar.Fill = CurrentGradientBrush();
			mMinimum.Text = Unit.show(mUnit, RangeStart);
			mMaximum.Text = Unit.show(mUnit, RangeEnd);
		}
	}
}
