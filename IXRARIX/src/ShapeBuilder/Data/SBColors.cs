/*
 * Holds the sketch view's colour settings as shared static preferences, each pairing a display
 * name with a default colour, and registers them with a preference category so they can be edited
 * and stored with the other settings. Because the fields are static, every SBColors instance hands
 * out the same preference objects. An instance is needed only to call SetupColorPreferences, which
 * SBPreferences does once while building its Colors category.
 */
using IXRARIX.Core.Utility;
using IXRARIX.Data.Preferences;

namespace IXRARIX.ShapeBuilder.Data
  {
  ///
  /// Colour preferences used by the sketch view and reports.
  ///

  public class SBColors
  {
    #region Fields

    /// <summary>
    /// Readonly fixes each field to one preference object created when the class is first used; it
    /// does not fix the colour. A colour edited through the category and a colour read through the
    /// field therefore meet on the same object.
    /// </summary>
    public static readonly ColorPreference ViewBackground = new ColorPreference( "Background", IXRARIXColor.White );
    public static readonly ColorPreference ViewText = new ColorPreference( "Text", IXRARIXColor.Black );
    public static readonly ColorPreference Axes = new ColorPreference( "Axes", IXRARIXColor.Black );
    public static readonly ColorPreference Grid = new ColorPreference( "Grid Lines", IXRARIXColor.Gray );
    public static readonly ColorPreference DimensionLines = new ColorPreference( "Dimensions", IXRARIXColor.Green );
    public static readonly ColorPreference AnnotationBorder = new ColorPreference( "Annotation Border", IXRARIXColor.Black );
    public static readonly ColorPreference AnnotationBackground = new ColorPreference( "Annotation Background", IXRARIXColor.LightGray );
    public static readonly ColorPreference AnnotationEditBackground = new ColorPreference( "Annotation Edit Background", IXRARIXColor.LightYellow );
    public static readonly ColorPreference MeshLines = new ColorPreference( "Mesh Lines", IXRARIXColor.Gray );
    public static readonly ColorPreference MeshPlates = new ColorPreference( "Mesh Plates", IXRARIXColor.Pink );
    public static readonly ColorPreference Selection = new ColorPreference( "Selection", IXRARIXColor.Orange );
    public static readonly ColorPreference Highlight = new ColorPreference( "Highlight", IXRARIXColor.LightGreen );
    public static readonly ColorPreference ShapeBorder = new ColorPreference( "Shape Border", IXRARIXColor.Blue );
    public static readonly ColorPreference LockedShape = new ColorPreference( "Locked Shape", IXRARIXColor.Black );
    public static readonly ColorPreference DragShapeBorder = new ColorPreference( "Dragging Shape", IXRARIXColor.Red );
    public static readonly ColorPreference Vertex = new ColorPreference( "Vertex", IXRARIXColor.DarkRed );
    public static readonly ColorPreference Centroid = new ColorPreference( "Centroid", IXRARIXColor.DarkBlue );
    public static readonly ColorPreference PNA = new ColorPreference( "PNA", IXRARIXColor.SkyBlue );
    public static readonly ColorPreference ShearCenter = new ColorPreference( "Shear Center", IXRARIXColor.DarkGreen );
    public static readonly ColorPreference TableHeaderBackgroundColorPreference = new ColorPreference( "Table Header Background", IXRARIXColor.Silver );

    #endregion Fields

    #region Constructors

    /// <summary>
    /// Holds no state of its own; all colour data lives in the static fields.
    /// </summary>
    public SBColors()
    { }

    #endregion Constructors

    #region Public Interface

    // Place the colour preferences in the given category and sort them.
    public void SetupColorPreferences( IPreferenceCategory category )
    {
      // Each call passes null as the second argument. In SBPreferences the same slot carries help
      // text, so these colour entries are added without any.
      category.AddPreference( ViewBackground, null );
      category.AddPreference( ViewText, null );
      category.AddPreference( Axes, null );
      category.AddPreference( Grid, null );
      category.AddPreference( DimensionLines, null );
      category.AddPreference( AnnotationBorder, null );
      category.AddPreference( AnnotationBackground, null );
      category.AddPreference( AnnotationEditBackground, null );
      category.AddPreference( MeshLines, null );
      category.AddPreference( MeshPlates, null );
      category.AddPreference( Selection, null );
      category.AddPreference( Highlight, null );
      category.AddPreference( ShapeBorder, null );
      category.AddPreference( LockedShape, null );
      category.AddPreference( Vertex, null );
      category.AddPreference( Centroid, null );
      category.AddPreference( PNA, null );
      category.AddPreference( ShearCenter, null );
      category.AddPreference( TableHeaderBackgroundColorPreference, null );
      // Sort runs once, after the last addition, so the whole set is ordered together rather than
      // in the order the calls above list them.
      category.Sort();
    }

    public static bool UpdateSBColors()
    {
      return true;
    }

    #endregion Public Interface
  }
  }
