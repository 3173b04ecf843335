/*
 * Describes a hollow rectangular section with a single wall thickness, the HSS torsional constant
 * and two slenderness ratios.
 */
using IXRARIX.Core.Utility.Reflection;
using IXRARIX.Core.Units;
using System.ComponentModel;

namespace IXRARIX.Data.Shapes
{
    public interface IRectangularTube : ICrossSectionProperties
    {
        [Category("Dimensions"), Description("Thickness of the wall, length units."), DisplayName("Thickness"), Abbreviation("t"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
        double Thickness { get; }

        [Category("Cross-Section Properties"), Description("HSS torsional constant, relating to pure torsional shear stress (See AISC 360 H3), length^3 units."), DisplayName("C"), Units(ETUnit.SECTION_MODULUS_UNIT)]
        double C { get; }

        /// <summary>
        /// Both ratios use clear distances, not the overall Width and Depth, so each is smaller
        /// than Width / Thickness or Depth / Thickness. Ht_t is shown as h/t.
        /// </summary>
        [Category("Cross-Section Properties"), Description("Slenderness ratio for horizontal clear distance, unitless."), DisplayName("b/t"), Units(ETUnit.UNITLESS_UNIT)]
        double B_t { get; }

        [Category("Cross-Section Properties"), Description("Slenderness ratio for vertical clear distance, unitless."), DisplayName("h/t"), Units(ETUnit.UNITLESS_UNIT)]
        double Ht_t { get; }
    }
}
