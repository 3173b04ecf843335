using IXRARIX.Core.Utility.Reflection;
using Units = IXRARIX.Core.Units;

using System.ComponentModel;

namespace IXRARIX.Data.Materials
{
    /// <summary>
    /// Structural composite lumber, named by product and manufacturer instead of by species and
    /// grade. Unlike the IGlulam axis names, the axes here are y and z.
    /// </summary>
    public interface ISCL : IMaterial
    {
        /// <summary>
        /// Product name. Together with Manufacturer it identifies the material, since SCL
        /// properties are tied to a product.
        /// </summary>
        string Name { get; }
        /// <summary>
        /// Maker of the SCL product. It is free text.
        /// </summary>
        string Manufacturer { get; }
        /// <summary>
        /// Minimum element properties when SL member class is flatwise (line element effective out-of-plane, in-plane to beam)
        /// This is the likely case for SL studs.
        /// </summary>
        [Units(Units.ETUnit.STRESS_UNIT, Units.ETUnitRange.POSITIVE_VALUE)]
        [Description("Modulus of elasticity for stability calculations")]
        double Emin { get; }
        /// <summary>
        /// Allowable tension stress
        /// </summary>
        [Units(Units.ETUnit.STRESS_UNIT, Units.ETUnitRange.POSITIVE_VALUE)]
        [Description("Allowable tension stress")]
        double Ft { get; }
        /// <summary>
        /// Allowable compression stress parallel to the grain
        /// </summary>
        [Units(Units.ETUnit.STRESS_UNIT, Units.ETUnitRange.POSITIVE_VALUE)]
        [Description("Allowable compression stress parallel to the grain")]
        double Fc { get; }
        /// <summary>
        /// Allowable bending stress, about strong axis
        /// </summary>
        [Units(Units.ETUnit.STRESS_UNIT, Units.ETUnitRange.POSITIVE_VALUE)]
        [Description("Allowable bending stress, about strong axis")]
        double Fbz { get; }
        /// <summary>
        /// Allowable bending stress, about weak axis
        /// </summary>
        [Units(Units.ETUnit.STRESS_UNIT, Units.ETUnitRange.POSITIVE_VALUE)]
        [Description("Allowable bending stress, about weak axis")]
        double Fby { get; }
        /// <summary>
        /// Allowable flexural shear stress, strong axis bending
        /// </summary>
        [Units(Units.ETUnit.STRESS_UNIT, Units.ETUnitRange.POSITIVE_VALUE)]
        [Description("Allowable flexural shear stress, strong axis bending")]
        double Fvy { get; }
        /// <summary>
        /// Allowable flexural shear stress, weak axis bending
        /// </summary>
        [Units(Units.ETUnit.STRESS_UNIT, Units.ETUnitRange.POSITIVE_VALUE)]
        [Description("Allowable flexural shear stress, weak axis bending")]
        double Fvz { get; }


        /// <summary>
        /// Allowable compression stress perpendicular to the grain, reaction parallel to strong axis
        /// </summary>
        [Units(Units.ETUnit.STRESS_UNIT, Units.ETUnitRange.POSITIVE_VALUE)]
        [Description("Allowable compression stress perpendicular to the grain, reaction parallel to strong axis")]
        double Fcpz { get; }
        /// <summary>
        /// Allowable compression stress perpendicular to the grain, reaction parallel to weak axis
        /// </summary>
        [Units(Units.ETUnit.STRESS_UNIT, Units.ETUnitRange.POSITIVE_VALUE)]
        [Description("Allowable compression stress perpendicular to the grain, reaction parallel to weak axis")]
        double Fcpy { get; }


    }
}
