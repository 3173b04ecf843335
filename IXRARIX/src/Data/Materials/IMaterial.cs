using System;
using System.ComponentModel;
using IXRARIX.Core.Utility;
using IXRARIX.Core.Utility.Reflection;
namespace IXRARIX.Data.Materials
{
    /// <summary>
    /// Interface that holds common properties for materials.
    /// </summary>
    public interface IMaterial : Core.Engineering.IMeshMaterial
    {
        /// <summary>
        /// Modulus of elasticity
        /// </summary>
        [Description("Modulus of elasticity")]
        [Units(Core.Units.ETUnit.STRESS_UNIT, Core.Units.ETUnitRange.POSITIVE_VALUE)]
        Double E { get; }

        /// <summary>
        /// Poisson's ratio
        /// </summary>
        [Description("Poisson's ratio")]
        [DisplayName("ν")]
        [Units(Core.Units.ETUnit.UNITLESS_UNIT, Core.Units.ETUnitRange.SPECIFIED_RANGE, 0, 1)]
        Double Nu { get; }

        /// <summary>
        /// Weight density
        /// </summary>
        [DisplayName("γ")]
        [Description("Weight density")]
        [Units(Core.Units.ETUnit.DENSITY_UNIT, Core.Units.ETUnitRange.POSITIVE_VALUE)]
        Double Gamma { get; }
        /// <summary>
        /// Coefficient of thermal expansion
        /// </summary>
        [DisplayName("α")]
        [Description("Coefficient of thermal expansion")]
        [Units(Core.Units.ETUnit.THERMAL_COEFFICIENT_UNIT, Core.Units.ETUnitRange.POSITIVE_VALUE)]
        Double Alpha { get; }

        /// <summary>
        /// True when the material is user-defined rather than taken from a built-in library. Only
        /// the getter is declared, so the value is fixed by each implementation.
        /// </summary>
        Boolean IsCustom { get; }


    }
}
