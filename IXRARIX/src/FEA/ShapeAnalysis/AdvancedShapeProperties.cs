using System;
using System.ComponentModel;

using IXRARIX.Core.Units;
using IXRARIX.Core.Utility;
using IXRARIX.Core.Utility.Reflection;

namespace IXRARIX.FEA.ShapeAnalysis;

/// <summary>
///  Cross-section geometric properties
/// </summary>
public class AdvancedShapeProperties
{
  private readonly double _area;
  private readonly double _ix;
  private readonly double _iy;
  private readonly double _ixy;
  private readonly double _ro;
  private readonly double _h;
  private readonly double _shearCenterX;
  private readonly double _shearCenterY;
  private readonly double _centroidX;
  private readonly double _centroidY;
  private readonly double _cw;
  private readonly double _j;

  private readonly double _beta1;

  /// <summary>
  ///  Cross-sectional area
  /// </summary>
  [Units(ETUnit.AREA_SMALL_UNIT)]
  [Description("Cross-sectional area")]
  public double Area => _area;

  /// <summary>
  ///  Moment of inertia about the x axis
  /// </summary>
  [Description("Moment of inertia about the centroidal x axis")]
  [Units(ETUnit.INERTIA_UNIT)]
  public double Ix => _ix;

  /// <summary>
  ///  Moment of inertia about the y axis
  /// </summary>
  [Units(ETUnit.INERTIA_UNIT)]
  [Description("Moment of inertia about the centroidal y axis")]
  public double Iy => _iy;

  /// <summary>
  ///  Product of inertia about x and y axes
  /// </summary>
  [Units(ETUnit.INERTIA_UNIT)]
  [Description("Product of inertia about the centroidal x and y axes")]
  public double Ixy => _ixy;

  /// <summary>
  ///  Polar radius of gyration about the shear center
  /// </summary>
  [DisplayName("ro")]
  [Description("Polar radius of gyration about the shear center")]
  [Units(ETUnit.LENGTH_SMALL_UNIT)]
  public double Ro => _ro;

  /// <summary>
  ///  AISC flexural constant, derived from the polar radius of gyration about the shear center (see AISC
  ///  specification E4).
  /// </summary>
  [Units(ETUnit.UNITLESS_UNIT)]
  [Description("AISC flexural constant, derived from the polar radius of gyration about the shear center " + "(see AISC 360-10 E4), unitless")]
  public double H => _h;

  /// <summary>
  ///  Location of the shear center (x)
  /// </summary>
  [Description("X coordinate of the shear center relative to the global origin")]
  [Units(ETUnit.LENGTH_SMALL_UNIT)]
  [DisplayName("Xsc")]
  public double ShearCenterX => _shearCenterX;

  /// <summary>
  ///  Location of the shear center (y)
  /// </summary>
  [Description("Y coordinate of the shear center relative to the global origin")]
  [Units(ETUnit.LENGTH_SMALL_UNIT)]
  [DisplayName("Ysc")]
  public double ShearCenterY => _shearCenterY;

  /// <summary>
  ///  Location of the cross-section's centroid (x axis)
  /// </summary>
  [Description("X coordinate of the cross-section's centroid relative to the global origin")]
  [Units(ETUnit.LENGTH_SMALL_UNIT)]
  [DisplayName("Xcg")]
  public double CentroidX => _centroidX;

  /// <summary>
  ///  Location of the cross-section's centroid (y axis)
  /// </summary>
  [Units(ETUnit.LENGTH_SMALL_UNIT)]
  [DisplayName("Ycg")]
  [Description("Y coordinate of the cross-section's centroid relative to the global origin")]
  public double CentroidY => _centroidY;

  /// <summary>
  ///  Warping constant/Warping moment of inertia
  /// </summary>
  [Units(ETUnit.WARPING_CONSTANT_UNIT)]
  [Description("Warping constant/Warping moment of inertia")]
  public double Cw => _cw;

  /// <summary>
  ///  Torsional moment of inertia
  /// </summary>
  [Units(ETUnit.INERTIA_UNIT)]
  [Description("Torsional moment of inertia")]
  public double J => _j;

