/*
 * Draws labels as ordinary TextBlocks laid over a 3D viewport. SetViewport supplies the
 * Viewport3DVisual, whose camera and size produce a world-to-pixel matrix through
 * GraphicsMath.WorldToViewport. UpdateText throws away all existing children and adds one block
 * for each GraphicText at its projected point. The font fields are static, so SetFont affects
 * every TextCanvas, taking effect on the next UpdateText or MeasureText.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace IXRARIX.UI.Graphics
{
    /// <summary>
    /// A canvas over the viewport that draws GraphicText at the screen points of their world locations.
    /// </summary>
    public class TextCanvas : Canvas
    {
        /// <summary>
        /// Each TextBlock copies these values when it is created, so a later SetFont does not
        /// restyle labels already drawn; they change only at the next UpdateText.
        /// </summary>
        public static FontFamily FontFamily = new FontFamily("Segoe UI");
        public static FontStyle FontStyle = FontStyles.Normal;
        public static FontStretch FontStretch = FontStretches.Normal;
        public static FontWeight FontWeight = FontWeights.Normal;
        public static double FontSize = 12;

        private Viewport3DVisual mViewport;

        public void SetViewport(Viewport3DVisual viewport)
        {
            mViewport = viewport;
        }

        /// <summary>
        /// Uses a font from now on (family, size, style and weight).
        /// </summary>
        public static void SetFont(FontFamily family, double size, bool bold, bool italic)
        {
            FontFamily = family;
            FontSize = size;
            FontWeight = bold ? FontWeights.Bold : FontWeights.Normal;
            FontStyle = italic ? FontStyles.Italic : FontStyles.Normal;
        }

        public Size MeasureText(string text)
        {
            // Measures with the current static font at this canvas's DPI. The width includes
            // trailing spaces, so "ab " measures wider than "ab".
            var formatted = new FormattedText(text ?? string.Empty, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), FontSize, Brushes.Black, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            return new Size(formatted.WidthIncludingTrailingWhitespace, formatted.Height);
        }

        public void ClearAllText()
        {
            Children.Clear();
        }

        public void UpdateText(List<GraphicText> texts)
        {
            // Clearing before the viewport checks means a missing viewport or camera leaves the
            // canvas empty rather than showing stale labels.
            Children.Clear();
            if (mViewport == null)
                return;
            var toScreen = WorldToScreen();
            if (toScreen == null)
                return;
            foreach (var text in texts)
            {
                var p = toScreen.Value.Transform(text.Location3D);
                var block = new TextBlock
                {
                    Text = string.Join("\n", text.Paragraph ?? new string[0]),
                    FontFamily = FontFamily,
                    FontSize = FontSize,
                    FontStyle = FontStyle,
                    FontStretch = FontStretch,
                    FontWeight = FontWeight
                };
                // The block sits 4 px right of the point and its top FontSize + 2 px above it. For
                // example, point (100,50) at size 12 gives left 104 and top 36.
                SetLeft(block, p.X + 4);
                SetTop(block, p.Y - FontSize - 2);
                Children.Add(block);
            }
        }

        /// <summary>
        /// The matrix from world to viewport pixels, null while the viewport has no camera or size.
        /// </summary>
        private Matrix3D? WorldToScreen()
        {
            var camera = mViewport.Camera;
            var size = mViewport.Viewport.Size;
            // With no camera or a zero or empty size, null is returned and UpdateText draws
            // nothing.
            if (camera == null || size.IsEmpty || size.Width <= 0 || size.Height <= 0)
                return null;
            return GraphicsMath.WorldToViewport(camera, size);
        }
    }
}
