/*
 * Adds center and edge fillet radii to a double angle, using the same attributes as the single
 * rolled angle. Both may be zero under their not-negative range tag.
 */
using IXRARIX.Core.Utility.Reflection;
using IXRARIX.Core.Units;
using System.ComponentModel;

namespace IXRARIX.Data.Shapes
{
    public interface IRolledDoubleAngle: IDoubleAngle
    {
        [Category("Dimensions"), Description("Radius of the fillet at the intersection of the legs, length units."), DisplayName("Center Fillet, r1"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.NOT_NEGATIVE_VALUE)]
        double CenterFillet { get; }

        [Category("Dimensions"), Description("Radius of the fillets at the ends of the legs, length units. "), DisplayName("Edge Fillet, r2"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.NOT_NEGATIVE_VALUE)]
        double EdgeFillet { get; }
    }
}
