/*
 * Extends ITee with a rolled profile whose thickness varies: flange thickness at the center fillet
 * and at the edge, web thickness at top and bottom, and three fillet radii. Single FlangeThickness
 * and WebThickness values appear separately as derived dimensions.
 */
using IXRARIX.Core.Utility.Reflection;
using IXRARIX.Core.Units;
using System.ComponentModel;

namespace IXRARIX.Data.Shapes
{
    public interface IRolledTee : ITee
    {
        [Category("Dimensions"), Description("Flange thickness where the flange intersects the center fillet, length units."), DisplayName("Flange Thickness 1"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
        double FlangeCenterThickness { get; }

        [Category("Dimensions"), Description("Flange thickness at the edge, or where the flange intersects the flange fillet, length units."), DisplayName("Flange Thickness 2"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
        double FlangeEdgeThickness { get; }

        /// <summary>
        /// The web, like the flange, has two measured thicknesses, one at each end, each tagged
        /// with a positive range.
        /// </summary>
        [Category("Dimensions"), Description("Thickness at the top of the web, length units."), DisplayName("Web Thickness 1"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
        double TopWebThickness { get; }

        [Category("Dimensions"), Description("Thickness at the bottom of the web, length units."), DisplayName("Web Thickness 2"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
        double BottomWebThickness { get; }

        /// <summary>
        /// Both derived members carry only a category, with no description, unit or range, unlike
        /// the measured flange and web pairs above.
        /// </summary>
        [Category("Derived Dimensions")]
        double FlangeThickness { get; }

        [Category("Derived Dimensions")]
        double WebThickness { get; }

        /// <summary>
        /// A tee has three fillets rather than the two on the other rolled shapes here, because the
        /// bottom of the web gets its own radius, r3.
        /// </summary>
        [Category("Dimensions"), Description("Radius of the fillet at the intersection of the flange and web, length units."), DisplayName("Center Fillet, r1"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.NOT_NEGATIVE_VALUE)]
        double CenterFillet { get; }

        [Category("Dimensions"), Description("Radius of the fillet at the end of the flange, length units."), DisplayName("Flange Fillet, r2"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.NOT_NEGATIVE_VALUE)]
        double FlangeFillet { get; }

        [Category("Dimensions"), Description("Radius of the fillet at the bottom of the web, length units."), DisplayName("Web Fillet, r3"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.NOT_NEGATIVE_VALUE)]
        double WebFillet { get; }
    }
}
