/*
 * Extends I_IShape with a rolled profile: flange thickness at the center fillet and at the edge,
 * two fillet radii, and a FlangeThickness listed as derived.
 */
using IXRARIX.Core.Utility.Reflection;
using IXRARIX.Core.Units;
using System.ComponentModel;

namespace IXRARIX.Data.Shapes
{
    public interface IRolledIShape : I_IShape
    {
        [Category("Dimensions"), Description("Flange thickness where the flange intersects the center fillet, length units."), DisplayName("Flange Thickness 1"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
        double FlangeCenterThickness { get; }

        [Category("Dimensions"), Description("Flange thickness at the edge, or where the flange intersects the edge fillet, length units."), DisplayName("Flange Thickness 2"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
        double FlangeEdgeThickness { get; }

        /// <summary>
        /// Carries only the derived-dimension category, with no description, unit or range, unlike
        /// the two measured flange thicknesses above it.
        /// </summary>
        [Category("Derived Dimensions")]
        double FlangeThickness { get; }

        [Category("Dimensions"), Description("Radius of the fillet at the intersection of the flange and web, length units."), DisplayName("Center Fillet, r1"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.NOT_NEGATIVE_VALUE)]
        double CenterFillet { get; }

        [Category("Dimensions"), Description("Radius of the fillet at the end of the flange, length units."), DisplayName("Edge Fillet, r2"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.NOT_NEGATIVE_VALUE)]
        double EdgeFillet { get; }
    }
}
