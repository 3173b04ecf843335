using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IXRARIX.Data.Preferences;

namespace IXRARIX.UI.Graphics
{
    /// <summary>
    /// The base of a 3D graphics view: the view mode and world size of a screen pixel shared by all views, and
    /// the notice that graphic preferences changed.
    /// </summary>
    public abstract class BaseGraphics : UserControl
    {
        /// <summary>
        /// World units per screen pixel of the active view; 0 until measured.
        /// </summary>
        public static double mPixelSize;

        protected static GraphicMode mActiveGraphicView = GraphicMode.Model;

        public static GraphicMode ActiveViewType => mActiveGraphicView;

        /// <summary>
        /// Raised when colours, sizes or fonts of the graphics may have changed; visuals rebuild what they share.
        /// </summary>
        public static event EventHandler PreferencesChangedEvent;

        public abstract Ab3d.DirectX.Controls.DXViewportView DXViewportView { get; }

        public abstract TextCanvas TextDrawingCanvas { get; }

        /// <summary>
        /// The world size of a text as drawn.
        /// </summary>
        public abstract Size MeasureGraphicText(string theText);

        protected void OnPreferencesChanged(EventArgs e)
        {
            PreferencesChangedEvent?.Invoke(this, e ?? EventArgs.Empty);
        }

        /// <summary>
        /// Draws the canvas's text in the font of a font preference.
        /// </summary>
        protected void InitializeTextCanvas(TextCanvas canvas, FontPreference font)
        {
            var f = font.FontValue;
            TextCanvas.SetFont(new FontFamily(f.Name), f.Size, f.Bold, f.Italic);
            canvas.ClearAllText();
        }
    }
}
