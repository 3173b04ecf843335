using System;
using System.Collections.Generic;
using System.Windows;

namespace IXRARIX.ShapeBuilder.Controls
{
    /// <summary>
    /// Helper class for defining the smallest bounding border for a group of points.
    /// </summary>
    public class Bounds
    {
        public double Left { get; private set; }
        public double Right { get; private set; }
        public double Top { get; private set; }
        public double Bottom { get; private set; }
        /// <summary>
        /// Y grows upward here: Top holds the largest y. For example, y values 2 and 7 give Height
        /// 5.
        /// </summary>
        public double Height => Top - Bottom;
        public double Width => Right - Left;
        /// <summary>
        /// Maximum and Minimum compare Height and Width. For example, Width 4 and Height 5 give
        /// Maximum 5 and Minimum 4.
        /// </summary>
        public double Maximum => Math.Max(Height, Width);
        public double Minimum => Math.Min(Height, Width);

        /// <summary>
        /// Puts bounds to the MaxValues and can then be used for build the
        /// actual actual bounds
        /// </summary>
        public void Reset()
        {
            // Each side starts at the opposite extreme so the first point sets all four. Until
            // then Width and Height are hugely negative.
            Left = double.MaxValue;
            Right = double.MinValue;
            Top = double.MinValue;
            Bottom = double.MaxValue;
        }

        /// <summary>
        /// Updates the bounds with collection of points
        /// </summary>
        public void UpdateBounds(IEnumerable<Point> points)
        {
            foreach (var point in points)
            {
                UpdateBounds(point.X, point.Y);
            }
        }

        /// <summary>
        /// Updates the bounds with x and y locations
        /// </summary>
        public void UpdateBounds(double x, double y)
        {
            // No points after Reset leaves the extremes in place; a fresh instance starts at zero,
            // so its box always includes the origin.
            Bottom = Math.Min(y, Bottom);
            Top = Math.Max(y, Top);
            Left = Math.Min(x, Left);
            Right = Math.Max(x, Right);
        }
    }
}
