/*
 * Keeps program settings between sessions: the last open folder, the display precision, the
 * default mesh ratio, the general material path and the report page setup. Most are static and can
 * be read without an SBSettings instance. The material path, however, is created by the
 * constructor, which must run before DefaultGeneralMaterial is used. Load and Save keep the
 * precision preference and the unit display decimal places in step.
 */
using System;
using IXRARIX.Core.Units;
using IXRARIX.Core.Utility;
using IXRARIX.Data.Materials;
using IXRARIX.Data.Preferences;
using IXRARIX.Data.Report;

namespace IXRARIX.ShapeBuilder.Data
  {
  ///
  /// Program settings that are kept between sessions.
  ///

  public class SBSettings : UserPreferences
  {
    #region Fields

    /// <summary>
    /// Defaults to the user's personal documents folder.
    /// </summary>
    public static readonly StringPreference DefaultProjectPath = new StringPreference( "Last Open Path", Environment.GetFolderPath( Environment.SpecialFolder.Personal ), null );
    /// <summary>
    /// Sets the decimal places for displayed values: 3 by default, limited to 0 through 7.
    /// </summary>
    public static readonly IntPreference Precision = new IntPreference( "Precision", 3, 0, 7 );

    private static StringPreference mGeneralMaterialPath;
    private static PhysicalPreference mDefaultMeshRatio = new PhysicalPreference( "MeshRatio", 3.0, ETUnit.UNITLESS_UNIT, -0.0001, 10.0001, -1 );

    #endregion Fields

    #region Public Interface

    public static double DefaultMeshRatio
    {
      get { return mDefaultMeshRatio.DoubleValue; }
      set { mDefaultMeshRatio.DoubleValue = value; }
    }

    // Material used by default; falls back to the default steel when the stored path is not found.
    public static Material DefaultGeneralMaterial
    {
      // A stored path that finds no material in the database yields Steel.Default instead of the
      // lookup's null.
      get { return MaterialDatabase.DB.FindMaterial( mGeneralMaterialPath.ValueText ) ?? Steel.Default; }
      set
      {
        Debugging.AssertObject( value, "Material must be valid/defined" );
        // Only the material's path is stored, so the getter looks the material up again on every
        // read.
        mGeneralMaterialPath.SetValue( value.Path );
      }
    }

    #endregion Public Interface

    #region Constructors

    public SBSettings( string productName, string majorVersion )
      : base( productName, majorVersion, "Settings" )
    {
      IPreferenceCategory allCategory = this.AddCategory( "All" );

      mGeneralMaterialPath = new StringPreference( "General Material", "IXRARIX\\Steel\\ASTM A36", null );

      allCategory.AddPreference( mGeneralMaterialPath, null );
      allCategory.AddPreference( DefaultProjectPath, null );
      allCategory.AddPreference( Precision, null );
      allCategory.AddPreference( mDefaultMeshRatio, null );

      IPreferenceCategory reportsCategory = this.AddCategory( "Reports" );

      reportsCategory.AddPreference( BaseTextReport.PrintLandscape, null );
      reportsCategory.AddPreference( BaseTextReport.LeftMargin, null );
      reportsCategory.AddPreference( BaseTextReport.RightMargin, null );
      reportsCategory.AddPreference( BaseTextReport.TopMargin, null );
      reportsCategory.AddPreference( BaseTextReport.BottomMargin, null );
    }

    #endregion Constructors

    #region Load and Save

    public override bool Load()
    {
      bool retval = base.Load();
      // Applied whether or not the load succeeds; on failure, the display uses the preference's
      // current value.
      Unit.DisplayDecimalPlaces = Precision.IntValue;
      return retval;
    }

    public override bool Save()
    {
      // Copies the live decimal-place setting back first, so a precision changed through Unit is
      // the value that gets saved.
      Precision.IntValue = Unit.DisplayDecimalPlaces;
      return base.Save();
    }

    #endregion Load and Save
  }
  }
