using System;
using System.Windows;
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Utility;

namespace IXRARIX.Data.Annotations
{
  /////////////////////////////////////////////////////////////////////
  //
  // The text annotation is a base class for general text annotations.
  //
  public class TextAnnotation : BaseData
  {
    #region Private Variables

    /// <summary>
    /// Point3D is mutable and MoveTextTo writes into it, so every constructor and Read create a
    /// fresh instance rather than holding a caller's point.
    /// </summary>
    private Point3D mLocation; // Annotation-s upper left corner is at (0,0); the world location is the string (Excel) cell location.
    private string mText;
    protected IXRARIXFont mFont;
    private char mAdornerMark;
    private static IXRARIXFont DefaultFont = new IXRARIXFont("Arial", 12, IXRARIXFontStyle.Regular);

    #endregion Private Variables

    #region Static Functions

    /**
     * Set the default font for all future Annotations.  Shapes have their own font.
     * 
     *     f = Font to be used by default.
     */
    public static void SetDefaultAnnotationFont( IXRARIXFont f )
    {
      Debugging.AssertCondition( f != null, "Font must be defined" );
      TextAnnotation.DefaultFont = f;
    }

    #endregion Static Functions

    #region Constructors

    /**
     * Full constructor to be used when creating a new Annotation to hold drawing text.
     * 
     *    location = Where to attach the annotation to the drawing
     *    text = Text to be displayed
     */
    public TextAnnotation( IPoint3D location, string text )
      : base( "textAnnotation" )
    {
      Debugging.AssertObject( location, "location point must be defined" );
      Debugging.AssertString( text, "text must exist" );

      mLocation = new Point3D( location );
      mText = text;
      // The font in effect when the annotation is made is kept; a later SetDefaultAnnotationFont
      // call does not change existing annotations.
      mFont = DefaultFont;
      mAdornerMark = '\0';
    }


    /**
     * Default contructor. Annotation is initialized with a default location and the annotation text is set to "dummy"
     */
    public TextAnnotation(): base( "textAnnotation" )
    {
      mLocation = new Point3D();
      mText = "dummy";
      mFont = DefaultFont;
      mAdornerMark = '\0';
    }


    /**
     * Annotation copy constructor
     * 
     *     toCopy = Annotation to copy into this created one.
     */
    public TextAnnotation( TextAnnotation toCopy ) : base( toCopy )
    {
      // The location is copied so moving the copy never moves the source; the font is rebuilt from
      // its parts rather than shared.
      mLocation = new Point3D( toCopy.mLocation );
      mText = toCopy.mText;
      mFont = new IXRARIXFont( toCopy.mFont.Name, toCopy.mFont.Size, toCopy.mFont.Style );
      mAdornerMark = toCopy.mAdornerMark;
    }


    /**
     * Create a copy of the annotation.
     */
    public TextAnnotation Clone()
    {
      return new TextAnnotation( this );
    }

    #endregion Constructors

    #region Getters and Setters

    /**
     * Accessor to the annotation's text string.
     */
    public virtual string Text
    {
      get { return mText; }
      set
      {
        this.CheckID();
        mText = value;
      }
    }

    /**
     * Accessor to the annotation's text font size.
     */
    public double FontPointSize
    {
      get { return mFont.Size; }
      set
      {
        this.CheckID();
        // The font stores a float size, so a double such as 12.3456789012 loses precision past
        // about seven significant digits.
        float size = (float) value;
        mFont = new IXRARIXFont( mFont.Name, size, mFont.Style );
      }
    }

    /**
    * Accessor to the annotation's text font family.
    */
    public string FontFamily
    {
      get { return mFont.Name; }
      set
      {
        this.CheckID();
        mFont = new IXRARIXFont( value, mFont.Size, mFont.Style );
      }
    }


    public IXRARIXFontStyle FontStyle
    {
      get { return mFont.Style; }
      set
      {
        this.CheckID();
        mFont = new IXRARIXFont( mFont.Name, mFont.Size, value );
      }
    }


    public void ToggleFontFlag( IXRARIXFontStyle flag )
    {
      this.CheckID();

      IXRARIXFontStyle style = mFont.Style;
      // XOR flips only the given flag: Bold ^ Bold gives Regular, and Bold ^ Italic gives
      // Bold|Italic.
      style = style ^ flag; // Exclusively toggle.

      mFont = new IXRARIXFont( mFont.Name, mFont.Size, style );
    }

    /**
     * Boolean to check if annotation text is set to bold
     */
    public Boolean IsBold
    {
      get { return mFont.Bold; }
    }

