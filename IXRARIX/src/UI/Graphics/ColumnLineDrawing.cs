using System.Windows;
using System.Windows.Media.Media3D;
using IXRARIX.Data.UI;

namespace IXRARIX.UI.Graphics
{
    public static class ColumnLineDrawing
    {
        /// <summary>
        /// The bubble of a column line: p1 where the line meets it, p2 its centre, size its extent.
        /// </summary>
        public static void ColumnGridSymbol(ColumnLineXY line, out Point3D p1, out Point3D p2, out Size size)
        {
            var outward = new Vector3D(line.Start.X - line.End.X, line.Start.Y - line.End.Y, 0.0);
            outward.Normalize();
            p1 = new Point3D(line.Start.X, line.Start.Y, line.Start.Z);
            p2 = p1 + outward * (line.BubbleSize / 2.0);
            size = new Size(line.BubbleSize, line.BubbleSize);
        }
    }
}
