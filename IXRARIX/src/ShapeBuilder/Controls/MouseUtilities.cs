/*
 * Reads the cursor position in screen coordinates through Win32 and converts it into coordinates
 * relative to a given WPF visual.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;

namespace IXRARIX.ShapeBuilder.Controls
{
    public class MouseUtilities
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct Win32Point
        {
            public int X;
            public int Y;
        };
        [DllImport("User32.dll")]
        private static extern bool GetCursorPos(ref Win32Point pt);

        [DllImport("User32.dll")]
        private static extern bool ScreenToClient(System.IntPtr hwnd, ref Win32Point pt);

        public static Point GetMousePosition(Visual relativeTo)
        {
            Win32Point mouse = new Win32Point();
            GetCursorPos(ref mouse);

            // PointFromScreen needs the visual to be attached to a presentation source; when it is
            // not, the origin (0, 0) is returned instead.
            var presentationSource = PresentationSource.FromVisual(relativeTo);
            if (presentationSource != null)
                return relativeTo.PointFromScreen(new Point(mouse.X, mouse.Y));

            return new Point(0, 0);
        }
    }
}
