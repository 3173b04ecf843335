/*
 * Read-only softwood axial glulam grade identified by ID number, grade, species and region. It
 * adds visual grading, Emin, Fcp and lamination-count-specific compression and weak-axis bending
 * to IGlulam.
 */
using IXRARIX.Core.Engineering;
using IXRARIX.Core.Utility.Reflection;
using System.ComponentModel;

namespace IXRARIX.Data.Materials {
    public interface IGlulamSoftwoodAxial : IGlulam, IMaterial, IMeshMaterial {
        [DisplayName("ID Number")]
        string IDNumber { get; }

        string Grade { get; }

        /// <summary>
        /// Species, Fvy and Fvx hide the IGlulam members of the same name; one public implementing
        /// property satisfies both.
        /// </summary>
        string Species { get; }

        string Region { get; }

        /// <summary>
        /// BooleanText supplies Yes and No captions for the visual-grading flag.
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
        /// Pick by lamination count: a 2-lamination member uses Fc23 and Fby2, and a 6-lamination
        /// member uses Fc4 and Fby4.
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
        /// Weak-axis shear Fvy is a single value here, whereas the hardwood axial grade splits it
        /// by lamination count.
        /// </summary>
        [Description("Weak axis flexural shear (parallel to the grain)")]
        [Units(IXRARIX.Core.Units.ETUnit.STRESS_UNIT, IXRARIX.Core.Units.ETUnitRange.POSITIVE_VALUE)]
        double Fvy { get; }

        /// <summary>
        /// The description of Fbx limits it to 2 laminations up to 15 inches deep.
        /// </summary>
        [Description("Bending about strong axis, 2 laminations to 15\" deep")]
        [Units(IXRARIX.Core.Units.ETUnit.STRESS_UNIT, IXRARIX.Core.Units.ETUnitRange.POSITIVE_VALUE)]
        double Fbx { get; }

        [Description("Strong axis flexural shear (parallel to the grain)")]
        [Units(IXRARIX.Core.Units.ETUnit.STRESS_UNIT, IXRARIX.Core.Units.ETUnitRange.POSITIVE_VALUE)]
        double Fvx { get; }
    }
}
