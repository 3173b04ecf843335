/*
 * Builds the editable user preferences for the sketch program. The constructor creates the
 * preference objects this class owns, groups them with static preferences owned by other classes
 * into named categories, and finally pushes the chosen fonts into the annotation and dimension
 * classes. Properties expose the current values; most are read-only and a few are writable. Load
 * and Save both repeat that font push, so the static default fonts for new annotations and
 * dimensions follow whatever the preferences hold after a successful load or just before a save.
 */
using IXRARIX.Data;
using IXRARIX.Data.Annotations;
using IXRARIX.Data.Preferences;
using IXRARIX.ShapeBuilder.Data.Model;
using IXRARIX.Core.Utility;
using Ab3d.Visuals;
using Ab3d.Common.Cameras;
using System;
using IXRARIX.Core.Units;
using IXRARIX.Data.Report;

namespace IXRARIX.ShapeBuilder.Data
  {
  /////////////////////////////////////////////////////////////////
  ///
  ///

  public class SBPreferences : UserPreferences
  {
    #region Fields

    // Startup
    private readonly BoolPreference mShowStartup;


    // View Options
    private readonly BoolPreference mShowDefaultGrid;
    /// <summary>
    /// Move distance and snap tolerance are lengths in the small length unit, and rotation is an
    /// angle, so these are physical preferences rather than plain numbers.
    /// </summary>
    private readonly PhysicalPreference mMoveDistance;
    private readonly PhysicalPreference mSnapWithin;
    private readonly PhysicalPreference mRotateShape;
    private readonly BoolPreference mShowAxes;
    private readonly BoolPreference mShowVertices;
    private readonly BoolPreference mShowCentroid;
    private readonly BoolPreference mShowPNA;
    private readonly BoolPreference mShowShearCenter;
    private readonly IntPreference mVertexSize;
    private readonly FontPreference mDimensionFont;
    private readonly FontPreference mAnnotationFont;

    private readonly PhysicalPreference mPrecision;

    // Colors
    private readonly SBColors mColors;

    #endregion Fields

    #region Constructors

    // Setup the new category and place all the preferences in it.
    public SBPreferences( string productName, string majorVersion )
      : base( productName, majorVersion, "Preferences" )
    {
      #region Startup

      // Both are yes/no preferences, true and false by default respectively, and both are
      // registered later under the Project category.
      mShowStartup = new BoolPreference( "Startup Dialog", true, BoolPreference.Display.YesNo );
      mShowDefaultGrid = new BoolPreference( "Show Default Grid", false, BoolPreference.Display.YesNo );

      #endregion Startup

      #region Operations

      mMoveDistance = new PhysicalPreference( settingName: "Arrow Move Distance", defval: 0.125, info: ETUnit.LENGTH_SMALL_UNIT, valid: ETUnitRange.POSITIVE_VALUE );
      // Snap tolerance is bounded between 0.0625 and 0.999. Its default of 0.125 is the same as
      // the arrow move distance.
      mSnapWithin = new PhysicalPreference( settingName: "Snap Within", defval: 0.125, info: ETUnit.LENGTH_SMALL_UNIT, min: 0.0625, max: 0.999 );
      // π/6/2 is π/12 radians, a 15 degree step. The range rule rejects zero.
      mRotateShape = new PhysicalPreference( settingName: "Rotate Shape", defval: Math.PI / 6 / 2, info: ETUnit.ANGLE_UNIT, valid: ETUnitRange.NOT_ZERO_VALUE );

      #endregion Operations

      #region Sketch View

      mShowAxes = new BoolPreference( settingName: "Show Axes", defval: true );
      mShowVertices = new BoolPreference( settingName: "Show Vertices", defval: true );
      mShowCentroid = new BoolPreference( settingName: "Show Center of Gravity (CG)", defval: true );
      mShowPNA = new BoolPreference( settingName: "Show Plastic Neutral Axis (PNA)", defval: false );
      mShowShearCenter = new BoolPreference( settingName: "Show Shear Center (SC)", defval: false );
      // Vertex markers default to 4 and are kept between 2 and 8.
      mVertexSize = new IntPreference( settingName: "Vertex Size", defval: 4, min: 2, max: 8 );

      mDimensionFont = new FontPreference( "Dimensions", new IXRARIXFont( "Arial", 16, IXRARIXFontStyle.Regular ) );
      mAnnotationFont = new FontPreference( "Annotations", new IXRARIXFont( "Arial", 12, IXRARIXFontStyle.Regular ) );

      #endregion Sketch View

      #region Graphics

      mPrecision = new PhysicalPreference( "Print Resolution", 300, ETUnit.UNITLESS_UNIT, 96, 600, 0 );

      #endregion Graphics

      #region Project

      // Categories are added in this order: Project, Operations, Colors, Sketch View, Graphics,
      // Report. Several entries are static preferences belonging to other classes, so those
      // settings are stored together with this class's own preferences.
      IPreferenceCategory projectCategory = this.AddCategory( "Project" );

      projectCategory.AddPreference( HistoryFiles.HistoryFileCount );
      projectCategory.AddPreference( mShowStartup );
      projectCategory.AddPreference( mShowDefaultGrid );
      // The second argument carries help text for the entry; most entries in this constructor pass
      // none.
      projectCategory.AddPreference( StructuralSection.ParametricMaterial, "Enter a material name or path to be used as the default when parametric shapes are added to the model." );

      #endregion

      #region Operations

      IPreferenceCategory operationsCategory = this.AddCategory( "Operations" );

      operationsCategory.AddPreference( mMoveDistance  );
      operationsCategory.AddPreference( mSnapWithin );
      operationsCategory.AddPreference( ArrayPart.SidePoints );
      operationsCategory.AddPreference( ArrayPart.MinSidePointSide );
      operationsCategory.AddPreference( mRotateShape );
      operationsCategory.AddPreference( UIObject.TreatEnterAsTab );

      #endregion

      #region Colors

      // mColors must be assigned before the Colors property is used two lines below, because that
      // property only returns this field.
      mColors = new SBColors();

      IPreferenceCategory colorsCategory = this.AddCategory( "Colors" );

      Colors.SetupColorPreferences( colorsCategory );

      #endregion

      #region Sketch View

      IPreferenceCategory viewCategory = this.AddCategory( "Sketch View" );

      viewCategory.AddPreference( mShowAxes );
      viewCategory.AddPreference( mShowVertices );
      viewCategory.AddPreference( mShowCentroid );
      viewCategory.AddPreference( mShowShearCenter );
      viewCategory.AddPreference( mShowPNA );
      viewCategory.AddPreference( mVertexSize );
      viewCategory.AddPreference( mDimensionFont );
      viewCategory.AddPreference( mAnnotationFont );

      #endregion

      #region Graphics

      IPreferenceCategory graphicsCategory = this.AddCategory( "Graphics" );
      graphicsCategory.AddPreference( mPrecision, "Graphic images will use this resolution when printing and saving to files." );

      #endregion

      #region Reports

      IPreferenceCategory reportsCategory = this.AddCategory( "Report" );

      reportsCategory.AddPreference( BaseTextReport.PageTitleFont );
      reportsCategory.AddPreference( BaseTextReport.TableTitleFont );
      reportsCategory.AddPreference( BaseTextReport.TableTextFont );
      reportsCategory.AddPreference( BaseTextReport.HeaderFont );
      reportsCategory.AddPreference( BaseTextReport.FooterFont );
      reportsCategory.AddPreference( BaseTextReport.CustomImageFilePath );

      #endregion

      // Setup initial values for data classes
      InitializeDataClasses();
    }


    #endregion Constructors

    #region Public Interface

    /// <summary>
    /// ShowStartup, MoveDistance, SnapWithin and RotateAmount are the only properties here with
    /// setters, and they write straight into their preference objects. The remaining properties are
    /// read-only views.
    /// </summary>
    public bool ShowStartup
    {
      get { return mShowStartup.BoolValue; }
      set { mShowStartup.BoolValue = value; }
    }

    public double MoveDistance
    {
      get { return mMoveDistance.DoubleValue; }
      set { mMoveDistance.DoubleValue = value; }
    }

    public double SnapWithin
    {
      get { return mSnapWithin.DoubleValue; }
      set { mSnapWithin.DoubleValue = value; }
    }

    /// <summary>
    /// Returns the angle stored under the "Rotate Shape" name, 15 degrees by default.
    /// </summary>
    public double RotateAmount
    {
      get { return mRotateShape.DoubleValue; }
      set { mRotateShape.DoubleValue = value; }
    }

    public bool ShowDefaultGrid
    {
      get { return mShowDefaultGrid.BoolValue; }
    }

    public bool ShowAxes
    {
      get { return mShowAxes.BoolValue; }
    }

    public bool ShowVertices
    {
      get { return mShowVertices.BoolValue; }
    }

    public bool ShowCentroid
    {
      get { return mShowCentroid.BoolValue; }
    }

    public bool ShowShearCenter
    {
      get { return mShowShearCenter.BoolValue; }
    }

    public bool ShowPNA
    {
      get { return mShowPNA.BoolValue; }
    }

    public int VertexSize
    {
      get { return mVertexSize.IntValue; }
    }

    /// <summary>
    /// Reads the "Print Resolution" preference, 300 by default.
    /// </summary>
    public double GraphicsResolution
    {
      get { return mPrecision.DoubleValue; }
    }

    public IXRARIXFont DimensionFont
    {
      get { return mDimensionFont.FontValue; }
    }

    public IXRARIXFont AnnotationFont
    {
      get { return mAnnotationFont.FontValue; }
    }

    public SBColors Colors
    {
      get { return mColors; }
    }

    /// <summary>
    /// Fonts are pushed again only when the base load succeeds. On failure, the static defaults
    /// keep the values pushed by the constructor or by an earlier load or save.
    /// </summary>
    public override bool Load()
    {
      bool retval = base.Load();

      if ( retval )
      {
        this.InitializeDataClasses();
      }

      return retval;
    }

    /// <summary>
    /// Pushing the fonts before the base save means fonts edited in the category take effect for
    /// new annotations and dimensions as soon as they are saved, even if the save itself then
    /// fails.
    /// </summary>
    public override bool Save()
    {
      InitializeDataClasses();
      return base.Save();
    }

    /// <summary>
    /// Copies both font preferences into static defaults. The non-copy TextAnnotation constructors
    /// take the default font when an annotation is built, so only annotations created after this
    /// call use the new font; existing ones keep theirs. The annotation setter asserts that the
    /// font is not null.
    /// </summary>
    private void InitializeDataClasses()
    {
      TextAnnotation.SetDefaultAnnotationFont( mAnnotationFont.FontValue );
      Dimension.SetDefaultDimensionFont( mDimensionFont.FontValue );
    }

    #endregion Public Interface

  }
  }
