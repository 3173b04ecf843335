/*
 * Defines the shape builder's color preferences as shared static fields, each with a name string
 * and a color, and registers them into a preference category. Because the fields are static, every
 * SBColors instance and every category set up through it hold the same preference objects. A value
 * set on one of them is therefore seen by every reader of that field. SetupColorPreferences adds
 * the preferences one by one and then calls Sort on the category.
 */
#region Imports
using IXRARIX.Core.Utility;
using IXRARIX.Data.Preferences;

#endregion

namespace IXRARIX.ShapeBuilder.Data
{
    public class SBColors
    {

        /// <summary>
        /// The name string can differ from the field name. For example, the Grid field is named
        /// "Grid Lines" and DimensionLines is named "Dimensions".
        /// </summary>
        public static readonly ColorPreference ViewBackground = new ColorPreference("Background", IXRARIXColor.White);
        public static readonly ColorPreference ViewText = new ColorPreference("Text", IXRARIXColor.Black);
        public static readonly ColorPreference Axes = new ColorPreference("Axes", IXRARIXColor.Black);
        public static readonly ColorPreference Grid = new ColorPreference("Grid Lines", IXRARIXColor.Gray);
        public static readonly ColorPreference DimensionLines = new ColorPreference("Dimensions", IXRARIXColor.Green);
        public static readonly ColorPreference AnnotationBorder = new ColorPreference("Annotation Border", IXRARIXColor.Black);
        public static readonly ColorPreference AnnotationBackground = new ColorPreference("Annotation Background", IXRARIXColor.LightGray);
        public static readonly ColorPreference AnnotationEditBackground = new ColorPreference("Annotation Edit Background", IXRARIXColor.LightYellow);
        public static readonly ColorPreference MeshLines = new ColorPreference("Mesh Lines", IXRARIXColor.Gray);
        public static readonly ColorPreference MeshPlates = new ColorPreference("Mesh Plates", IXRARIXColor.Pink);
        public static readonly ColorPreference Selection = new ColorPreference("Selection", IXRARIXColor.Orange);
        public static readonly ColorPreference Highlight = new ColorPreference("Highlight", IXRARIXColor.LightGreen);
        public static readonly ColorPreference ShapeBorder = new ColorPreference("Shape Border", IXRARIXColor.Blue);
        public static readonly ColorPreference LockedShape = new ColorPreference("Locked Shape", IXRARIXColor.Black);
        public static readonly ColorPreference DragShapeBorder = new ColorPreference("Dragging Shape", IXRARIXColor.Red);
        public static readonly ColorPreference Vertex = new ColorPreference("Vertex", IXRARIXColor.DarkRed);
        public static readonly ColorPreference Centroid = new ColorPreference("Centroid", IXRARIXColor.DarkBlue);
        public static readonly ColorPreference PNA = new ColorPreference("PNA", IXRARIXColor.SkyBlue);
        public static readonly ColorPreference ShearCenter = new ColorPreference("Shear Center", IXRARIXColor.DarkGreen);

        /// <summary>
        /// This preference belongs to table headers rather than the sketch view, but it still goes
        /// into the same category as the other colors.
        /// </summary>
        public static readonly ColorPreference TableHeaderBackgroundColorPreference = new ColorPreference("Table Header Background", IXRARIXColor.Silver);

        /// <summary>
        /// The category must be non-null. Sort is called only after every AddPreference call, so it
        /// covers the whole set that this method adds.
        /// </summary>
        public void SetupColorPreferences(IPreferenceCategory c)
        {
            c.AddPreference(ViewBackground);
            c.AddPreference(ViewText);
            c.AddPreference(Axes);
            c.AddPreference(Grid);
            c.AddPreference(DimensionLines);
            c.AddPreference(AnnotationBorder);
            c.AddPreference(AnnotationBackground);
            c.AddPreference(AnnotationEditBackground);
            c.AddPreference(MeshLines);
            c.AddPreference(MeshPlates);
            c.AddPreference(Selection);
            c.AddPreference(Highlight);
            c.AddPreference(ShapeBorder);
            c.AddPreference(LockedShape);
            c.AddPreference(Vertex);
            c.AddPreference(Centroid);
            c.AddPreference(PNA);
            c.AddPreference(ShearCenter);
            c.AddPreference(TableHeaderBackgroundColorPreference);
            c.Sort();
        }
        public static bool UpdateSBColors()
        {
            return true;
        }
    }
}
