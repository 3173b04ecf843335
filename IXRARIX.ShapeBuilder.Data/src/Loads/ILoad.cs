/*
 * Describes a set of section loads as read-only values: an axial force, two shears, two moments
 * and a torque, plus the coordinate system they are given in and a location and angle for that
 * system. Each member carries System.ComponentModel attributes that a property grid uses to label
 * and group it under "Coordinate System" or "Applied Loads", and a Units attribute naming its kind
 * of quantity.
 */
using IXRARIX.Core.Units;
using IXRARIX.Core.Utility;
using IXRARIX.Core.Utility.Reflection;
using System.ComponentModel;

namespace IXRARIX.ShapeBuilder.Data.Loads;

public interface ILoad
{
    /// <summary>
    /// Gets the coordinate system the loads are input in
    /// </summary>
    [DisplayName("System"), Category("Coordinate System")]
    [Description("The coordinate system the specified loads are in")]
    ShapeLoadCoordinates CoordinateSystem { get; }

    [DisplayName("Load Location, X"), Category("Coordinate System")]
    [Description("The global X coordinate of the applied load location")]
    [Units(ETUnit.Length, ETUnitRange.Small)]
    double OtherLocationX { get; }

    [DisplayName("Load Location, Y"), Category("Coordinate System")]
    [Description("The global Y coordinate of the applied load location")]
    [Units(ETUnit.Length, ETUnitRange.Small)]
    double OtherLocationY { get; }

    [DisplayName("Angle"), Category("Coordinate System")]
    [Description("The angle of the applied load coordinate system with respect to the global system, ccw positive")]
    [Units(ETUnit.Angle, ETUnitRange.Small)]
    double OtherAngle { get; }

    /// <summary>
    /// P has no DisplayName attribute, so a property grid shows the member name itself as its
    /// label.
    /// </summary>
    [Category("Applied Loads")]
    [Description("Normal force applied to the section, at the selected load point (Positive = Tension)")]
    [Units(ETUnit.Force, ETUnitRange.Small)]
    double P { get; }

    /// <summary>
    /// Va and Vb, like Ma and Mb, are components along or about the primary and secondary axes of
    /// whichever system CoordinateSystem selects, so their meaning changes with that choice.
    /// </summary>
    [Category("Applied Loads")]
    [Description("Shear force applied to the section, at the selected load point, along the selected primary axis")]
    [Units(ETUnit.Force, ETUnitRange.Small)]
    double Va { get; }

    [Category("Applied Loads")]
    [Description("Shear force applied to the section, at the selected load point, along the selected secondary axis")]
    [Units(ETUnit.Force, ETUnitRange.Small)]
    double Vb { get; }

    [Category("Applied Loads")]
    [Description("Moment applied to the section about the selected primary axis")]
    [Units(ETUnit.Moment, ETUnitRange.Small)]
    double Ma { get; }

    [Category("Applied Loads")]
    [Description("Moment applied to the section about the selected secondary axis")]
    [Units(ETUnit.Moment, ETUnitRange.Small)]
    double Mb { get; }

    [Category("Applied Loads")]
    [Description("Torsional moment applied to the section")]
    [Units(ETUnit.Moment, ETUnitRange.Small)]
    double T { get; }
}

/// <summary> Designators for the shape load coordinate system </summary>
public enum ShapeLoadCoordinates
{
    /// <summary>
    /// Enum values follow declaration order from zero at GlobalAxes, so reordering these members
    /// renumbers them.
    /// </summary>
    GlobalAxes,
    CentroidalAxes,
    PrincipalAxes,
    ShearCenter,
    Other,
}
