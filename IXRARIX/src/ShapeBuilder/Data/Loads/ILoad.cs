/*
 * Declares a shape load. It chooses a coordinate system, with a custom location and angle for it,
 * then gives axial force P, shears Va and Vb, moments Ma and Mb, and torsion T. The DisplayName,
 * Description and Category attributes label and group each property in property-grid style views.
 * Each Units attribute gives its unit category and the ANY_VALUE range.
 */
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Units;
using IXRARIX.Core.Utility.Reflection;
using IXRARIX.UI.Dialogs.LoadHelper;
using System.ComponentModel;

namespace IXRARIX.ShapeBuilder.Data.Loads
{
    /// <summary>
    /// Other is the member that goes with OtherLocationX, OtherLocationY and OtherAngle.
    /// </summary>
    public enum ShapeLoadCoordinates { GlobalAxes, CentroidalAxes, PrincipalAxes, ShearCenter, Other }

    public interface ILoad
    {
        [DisplayName("System")]
        [Description("The coordinate system the specified loads are in")]
        [Category("Coordinate System")]
        ShapeLoadCoordinates CoordinateSystem { get; }

        /// <summary>
        /// The location and angle share the Coordinate System category, so they are grouped with
        /// CoordinateSystem.
        /// </summary>
        [Description("The global X coordinate of the applied load location"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.ANY_VALUE)]
        [DisplayName("Load Location, X"), 
        Category("Coordinate System")]
        double OtherLocationX { get; }

        [Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.ANY_VALUE)]
        [DisplayName("Load Location, Y"), 
        Category("Coordinate System")]
        [Description("The global Y coordinate of the applied load location")]
        double OtherLocationY { get; }

        /// <summary>
        /// This uses ANGLE_UNIT, so it converts as an angle, not as a length.
        /// </summary>
        [Units(ETUnit.ANGLE_UNIT, ETUnitRange.ANY_VALUE)]
        [DisplayName("Angle")]
        [Category("Coordinate System")]
        [Description("The angle of the applied load coordinate system with respect to the global system, ccw positive")]
        double OtherAngle { get; }

        /// <summary>
        /// Every load component allows ANY_VALUE, so negative inputs are accepted and carry the
        /// sign convention, for example P of -10 is compression.
        /// </summary>
        [Description("Normal force applied to the section, at the selected load point (Positive = Tension)"), Units(ETUnit.FORCE_UNIT, ETUnitRange.ANY_VALUE)]
        [Category("Applied Loads")]
        double P { get; }

        /// <summary>
        /// Va, Vb, Ma and Mb act along or about the primary and secondary axes of the chosen
        /// system, so changing CoordinateSystem changes what the same numbers mean.
        /// </summary>
        [Description("Shear force applied to the section, at the selected load point, along the selected primary axis"), Units(ETUnit.FORCE_UNIT, ETUnitRange.ANY_VALUE)]
        [Category("Applied Loads")]
        double Va { get; }

        [Description("Shear force applied to the section, at the selected load point, along the selected secondary axis"), Units(ETUnit.FORCE_UNIT, ETUnitRange.ANY_VALUE)]
        [Category("Applied Loads")]
        double Vb { get; }

        [Description("Moment applied to the section about the selected primary axis"), Units(ETUnit.MOMENT_UNIT, ETUnitRange.ANY_VALUE)]
        [Category("Applied Loads")]
        double Ma { get; }

        [Description("Moment applied to the section about the selected secondary axis"), Units(ETUnit.MOMENT_UNIT, ETUnitRange.ANY_VALUE)]
        [Category("Applied Loads")]
        double Mb { get; }

        [Description("Torsional moment applied to the section"), Units(ETUnit.MOMENT_UNIT, ETUnitRange.ANY_VALUE)]
        [Category("Applied Loads")]
        double T { get; }
    }
}
