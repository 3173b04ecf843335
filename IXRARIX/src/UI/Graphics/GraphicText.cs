using System.Windows.Media.Media3D;

namespace IXRARIX.UI.Graphics
{
    /// <summary>
    /// Text drawn flat on the screen at a world point: one line per paragraph.
    /// </summary>
    public class GraphicText
    {
        public Point3D Location3D { get; set; }

        public string[] Paragraph { get; set; } = new string[0];
    }
}
