using IXRARIX.Core.Utility.Reflection;
using Units = IXRARIX.Core.Units;

using System.ComponentModel;

namespace IXRARIX.Data.Materials
{
    /// <summary>
    /// Glulam members made for bending, where strong-axis tension and compression faces carry
    /// different allowable stresses. Every member here repeats one on IGlulam with the same name
    /// and attributes, so both declarations must stay in step.
    /// </summary>
    public interface IGlulamSoftwoodBending : IGlulam
    {
        /// <summary>
        /// This repeats IGlulam.StressClass but leaves out the trailing optional letter in the
        /// format text, so the two descriptions shown to users differ.
        /// </summary>
        [DisplayName("Stress Class")]
        [Description("{Fbx/(100 psi)}F-{Ex/(1e6 psi)}E")]
        string StressClass { get; }
        /// <summary>
        /// Redeclared from IGlulam; a call through this interface resolves here, so attribute
        /// changes made on IGlulam alone will not show up here.
        /// </summary>
        [DisplayName("Combination Symbol")]
        string CombinationSymbol { get; }
        /// <summary>
        /// Redeclared from IGlulam; it has no description or units because it is free text naming
        /// the wood species.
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
