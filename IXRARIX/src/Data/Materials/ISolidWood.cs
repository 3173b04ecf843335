using IXRARIX.Core.Utility.Reflection;
using Units = IXRARIX.Core.Units;

using System.ComponentModel;

namespace IXRARIX.Data.Materials
{
    /// <summary>
    /// Represents wood that that has been milled from lumber and typically has to be graded.
    /// This includes sawn lumber, Airdried lumber, glulam, and others.
    /// </summary>
    public interface ISolidWood : IMaterial
    {
        /// <summary>
        /// Minimum reference modulus of elasticity
        /// </summary>
        [Units(Units.ETUnit.STRESS_UNIT, Units.ETUnitRange.POSITIVE_VALUE)]
        [Description("Modulus of elasticity for stability calculations")]
        double Emin { get; }
        /// <summary>
        /// Reference tensile strength parallel to grain
        /// </summary>
        [Units(Units.ETUnit.STRESS_UNIT, Units.ETUnitRange.POSITIVE_VALUE)]
        [Description("Allowable tension stress")]
        double Ft { get; }
        /// <summary>
        /// Reference compressive strength parallel to grain.
        /// </summary>
        [Description("Allowable compression stress parallel to the grain")]
        [Units(Units.ETUnit.STRESS_UNIT, Units.ETUnitRange.POSITIVE_VALUE)]
        double Fc { get; }
        /// <summary>
        /// Reference strong axis bending strength
        /// </summary>
        [Units(Units.ETUnit.STRESS_UNIT, Units.ETUnitRange.POSITIVE_VALUE)]
        [Description("Allowable bending stress")]
        double Fb { get; }
        /// <summary>
        /// Reference horizontal shear strength
        /// </summary>
        [Units(Units.ETUnit.STRESS_UNIT, Units.ETUnitRange.POSITIVE_VALUE)]
        [Description("Allowable shear stress")]
        double Fv { get; }
        /// <summary>
        /// Reference compressive strength perpendicular to grain
        /// </summary>
        [Units(Units.ETUnit.STRESS_UNIT, Units.ETUnitRange.POSITIVE_VALUE)]
        [Description("Allowable compression stress perpendicular to the grain")]
        double Fcp { get; }
    }
}
