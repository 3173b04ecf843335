/*
 * Describes a hollow circular section by wall thickness and outer and inner diameters, plus its
 * torsional constant and diameter-to-thickness ratio.
 */
using IXRARIX.Core.Utility.Reflection;
using IXRARIX.Core.Units;
using System.ComponentModel;

namespace IXRARIX.Data.Shapes
{
    public interface IPipe : ICrossSectionProperties
    {
        [Category("Dimensions"), Description("Thickness of the wall, length units."), DisplayName("Thickness"), Abbreviation("t"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
        double Thickness { get; }

        [Category("Dimensions"), Description("Outside diameter, length units."), DisplayName("Outer Diameter"), Abbreviation("do"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
        double OuterDiameter { get; }

        /// <summary>
        /// The three dimensions overlap: for a consistent pipe, InnerDiameter equals OuterDiameter
        /// - 2 * Thickness, so 10 outside with a 0.5 wall gives 9 inside.
        /// </summary>
        [Category("Dimensions"), Description("Inside diameter, length units."), DisplayName("Inner Diameter"), Abbreviation("di"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
        double InnerDiameter { get; }

        /// <summary>
        /// The constant is length cubed, which is why it reuses the section modulus unit kind
        /// rather than an inertia or length unit.
        /// </summary>
        [Category("Cross-Section Properties"), Description("HSS torsional constant, relating to pure torsional shear stress (See AISC 360, section H3), length^3 units."), DisplayName("C"), Units(ETUnit.SECTION_MODULUS_UNIT)]
        double C { get; }

        /// <summary>
        /// The ratio of diameter over thickness is dimensionless, so it carries no unit.
        /// </summary>
        [Category("Cross-Section Properties"), Description("Slenderness ratio, diameter / thickness"), DisplayName("D/t")]
        double D_t {get;}
    }
}
