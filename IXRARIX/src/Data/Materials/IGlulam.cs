using IXRARIX.Core.Engineering;
using IXRARIX.Core.Utility.Reflection;
using Units = IXRARIX.Core.Units;
using System.ComponentModel;

namespace IXRARIX.Data.Materials {
    /// <summary>
    /// Base for glued-laminated timber materials; Ft is shared by all of them.
    /// Structural glued laminated timber. Strong-axis and weak-axis properties are kept separate
    /// because the laminations make the section act differently about each axis.
    /// </summary>
    public interface IGlulam : IMaterial, IMeshMaterial {
        [Description("Tension parallel to the grain")]
        [Units(IXRARIX.Core.Units.ETUnit.STRESS_UNIT, IXRARIX.Core.Units.ETUnitRange.POSITIVE_VALUE)]
        double Ft {
            get;
        }
        /// <summary>
        /// The attributes come before the doc comment, so the summary below stays attached to the
        /// property. The format reads as bending stress in hundreds of psi, then modulus in
        /// millions of psi; for example Fbx = 2000 psi and Ex = 1.7e6 psi give 20F-1.7E.
        /// </summary>
        [DisplayName("Stress Class")]
        [Description("{Fbx/(100 psi)}F-{Ex/(1e6 psi)}E[a]")]
        /// <summary>
        /// Typically passed in as a number, the E and F are added in front of the title.
        /// Examples: 20F-1.7E
        /// </summary>
        string StressClass { get; }
        /// <summary>
        /// Combination symbol used to describe the grade of the wood.
        /// Format follows this [orientation]-[species]-[stress_class]
        /// horizonatal = 12F - V8 
        /// vertical = V4/12F - V3
        /// </summary>
        string CombinationSymbol { get; }
        /// <summary>
        /// Free-text species name. No units or range are attached, so no validation through the
        /// Units attribute applies to it.
        /// </summary>
        string Species { get; }
        /// <summary>
        /// Bending about the strong axis, tension zone stressed in tension
        /// </summary>
        [Units(Units.ETUnit.STRESS_UNIT, Units.ETUnitRange.POSITIVE_VALUE)]
        [Description("Bending about the strong axis, tension zone stressed in tension")]
        [DisplayName("Fbx+")]
        double Fbxplus { get; }
        /// <summary>
        /// Bending about the strong axis, compression zone stressed in tension
        /// </summary>
        [Units(Units.ETUnit.STRESS_UNIT, Units.ETUnitRange.POSITIVE_VALUE)]
        [Description("Bending about the strong axis, compression zone stressed in tension")]
        [DisplayName("Fbx-")]
        double Fbxminus { get; }
        /// <summary>
        /// Allowable compression stress perpendicular to the grain, reaction parallel to weak axis (bearing on tension face)
        /// </summary>
        [Units(Units.ETUnit.STRESS_UNIT, Units.ETUnitRange.POSITIVE_VALUE)]
        [Description("Allowable compression stress perpendicular to the grain, reaction parallel to weak axis (bearing on tension face).")]
        double FcpxT { get; }
        /// <summary>
        /// Allowable compression stress perpendicular to the grain, reaction parallel to weak axis (bearing on compression face)
        /// </summary>
        [Units(Units.ETUnit.STRESS_UNIT, Units.ETUnitRange.POSITIVE_VALUE)]
        [Description("Allowable compression stress perpendicular to the grain, reaction parallel to weak axis (bearing on compression face).")]
        double FcpxC { get; }
        /// <summary>
        /// Allowable flexural shear stress, strong axis bending
        /// </summary>
        [Units(Units.ETUnit.STRESS_UNIT, Units.ETUnitRange.POSITIVE_VALUE)]
        [Description("Allowable flexural shear stress, strong axis bending")]
        double Fvx { get; }
        /// <summary>
        /// Modulus of elasticity, strong axis bending
        /// </summary>
        [Units(Units.ETUnit.STRESS_UNIT, Units.ETUnitRange.POSITIVE_VALUE)]
        [Description("Modulus of elasticity, strong axis bending")]
        double Ex { get; }
        /// <summary>
        /// Modulus of elasticity for stability calculations, buckling about strong axis
        /// </summary>
        [Units(Units.ETUnit.STRESS_UNIT, Units.ETUnitRange.POSITIVE_VALUE)]
        [Description("Modulus of elasticity for stability calculations, buckling about strong axis")]
        double Exmin { get; }
        /// <summary>
        /// Bending about the weak axis
        /// </summary>
        [Units(Units.ETUnit.STRESS_UNIT, Units.ETUnitRange.POSITIVE_VALUE)]
        [Description("Bending about the weak axis")]
        double Fby { get; }
        /// <summary>
        /// Allowable compression stress perpendicular to the grain, reaction parallel to strong axis
        /// </summary>
        [Units(Units.ETUnit.STRESS_UNIT, Units.ETUnitRange.POSITIVE_VALUE)]
        [Description("Allowable compression stress perpendicular to the grain, reaction parallel to strong axis")]
        double Fcpy { get; }
        /// <summary>
        /// Allowable flexural shear stress, weak axis bending
        /// </summary>
        [Units(Units.ETUnit.STRESS_UNIT, Units.ETUnitRange.POSITIVE_VALUE)]
        [Description("Allowable flexural shear stress, weak axis bending")]
        double Fvy { get; }
        /// <summary>
        /// Modulus of elasticity, weak axis bending
        /// </summary>
        [Units(Units.ETUnit.STRESS_UNIT, Units.ETUnitRange.POSITIVE_VALUE)]
        [Description("Modulus of elasticity, weak axis bending")]
        double Ey { get; }
        /// <summary>
        /// Modulus of elasticity for stability calculations, buckling about weak axis
        /// </summary>
        [Units(Units.ETUnit.STRESS_UNIT, Units.ETUnitRange.POSITIVE_VALUE)]
        [Description("Modulus of elasticity for stability calculations, buckling about weak axis")]
        double Eymin { get; }
        /// <summary>
        /// Allowable compression stress parallel to the grain
        /// </summary>
        [Units(Units.ETUnit.STRESS_UNIT, Units.ETUnitRange.POSITIVE_VALUE)]
        [Description("Allowable compression stress parallel to the grain")]
        double Fc { get; }
    }
}
