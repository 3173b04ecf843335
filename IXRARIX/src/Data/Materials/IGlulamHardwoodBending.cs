/*
 * Read-only hardwood bending glulam grade. It redeclares the IGlulam strong-axis and weak-axis
 * bending, shear, stiffness and compression properties with their own labels and unit tags, and
 * adds visual grading and a single Fcpx.
 */
using IXRARIX.Core.Engineering;
using IXRARIX.Core.Utility.Reflection;
using System.ComponentModel;

namespace IXRARIX.Data.Materials {
    public interface IGlulamHardwoodBending : IGlulam, IMaterial, IMeshMaterial {
        /// <summary>
        /// Like each redeclared member here, CombinationSymbol hides the same-named IGlulam
        /// property; one public implementing property serves both.
        /// </summary>
        [DisplayName("Combination Symbol")]
        string CombinationSymbol { get; }

        /// <summary>
        /// BooleanText supplies Yes and No as the captions for the grading flag.
        /// </summary>
        [Description("Is the material visually graded?")]
        [DisplayName("Is Visual?")]
        [BooleanText(trueText: "Yes", falseText: "No")]
        bool IsVisual { get; }

        /// <summary>
        /// Fbxplus and Fbxminus show as Fbx+ and Fbx- through DisplayName, matching the labels in
        /// IGlulam.
        /// </summary>
        [DisplayName("Fbx+")]
        [Description("Bending about the strong axis, tension zone stressed in tension")]
        [Units(IXRARIX.Core.Units.ETUnit.STRESS_UNIT, IXRARIX.Core.Units.ETUnitRange.POSITIVE_VALUE)]
        double Fbxplus { get; }

        [DisplayName("Fbx-")]
        [Description("Bending about the strong axis, compression zone stressed in tension")]
        [Units(IXRARIX.Core.Units.ETUnit.STRESS_UNIT, IXRARIX.Core.Units.ETUnitRange.POSITIVE_VALUE)]
        double Fbxminus { get; }

        /// <summary>
        /// Fcpx is one value, whereas IGlulam splits the same stress into FcpxT for the tension
        /// face and FcpxC for the compression face.
        /// </summary>
        [Description("Allowable compression stress perpendicular to the grain, reaction parallel to weak axis")]
        [Units(IXRARIX.Core.Units.ETUnit.STRESS_UNIT, IXRARIX.Core.Units.ETUnitRange.POSITIVE_VALUE)]
        double Fcpx { get; }

        [Description("Allowable flexural shear stress, strong axis bending")]
        [Units(IXRARIX.Core.Units.ETUnit.STRESS_UNIT, IXRARIX.Core.Units.ETUnitRange.POSITIVE_VALUE)]
        double Fvx { get; }

        [Description("Modulus of elasticity, strong axis bending")]
        [Units(IXRARIX.Core.Units.ETUnit.STRESS_UNIT, IXRARIX.Core.Units.ETUnitRange.POSITIVE_VALUE)]
        double Ex { get; }

        /// <summary>
        /// Exmin and Eymin are the stability moduli for buckling about the strong and weak axes,
        /// separate from the bending moduli Ex and Ey.
        /// </summary>
        [Description("Modulus of elasticity for stability calculations, buckling about strong axis")]
        [Units(IXRARIX.Core.Units.ETUnit.STRESS_UNIT, IXRARIX.Core.Units.ETUnitRange.POSITIVE_VALUE)]
        double Exmin { get; }

        [Description("Bending about the weak axis")]
        [Units(IXRARIX.Core.Units.ETUnit.STRESS_UNIT, IXRARIX.Core.Units.ETUnitRange.POSITIVE_VALUE)]
        double Fby { get; }

        [Description("Allowable compression stress perpendicular to the grain, reaction parallel to strong axis")]
        [Units(IXRARIX.Core.Units.ETUnit.STRESS_UNIT, IXRARIX.Core.Units.ETUnitRange.POSITIVE_VALUE)]
        double Fcpy { get; }

        [Description("Allowable flexural shear stress, weak axis bending")]
        [Units(IXRARIX.Core.Units.ETUnit.STRESS_UNIT, IXRARIX.Core.Units.ETUnitRange.POSITIVE_VALUE)]
        double Fvy { get; }

        [Description("Modulus of elasticity, weak axis bending")]
        [Units(IXRARIX.Core.Units.ETUnit.STRESS_UNIT, IXRARIX.Core.Units.ETUnitRange.POSITIVE_VALUE)]
        double Ey { get; }

        [Description("Modulus of elasticity for stability calculations, buckling about weak axis")]
        [Units(IXRARIX.Core.Units.ETUnit.STRESS_UNIT, IXRARIX.Core.Units.ETUnitRange.POSITIVE_VALUE)]
        double Eymin { get; }

        /// <summary>
        /// Fc here is one compression value with no lamination-count split, unlike Fc4 and Fc23 in
        /// the axial grades.
        /// </summary>
        [Description("Allowable compression stress parallel to the grain")]
        [Units(IXRARIX.Core.Units.ETUnit.STRESS_UNIT, IXRARIX.Core.Units.ETUnitRange.POSITIVE_VALUE)]
        double Fc { get; }
    }
}
