/*
 * Read-only section properties for analysis, each tagged with a category, display name,
 * description and a Units attribute giving its unit type and, for most, an allowed range. Areas,
 * inertias and section moduli must be positive; the warping constant and the two shear areas may
 * also be zero. J and Cw are nullable, so a section may leave them without a value.
 */
using IXRARIX.Core.Utility.Reflection;
using Units = IXRARIX.Core.Units;

using System.ComponentModel;

namespace IXRARIX.Data.Shapes
{
    /// <summary>
    /// Cross-section properties used by the analysis.
    /// </summary>
    public interface IAnalysisBlob
    {
        [Category("Cross-Section Properties")]
        [Description("Cross-sectional area, length^2 units")]
        [Units(Units.ETUnit.AREA_SMALL_UNIT, Units.ETUnitRange.POSITIVE_VALUE)]
        [DisplayName("Area")]
        double Area { get; }
        /// <summary>
        /// By the definition of principal axes, I1 is the larger principal moment, so I1 is at
        /// least I2 for a consistent section.
        /// </summary>
        [Description("Moment of inertia about the major principal axis, length^4 units")]
        [Units(Units.ETUnit.INERTIA_UNIT, Units.ETUnitRange.POSITIVE_VALUE)]
        [Category("Cross-Section Properties")]
        [DisplayName("I1")]
        double I1 { get; }
        [Units(Units.ETUnit.INERTIA_UNIT, Units.ETUnitRange.POSITIVE_VALUE)]
        [Description("Moment of inertia about the minor principal axis, length^4 units")]
        [Category("Cross-Section Properties")]
        [DisplayName("I2")]
        double I2 { get; }
        /// <summary>
        /// Nullable, so callers must handle a missing value; when present its range is positive.
        /// </summary>
        [Category("Cross-Section Properties")]
        [Description("Torsional moment of inertia, length^4 units")]
        [DisplayName("J")]
        [Units(Units.ETUnit.INERTIA_UNIT, Units.ETUnitRange.POSITIVE_VALUE)]
        double? J { get; }
        /// <summary>
        /// Also nullable, but its range is NOT_NEGATIVE, so zero is valid here, unlike for J.
        /// </summary>
        [Units(Units.ETUnit.WARPING_CONSTANT_UNIT, Units.ETUnitRange.NOT_NEGATIVE_VALUE)]
        [Category("Cross-Section Properties")]
        [DisplayName("Cw")]
        [Description("Warping constant or warping moment of inertia, length^6 units.")]
        double? Cw { get; }
        [DisplayName("S1plus")]
        [Category("Cross-Section Properties")]
        [Description("Elastic Section Modulus about the major principal axis in the positive minor principal direction, length^3 units.")]
        [Units(Units.ETUnit.SECTION_MODULUS_UNIT, Units.ETUnitRange.POSITIVE_VALUE)]
        double S1Plus { get; }
        [Description("Elastic Section Modulus about the major principal axis in the negative minor principal direction, length^3 units.")]
        [Units(Units.ETUnit.SECTION_MODULUS_UNIT, Units.ETUnitRange.POSITIVE_VALUE)]
        [Category("Cross-Section Properties")]
        [DisplayName("S1minus")]
        double S1Minus { get; }
        /// <summary>
        /// The same rule holds for S2, using I2 and fiber distances along the major principal
        /// direction.
        /// </summary>
        [Description("Elastic Section Modulus about the minor principal axis in the positive major principal direction, length^3 units.")]
        [Category("Cross-Section Properties")]
        [DisplayName("S2plus")]
        [Units(Units.ETUnit.SECTION_MODULUS_UNIT, Units.ETUnitRange.POSITIVE_VALUE)]
        double S2Plus { get; }
        [Category("Cross-Section Properties")]
        [DisplayName("S2minus")]
        [Units(Units.ETUnit.SECTION_MODULUS_UNIT, Units.ETUnitRange.POSITIVE_VALUE)]
        [Description("Elastic Section Modulus about the minor principal axis in the negative major principal direction, length^3 units.")]
        double S2Minus { get; }
        [Description("Optional, Area of the cross section that is effective in resisting shear deformation in the major principal direction, generally 0 (ignored), length^2 units")]
        [Units(Units.ETUnit.AREA_SMALL_UNIT, Units.ETUnitRange.NOT_NEGATIVE_VALUE)]
        [Category("Cross-Section Properties")]
        [DisplayName("SA1")]
        double ShearArea1 { get; }
        [Description("Optional, Area of the cross section that is effective in resisting shear deformation in the minor principal direction, generally 0 (ignored), length^2 units")]
        [Units(Units.ETUnit.AREA_SMALL_UNIT, Units.ETUnitRange.NOT_NEGATIVE_VALUE)]
        [Category("Cross-Section Properties")]
        [DisplayName("SA2")]
        double ShearArea2 { get; }
        /// <summary>
        /// This Units attribute gives only a unit type and no range, so it places no limit on the
        /// angle's sign.
        /// </summary>
        [Units(Units.ETUnit.ANGLE_UNIT)]
        [DisplayName("α")]
        [Category("Cross-Section Properties")]
        [Description("Orientation of the major principal axis, counterclockwise from the x axis, angle units.")]
        double PrincipalAngle { get; }
    }
}