    /**
     * Boolean to check if annotation text is set to italics
     */
    public Boolean IsItalic
    {
      get { return mFont.Italic; }
    }

    /**
     * Mark annotation as an always on adorner text
     */
    public char AdornerMark
    {
      get { return mAdornerMark; }
      set { mAdornerMark = value; }
    }

    /**
     * Accessor to the annotation location.
     */
    public virtual IPoint3D TextLocation
    {
      get { return mLocation; }
    }

    /**
     * Helper to move the text annotation and keep its current z value.
     * 
     *    x = New x value
     *    y = New y value 
     */
    public void MoveTextTo( double x, double y )
    {
      this.MoveTextTo( x, y, mLocation.Z );
    }


    /**
     * Helper to move the text annotation. Good if you care about the z value.
     * 
     *    x = New x value
     *    y = New y value 
     *    z = New z value
     */
    public void MoveTextTo( double x, double y, double z )
    {
      this.CheckID();
      mLocation.X = x;
      mLocation.Y = y;
      mLocation.Z = z;
    }

    /**
     * Move the text relative to it's current position
     * 
     *    dx = X displacement
     *    dy = Y displacement
     *    dz = Z displacement
     */
    public virtual void MoveTextBy( double dx, double dy, double dz = 0.0 )
    {
      this.CheckID();
      mLocation.MoveBy( dx, dy, dz );
      Log.Information( string.Format( "TextAnnotation.MoveTextBy( {0}, {1} )", dx, dy ) );
    }


    /// <summary>
    /// Returns null when the data is usable, otherwise a message naming the first problem found; an
    /// empty text counts as missing.
    /// </summary>
    public override string IsValid()
    {
      string badData = null;

      if( string.IsNullOrEmpty( mText ) )
        badData = "There is no text in the annotation.";

      else if( mLocation == null )
        badData = "The text location is missing";

      return badData;
    }

    /// <summary>
    /// Assigns in place; the location is moved rather than replaced so any holder of TextLocation
    /// sees the new position.
    /// </summary>
    public override void PrivateProjectAssignment( IBaseData data )
    {
      TextAnnotation toCopy = data as TextAnnotation;
      Debugging.AssertObject( toCopy, "data null or not a TextAnnotation" );

      base.PrivateProjectAssignment( data );

      mLocation.MoveTo( toCopy.mLocation );
      mText = toCopy.mText;

      // The adorner mark is not copied here, unlike in the copy constructor.
      float size = (float) toCopy.FontPointSize;
      mFont = new IXRARIXFont( toCopy.FontFamily, size, toCopy.FontStyle );
    }

    #endregion Getters and Setters

    #region Serialization

    /**
      * Write the Annotation data to the stream.
      * 
      *    stream = Output stream to write to
      */
    public override void Write( System.IO.BinaryWriter stream )
    {
      // The same version number brackets the record; Read checks the leading one and
      // DoubleCheckVersion the trailing one, so both must change together with any field change.
      stream.Write( 20140923 );
      base.Write( stream );

      // Field order here must match Read exactly: location, text, font size as double, font name,
      // style as short, adorner mark.
      stream.Write( mLocation.X );
      stream.Write( mLocation.Y );
      stream.Write( mLocation.Z );
      stream.Write( mText );

      stream.Write( (double)mFont.Size );
      stream.Write( mFont.Name );
      stream.Write( (short)mFont.Style );

      // A char is written in the writer's encoding; Read uses ReadChar on the same stream, so the
      // two must use the same encoding.
      stream.Write( mAdornerMark );

      stream.Write( 20140923 );
    }


    /**
     * Read the Annotation data from the stream.
     * 
     *    stream = stream to read from
     *    project = Project being read in
     */
    public override void Read( System.IO.BinaryReader stream, IReadReference project )
    {
      // Throws or rejects per CheckVersion if the leading number does not match, before any field
      // is read.
      int version = ReadFile.CheckVersion( stream, "TextAnnotation", 20140923 );
      base.Read( stream, project );

      double x = stream.ReadDouble();
      double y = stream.ReadDouble();
      double z = stream.ReadDouble();
      mLocation = new Point3D( x, y, z );
      mText = stream.ReadString();

      // Font
      float size = (float) stream.ReadDouble();
      string name = stream.ReadString();
      short style = stream.ReadInt16();

      mFont = new IXRARIXFont( name, size, (IXRARIXFontStyle)style );

      mAdornerMark = stream.ReadChar();

      ReadFile.DoubleCheckVersion( stream, version );
    }
    #endregion Serialization
  }
}