  /// <summary>
  ///  Mono-Symmetry factor about major principal axis.  May not be meaningful for all shapes.
  /// </summary>
  [Description("Mono-Symmetry factor about major principal axis.  May not be meaningful for all shapes.")]
  [DisplayName("Β1")]
  [Units(ETUnit.LENGTH_SMALL_UNIT)]
  public double Beta1 => _beta1;

  /// <summary>
  ///  Initializes a new cross-section properties object.
  /// </summary>
  /// <param name="props">
  ///  Gruttmann cross-section properties provide the bulk of the properties
  /// </param>
  /// <param name="beta1">
  ///  Mono-symmetry factor about the major principal axis
  /// </param>
  /// <param name="dx">
  ///  X coordinate of the cross-section's centroid relative to the global origin
  /// </param>
  /// <param name="dy">
  ///  Y coordinate of the cross-section's centroid relative to the global origin
  /// </param>
  public AdvancedShapeProperties(GruttmannSectionProperties props, double beta1, double dx, double dy)
  {
    // The Gruttmann section is expected to sit with its centroid at its own origin. Offsets dx and
    // dy then move every location into global coordinates.
    Debugging.AssertCondition(Math.Abs(props.XCentroid) < 0.1, "I prefer to analyze shapes that use their centroid as the origin");
    Debugging.AssertCondition(Math.Abs(props.YCentroid) < 0.1, "I prefer to analyze shapes that use their centroid as the origin");

    // Grab the main ones
    _ix = props.Ix;
    _iy = props.Iy;
    _ixy = props.Ixy;
    // Shear centre and centroid both get the same dx and dy. Their difference in a and b therefore
    // depends only on the section's shape, not on where it sits globally.
    _shearCenterX = props.XShearCenter + dx;
    _shearCenterY = props.YShearCenter + dy;
    _centroidX = props.XCentroid + dx;
    _centroidY = props.YCentroid + dy;
    _area = props.A;
    _cw = props.Cm;
    _j = props.It;

    // The "strong polar radius of gyration", aka "ro" -- and AISC flexural constant
    double a = ShearCenterX - CentroidX;
    double b = ShearCenterY - CentroidY;
    Debugging.AssertCondition(Area > 0, "area in GruttmannSectionProperties should be greater than zero");
    // This is ro² = a² + b² + (Ix + Iy) / A. For example, Ix = 100, Iy = 50, A = 10, a = 3 and b =
    // 4 give (150 + 10·25) / 10 = 40, so ro ≈ 6.32. A zero area makes this divide by zero, but
    // IsValid then reports the area first.
    _ro = Math.Sqrt((props.Ix + props.Iy + props.A * (a * a + b * b)) / props.A);
    Debugging.AssertCondition(Ro > 0, "unable to calculate good Ro in AdvancedShapeProperties");
    // H = 1 − (a² + b²) / ro², which with the numbers above is 1 − 25/40 = 0.375. H is 1 when the
    // shear centre coincides with the centroid, and it drops toward 0 as the offset grows. Ro must
    // be set before this line.
    _h = 1.0 - (a * a + b * b) / (Ro * Ro);

    _beta1 = beta1;

    // Validation runs only after every field is assigned, because IsValid reads the public
    // properties. Any failure aborts construction, so no instance exists with a failing value.
    string sanity = IsValid();
    if (sanity != null)
    {
      throw new IXRARIXException(sanity);
    }
  }

  /// <summary>
  /// Returns the message for the first failing check in the order written, or null when all pass.
  /// Ixy, Beta1 and the centroid and shear-centre coordinates are not checked, so a negative Ixy or
  /// any sign of Beta1 is accepted.
  /// </summary>
  private string IsValid()
  {
    if (Area <= 0)
    {
      return "Area must be positive.";
    }

    if (Ix <= 0)
    {
      return "Ix must be positive.";
    }

    if (Iy <= 0)
    {
      return "Iy must be positive.";
    }

    if (Ro <= 0)
    {
      return "Ro must be positive.";
    }

    // H can only reach zero or below when the shear-centre offset dominates ro, so this check
    // rejects such sections.
    if (H <= 0)
    {
      return "H must be positive.";
    }

    if (Cw <= 0)
    {
      return "Cw must be positive.";
    }

    if (J <= 0)
    {
      return "J must be positive.";
    }

    return null;
  }
}
