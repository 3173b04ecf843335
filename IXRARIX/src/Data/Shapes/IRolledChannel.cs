/*
 * Extends a channel with rolled profile details: flange thickness where it meets the center fillet
 * and at the edge, plus the two fillet radii.
 */
using IXRARIX.Core.Utility.Reflection;
using IXRARIX.Core.Units;
using System.ComponentModel;

namespace IXRARIX.Data.Shapes
{
    public interface IRolledChannel : IChannel
    {
        [Category("Dimensions"), Description("Thickness of the flange where the flange intersects the center fillet, length units."), DisplayName("Flange Thickness 1"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
        double FlangeCenterThickness { get; }

        [Category("Dimensions"), Description("Thickness of the flange at the at the edge, or where the flange intersects the edge fillet, length units."), DisplayName("Flange Thickness 2"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
        double FlangeEdgeThickness { get; }

        /// <summary>
        /// Same signature as IChannel.FlangeThickness, so it hides that member and one implementing
        /// property serves both. This copy is tagged only as a derived dimension, with no
        /// description, unit or range, unlike the base one.
        /// </summary>
        [Category("Derived Dimensions")]
        double FlangeThickness { get; }

        [Category("Dimensions"), Description("Radius of the fillet at the intersection of the flange and web, length units."), DisplayName("Center Fillet, r1"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.NOT_NEGATIVE_VALUE)]
        double CenterFillet { get; }

        [Category("Dimensions"), Description("Radius of the fillet at the end of the flange, length units."), DisplayName("Edge Fillet, r2"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.NOT_NEGATIVE_VALUE)]
        double EdgeFillet { get; }
    }
}
