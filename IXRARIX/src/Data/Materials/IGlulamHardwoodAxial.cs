/*
 * Read-only hardwood axial glulam grade that adds a visual-grading flag, Emin, Fcp and
 * lamination-count-specific compression, weak-axis bending and shear values to IGlulam. Each
 * strength carries Description text and a positive stress Units tag.
 */
using IXRARIX.Core.Engineering;
using IXRARIX.Core.Utility.Reflection;
using System.ComponentModel;

namespace IXRARIX.Data.Materials {
    public interface IGlulamHardwoodAxial : IGlulam, IMaterial, IMeshMaterial {
        /// <summary>
        /// Redeclaring CombinationSymbol hides the IGlulam member of the same name and adds a
        /// display label; one public implementing property satisfies both.
        /// </summary>
        [DisplayName("Combination Symbol")]
        string CombinationSymbol { get; }

        /// <summary>
        /// BooleanText gives the captions shown for true and false, here Yes and No.
        /// </summary>
        [Description("Is the material visually graded?")]
        [DisplayName("Is Visual?")]
        [BooleanText(trueText: "Yes", falseText: "No")]
        bool IsVisual { get; }


        [Description("Modulus of elasticity for stability calculations")]
        [Units(IXRARIX.Core.Units.ETUnit.STRESS_UNIT, IXRARIX.Core.Units.ETUnitRange.POSITIVE_VALUE)]
        double Emin { get; }

        [Description("Compression perpendicular to the grain")]
        [Units(IXRARIX.Core.Units.ETUnit.STRESS_UNIT, IXRARIX.Core.Units.ETUnitRange.POSITIVE_VALUE)]
        double Fcp { get; }

        /// <summary>
        /// Values are split by lamination count: a 3-lamination member reads Fc23, Fby3 and Fvy3,
        /// while a 5-lamination member reads Fc4, Fby4 and Fvy4.
        /// </summary>
        [Description("Compression parallel to the grain, 4 or more laminations")]
        [Units(IXRARIX.Core.Units.ETUnit.STRESS_UNIT, IXRARIX.Core.Units.ETUnitRange.POSITIVE_VALUE)]
        double Fc4 { get; }

        [Description("Compression parallel to the grain, 2 or 3 laminations")]
        [Units(IXRARIX.Core.Units.ETUnit.STRESS_UNIT, IXRARIX.Core.Units.ETUnitRange.POSITIVE_VALUE)]
        double Fc23 { get; }

        [Description("Bending about weak axis, 4 or more laminations")]
        [Units(IXRARIX.Core.Units.ETUnit.STRESS_UNIT, IXRARIX.Core.Units.ETUnitRange.POSITIVE_VALUE)]
        double Fby4 { get; }

        [Description("Bending about weak axis, 3 laminations")]
        [Units(IXRARIX.Core.Units.ETUnit.STRESS_UNIT, IXRARIX.Core.Units.ETUnitRange.POSITIVE_VALUE)]
        double Fby3 { get; }

        [Description("Bending about weak axis, 2 laminations")]
        [Units(IXRARIX.Core.Units.ETUnit.STRESS_UNIT, IXRARIX.Core.Units.ETUnitRange.POSITIVE_VALUE)]
        double Fby2 { get; }

        /// <summary>
        /// Fvy4mp is the shear value for members of 4 or more laminations built from multiple-piece
        /// laminations, kept separate from Fvy4.
        /// </summary>
        [Description("Weak axis flexural shear (parallel to the grain), 4 or more laminations with multiple piece laminations")]
        [Units(IXRARIX.Core.Units.ETUnit.STRESS_UNIT, IXRARIX.Core.Units.ETUnitRange.POSITIVE_VALUE)]
        double Fvy4mp { get; }

        [Description("Weak axis flexural shear (parallel to the grain), 4 or more laminations")]
        [Units(IXRARIX.Core.Units.ETUnit.STRESS_UNIT, IXRARIX.Core.Units.ETUnitRange.POSITIVE_VALUE)]
        double Fvy4 { get; }

        [Description("Weak axis flexural shear (parallel to the grain), 3 laminations")]
        [Units(IXRARIX.Core.Units.ETUnit.STRESS_UNIT, IXRARIX.Core.Units.ETUnitRange.POSITIVE_VALUE)]
        double Fvy3 { get; }

        [Description("Weak axis flexural shear (parallel to the grain), 2 laminations")]
        [Units(IXRARIX.Core.Units.ETUnit.STRESS_UNIT, IXRARIX.Core.Units.ETUnitRange.POSITIVE_VALUE)]
        double Fvy2 { get; }

        /// <summary>
        /// Fbx has no lamination-count split; its description limits it to 2 laminations up to 15
        /// inches deep.
        /// </summary>
        [Description("Bending about strong axis, 2 laminations to 15\" deep")]
        [Units(IXRARIX.Core.Units.ETUnit.STRESS_UNIT, IXRARIX.Core.Units.ETUnitRange.POSITIVE_VALUE)]
        double Fbx { get; }

        /// <summary>
        /// Fvx hides the IGlulam Fvx of the same type, as CombinationSymbol does.
        /// </summary>
        [Description("Strong axis flexural shear (parallel to the grain), 2 or more laminations")]
        [Units(IXRARIX.Core.Units.ETUnit.STRESS_UNIT, IXRARIX.Core.Units.ETUnitRange.POSITIVE_VALUE)]
        double Fvx { get; }
    }
}
