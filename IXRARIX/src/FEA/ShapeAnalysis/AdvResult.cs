/*
 * Identifies the advanced shape analysis results, nodal ones first and element ones after. Each
 * member carries a Description for its display text. It also carries a Units attribute with a unit
 * category and the POSITIVE_NONZERO_VALUE range.
 */
using System.ComponentModel;
using IXRARIX.Core.Units;
using ui = IXRARIX.Core.Utility.Reflection;

namespace IXRARIX.FEA.ShapeAnalysis
{
    /// <summary>
    /// The names and order match the shear-result members of ResultDisplay, StVenantTauXZ through
    /// ResultantShearStress, so any code that maps between the two by name or by position depends
    /// on keeping them aligned.
    /// </summary>
    public enum AdvResult
    {
        // nodal
        [Description("St. Vénant Shear Stress (XZ)")]
        [ui.Units(ETUnit.FORCE_DENSITY_UNIT, IXRARIX.Core.Units.ETUnitRange.POSITIVE_NONZERO_VALUE)]
        StVenantTauXZ,

        [Description("St. Vénant Shear Stress (YZ)")]
        [ui.Units(ETUnit.FORCE_DENSITY_UNIT, IXRARIX.Core.Units.ETUnitRange.POSITIVE_NONZERO_VALUE)]
        StVenantTauYZ,

        /// <summary>
        /// This is the only member measured in LENGTH_SMALL_UNIT; every other member uses
        /// FORCE_DENSITY_UNIT.
        /// </summary>
        [Description("Warping Function")]
        [ui.Units(ETUnit.LENGTH_SMALL_UNIT, IXRARIX.Core.Units.ETUnitRange.POSITIVE_NONZERO_VALUE)]
        WarpingFunction,

        // element
        [Description("Applied XZ Shear Flow")]
        [ui.Units(ETUnit.FORCE_DENSITY_UNIT, IXRARIX.Core.Units.ETUnitRange.POSITIVE_NONZERO_VALUE)]
        FlexuralShearStressXZ,

        [Description("Applied YZ Shear Flow")]
        [ui.Units(ETUnit.FORCE_DENSITY_UNIT, IXRARIX.Core.Units.ETUnitRange.POSITIVE_NONZERO_VALUE)]
        FlexuralShearStressYZ,

        [Description("Total XZ Shear Flow")]
        [ui.Units(ETUnit.FORCE_DENSITY_UNIT, IXRARIX.Core.Units.ETUnitRange.POSITIVE_NONZERO_VALUE)]
        TotalCombinedShearStressXZ,

        [Description("Total YZ Shear Flow")]
        [ui.Units(ETUnit.FORCE_DENSITY_UNIT, IXRARIX.Core.Units.ETUnitRange.POSITIVE_NONZERO_VALUE)]
        TotalCombinedShearStressYZ,

        [Description("Resultant Shear Flow")]
        [ui.Units(ETUnit.FORCE_DENSITY_UNIT, IXRARIX.Core.Units.ETUnitRange.POSITIVE_NONZERO_VALUE)]
        ResultantShearStress,

    }
}
