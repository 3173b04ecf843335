/*
 * Adds the thicknesses, warping values and kdes of an I-shape to the section properties; each
 * member's attributes give its category, display text, unit kind and, where there is one, its
 * abbreviation, and only the thicknesses carry a positive range.
 */
using IXRARIX.Core.Utility.Reflection;
using IXRARIX.Core.Units;
using System.ComponentModel;

namespace IXRARIX.Data.Shapes
{
    /// <summary>
    /// I-shape contract; dimensions come from the attributes, section properties from
    /// ICrossSectionProperties.
    /// </summary>
    public interface I_IShape : ICrossSectionProperties
    {
        [Category("Dimensions"), Description("Thickness of the web, length units."), DisplayName("Web Thickness"), Abbreviation("tw"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
        double WebThickness { get; }

        [Category("Dimensions"), Description("Average thickness of the flanges, length units."), DisplayName("Flange Thickness"), Abbreviation("tf"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
        double FlangeThickness { get; }

        /// <summary>
        /// Wno and SwMax are nullable, so an implementation can return null instead of a number for
        /// these warping values.
        /// </summary>
        [Category("Cross-Section Properties"), Description("Maximum value of the normalized warping function (see AISC Design Guide 9), length^2 units."), DisplayName("Wno"), Units(ETUnit.AREA_SMALL_UNIT)]
        double? Wno { get; }

        [Category("Cross-Section Properties"), Description("Maximum value of the warping statical moment function (see AISC Design Guide 9), length^4 units."), DisplayName("SwMax"), Units(ETUnit.INERTIA_UNIT)]
        double? SwMax { get; }

        /// <summary>
        /// Like the warping values, kdes has no range restriction.
        /// </summary>
        [Category("Derived Dimensions"), Description("Design distance from the outer face of the flange to the web toe of the fillet, length units."), DisplayName("kdes"), Units(ETUnit.LENGTH_SMALL_UNIT)]
        double Kdes { get; }
    }
}
