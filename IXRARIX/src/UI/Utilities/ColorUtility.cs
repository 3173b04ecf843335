using IXRARIX.Core.Utility;
using System.Windows.Media;

namespace IXRARIX.UI.Utilities
{
    public static class ColorUtility
    {
        public static Color ToMediaColor(this IXRARIXColor color)
        {
            // Alpha is kept, and both conversions pass the channels in A, R, G, B order.
            return Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        public static System.Drawing.Color ToDrawingColor(this IXRARIXColor color)
        {
            return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        }
    }
}
